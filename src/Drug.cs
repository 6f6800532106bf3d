using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One item on the factory floor. It carries a DrugData from belt to belt and through machines,
/// and is sold at an export socket. Drugs are pooled: Recycle switches the object off, and
/// DrugManager.GetDrug hands an inactive one out again.
/// </summary>
public class Drug : MonoBehaviour
{
	/// <summary>
	/// Forms are single bits so a port can accept several at once. ALL_FINISHED covers the four
	/// finished forms, and a packed drug shows as BOX.
	/// </summary>
	[Flags]
	public enum Type
	{
		NONE = 0,
		POWDER = 1,
		SOLUTION = 2,
		OIL = 4,
		CRYSTAL = 8,
		GAS = 16,
		AMBER = 32,
		GEM = 64,
		ORE = 128,
		PELLETS = 256,
		RBFLASK = 512,
		SHAVINGS = 1024,
		PILL = 2048,
		CREAM = 4096,
		SACHET = 8192,
		SYRINGE = 16384,
		BOX = 32768,
		ALL_FINISHED = PILL | CREAM | SACHET | SYRINGE,
		ALL_FINISHED_BOX = ALL_FINISHED | BOX,
		ALL = POWDER | SOLUTION | OIL | CRYSTAL | GAS | AMBER | GEM | ORE | PELLETS | RBFLASK | SHAVINGS | ALL_FINISHED_BOX
	}

	/// <summary>
	/// The name is the data-file name of a form and the prefix of its sprites and string codes.
	/// </summary>
	public static Dictionary<Type, string> NAME_FROM_TYPE = new Dictionary<Type, string>() {
		{ Type.NONE, "none" },
		{ Type.POWDER, "powder" },
		{ Type.SOLUTION, "solution" },
		{ Type.OIL, "oil" },
		{ Type.CRYSTAL, "crystal" },
		{ Type.GAS, "gas" },
		{ Type.AMBER, "amber" },
		{ Type.GEM, "gem" },
		{ Type.ORE, "ore" },
		{ Type.PELLETS, "pellets" },
		{ Type.RBFLASK, "rbflask" },
		{ Type.SHAVINGS, "shavings" },
		{ Type.PILL, "pill" },
		{ Type.CREAM, "cream" },
		{ Type.SACHET, "sachet" },
		{ Type.SYRINGE, "syringe" },
		{ Type.BOX, "box" },
		{ Type.ALL_FINISHED, "all_finished" },
		{ Type.ALL_FINISHED_BOX, "all_finished_box" },
		{ Type.ALL, "all" }
	};

	public static Dictionary<string, Type> TYPE_FROM_NAME = CreateTypeFromName();

	/// <summary>
	/// Forms an unfinished drug can take, and so the forms an ingredient can be bought in.
	/// </summary>
	public static Type[] WIP_DRUG_TYPES = new Type[] {
		Type.POWDER, Type.SOLUTION, Type.OIL, Type.CRYSTAL, Type.GAS,
		Type.AMBER, Type.GEM, Type.ORE, Type.PELLETS, Type.RBFLASK, Type.SHAVINGS
	};

	/// <summary>
	/// Seconds a move from one tile to the next takes at game speed 1.
	/// </summary>
	public const float MOVE_TIME = 0.5f;

	private static Dictionary<string, Type> CreateTypeFromName() {
		Dictionary<string, Type> typeFromName = new Dictionary<string, Type>();
		foreach (KeyValuePair<Type, string> pair in NAME_FROM_TYPE) {
			typeFromName[pair.Value] = pair.Key;
		}
		return typeFromName;
	}

	/// <summary>
	/// Set by Backbone.CreateDrug.
	/// </summary>
	public Backbone backbone;

	private DrugData _data;

	private bool moving = false;
	private bool destroyAfterMove = false;
	private float moveProgress;
	private Vector3 moveFrom;
	private Vector3 moveTo;

	private tk2dSprite _baseSprite = null;
	public tk2dSprite baseSprite {
		get {
			if (_baseSprite == null) {
				_baseSprite = transform.Find("Base").GetComponent<tk2dSprite>();
			}
			return _baseSprite;
		}
	}

	private tk2dSprite _colorSprite = null;
	public tk2dSprite colorSprite {
		get {
			if (_colorSprite == null) {
				_colorSprite = transform.Find("Colour").GetComponent<tk2dSprite>();
			}
			return _colorSprite;
		}
	}

