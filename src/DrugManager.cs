using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Hands out Drug objects for the floor. A drug that has been recycled (switched off) is handed out
/// again instead of a new one being made; destroyed ones are dropped from the pool.
/// </summary>
public class DrugManager : MonoBehaviour {

	private List<Drug> pool = new List<Drug>();

	private Backbone backbone {
		get {
			return SingletonPrefab<Backbone>.instance;
		}
	}

	/// <summary>
	/// The drug comes back active, with whatever data it last carried: callers set data and
	/// position themselves.
	/// </summary>
	public Drug GetDrug() {
		// Unity reports destroyed drugs as null, so they fall out here.
		pool.RemoveAll(d => d == null);

		foreach (Drug d in pool) {
			if (!d.gameObject.activeSelf) {
				d.gameObject.SetActive(true);
				return d;
			}
		}

		Drug drug = backbone.CreateDrug();
		pool.Add(drug);
		return drug;
	}
}
