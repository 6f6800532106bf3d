/// <summary>
/// Cycle parameters; History's starting adjustment uses mag * cos(2π * offset / period).
/// </summary>
public class Cyclic {

	public int mag;
	public int offset;
	public int period;

	public Cyclic() {
	}

}