	/// <summary>
	/// Setting new data redraws the drug in its form and colour.
	/// </summary>
	public DrugData data {
		get {
			return _data;
		}
		set {
			_data = value;
			UpdateSprites();
		}
	}

	public Effect[] effects {
		get { return data.effects; }
	}

	public int concentration {
		get { return data.concentration; }
	}

	public Type type {
		get { return data.type; }
	}

	public int rawCost {
		get { return data.rawCost; }
	}

	public int processCost {
		get { return data.processCost; }
	}

	/// <summary>
	/// What the player's company gets for selling this drug now, all packed units included.
	/// </summary>
	public int combinedValue {
		get { return data.GetCombinedValue(GameState.PLAYER); }
	}

	/// <summary>
	/// The product name when the player has named one, otherwise the chemical name.
	/// </summary>
	public new string name {
		get { return backbone.store.CalculateNameFromString(effects, concentration, type, data.nPacked); }
	}

	/// <summary>
	/// A packed drug travels as a box whatever its form.
	/// </summary>
	public Type GetDisplayType() {
		if (data.nPacked > 0) {
			return Type.BOX;
		}
		return data.type;
	}

	/// <summary>
	/// Value of one unit of a drug for a company. Each effect adds its market value when it is
	/// active at this concentration (side effects can take value away), the finished form adds its
	/// researched bonus, and the product's brand rating scales the whole. Never below 0.
	/// </summary>
	public static int CalculateCombinedValue(Type type, Effect[] effects, int concentration, string player) {
		Backbone backbone = SingletonPrefab<Backbone>.instance;
		float value = 0f;
		foreach (Effect e in effects) {
			if (e != null) {
				value += backbone.marketSimulator.GetValueFromEffect(e, concentration);
			}
		}

		ResearchData research = backbone.currentGame.companyByPlayer[player].research;
		if (type == Type.PILL) {
			value += research.GetIntValuesById("pillBonus");
		} else if (type == Type.CREAM) {
			value += research.GetIntValuesById("creamBonus");
		} else if (type == Type.SACHET) {
			value += research.GetIntValuesById("sachetBonus");
		} else if (type == Type.SYRINGE) {
			value *= 1f + research.GetFloatValuesById("syringeBonus");
		}

		ProductData product = backbone.currentGame.GetProduct(effects, concentration, type, player);
		if (product != null) {
			value *= product.GetBrandValueFloat();
		}
		return Mathf.Max(0, Mathf.RoundToInt(value));
	}

	/// <summary>
	/// Starts the slide to the next tile in direction (an index of TWMath.adjacents). A move still
	/// under way is finished first, so the drug is always on its tile when a tick starts.
	/// </summary>
	public void Move(int direction) {
		FinishMove();
		Coord step = TWMath.adjacents[direction];
		moveFrom = transform.position;
		moveTo = moveFrom + new Vector3(step.m, 0f, step.n);
		moveProgress = 0f;
		moving = true;
	}

	/// <summary>
	/// Slides off the edge of the line and is recycled when it gets there.
	/// </summary>
	public void MoveAndDestroy(int direction) {
		Move(direction);
		destroyAfterMove = true;
	}

	/// <summary>
	/// Hands the drug back to the pool. Its data is kept until the next user sets new data.
	/// </summary>
	public void Recycle() {
		moving = false;
		destroyAfterMove = false;
		gameObject.SetActive(false);
	}

	private void Update() {
		if (moving) {
			moveProgress += Time.deltaTime * backbone.tickManager.gameSpeed / MOVE_TIME;
			if (moveProgress >= 1f) {
				FinishMove();
			} else {
				transform.position = Vector3.Lerp(moveFrom, moveTo, moveProgress);
			}
		}
	}

	private void FinishMove() {
		if (!moving) {
			return;
		}
		moving = false;
		transform.position = moveTo;
		if (destroyAfterMove) {
			Recycle();
		}
	}

	private void UpdateSprites() {
		string prefix = NAME_FROM_TYPE[GetDisplayType()];
		baseSprite.SetSprite(prefix + "_base_0000");
		colorSprite.SetSprite(prefix + "_colour_0000");
		colorSprite.color = TWMath.CalculateColorFromEffects(data.effects, data.concentration);
	}
}
