/// <summary>
/// One step of a scenario's tutorial as a save holds it: the step's id (its text code) and whether
/// the player has done it. The save keeps the steps in order.
/// </summary>
public class Tutorial {

	public string id;
	public bool complete;

	public Tutorial() {
	}
}
