using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One effect on the cures map, tinted by its level. Effects the player has not reached yet show a
/// question mark. Hovering shows the cure info panel; clicking selects the box.
/// </summary>
public class CureBox : BigPharmaBase {

	/// <summary>
	/// Cure levels 0..4 have their own colour. Every negative level is a side effect and shares one.
	/// </summary>
	private static Dictionary<int, Color> COLOR_BY_LEVEL = new Dictionary<int, Color>() {
		{ -1, TWMath.ColorFromHex(0xFF8A80FFL) },
		{ 0, TWMath.ColorFromHex(0x9CE89CFFL) },
		{ 1, TWMath.ColorFromHex(0x7FD3FFFFL) },
		{ 2, TWMath.ColorFromHex(0xC9A0FFFFL) },
		{ 3, TWMath.ColorFromHex(0xFFB86BFFL) },
		{ 4, TWMath.ColorFromHex(0xFFE066FFL) }
	};

	public static Color GetColorByLevel(int level) {
		return COLOR_BY_LEVEL[Mathf.Clamp(level, -1, 4)];
	}

	/// <summary>
	/// The string code that switches text to the colour of the level, as in "&amp;cure2&gt;". The
	/// colour of the text after it is set back with "&amp;W&gt;". Creams soften side effects, so
	/// their side effects take the weak code.
	/// </summary>
	public static string GetColorCodeByLevel(int level, Drug.Type type = Drug.Type.NONE) {
		if (level < 0) {
			if (type == Drug.Type.CREAM) {
				return "&sideeffectweak>";
			}
			return "&sideeffect>";
		}
		return "&cure" + Mathf.Min(level, 4) + ">";
	}

	private tk2dSlicedSprite _background;
	public tk2dSlicedSprite background {
		get {
			if (_background == null) {
				_background = transform.Find("Background").GetComponent<tk2dSlicedSprite>();
			}
			return _background;
		}
	}

	private tk2dTextMesh _title;
	public tk2dTextMesh title {
		get {
			if (_title == null) {
				_title = transform.Find("Title").GetComponent<tk2dTextMesh>();
			}
			return _title;
		}
	}

	private GameObject _selected;
	public GameObject selected {
		get {
			if (_selected == null) {
				_selected = transform.Find("Selected").gameObject;
			}
			return _selected;
		}
	}

	private tk2dUIItem _uiItem;
	public tk2dUIItem uiItem {
		get {
			if (_uiItem == null) {
				_uiItem = GetComponent<tk2dUIItem>();
			}
			return _uiItem;
		}
	}

	public Effect effect;
	public CureMap cureMap;

	private void Start() {
		uiItem.OnHoverOver += () => {
			backbone.cureInfoPanel.SetEffect(effect, transform.position);
		};
		uiItem.OnHoverOut += () => {
			backbone.cureInfoPanel.visible = false;
		};
		uiItem.OnClick += () => {
			cureMap.SelectCure(effect);
		};
	}

	public void SetEffect(Effect effect, CureMap cureMap) {
		this.effect = effect;
		this.cureMap = cureMap;
		SetSelected(false);
		UpdateValues();
	}

	/// <summary>
	/// A cure is named once IsCureVisible allows it. Side effects are always named.
	/// </summary>
	public void UpdateValues() {
		if (effect.level < 0 || backbone.currentGame.IsCureVisible(effect, false)) {
			title.text = SS("&" + effect.id + ">");
			background.color = GetColorByLevel(effect.level);
		} else {
			title.text = SS("&unknowncure>");
			background.color = Color.white;
		}
	}

	public void SetSelected(bool on) {
		selected.SetActive(on);
	}
}
