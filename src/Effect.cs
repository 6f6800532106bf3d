/*
 * Describes a cure or side effect, told apart by level: zero or above is a cure and negative is a
 * side effect, and only cures count as demandable. Value and sensitivity are scaled by the current
 * game's settings when those exist. A reaction can turn the effect into another one during machine
 * processing, but only after SetReactionEnabled has found it allowed in the current game.
 */
using System;
using UnityEngine;

public class Effect : Demandable
{
    public string id
    {
        get;
        set;
    }

    public string family
    {
        get;
        set;
    }

    public bool cure
    {
        get;
        set;
    }

    public static int[] PROFIT_BY_LEVEL = { 50, 100, 200, 300, 400 };

    public int[] boundary;
    public int baseValue;
    public string catalyst;

    public int level
    {
        get;
        set;
    }

    public ReactionSpec reaction
    {
        get;
        set;
    }

    private string _hash;

    private bool reactionEnabled;
    /// <summary>
    /// Call this before relying on GetReaction. The flag starts false, so until then an effect with
    /// a reaction reports none. An effect without a reaction is always enabled.
    /// </summary>
    public void SetReactionEnabled()
    {
        reactionEnabled = reaction == null || (SingletonPrefab<Backbone>.instance.currentGame.maxCureLevel > level && !SingletonPrefab<Backbone>.instance.currentGame.IsUpgradeMachineDisabled(reaction) && SingletonPrefab<Backbone>.instance.currentGame.IsUpgradeCatalystInGame(reaction));
    }

    public ReactionSpec GetReaction()
    {
        if(reaction == null || !reactionEnabled)
        {
            return null;
        }
        return reaction;
    }

    public int GetBaseValue()
    {
        if (level >= 0 && level < PROFIT_BY_LEVEL.Length && SingletonPrefab<Backbone>.instance.currentGame.gameSettings != null)
        {
            // Cures earn a level bonus: level 2 with a cureMarginBonus of 1.5 adds 200 × 1.5 = 300
            // to baseValue, and negative levels get no bonus.
            return baseValue + (int)(PROFIT_BY_LEVEL[level] * SingletonPrefab<Backbone>.instance.currentGame.gameSettings.cureMarginBonus); // cure bonus
        }
        return baseValue;
    }

    public int sensitivity {
        get;
        set;
    }

    public int GetAdjustedSensitivity()
    {
        if(SingletonPrefab<Backbone>.instance.currentGame.gameSettings != null)
        {
            // A sensitivity of 1000 with a cureMarketSize of 1.25 gives 1250.
            return (int)Math.Round(sensitivity * SingletonPrefab<Backbone>.instance.currentGame.gameSettings.cureMarketSize);
        }

        return sensitivity;
    }
    

    public int helpRate {
        get;
        set;
    }

    
    public int cureRate {
        get;
        set;
    }

    public ContractionRate contractionRate
    {
        get;
        set;
    }
    
    public int colorValue;

    public bool isDemandable
    {
        get
        {
            return level >= 0;
        }
    }

    public string hash
    {
        get
        {
            if(_hash == null)
            {
                // The hash is computed once and cached, so later changes to id don't change it.
                _hash = TWMath.GenerateMD5Hash(id, 10);
            }
            return _hash;
        }
    }

    public void Init(StringSafe ss)
    {
        if(reaction != null)
        {
            reaction.Init(ss);
        }
        colorValue = TWMath.CalculateColorValue(this);
    }

    public bool IsInRegion(int conc)
    {
        if (conc == -1) return true; // Collided effects can happen anywhere
        // Both bounds are inclusive, so boundary [5, 10] accepts 5 and 10.
        return (conc <= boundary[1] && conc >= boundary[0]) || conc == -1;
    }

    public int GetUpperBoundary()
    {
        return boundary[1];
    }

    public int GetLowerBoundary()
    {
        return boundary[0];
    }

    public bool UpgradeNeedsCatalyst()
    {
        if (GetReaction() != null && GetReaction().upgrade.combine != null)
        {
            return true;
        }
        return false;
    }
	
	public float CalculateStrength(int concentration, Drug.Type type, string player)
	{
		// Proximity is the distance from the concentration the game records as strongest for this
		// effect. A collided concentration keeps proximity at 0, which gives full strength.
		float proximity = 0;
		if(concentration != -1)
		{
		
			int got = SingletonPrefab<Backbone>.instance.currentGame.maxStrengthConc[this];
			proximity = Mathf.Abs(got-concentration);
		

		}
		
		float strengthPercent;
		if(level >= 0) // Cure
		{
			// Strength halves at proximity 3 for cures (3/6) but only at 8 for side effects, so
			// side effects fade more slowly with distance.
			strengthPercent = 1-(proximity/(proximity+3f));

		}
		else // Side Effect
		{
			strengthPercent = 1-(proximity/(proximity+8f));

		}
		
		// Cream weakens side effects and cures by the player's researched fractions. Syringes
		// raise strength instead, so an increase of 0.2 turns 0.5 into 0.6.
		if(type == Drug.Type.CREAM)
		{
			if(level < 0)
			{
				return strengthPercent*(1-SingletonPrefab<Backbone>.instance.currentGame.companyByPlayer[player].research.GetFloatValuesById("creamSideEffectReduction"));
			}
			else
			{
				return strengthPercent*(1-SingletonPrefab<Backbone>.instance.currentGame.companyByPlayer[player].research.GetFloatValuesById("creamCureReduction"));
			}
		}
		else if(type == Drug.Type.SYRINGE)
		{
			return strengthPercent*(1 + SingletonPrefab<Backbone>.instance.currentGame.companyByPlayer[player].research.GetFloatValuesById("syringeStrengthIncrease") );
		}
		
		return strengthPercent;
	}
}
