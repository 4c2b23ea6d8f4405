// The start: replaced by the console host.
class Program {
	static void Main() {
	}
}
