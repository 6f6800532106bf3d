/// <summary>
/// Equipment that reacts when the neighbour on side d (0..3) is removed or stops feeding it.
/// </summary>
public interface IDisconnectable {
	bool IsDisconnectable();
	void DisconnectedFrom(int d);
}
