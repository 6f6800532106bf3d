/// <summary>
/// Kinds of hired staff. The names are used as ids in settings and research values.
/// </summary>
public enum WorkforceType {
	EXPLORER,
	RESEARCHER,
	TESTER
}
