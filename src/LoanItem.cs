using UnityEngine;

/// <summary>
/// One of the three loan slots of the loan dialog. A loan on offer can be taken, which pays its
/// cash at once; a taken loan can be paid back in full, which frees the slot for a new offer.
/// </summary>
public class LoanItem : BigPharmaBase {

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

	private tk2dTextMesh _cash;
	public tk2dTextMesh cash {
		get {
			if (_cash == null) {
				_cash = transform.Find("Cash").GetComponent<tk2dTextMesh>();
			}
			return _cash;
		}
	}

	private tk2dTextMesh _interest;
	public tk2dTextMesh interest {
		get {
			if (_interest == null) {
				_interest = transform.Find("Interest").GetComponent<tk2dTextMesh>();
			}
			return _interest;
		}
	}

	private tk2dUIItem _button;
	public tk2dUIItem button {
		get {
			if (_button == null) {
				_button = transform.Find("Button").GetComponent<tk2dUIItem>();
			}
			return _button;
		}
	}

	private tk2dTextMesh _buttonText;
	public tk2dTextMesh buttonText {
		get {
			if (_buttonText == null) {
				_buttonText = transform.Find("Button/Text").GetComponent<tk2dTextMesh>();
			}
			return _buttonText;
		}
	}

	private int loanNumber;

	private AvailableLoan loan {
		get {
			return backbone.currentGame.availableLoans[loanNumber];
		}
	}

	void Start() {
		button.OnClick += () => {
			if (loan.taken) {
				Repay();
			} else {
				Take();
			}
			UpdateInfo();
		};
	}

	public void SetLoanNumber(int loanNumber) {
		this.loanNumber = loanNumber;
		name = "Loan" + loanNumber;
		title.text = SS("&loannumber>", (loanNumber + 1).ToString());
	}

	private void Take() {
		loan.taken = true;
		backbone.money.AddMoneyGUI(loan.cash);
	}

	/// <summary>
	/// Paying back needs the whole amount in cash. The freed slot is offered a new loan, if one
	/// suits the player's revenue.
	/// </summary>
	private void Repay() {
		if (!backbone.money.IsHaveEnoughMoney(loan.cash)) {
			backbone.notificationBox.SetText(SS("&insufficientfunds>"));
			backbone.soundBox.PlaySound("cannot_afford");
			return;
		}
		backbone.money.SubtractMoneyGUI(loan.cash);
		backbone.currentGame.availableLoans[loanNumber] = null;
		backbone.currentGame.GenerateNewLoan();
	}

	public void UpdateInfo() {
		if (loan == null) {
			cash.text = SS("&noloanavailable>");
			interest.text = string.Empty;
			button.gameObject.SetActive(false);
			return;
		}
		cash.text = SS("&$>" + loan.cash);
		interest.text = SS("&loaninterest>", loan.interest.ToString("0.#"));
		button.gameObject.SetActive(loan.taken || !backbone.currentGame.gameSettings.loansDisabled);
		buttonText.text = loan.taken ? SS("&repayloan>") : SS("&takeloan>");
	}
}
