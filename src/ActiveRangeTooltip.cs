using UnityEngine;

/// <summary>
/// Tooltip for the concentration range in which an effect is active, and how strong it is at a
/// given concentration.
/// </summary>
public class ActiveRangeTooltip : BigPharmaBase {
	private const float DEPTH = -2f;
	private static Vector3 OFFSET = new Vector3(0.2f, 0, 0);

	private tk2dTextMesh _text;
	public tk2dTextMesh text {
		get {
			if (_text == null) {
				_text = transform.Find("Text").GetComponent<tk2dTextMesh>();
			}
			return _text;
		}
	}

	private void Awake() {
		gameObject.SetActive(false);
	}

	public void SetEffect(Effect effect, int concentration, Drug.Type type, Vector3 position) {
		string s = SS("&activerange>", effect.GetLowerBoundary().ToString(), effect.GetUpperBoundary().ToString());
		if (effect.IsInRegion(concentration)) {
			int strength = Mathf.RoundToInt(effect.CalculateStrength(concentration, type, GameState.PLAYER) * 100f);
			s += "\n" + SS("&activestrength>", strength.ToString());
		} else {
			s += "\n" + SS("&inactive>");
		}
		text.text = s;
		transform.position = new Vector3(position.x, position.y, DEPTH) + OFFSET;
		gameObject.SetActive(true);
	}

	public void HoverOut() {
		gameObject.SetActive(false);
	}
}
