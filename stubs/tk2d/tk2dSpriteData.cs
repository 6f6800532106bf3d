// Stand-in for 2D Toolkit (tk2d): the runtime data objects tk2dSpriteCollectionData,
// tk2dSpriteDefinition, tk2dSpriteAnimation and tk2dFontData. They hold what is set on them.
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour {
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];
	public Material[] materials = new Material[0];
}

public class tk2dSpriteDefinition {
	public string name;
	public Vector3[] positions = new Vector3[0];
	public Material material;
	public int materialId;

	// A copy with its own positions array.
	public tk2dSpriteDefinition Clone() {
		tk2dSpriteDefinition copy = (tk2dSpriteDefinition)MemberwiseClone();
		copy.positions = (Vector3[])positions.Clone();
		return copy;
	}
}

public class tk2dSpriteAnimation : MonoBehaviour {
}

// A font; its name starts with its pixel size ("24-...").
public class tk2dFontData : MonoBehaviour {
}
