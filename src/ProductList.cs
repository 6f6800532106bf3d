/*
 * Builds a sortable product table: a row of clickable column headings, then one pooled row per
 * visible product of the selected company. SetWidths must run first, since it sets the widths, UI
 * parent and row height that UpdateValues and the row pool use. Clicking a heading moves that
 * column through ascending, reversed and unsorted, clears every other arrow and asks productMap to
 * refresh. UpdateValues copies the game's product list, sorts it if allowed, then lays out
 * matching rows top-down and hides leftover rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ProductList : BigPharmaBase {
	private const float DEPTH = -0.01f;
	private const float SPACER = 0.01f;

	private Dictionary<string, IComparer<ProductData>> _comparers;

	private static string[] HEADINGS_PLAYER = new string[] { "&productname>", "&activeeffects>", "&brandvalue>", "&soldperday>", "&currentvalue>", "&averageprofit>", "&patent>" };
	
	private List<TableBox> boxes = new List<TableBox>();
	
	private List<ProductData> productDatas = new List<ProductData> ();
	private List<ProductListItem> itemList = new List<ProductListItem> ();

	/// <summary>
	/// Built on first use; the keys match HEADINGS_PLAYER, so every heading's click text can index
	/// this dictionary.
	/// </summary>
	private Dictionary<string, IComparer<ProductData>> comparers {
		get {
			if (_comparers == null) {
				_comparers = new Dictionary<string, IComparer<ProductData>>();
				_comparers["&productname>"] = new FunctionalComparer<ProductData>(
				(p1, p2) => string.Compare(p1.name, p2.name)
				);
				
				_comparers["&activeeffects>"] = new FunctionalComparer<ProductData>(
				(p1, p2) => p1.CountLevelsOfCures().CompareTo(p2.CountLevelsOfCures(), true)
				);

				_comparers["&brandvalue>"] = new FunctionalComparer<ProductData>(
				(p1, p2) => ((int)p1.GetOverallRating()).CompareTo((int)p2.GetOverallRating(), false)
				);

				_comparers["&soldperday>"] = new FunctionalComparer<ProductData>(
				(p1, p2) => p1.GetMonthSales().CompareTo(p2.GetMonthSales(), true)
				);

				_comparers["&currentvalue>"] = new FunctionalComparer<ProductData>(
				(p1, p2) => p1.GetCurrentValue().CompareTo(p2.GetCurrentValue(), true)
				);

				_comparers["&averageprofit>"] = new FunctionalComparer<ProductData>(
				(p1, p2) => p1.GetCurrentProfit().CompareTo(p2.GetCurrentProfit(), true)
				);
				
				_comparers["&patent>"] = new FunctionalComparer<ProductData>(
				(p1, p2) => Patent.ComparePatents(backbone.currentGame.GetPatentWithId(p1.GetPatentId(), p1.player), backbone.currentGame.GetPatentWithId(p2.GetPatentId(), p2.player))
				);

			}
			return _comparers;
		}
	}

	private Transform _container;

	public Transform container {
		get {
			if (_container == null) {
				_container = transform.Find("Products");
			}

			return _container;
		}
	}

	private string player;
		
	private float x = 0f;
	private float y = 0f;
	private float boxHeight;
	private float[] widths;
	private tk2dUIItem parent;
		
	/// <summary>
	/// y is negative after rows are laid out, so this gives the distance from the container's
	/// offset down to the next free row slot.
	/// </summary>
	public float height {
		get{
			return -container.localPosition.y - y;
		}
	}

	public float endY {
		get{
			return transform.localPosition.y + container.localPosition.y + y;
		}
	}

	private int count = 0;


	public void SetWidths(float[] widths, tk2dUIItem parent, string player){
		this.parent = parent;
		this.player = player;
		x = 0;
		y = 0;
		// Index 6 is the patent heading. When patent research is disabled it is skipped, and x
		// does not advance for it.
		for (int i = 0; i < HEADINGS_PLAYER.Length; i++) {
			if(i == 6 && backbone.currentGame.disabledResearch.Contains("research_patents")){
				continue;
			}
			CreateTableBox(widths[i], HEADINGS_PLAYER[i]);
			x += widths[i] + SPACER;
		}
		y -= boxHeight - SPACER;
		this.widths = widths;
	}

	private void CreateTableBox(float width, string text){
		TableBox tb = backbone.CreateProductHeading();
		tb.SetUIParent (parent);
		// The row height is taken once, from the first heading's background. For example, a
		// dimensions.y of 40 gives 0.4 units.
		if (boxHeight == 0f) {
			boxHeight = tb.background.dimensions.y/100f;
		}
		tb.transform.parent = container;
		tb.transform.localPosition = new Vector3(x, y, DEPTH);
		tb.Setup(width, SS(text));
		// The delegate captures this box's text and instance, so a click on it sorts by its own
		// column.
		tb.SetClick(delegate {
			SortBy(text, tb);
		});
		boxes.Add(tb);
	}

	private string sortBy = null;
	private bool sortFlipped = false;

	public float GetItemHeight(){
		return boxHeight + SPACER;
	}

	public void UpdateValues(CompanyData selectedCompany) {

		// Sorting a copy leaves the game's own product order untouched.
		productDatas = new List<ProductData>(backbone.currentGame.productDatas);
		if (sortBy != null) {

			// Profit and patent sorts apply only to the player's own company or once the matching
			// spying research is unlocked. Otherwise the list stays in game order.
			if(sortBy != "&averageprofit>" || selectedCompany.player == GameState.PLAYER || backbone.currentGame.playerResearch.IsStringValueUnlocked("spying_profit")){
				if(sortBy != "&patent>" || selectedCompany.player == GameState.PLAYER || backbone.currentGame.playerResearch.IsStringValueUnlocked("spying_patents")){
					productDatas.Sort (comparers [sortBy]);
					if (sortFlipped) {
						productDatas.Reverse ();
					}
				}
			}
		}
		
		count = 0;
		// Rows start one header height down. With boxHeight 0.4, rows sit at y = -0.41, -0.82, and
		// so on.
		y = -boxHeight - SPACER;
		foreach (ProductData current in productDatas) {
			// This sets a flag on the shared product data, so a rival product with no monthly
			// sales stays hidden even if its sales return later.
			if(current.player != GameState.PLAYER && current.GetMonthSales() == 0){
				current.forgotten = true;
			}
			if (!current.forgotten && current.player == selectedCompany.player && current.name != null){
				ProductListItem item = GetProductListItem(count);
				item.SetData(current);
				item.transform.localPosition = new Vector3(0f, y, DEPTH);
				y -= boxHeight + SPACER;
				count++;
			}
		}
		HideExtraProductListItems (count);
	}

	public ProductListItem GetProductListItem(int index) {
		ProductListItem item;
		// UpdateValues asks for consecutive indices from zero, so the pool only ever needs to grow
		// by one item at a time.
		if (itemList.Count <= index) {
			item = backbone.CreateProductListItem();
			item.Setup(widths, parent);
			itemList.Add(item);
			item.transform.parent = container;
		}else{
			item = itemList[index];
		}
		item.gameObject.SetActive (true);
		return item;
	}

	/// <summary>
	/// Surplus rows are deactivated rather than destroyed, so later updates can reuse them.
	/// </summary>
	public void HideExtraProductListItems(int req) {
		if (itemList.Count > req) {
			for (int i = req; i < itemList.Count; i++) {
				itemList[i].gameObject.SetActive(false);
			}
		}
	}

	private void SortBy(string text, TableBox tb){
		foreach (TableBox t in boxes) {
			t.SetArrow (false, false);
		}
		// A second click on the same column reverses the order, and a third click turns sorting
		// off.
		if (sortBy == text) {
			if(!sortFlipped){
				sortFlipped = true;
				tb.SetArrow(true, true);
			}else{
				sortBy = null;
				sortFlipped = false;
			}
		} else {
			sortBy = text;
			sortFlipped = false;
			tb.SetArrow(true, false);
		}
		backbone.gameGUI.companyGUI.productMap.UpdateValues ();
	}
}
