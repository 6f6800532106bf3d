using UnityEngine;

/// <summary>
/// Company tab's products table for the company picked in the selector, in a scrollable area.
/// The selector can pick a company before Init runs, so the table is built on first need.
/// </summary>
public class ProductMap : BigPharmaBase {
	/// <summary>
	/// Column widths in world units, in ProductList's heading order.
	/// </summary>
	private static float[] WIDTHS = new float[] { 2.4f, 3.2f, 1.1f, 1.1f, 1.2f, 1.3f, 1.6f };

	private tk2dUIScrollableArea _scrollableArea;
	public tk2dUIScrollableArea scrollableArea {
		get {
			if (_scrollableArea == null) {
				_scrollableArea = transform.Find("ScrollableArea").GetComponent<tk2dUIScrollableArea>();
			}
			return _scrollableArea;
		}
	}

	private ProductList _productList;
	public ProductList productList {
		get {
			if (_productList == null) {
				_productList = scrollableArea.contentContainer.transform.Find("ProductList").GetComponent<ProductList>();
			}
			return _productList;
		}
	}

	private Fader _fader;
	public Fader fader {
		get {
			if (_fader == null) {
				_fader = GetComponent<Fader>();
			}
			return _fader;
		}
	}

	private CompanyData selectedCompany;
	private bool setUp;

	/// <summary>
	/// The table follows sales, so it is redrawn after each production tick.
	/// </summary>
	public void Init() {
		SetUp();
		if (selectedCompany == null) {
			selectedCompany = backbone.currentGame.playerData;
		}
		UpdateValues();
		backbone.tickManager.AddActionOnProduction(() => UpdateValues(), TickManager.Order.LAST);
	}

	private void SetUp() {
		if (!setUp) {
			productList.SetWidths(WIDTHS, scrollableArea.backgroundUIItem, GameState.PLAYER);
			setUp = true;
		}
	}

	public void SetProductList(CompanyData selectedCompany) {
		this.selectedCompany = selectedCompany;
		SetUp();
		UpdateValues();
	}

	public void UpdateValues() {
		if (selectedCompany == null) {
			return;
		}
		productList.UpdateValues(selectedCompany);
		scrollableArea.ContentLength = productList.height;
	}

	public void FadeIn(bool instant) {
		UpdateValues();
		fader.FadeIn(instant ? 0f : Fader.DEFAULT_DURATION);
	}

	public void FadeOut(bool instant) {
		backbone.brandPanel.HoverOut();
		fader.FadeOut(instant ? 0f : Fader.DEFAULT_DURATION);
	}
}
