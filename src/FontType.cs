/// <summary>
/// Font style code read from a font's name after its size, as in "12-B".
/// </summary>
public enum FontType {
	R,
	B
}
