/*
 * Tooltip for one effect slot. It is hidden from Awake on, and EffectItem calls SetEffect when a
 * hoverable slot is hovered and HoverOut when the pointer leaves. SetEffect fills the title and
 * the lines, moves the box beside the given point and shows it.
 */
using UnityEngine;

/// <summary>
/// Tooltip for one effect of an effect column: its strength at the drug's concentration and its
/// current market value there.
/// </summary>
public class EffectColumnHover : BigPharmaBase {
	private const float DEPTH = -2f;
	private static Vector3 OFFSET = new Vector3(0.2f, 0, 0);

	private tk2dTextMesh _title;
	public tk2dTextMesh title {
		get {
			if (_title == null) {
				_title = transform.Find("Title").GetComponent<tk2dTextMesh>();
			}
			return _title;
		}
	}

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
		title.text = SS(CureBox.GetColorCodeByLevel(effect.level, type) + "&" + effect.id + ">&W>");
		string s;
		if (effect.IsInRegion(concentration)) {
			// The strength is multiplied by 100 and rounded, so 0.734 shows as 73.
			int strength = Mathf.RoundToInt(effect.CalculateStrength(concentration, type, GameState.PLAYER) * 100f);
			s = SS("&activestrength>", strength.ToString());
			// Effects with a negative level get no value line.
			if (effect.level >= 0) {
				int value = backbone.marketSimulator.GetValueFromEffect(effect, concentration);
				s += "\n" + SS("&effectvalue>", SS("&$>" + value));
			}
		} else {
			s = SS("&inactive>");
		}
		text.text = s;
		// The hovered point's z is dropped for a fixed depth.
		transform.position = new Vector3(position.x, position.y, DEPTH) + OFFSET;
		gameObject.SetActive(true);
	}

	public void HoverOut() {
		gameObject.SetActive(false);
	}
}
