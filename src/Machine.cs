using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A production machine. Drugs arriving at its inputs wait there (newInputDrugs) until every
/// input holds one. On the next production phase the machine takes them in (oldInputDrugs), pays
/// its process cost and works for the machine's process time. When the time is up it applies its
/// rules from the spec to the drugs it holds (finalDrugData) and puts the results out on its
/// output tiles (outputDrugs) as they come free; from there they move on like any other drug.
/// </summary>
public class Machine : Equipment
{
	public enum State
	{
		WAITING,
		PROCESSING,
		FINISHED
	}

	/// <summary>
	/// Efficiency is the share of the last this many production phases the machine was working.
	/// </summary>
	private const int HISTORY_LENGTH = 20;

	public State state = State.WAITING;
	public int finishOnTickNumber;
	/// <summary>
	/// One entry per production phase, true when the machine was working.
	/// </summary>
	public List<bool> activeHistory = new List<bool>();
	/// <summary>
	/// For mixers: the second input wins where both have an effect.
	/// </summary>
	public bool inputsSwapped;
	/// <summary>
	/// For swappers: the effect slots exchanged between the two inputs.
	/// </summary>
	public bool[] swapPositions;
	/// <summary>
	/// The setting chosen in the inspector: the concentration for a sequencer, the number of
	/// rotations for a shaker.
	/// </summary>
	public int dropdownValue;

	public List<DrugData> finalDrugData = new List<DrugData>();
	public Dictionary<IOTile, Drug> outputDrugs = new Dictionary<IOTile, Drug>();
	/// <summary>
	/// What each output put out last.
	/// </summary>
	public Dictionary<IOTile, DrugData> oldOutputDrugs = new Dictionary<IOTile, DrugData>();

	private Dictionary<IOTile, Drug> newInputDrugs = new Dictionary<IOTile, Drug>();
	private Dictionary<IOTile, DrugData> oldInputDrugs = new Dictionary<IOTile, DrugData>();
	private List<IOTile> inputTiles = new List<IOTile>();
	private List<IOTile> outputTiles = new List<IOTile>();
	private Color[] inputColors;

	/// <summary>
	/// Percentage of the recent production phases the machine spent working.
	/// </summary>
	public int efficiency
	{
		get
		{
			if (activeHistory.Count == 0)
			{
				return 0;
			}
			int active = 0;
			foreach (bool b in activeHistory)
			{
				if (b)
				{
					active++;
				}
			}
			return Mathf.RoundToInt(100f * active / activeHistory.Count);
		}
	}

	public new void Start()
	{
		base.Start();
		if (state == State.PROCESSING)
		{
			Play(backbone.currentGame.playerResearch.GetMachineAnimationSpeed(equipmentSpec));
		}
		else
		{
			Stop();
		}
	}

	/// <summary>
	/// A sequencer starts on its first concentration and a shaker on one rotation.
	/// </summary>
	public void setTypeAndAngle(EquipmentSpec type, int angle, bool playOnBuild)
	{
		equipmentSpec = type;
		this.angle = angle;
		if (type.processor != null && type.processor.chooseConc != null && type.processor.chooseConc.Length > 0)
		{
			dropdownValue = type.processor.chooseConc[0];
		}
		else if (type.rotator != null)
		{
			dropdownValue = 1;
		}
	}

	/// <summary>
	/// Splits the spec's IO tiles at this angle into inputs and outputs, in spec order. Needs the
	/// spec and angle set first.
	/// </summary>
	public void CacheIOTiles()
	{
		inputTiles.Clear();
		outputTiles.Clear();
		foreach (IOTile t in equipmentSpec.GetIOTilesBuild(this))
		{
			if (t.io == IOTile.IO.INPUT)
			{
				inputTiles.Add(t);
			}
			else if (t.io == IOTile.IO.OUTPUT)
			{
				outputTiles.Add(t);
			}
		}
	}

	public Dictionary<IOTile, Drug> GetNewInputDrugs()
	{
		return newInputDrugs;
	}

	public Dictionary<IOTile, DrugData> GetOldInputDrugs()
	{
		return oldInputDrugs;
	}

	public void SwapInputs()
	{
		inputsSwapped = !inputsSwapped;
	}

	public override bool IsDirectionHard()
	{
		return true;
	}

	/// <summary>
	/// Finishing, putting out and taking in happen in that order, so a machine with its next
	/// inputs waiting starts again in the same phase it finished in.
	/// </summary>
	public void DoProduction()
	{
		try
		{
			if (state == State.PROCESSING && backbone.tickManager.tickNumber >= finishOnTickNumber)
			{
				Produce();
				state = State.FINISHED;
			}

			if (state == State.FINISHED)
			{
				PlaceOutputs();
			}

			if (state == State.WAITING && AllInputsFilled())
			{
				TakeInInputs();
			}

			activeHistory.Add(state == State.PROCESSING);
			while (activeHistory.Count > HISTORY_LENGTH)
			{
				activeHistory.RemoveAt(0);
			}
		}
		catch (System.Exception e)
		{
			Debug.LogWarning("Caught exception: " + e + "\n" + e.StackTrace);
		}
	}

