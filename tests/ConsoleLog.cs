using System;
using System.IO;
using System.Text.RegularExpressions;

/// <summary>
/// What the code writes to the console while it is open (Debug.Log, OpenURL, the ad SDK's logs).
/// </summary>
sealed class ConsoleLog : IDisposable {
	readonly TextWriter old = Console.Out;
	readonly StringWriter log = new StringWriter();

	public ConsoleLog() {
		Console.SetOut(log);
	}

	public string Text {
		get { return log.ToString(); }
	}

	public int Count(string line) {
		return Regex.Matches(Text, Regex.Escape(line)).Count;
	}

	public void Clear() {
		log.GetStringBuilder().Clear();
	}

	public void Dispose() {
		Console.SetOut(old);
	}
}
