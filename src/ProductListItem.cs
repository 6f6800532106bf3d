using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One row of the products table, a cell per heading of ProductList. On the player's own rows the
/// name renames the product, the brand value opens the trial dialog and the patent cell files a
/// patent. Rivals' profit and patents show only once the matching spying research is done.
/// </summary>
public class ProductListItem : BigPharmaBase {
	private const float DEPTH = -0.01f;
	private const float SPACER = 0.01f;
	private const int NAME = 0, EFFECTS = 1, BRAND = 2, SOLD = 3, VALUE = 4, PROFIT = 5, PATENT = 6;
	private const int COLUMNS = 7;

	private TableBox[] cells = new TableBox[COLUMNS];
	private ProductData data;

	/// <summary>
	/// The patent column is left out when patent research is disabled, as ProductList does with
	/// its heading.
	/// </summary>
	public void Setup(float[] widths, tk2dUIItem parent) {
		float x = 0;
		for (int i = 0; i < COLUMNS; i++) {
			if (i == PATENT && backbone.currentGame.disabledResearch.Contains("research_patents")) {
				continue;
			}
			TableBox cell = backbone.CreateProductCell();
			cell.SetUIParent(parent);
			cell.transform.parent = transform;
			cell.transform.localPosition = new Vector3(x, 0, DEPTH);
			cell.Setup(widths[i], string.Empty);
			cells[i] = cell;
			x += widths[i] + SPACER;
		}
		cells[NAME].SetClick(() => Rename());
		cells[BRAND].SetClick(() => {
			if (IsPlayers()) {
				backbone.gameGUI.trialDialog.AnimateIn(data);
			}
		});
		cells[BRAND].uiItem.OnHoverOver += () => {
			backbone.brandPanel.SetProductData(data);
			backbone.brandPanel.UpdateValues();
			backbone.brandPanel.Show(cells[BRAND].transform.position);
		};
		cells[BRAND].uiItem.OnHoverOut += () => {
			backbone.brandPanel.HoverOut();
		};
		if (cells[PATENT] != null) {
			cells[PATENT].SetClick(() => {
				if (IsPlayers() && CanFilePatent()) {
					backbone.gameGUI.patentDialog.AnimateIn(data);
				}
			});
		}
	}

	private bool IsPlayers() {
		return data.player == GameState.PLAYER;
	}

	public void SetData(ProductData data) {
		this.data = data;
		ResearchData spying = backbone.currentGame.playerResearch;

		cells[NAME].SetText(data.name);

		string effects = string.Empty;
		foreach (Effect effect in data.GetActiveEffects()) {
			string name = CureBox.GetColorCodeByLevel(effect.level, data.type) + "&" + effect.id + ">&W>";
			effects = effects == string.Empty ? name : effects + ", " + name;
		}
		cells[EFFECTS].SetText(SS(effects));

		cells[BRAND].SetText(data.GetOverallRatingString());
		cells[BRAND].text.color = ProductData.GetColorByRating(data.GetOverallRating());

		// Sales over the last 30 days, as a daily figure.
		cells[SOLD].SetText((data.GetMonthSales() / 30f).ToString("0.0"));
		cells[VALUE].SetText(SS("&$>" + data.GetCurrentValue()));

		if (IsPlayers() || spying.IsStringValueUnlocked("spying_profit")) {
			cells[PROFIT].SetText(SS("&$>" + data.GetAverageProfit()));
		} else {
			cells[PROFIT].SetText(SS("&unknownvalue>"));
		}

		if (cells[PATENT] != null) {
			if (IsPlayers() || spying.IsStringValueUnlocked("spying_patents")) {
				cells[PATENT].SetText(GetPatentText());
			} else {
				cells[PATENT].SetText(SS("&unknownvalue>"));
			}
		}
	}

	/// <summary>
	/// A product can be patented while no patent on its formula exists, or once that patent has
	/// expired, and only up to the cure level research allows.
	/// </summary>
	private bool CanFilePatent() {
		Patent patent = backbone.currentGame.GetPatentWithId(data.GetPatentId(), data.player);
		Patent held = backbone.currentGame.GetCompletedPatentWithId(data.GetPatentId());
		return (patent == null || patent.IsExpired()) && (held == null || held.IsExpired())
			&& PatentDialog.CanCompanyPatentProduct(backbone.currentGame.playerData, data.GetEffects(), data.concentration);
	}

	private string GetPatentText() {
		Patent patent = backbone.currentGame.GetPatentWithId(data.GetPatentId(), data.player);
		if (patent != null && !patent.IsExpired()) {
			if (!patent.IsComplete()) {
				return SS("&patentdrafting>", patent.GetPercentage());
			}
			return SS("&patented>", TWMath.GetDurationValue(patent.expiresOnTick - backbone.tickManager.tickNumber));
		}
		Patent held = backbone.currentGame.GetCompletedPatentWithId(data.GetPatentId());
		if (held != null && !held.IsExpired()) {
			return SS("&patentedby>", backbone.currentGame.companyByPlayer[held.GetPlayer()].GetDisplayName());
		}
		if (IsPlayers() && CanFilePatent()) {
			return SS("&filepatent>");
		}
		return SS("&nopatent>");
	}

	/// <summary>
	/// Only the player's products can be renamed, and not to a name already in use.
	/// </summary>
	private void Rename() {
		if (!IsPlayers()) {
			return;
		}
		ProductData product = data;
		CompanyGUI companyGUI = backbone.gameGUI.companyGUI;
		InputDialog dialog = backbone.AddToGameGUI(backbone.CreateInputDialog().gameObject).GetComponent<InputDialog>();
		companyGUI.isRenamingProduct = true;
		dialog.SetupDialog(delegate(string name) {
			if (name != string.Empty && !backbone.currentGame.IsProductNameExist(name)) {
				product.name = name;
			}
			companyGUI.isRenamingProduct = false;
			companyGUI.productMap.UpdateValues();
		}, SS("&renameproduct>"), SS("&renameproductquestion>"));
	}
}
