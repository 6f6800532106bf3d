using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The four effect slots of a drug, one EffectItem each, top to bottom in slot order.
/// </summary>
public class EffectColumn : BigPharmaBase {
	public const int SLOTS = 4;
	private const float NATIVE_ITEM_HEIGHT = 0.3f;
	private const float NATIVE_SPACER = 0.03f;

	/// <summary>
	/// Height of the whole column at the current scale, read once; ResetStaticValues makes it read
	/// again after a resolution change.
	/// </summary>
	private static float _HEIGHT = 0;
	public static float HEIGHT {
		get {
			if (_HEIGHT == 0) {
				_HEIGHT = SLOTS * (NATIVE_ITEM_HEIGHT + NATIVE_SPACER) * EffectItem.WIDTH_SCALE;
			}
			return _HEIGHT;
		}
	}

	public static void ResetStaticValues() {
		_HEIGHT = 0;
	}

	private List<EffectItem> _items;
	public List<EffectItem> items {
		get {
			if (_items == null) {
				_items = new List<EffectItem>();
				for (int i = 0; i < SLOTS; i++) {
					EffectItem item = backbone.CreateEffectItem();
					item.transform.parent = transform;
					item.transform.localPosition = new Vector3(0, -i * (NATIVE_ITEM_HEIGHT + NATIVE_SPACER) * EffectItem.WIDTH_SCALE, -0.01f);
					_items.Add(item);
				}
			}
			return _items;
		}
	}

	/// <summary>
	/// showRange shows each effect's active range; hoverable turns on the tooltips.
	/// </summary>
	public void SetEffects(Effect[] effects, int concentration, Drug.Type type, bool showRange = false, bool hoverable = false) {
		for (int i = 0; i < SLOTS; i++) {
			Effect effect = (effects != null && i < effects.Length) ? effects[i] : null;
			items[i].hoverable = hoverable;
			items[i].SetEffect(effect, concentration, type, showRange);
		}
	}

	public void SetUIParent(tk2dUIItem parent) {
		foreach (EffectItem item in items) {
			item.SetUIParent(parent);
		}
	}
}
