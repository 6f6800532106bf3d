/*
 * Describes a market event that changes demand for the listed cures, rising over a ramp at its
 * start and falling back over a ramp before it ends. Per-cure duration and ramp override the event
 * defaults when positive.
 */
using System.Collections.Generic;

using UnityEngine;

public class EventSpec {

    private const int DEMAND_CHAGE_PRECISION = 100;

    public string id;

    public CureDemand[] cureDemandChanges;

    public int duration;
    public int ramp = 100;
    public int delay = 50;

    public bool IsValid()
    {

        foreach (CureDemand d in cureDemandChanges)
        {
            // The event applies if at least one listed cure is visible in the current game, with
            // whether its change is positive passed along.
            if(SingletonPrefab<Backbone>.instance.currentGame.IsCureVisible(SingletonPrefab<Backbone>.instance.store.allEffects[d.cureId], d.change > 0))
            {
                return true;
            }
        }
        return false;
    }

    public bool IsAffectsEffect(string id)
    {
        if (cureDemandChanges != null)
        {
            foreach (CureDemand c in cureDemandChanges)
            {
                if (c.cureId == id)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public int GetEventChance(Demandable d, int time)
    {
        int eventDuration;
        int eventRamp;
        foreach (CureDemand c in cureDemandChanges)
        {
            if (c.cureId == d.id)
            {
                if (c.duration > 0)
                {
                    eventDuration = c.duration;
                }
                else
                {
                    eventDuration = duration;
                }
                if (c.ramp > 0)
                {
                    eventRamp = c.ramp;
                }
                else
                {
                    eventRamp = ramp;
                }
                // Integer division gives the per-step change, so change 2 with sensitivity -1350
                // and ramp 100 gives -27. That amount applies while time is below the ramp, its
                // negation applies in the last ramp steps before duration, and nothing applies
                // between; a duration of 0 never ramps down.
                int change = (c.change * d.GetAdjustedSensitivity()) / eventRamp;
                if (time < eventRamp)
                {
                    return change;
                }
                else if (eventDuration > 0 && time > eventDuration - eventRamp)
                {
                    return -change;
                }
                else
                {
                    return 0;
                }
            }
        }
        // Demandables not listed get no change.
        Debug.LogWarning("Warning: Asking for demand change on a demandable that is not contained within event.");
        return 0;
    }

    public bool IsConcerningPlayerProduct()
    {

        List<ProductData> allProducts = SingletonPrefab<Backbone>.instance.currentGame.GetProductsByPlayerAboveLevel(0);
        Effect e;
        foreach (ProductData productData in allProducts)
        {
            // Only products above level 0 with sales this month count, and only if they contain an
            // active effect from this event.
            if (productData.GetMonthSales() > 0)
            {
                foreach (CureDemand c in cureDemandChanges)
                {
                    e = SingletonPrefab<Backbone>.instance.store.allEffects[c.cureId];
                    if (productData.ContainsActiveEffect(e))
                    {
                        return true;
                    }

                }
            }
        }

        return false;
    }

    public class CureDemand
    {

		public string cureId;
		public int change;
        public int duration;
        public int ramp;
    }
	
}
