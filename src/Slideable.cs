/// <summary>
/// A tab view that slides into and out of sight; the callback runs when the slide ends.
/// </summary>
public interface Slideable {
	void SlideIn(System.Action callback);
	void SlideOut(System.Action callback);
}
