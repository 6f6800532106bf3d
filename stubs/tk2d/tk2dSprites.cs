// Stand-in for 2D Toolkit (tk2d): the sprite components tk2dBaseSprite, tk2dSprite, tk2dSlicedSprite
// and tk2dTiledSprite. Nothing is drawn; each holds the colour, scale, order, size and sprite name
// set on it.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class tk2dBaseSprite : MonoBehaviour {
	public Color color { get; set; } = Color.white;

	// The colour as set, the same as color here.
	public Color realColor {
		get { return color; }
		set { color = value; }
	}

	public Vector3 scale { get; set; } = Vector3.one;

	// Drawing order among sprites on the same layer.
	public int SortingOrder { get; set; }

	// The name of the sprite last set (the Player's tree prints it).
	public string spriteName { get; private set; }

	// No sprite collection is loaded here, so nothing is drawn; the name is kept.
	public bool SetSprite(string spriteName) {
		this.spriteName = spriteName;
		return true;
	}
}

public class tk2dSprite : tk2dBaseSprite {
}

public class tk2dSlicedSprite : tk2dBaseSprite {
	// Size in pixels.
	public Vector2 dimensions { get; set; } = new Vector2(50, 50);
}

public class tk2dTiledSprite : tk2dBaseSprite {
	// Size in pixels.
	public Vector2 dimensions { get; set; } = new Vector2(50, 50);
}
