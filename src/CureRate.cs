/// <summary>
/// Plain data holder pairing an id and a type with a numeric array.
/// </summary>
public class CureRate {

	public string id;
	public string type;
	public double[] formula;

	public CureRate() {
	}

}
