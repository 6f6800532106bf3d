/// <summary>
/// A loan the bank can offer, read from loans.data. It is offered only while the player's total
/// revenue is at least minimumRevenue and, when maximumRevenue is above zero, at most
/// maximumRevenue. interest is the yearly rate in percent before the game's interest factor.
/// </summary>
public class LoanSpec
{
	public string id;
	public int cash;
	public double interest;
	public int minimumRevenue;
	public int maximumRevenue;
}
