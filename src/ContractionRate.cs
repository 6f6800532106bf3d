/*
 * Holds the infection, cyclic, start and follow settings that MarketSimulator reads. GetFollow
 * resolves the follow id, or else the followdown id, to an Effect and caches it.
 */
using System;

public class ContractionRate {

	public double[] formula;
	public Cyclic cyclic;
	public string follow;
	public string followdown;
	public string start;

	[NonSerialized] Effect followEffect;

	public ContractionRate() { }

	public Effect GetFollow() {
		if (followEffect == null) {
			if (follow != null) {
				followEffect = Backbone.instance.store.allEffects[follow];
			} else if (followdown != null) {
				followEffect = Backbone.instance.store.allEffects[followdown];
			}
		}
		return followEffect;
	}
}
