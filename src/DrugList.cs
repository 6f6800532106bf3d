using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The list of every ingredient of the game, in ingredient order.
/// </summary>
public class DrugList : BigPharmaBase {
	private const float DEPTH = -0.01f;
	private const float SPACER = 0.05f;

	private Transform _container;
	public Transform container {
		get {
			if (_container == null) {
				_container = transform.Find("Items");
			}
			return _container;
		}
	}

	public List<DrugListItem> drugList = new List<DrugListItem>();

	public void Init() {
		float y = 0;
		foreach (DrugSpec spec in backbone.currentGame.ingredients) {
			DrugListItem item = backbone.CreateDrugListItem();
			item.name = "Ingredient" + spec.ingredientNumber;
			item.transform.parent = container;
			item.transform.localPosition = new Vector3(0, y, DEPTH);
			item.SetDrugSpec(spec);
			y -= item.height + SPACER;
			drugList.Add(item);
		}
	}

	public void UpdateValues() {
		foreach (DrugListItem item in drugList) {
			item.UpdateValues();
		}
	}

	/// <summary>
	/// Posts the discovery and shows the ingredient's effects.
	/// </summary>
	public void OnIngredientDiscovered(DrugSpec spec) {
		backbone.gameGUI.messageQueue.AddIngredientMessage(spec);
		UpdateValues();
	}

	/// <summary>
	/// Discovers the first undiscovered ingredient at once (the debug unlock).
	/// </summary>
	public void DiscoverNextIngredient() {
		foreach (DrugListItem item in drugList) {
			IngredientProgress progress = backbone.currentGame.playerData.research.GetIngredientProgressByNumber(item.drugSpec.ingredientNumber);
			if (!progress.IsDiscovered()) {
				if (progress.progress < 0) {
					progress.progress = 0;
				}
				progress.Increment(IngredientProgress.GetPrecision() + 1);
				OnIngredientDiscovered(item.drugSpec);
				backbone.gameGUI.ingredientsGUI.workforceHirer.UpdateValues();
				return;
			}
		}
	}

	/// <summary>
	/// Research has opened a new kind of location, so its ingredients can now be explored.
	/// </summary>
	public void LocationTypeUnlocked(string type) {
		foreach (DrugListItem item in drugList) {
			if (item.drugSpec.location.type == type) {
				item.UpdateValues();
			}
		}
	}
}
