// Stand-in for 2D Toolkit (tk2d): tk2dUIManager, which reads the mouse and raises the UI items'
// events in tk2d. Here an item's SimulatePress and SimulateRelease record the pressed item on it.
public class tk2dUIManager {
	static tk2dUIManager instance;

	public static tk2dUIManager Instance {
		get {
			if (instance == null) {
				instance = new tk2dUIManager();
			}
			return instance;
		}
	}

	// The item that took the mouse press now held; null while no item holds one, so a press that
	// no item took goes on to the game.
	public tk2dUIItem PressedUIItem { get; internal set; }
}
