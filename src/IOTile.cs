/// <summary>
/// One port of a piece of equipment: its offset (m, n) from the master tile, the side it faces
/// (0 is +m, 1 is +n, 2 is -m, 3 is -n), the drug types it takes or gives, and whether it is an
/// input, an output or neither. take lists the effect slots a multi-input machine takes from this
/// input (null means every slot). Tiles are equal when they are the same port in the same role
/// (offset, side, types and io): junctions hand out fresh copies of their tiles on every call, and
/// the movement flags (Equipment.canMove, canAccept) and the drugs a machine holds are looked up by
/// tile.
/// </summary>
public class IOTile
{
	public enum IO
	{
		INPUT,
		OUTPUT,
		DONT_CARE
	}

	public int m;
	public int n;
	public int direction;
	public Drug.Type type;
	public IO io;
	public int[] take;
	public bool noHatch;

	public IOTile(int m, int n, int direction, Drug.Type type, IO io, bool noHatch)
		: this(m, n, direction, type, io, null, noHatch)
	{
	}

	public IOTile(int m, int n, int direction, Drug.Type type, IO io, int[] take, bool noHatch)
	{
		this.m = m;
		this.n = n;
		this.direction = direction;
		this.type = type;
		this.io = io;
		this.take = take;
		this.noHatch = noHatch;
	}

	public override bool Equals(object obj)
	{
		IOTile other = obj as IOTile;
		return other != null && other.m == m && other.n == n && other.direction == direction
			&& other.type == type && other.io == io;
	}

	public override int GetHashCode()
	{
		return ((m * 31 + n) * 31 + direction) * 31 + (int)io + (int)type * 7;
	}
}
