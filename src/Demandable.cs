/// <summary>
/// Anything the market keeps a demand history for: a cure or side effect (Effect) or an
/// ingredient (DrugSpec). Its id keys the history in saves.
/// </summary>
public interface Demandable
{
	string id { get; }

	/// <summary>
	/// Scale of the demand numbers: demand is stored as sensitivity times the demand factor.
	/// </summary>
	int GetAdjustedSensitivity();

	/// <summary>
	/// Price at demand 1.
	/// </summary>
	int GetBaseValue();

	/// <summary>
	/// How demand moves over time on its own; may be null.
	/// </summary>
	ContractionRate contractionRate { get; }
}