	/// <summary>
	/// Results still waiting go out on outputs freed since the last production phase.
	/// </summary>
	public void DoMovementFirst()
	{
		try
		{
			if (state == State.FINISHED)
			{
				PlaceOutputs();
			}
		}
		catch (System.Exception e)
		{
			Debug.LogWarning("Caught exception: " + e + "\n" + e.StackTrace);
		}
	}

	public void DoMovement()
	{
		try
		{
			foreach (IOTile t in outputTiles)
			{
				if (outputDrugs.ContainsKey(t) && canMove[t] == CanMove.TRUE)
				{
					MoveDrugOn();
					break;
				}
			}
		}
		catch (System.Exception e)
		{
			Debug.LogWarning("Caught exception: " + e + "\n" + e.StackTrace);
		}
	}

	private bool AllInputsFilled()
	{
		if (inputTiles.Count == 0)
		{
			return false;
		}
		foreach (IOTile t in inputTiles)
		{
			if (!newInputDrugs.ContainsKey(t))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The waiting drugs go into the machine: their data is kept and the drugs themselves are
	/// handed back. The player pays the machine's process cost now.
	/// </summary>
	private void TakeInInputs()
	{
		oldInputDrugs.Clear();
		List<Color> startColors = new List<Color>();
		foreach (IOTile t in inputTiles)
		{
			Drug d = newInputDrugs[t];
			oldInputDrugs[t] = d.data;
			startColors.Add(TWMath.CalculateColorFromEffects(d.data.effects, d.data.concentration));
			d.Recycle();
		}
		newInputDrugs.Clear();

		ResearchData research = backbone.currentGame.playerResearch;
		int cost = research.GetMachineProcessCost(equipmentSpec);
		if (cost != 0)
		{
			backbone.money.SubtractMoney(cost, transform.position);
			backbone.currentGame.AddProcessCost(cost);
		}

		finishOnTickNumber = backbone.tickManager.tickNumber + research.GetMachineProcessTicks(equipmentSpec);
		state = State.PROCESSING;

		inputColors = startColors.ToArray();
		if (inputColors.Length > 0)
		{
			TweenColorLayer(inputColors, inputColors);
		}
		Play(research.GetMachineAnimationSpeed(equipmentSpec));
	}

	/// <summary>
	/// Applies the machine's rules to the drugs it holds and queues the results for the outputs.
	/// An incinerator makes nothing. Inputs with take lists give only their listed effect slots to
	/// the one result. A swapper exchanges slots between its two inputs and gives both out; a
	/// mixer combines its two inputs into one; a packer packs all its inputs into one box. Any
	/// other machine processes each input into one result.
	/// </summary>
	private void Produce()
	{
		string player = GameState.PLAYER;
		List<DrugData> inputs = new List<DrugData>();
		List<IOTile> takes = new List<IOTile>();
		foreach (IOTile t in inputTiles)
		{
			DrugData d;
			if (oldInputDrugs.TryGetValue(t, out d) && d != null)
			{
				inputs.Add(d);
				takes.Add(t);
			}
		}
		oldInputDrugs.Clear();
		finalDrugData.Clear();

		if (equipmentSpec.incinerator || inputs.Count == 0)
		{
			// burnt
		}
		else if (takes[0].take != null)
		{
			DrugData result = (DrugData)inputs[0].Clone();
			Effect[] effects = new Effect[result.effects.Length];
			result.rawCost = 0;
			result.processCost = backbone.currentGame.companyByPlayer[player].research.GetMachineProcessCost(equipmentSpec);
			for (int i = 0; i < inputs.Count; i++)
			{
				int[] take = takes[i].take;
				if (take != null)
				{
					foreach (int slot in take)
					{
						effects[slot] = inputs[i].effects[slot];
					}
				}
				result.rawCost += inputs[i].rawCost;
				result.processCost += inputs[i].processCost;
			}
			result.effects = effects;
			result.type = equipmentSpec.outputType;
			finalDrugData.Add(result);
		}
		else if (equipmentSpec.swapper && inputs.Count >= 2)
		{
			if (swapPositions == null)
			{
				swapPositions = new bool[inputs[0].effects.Length];
			}
			equipmentSpec.Swap(inputs[0], inputs[1], swapPositions, player);
			finalDrugData.Add(inputs[0]);
			finalDrugData.Add(inputs[1]);
		}
		else if (equipmentSpec.mixer != null && inputs.Count >= 2)
		{
			DrugData result = inputs[0];
			for (int i = 1; i < inputs.Count; i++)
			{
				equipmentSpec.Mix(result, inputs[i], inputsSwapped, player);
				result.rawCost += inputs[i].rawCost;
			}
			finalDrugData.Add(result);
		}
		else if (equipmentSpec.packer)
		{
			DrugData result = (DrugData)inputs[0].Clone();
			result.nPacked = 0;
			result.rawCost = 0;
			result.processCost = backbone.currentGame.companyByPlayer[player].research.GetMachineProcessCost(equipmentSpec);
			foreach (DrugData d in inputs)
			{
				result.nPacked += Mathf.Max(1, d.nPacked);
				result.rawCost += d.rawCost;
				result.processCost += d.processCost;
			}
			finalDrugData.Add(result);
		}
		else
		{
			int specialValue = 0;
			if (equipmentSpec.rotator != null)
			{
				specialValue = Mathf.Max(1, dropdownValue);
			}
			else if (equipmentSpec.processor != null && equipmentSpec.processor.chooseConc != null)
			{
				specialValue = dropdownValue;
			}
			foreach (DrugData d in inputs)
			{
				equipmentSpec.Process(d, player, specialValue);
				finalDrugData.Add(d);
			}
		}

		// The colour layers turn from the colours of what went in to the colours of what comes out.
		if (inputColors != null && inputColors.Length > 0 && finalDrugData.Count > 0)
		{
			Color[] resultColors = new Color[finalDrugData.Count];
			for (int i = 0; i < resultColors.Length; i++)
			{
				resultColors[i] = TWMath.CalculateColorFromEffects(finalDrugData[i].effects, finalDrugData[i].concentration);
			}
			TweenColorLayer(inputColors, resultColors);
		}
		Stop();
	}

	/// <summary>
	/// Each waiting result goes to the next free output, in spec order. The machine waits for new
	/// inputs once everything is out.
	/// </summary>
	private void PlaceOutputs()
	{
		foreach (IOTile t in outputTiles)
		{
			if (finalDrugData.Count == 0)
			{
				break;
			}
			if (outputDrugs.ContainsKey(t))
			{
				continue;
			}
			DrugData data = finalDrugData[0];
			finalDrugData.RemoveAt(0);
			Drug d = backbone.gameScene.drugManager.GetDrug();
			d.data = data;
			d.transform.position = new Vector3(m + t.m, 0f, n + t.n);
			outputDrugs[t] = d;
			oldOutputDrugs[t] = data;
		}
		if (finalDrugData.Count == 0)
		{
			state = State.WAITING;
		}
	}

	public string GetStatus()
	{
		switch (state)
		{
			case State.PROCESSING:
				if (equipmentSpec.GetProcessingText() != null)
				{
					return SS(equipmentSpec.GetProcessingText());
				}
				return SS("&machineprocessing>");
			case State.FINISHED:
				return SS("&machineblocked>");
			default:
				return SS("&machinewaiting>");
		}
	}

	public static string GetDescText(EquipmentSpec spec)
	{
		return SS("&" + spec.id + ".desc>");
	}

	public override void AddDrug(Drug drug, IOTile inputTile)
	{
		newInputDrugs[inputTile] = drug;
	}

	/// <summary>
	/// An input holding a drug takes nothing more until the machine takes it in; an output is full
	/// while its result waits to move on.
	/// </summary>
	public override Full IsFull(IOTile tile)
	{
		if (tile.io == IOTile.IO.OUTPUT)
		{
			return outputDrugs.ContainsKey(tile) ? Full.HARD_FULL : Full.EMPTY;
		}
		return newInputDrugs.ContainsKey(tile) ? Full.HARD_FULL : Full.EMPTY;
	}

	public override void ClearOutputDrug(IOTile iot)
	{
		outputDrugs.Remove(iot);
	}

	public override Drug GetOutputDrug(IOTile iot)
	{
		Drug d;
		if (iot != null && outputDrugs.TryGetValue(iot, out d))
		{
			return d;
		}
		return null;
	}

	public override void DeleteDrugs()
	{
		foreach (Drug d in newInputDrugs.Values)
		{
			d.Recycle();
		}
		newInputDrugs.Clear();
		foreach (Drug d in outputDrugs.Values)
		{
			d.Recycle();
		}
		outputDrugs.Clear();
		oldInputDrugs.Clear();
		finalDrugData.Clear();
		state = State.WAITING;
		Stop();
	}

	public override void OnRemove()
	{
		base.OnRemove();
		DeleteDrugs();
	}
}
