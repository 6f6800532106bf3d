// Stand-in for 2D Toolkit (tk2d): tk2dTextMesh. Nothing is drawn; the text, colour, font and wrap
// width are held, and mesh bounds are estimated from the text and the font's pixel size.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class tk2dTextMesh : MonoBehaviour {
	// The font size used when no font (or no readable size in its name) is set.
	const int DEFAULT_FONT_PIXELS = 24;
	// A character is taken as half as wide as the font is tall.
	const float CHAR_WIDTH_PER_PIXEL = 0.5f;
	// Pixels per unit of the text mesh.
	const float PIXELS_PER_UNIT = 100f;

	public string text { get; set; } = "";

	public Color color { get; set; } = Color.white;

	// The colour as set, the same as color here.
	public Color realColor {
		get { return color; }
		set { color = value; }
	}

	public tk2dFontData font { get; set; }

	// Wrap width in pixels; 0 does not wrap.
	public int wordWrapWidth { get; set; }

	// Size of the mesh the string would make, in local units, anchored at the upper left: each line
	// is as tall as the font, each character half that wide, and lines wrap at wordWrapWidth.
	public Bounds GetEstimatedMeshBoundsForString(string str) {
		float fontPixels = FontPixels();
		float charPixels = fontPixels * CHAR_WIDTH_PER_PIXEL;
		int lines = 0;
		float widest = 0f;
		foreach (string paragraph in (str ?? "").Split('\n')) {
			float lineWidth = 0f;
			lines++;
			foreach (string word in paragraph.Split(' ')) {
				float wordWidth = word.Length * charPixels;
				float withWord = lineWidth == 0f ? wordWidth : lineWidth + charPixels + wordWidth;
				if (wordWrapWidth > 0 && lineWidth > 0f && withWord > wordWrapWidth) {
					widest = Mathf.Max(widest, lineWidth);
					lines++;
					lineWidth = wordWidth;
				} else {
					lineWidth = withWord;
				}
			}
			widest = Mathf.Max(widest, lineWidth);
		}
		Vector3 size = new Vector3(widest / PIXELS_PER_UNIT, lines * fontPixels / PIXELS_PER_UNIT, 0f);
		return new Bounds(new Vector3(size.x / 2f, -size.y / 2f, 0f), size);
	}

	float FontPixels() {
		int pixels;
		if (font != null && int.TryParse(font.name.Split('-')[0], out pixels) && pixels > 0) {
			return pixels;
		}
		return DEFAULT_FONT_PIXELS;
	}
}
