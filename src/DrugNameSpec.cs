using System.Collections.Generic;

/// <summary>
/// Word lists for product names in one language, read from drugNames-xx.data: name parts for
/// each cure or side effect id, and add-ons appended when a name is already taken.
/// </summary>
public class DrugNameSpec
{
	public EffectNames[] effectNames;
	public string[] addons;

	private Dictionary<string, string[]> namesByEffectId;

	public class EffectNames
	{
		public string id;
		public string[] names;

		public EffectNames() {
		}
	}

	public DrugNameSpec() {
	}

	/// <summary>
	/// Builds the lookup by effect id. Runs once after loading.
	/// </summary>
	public void Init() {
		namesByEffectId = new Dictionary<string, string[]>();
		foreach (EffectNames e in effectNames) {
			namesByEffectId[e.id] = e.names;
		}
	}

	/// <summary>
	/// A random name part for the effect. An effect without a list lends its id, capitalised.
	/// </summary>
	public string GetNameFromEffect(Effect e) {
		string[] names;
		if (namesByEffectId.TryGetValue(e.id, out names)) {
			return TWMath.GetRandomValueFromArray(names);
		}
		return TWMath.GetUppercaseFirst(e.id);
	}

	/// <summary>
	/// A random add-on, with its leading space, for making a taken name unique.
	/// </summary>
	public string GetAddon() {
		return TWMath.GetRandomValueFromArray(addons);
	}
}
