using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The cures chart: one CureFamily column per effect family. A cure counts as reached once the
/// player has sold a product holding it, which is what lets the next level of its family show.
/// </summary>
public class CureMap : BigPharmaBase {
	private const float DEPTH = -0.01f;
	private const float SPACER = 0.1f;

	private Transform _container;
	public Transform container {
		get {
			if (_container == null) {
				_container = transform.Find("Families");
			}
			return _container;
		}
	}

	private List<CureFamily> families = new List<CureFamily>();
	private CureBox selectedBox;

	public void Init() {
		float x = 0;
		List<string> familyIds = new List<string>(backbone.store.effectsByFamily.Keys);
		familyIds.Sort();
		foreach (string family in familyIds) {
			CureFamily cureFamily = backbone.CreateCureFamily();
			cureFamily.name = family;
			cureFamily.transform.parent = container;
			cureFamily.transform.localPosition = new Vector3(x, 0, DEPTH);
			cureFamily.SetFamily(family, backbone.store.effectsByFamily[family], this);
			families.Add(cureFamily);
			x += cureFamily.boxes[0].background.dimensions.x / 100f + SPACER;
		}
		UpdateCuresReached();
		backbone.tickManager.AddActionOnProduction(() => UpdateCuresReached(), TickManager.Order.LAST);
	}

	/// <summary>
	/// Adds the active cures of every player product that has sold to curesReached, and renames the
	/// boxes that a new entry has uncovered.
	/// </summary>
	public void UpdateCuresReached() {
		bool changed = false;
		foreach (ProductData product in backbone.currentGame.productDatas) {
			if (product.player != GameState.PLAYER || product.nSales == 0) {
				continue;
			}
			foreach (Effect effect in product.GetActiveEffects()) {
				if (effect.level >= 0 && !backbone.currentGame.curesReached.Contains(effect.id)) {
					backbone.currentGame.curesReached.Add(effect.id);
					changed = true;
				}
			}
		}
		if (changed) {
			UpdateValues();
		}
	}

	public void UpdateValues() {
		foreach (CureFamily family in families) {
			family.UpdateValues();
		}
	}

	/// <summary>
	/// Highlights the effect's box, deselecting the previous one. An effect without a family has no
	/// box, so only the old selection is cleared.
	/// </summary>
	public void SelectCure(Effect effect) {
		if (selectedBox != null) {
			selectedBox.SetSelected(false);
			selectedBox = null;
		}
		foreach (CureFamily family in families) {
			CureBox box = family.GetBox(effect);
			if (box != null) {
				selectedBox = box;
				box.SetSelected(true);
				break;
			}
		}
	}
}
