using UnityEngine;

/// <summary>
/// The cash shown in the game bar. It follows the current game's money every frame, and briefly
/// shows the last change made from the menus next to it. Clicking it opens the loan dialog.
/// </summary>
public class MoneyIndicator : BigPharmaBase
{
	private const float CHANGE_TIME = 1.5f;

	private static Color NORMAL_COLOR = Color.white;
	private static Color NEGATIVE_COLOR = new Color(1f, 0.45f, 0.45f, 1f);

	private float changeShownUntil = 0f;

	private tk2dTextMesh _text = null;
	public tk2dTextMesh text {
		get {
			if (_text == null) {
				_text = transform.Find("Text").GetComponent<tk2dTextMesh>();
			}
			return _text;
		}
	}

	private tk2dTextMesh _change = null;
	public tk2dTextMesh change {
		get {
			if (_change == null) {
				_change = transform.Find("Change").GetComponent<tk2dTextMesh>();
			}
			return _change;
		}
	}

	private tk2dUIItem _uiItem = null;
	public tk2dUIItem uiItem {
		get {
			if (_uiItem == null) {
				_uiItem = GetComponent<tk2dUIItem>();
			}
			return _uiItem;
		}
	}

	private void Start()
	{
		uiItem.OnClick += () => {
			if (!backbone.gameGUI.IsMessageOrDialogFrontAndCenter()) {
				backbone.gameGUI.loanDialog.AnimateIn();
			}
		};
	}

	/// <summary>
	/// Shows the cash at once, when the game is set up (Money.Init); from then on Update follows it.
	/// </summary>
	public void Init()
	{
		ShowMoney();
	}

	private void ShowMoney()
	{
		int money = backbone.currentGame.money;
		text.text = SS("&$>" + money);
		text.color = money < 0 ? NEGATIVE_COLOR : NORMAL_COLOR;
	}

	private void Update()
	{
		if (backbone.currentGame == null) {
			return;
		}
		ShowMoney();

		if (changeShownUntil > 0f && Time.time >= changeShownUntil) {
			change.gameObject.SetActive(false);
			changeShownUntil = 0f;
		}
	}

	public void ShowChange(int amount)
	{
		change.gameObject.SetActive(true);
		if (amount >= 0) {
			change.text = SS("&+$>" + amount);
		} else {
			change.text = SS("&-$>" + (-amount));
		}
		changeShownUntil = Time.time + CHANGE_TIME;
	}
}
