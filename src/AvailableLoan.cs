/// <summary>
/// A loan on offer to the player, or taken. It is saved with the game, so it keeps the spec id
/// and its own amount and rate rather than the spec itself. A starting loan has no spec.
/// </summary>
public class AvailableLoan
{
	/// <summary>
	/// Yearly rate in percent of a custom game's starting loan at interest factor 1.
	/// </summary>
	private const double STARTING_LOAN_INTEREST = 10;
	/// <summary>
	/// Periods are calendar months (TickManager.GetPeriodNumber).
	/// </summary>
	private const int PERIODS_PER_YEAR = 12;

	public string id;
	public int cash;
	public double interest;
	public bool taken;

	public AvailableLoan() {
	}

	/// <summary>
	/// The rate is the spec's rate times the game's interest factor.
	/// </summary>
	public AvailableLoan(LoanSpec spec) {
		id = spec.id;
		cash = spec.cash;
		interest = spec.interest * SingletonPrefab<Backbone>.instance.currentGame.gameSettings.loanInterestFactor;
		taken = false;
	}

	/// <summary>
	/// The loan a custom game starts with. The player already holds it.
	/// </summary>
	public static AvailableLoan GenerateStartingLoan(double loanInterestFactor, int cash) {
		AvailableLoan loan = new AvailableLoan();
		loan.cash = cash;
		loan.interest = STARTING_LOAN_INTEREST * loanInterestFactor;
		loan.taken = true;
		return loan;
	}

	/// <summary>
	/// Interest charged each period while the loan is taken: the yearly rate spread over the
	/// periods of a year. 25000 at 5% a year gives 104 a period.
	/// </summary>
	public int GetInterestPerPeriod() {
		return (int)System.Math.Round(cash * interest / 100 / PERIODS_PER_YEAR);
	}

	/// <summary>
	/// Null for a starting loan or a spec no longer in loans.data.
	/// </summary>
	public LoanSpec GetSpec() {
		LoanSpec spec = null;
		if (id != null) {
			SingletonPrefab<Backbone>.instance.store.loansById.TryGetValue(id, out spec);
		}
		return spec;
	}
}
