/*
 * Describes a base ingredient product that is demandable like an Effect. It holds up to four
 * effect slots, a concentration and a physical state whose name selects its Drug.Type. Effects
 * enter through AddEffect, which refuses repeats, and the catalyst and family lookups return the
 * first filled slot that has one. Its contraction rate is built lazily from a random sequence
 * seeded by the name, so equal names always give equal rates.
 */
using System;
using UnityEngine;

public class DrugSpec : Demandable
{
	public string name
	{
		get;
		set;
	}
	public int baseValue // The base price of base product.
	{
		get;
		set;
	}
	public int GetBaseValue()
	{
		return baseValue;
	}
	
	/// <summary>
	/// GetAdjustedSensitivity returns this unchanged, so every ingredient shares one sensitivity,
	/// while Effect scales its own by the game's market setting.
	/// </summary>
	private const int INGREDIENT_SENSITIVITY = -1350;
	
	public int ingredientNumber;

	private string _state;
	public string state
	{
		get{
			return _state;
		}
		set{
			// An unrecognized state name keeps the previous type, and matching is exact and
			// case-sensitive, so "Powder" sets no type.
			_state = value;
			if(state.Equals("powder"))
			{
				type = Drug.Type.POWDER;
			}
			else if (state.Equals("crystal"))
			{
				type = Drug.Type.CRYSTAL;
			}
			else if (state.Equals("oil"))
			{
				type = Drug.Type.OIL;
			}
			else if(state.Equals("solution"))
			{
				type = Drug.Type.SOLUTION;
			}
			else if(state.Equals("gas"))
			{
				type = Drug.Type.GAS;
			}
		}
	}
	
	public LocationSpec location;
	public Drug.Type type;
	public int concentration;
	public int projectSize;
	public Effect[] effects = new Effect[4];
	
	public Color color
	{
		get{
		 	// Recomputed on every read from the current slots and concentration, so it reflects
		 	// any later AddEffect.
		 	return TWMath.CalculateColorFromEffects(effects, concentration);
		}
	}
	
	public bool HasEffect(Effect e)
	{
		for(int i = 0; i < effects.Length; i++)
		{
			if (e == effects[i])
			{
				return true;
			}
		}
		return false;
	}
	
	public bool HasCatalyst(int catalyst)
	{
        for(int i = 0; i < effects.Length; i++)
        {
            // Catalyst names are matched as the text "catalyst" followed by the number, so 3
            // matches "catalyst3".
            if (effects[i] != null && effects[i].catalyst != null && effects[i].catalyst == "catalyst"+catalyst)
            {
                return true;
            }
        }
        return false;
	}
	

    public string GetFirstCatalyst()
    {
        for (int i = 0; i < effects.Length; i++)
        {
            if (effects[i] != null && effects[i].catalyst != null)
            {
                return effects[i].catalyst;
            }
        }
        return null;
    }

    public string GetFamily()
    {
        for(int i = 0; i < effects.Length; i++)
        {
            if(effects[i] != null && effects[i].family != null)
            {
                return effects[i].family;
            }
        }
        return null;
    }
	
	public bool AddEffect(Effect e)
	{
		// Compared by reference, so a duplicate means the very same Effect instance already sits
		// in a slot.
		if (HasEffect(e))
		{
			return false; // Can't add the same effect to the same product twice!
		}
		for(int i = 0; i < effects.Length; i++)
		{
            if (effects[i] == null)
            {
                effects[i] = e;
                return true;
            }		
		}
		return false; // All slots are occupied
	}
	
	private ContractionRate _contractionRate;
	public ContractionRate contractionRate
	{
		get{
			if( _contractionRate == null )
			{
				// The global Unity seed is saved and restored around the draws, so seeding by name
				// leaves other random sequences undisturbed.
				int originalSeed = UnityEngine.Random.seed;
				UnityEngine.Random.seed = TWMath.CalculateStringValue(name);
				
				_contractionRate = new ContractionRate();
				_contractionRate.cyclic = new Cyclic();
				_contractionRate.cyclic.mag = UnityEngine.Random.Range(30, 300);
				_contractionRate.cyclic.offset = UnityEngine.Random.Range(0, 365);
				// Integer Range excludes its upper bound, so mag is 30 to 299, offset is 0 to 364,
				// and period is 1 to 5 times mag; mag 100 with a draw of 3 gives period 300.
				_contractionRate.cyclic.period = UnityEngine.Random.Range(1, 6)*_contractionRate.cyclic.mag;
				
				UnityEngine.Random.seed = originalSeed;
			}
			return _contractionRate;
		}
	}
	
	public bool IsDiscovered()
	{
		return SingletonPrefab<Backbone>.instance.currentGame.playerData.research.GetIngredientProgressByNumber(ingredientNumber).IsDiscovered();
	}
	
	public string id
	{
		get{
			return name;
		}
	}
	
	public int GetAdjustedSensitivity()
	{
		return INGREDIENT_SENSITIVITY;
	}

    public bool isDemandable
    {
        get
        {
            return true;
        }
    }


    public int GetUpgradeCost(int level)
    {
        // The cost doubles per level, so level 0 costs 1 and level 3 costs 8.
        return Mathf.RoundToInt(Mathf.Pow(2, level));
    }

    public int cureRate
    {
        get
        {
            return 0;
        }
    }

    public int helpRate
    {
        get
        {
            return -1;
        }
    }
}
