/// <summary>
/// Product and trial grades, best first. Lower values are better, and F is 12.
/// </summary>
public enum Rating {
	Splus,
	S,
	Aplus,
	A,
	Bplus,
	B,
	Cplus,
	C,
	D,
	Dminus,
	E,
	Eminus,
	F
}
