// Stand-in for 2D Toolkit (tk2d): tk2dUIMask, which hides what lies outside its rectangle. Nothing is
// drawn here; it holds its size.
using UnityEngine;

public class tk2dUIMask : MonoBehaviour {
	// Width and height in units.
	public Vector2 size = new Vector2(1, 1);
}
