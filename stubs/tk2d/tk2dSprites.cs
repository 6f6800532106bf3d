// Stand-in for 2D Toolkit (tk2d): the sprite components tk2dBaseSprite, tk2dSprite, tk2dSlicedSprite
// and tk2dTiledSprite. Nothing is drawn; each holds the colour, scale, order and size set on it.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class tk2dBaseSprite : MonoBehaviour {
	Color _color = Color.white;
	Vector3 _scale = Vector3.one;
	int _sortingOrder;

	public Color color {
		get { return _color; }
		set { _color = value; }
	}

	// The colour as set, the same as color here.
	public Color realColor {
		get { return color; }
		set { color = value; }
	}

	public Vector3 scale {
		get { return _scale; }
		set { _scale = value; }
	}

	// Drawing order among sprites on the same layer.
	public int SortingOrder {
		get { return _sortingOrder; }
		set { _sortingOrder = value; }
	}

	// No sprite collection is loaded here, so there is nothing to show.
	public bool SetSprite(string spriteName) {
		return true;
	}
}

public class tk2dSprite : tk2dBaseSprite {
}

public class tk2dSlicedSprite : tk2dBaseSprite {
	Vector2 _dimensions = new Vector2(50, 50);

	// Size in pixels.
	public Vector2 dimensions {
		get { return _dimensions; }
		set { _dimensions = value; }
	}
}

public class tk2dTiledSprite : tk2dBaseSprite {
	Vector2 _dimensions = new Vector2(50, 50);

	// Size in pixels.
	public Vector2 dimensions {
		get { return _dimensions; }
		set { _dimensions = value; }
	}
}
