/// <summary>
/// Phase of a Slide: BEGIN on the frame the finger lands, MOVE while it stays down, END on the
/// frame it lifts.
/// </summary>
public enum SlideState {
	BEGIN, MOVE, END
}
