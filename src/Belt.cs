using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A conveyor tile. A straight or corner belt joins two sides of its tile and has no direction of
/// its own: CalculateDirection works it out from what is built next to it (an output facing a side
/// makes that side the input) and hands the result on to the belts that follow. The direction is
/// a state of the spec's reversible IO: state 0 joins nothing, the other states are the ways
/// round the belt can run.
///
/// A belt carries one drug at a time, one tile per tick. inputDrug is the drug that arrived on
/// the last movement; at the start of the next movement it becomes outputDrug if the way ahead is
/// open, and is handed to the next piece in the same movement.
/// </summary>
public class Belt : Equipment, IDisconnectable, IStateIO
{
	private const string FORWARD_ANIM = "f";
	private const string BACKWARD_ANIM = "b";

	/// <summary>
	/// Paint colours by colour number. 0 is an unpainted belt.
	/// </summary>
	private static Color[] PAINT_COLORS = new Color[]
	{
		Color.white,
		new Color(0.9f, 0.3f, 0.3f, 1f),
		new Color(0.95f, 0.6f, 0.2f, 1f),
		new Color(0.95f, 0.85f, 0.3f, 1f),
		new Color(0.4f, 0.8f, 0.4f, 1f),
		new Color(0.3f, 0.75f, 0.85f, 1f),
		new Color(0.35f, 0.45f, 0.9f, 1f),
		new Color(0.65f, 0.4f, 0.85f, 1f),
		new Color(0.9f, 0.5f, 0.75f, 1f)
	};

	public Drug inputDrug;
	/// <summary>
	/// The input drug as it was at the end of the last movement, so a newly arrived drug can be
	/// told from one that is waiting.
	/// </summary>
	public Drug oldInputDrug;
	public Drug outputDrug;
	public int cNumber;
	/// <summary>
	/// True while drugs move over this belt; the belt's animation runs only then.
	/// </summary>
	public bool moving;

	private int state;
	private bool animating;

	private List<Coord> _adjacentCoords;
	private List<int> _adjacentDirections;

	/// <summary>
	/// The cells beyond each side of the belt, in the order of the spec's IO tiles.
	/// </summary>
	public List<Coord> adjacentCoords
	{
		get
		{
			if (_adjacentCoords == null)
			{
				GetConnectionCoordsOut(out _adjacentCoords, out _adjacentDirections);
			}
			return _adjacentCoords;
		}
	}

	/// <summary>
	/// The direction each side faces, index-aligned with adjacentCoords.
	/// </summary>
	public List<int> adjacentDirections
	{
		get
		{
			if (_adjacentDirections == null)
			{
				GetConnectionCoordsOut(out _adjacentCoords, out _adjacentDirections);
			}
			return _adjacentDirections;
		}
	}

	public new void Start()
	{
		base.Start();
		ShowPaintColor();
		CalculateDirection(null);
		AlignAnimationWithDirection();
	}

	public void setTypeAndAngle(EquipmentSpec type, int angle, bool playOnBuild)
	{
		equipmentSpec = type;
		this.angle = angle;
	}

	public static Color GetPaintColorByNumber(int colorNumber)
	{
		return PAINT_COLORS[colorNumber % PAINT_COLORS.Length];
	}

	public virtual void Paint(int colorNumber)
	{
		cNumber = colorNumber + 1;
		ShowPaintColor();
	}

	/// <summary>
	/// Tints the colour layers with the belt's paint.
	/// </summary>
	private void ShowPaintColor()
	{
		Color c = GetPaintColorByNumber(cNumber);
		foreach (EquipmentLayer layer in equipmentLayers)
		{
			if (layer.layerInfo.color)
			{
				layer.SetColor(c);
			}
		}
	}

	public int GetState()
	{
		return state;
	}

	public override bool IsDirectionHard()
	{
		return false;
	}

	public bool IsDisconnectable()
	{
		return true;
	}

	public Drug GetInputDrug()
	{
		return inputDrug;
	}

	/// <summary>
	/// Nothing to prepare on a plain belt; junctions choose their active sides here.
	/// </summary>
	public virtual void DoPreMovement()
	{
	}

	/// <summary>
	/// The waiting drug becomes the output when any output of this belt can move this tick.
	/// </summary>
	public virtual void DoMovementFirst()
	{
		if (inputDrug != null && AtLeastOneCanMove())
		{
			if (outputDrug != null)
			{
				Debug.LogWarning("Warning: Haven't moved old output drug from belt yet at " + Print());
				outputDrug.Recycle();
			}
			outputDrug = inputDrug;
			inputDrug = null;
		}
	}

	public virtual void DoMovement()
	{
		moving = false;
		if (outputDrug != null)
		{
			MoveDrugOn();
			moving = true;
		}
	}

	/// <summary>
	/// Runs after every piece has moved: a drug that just arrived also counts as movement. The
	/// animation is started or paused when that changes.
	/// </summary>
	public virtual void DoMovementLast()
	{
		if (inputDrug != null && inputDrug != oldInputDrug)
		{
			moving = true;
		}
		oldInputDrug = inputDrug;

		if (moving != animating)
		{
			animating = moving;
			if (moving)
			{
				Play(backbone.tickManager.gameSpeed);
			}
			else
			{
				Pause();
			}
		}
	}

	/// <summary>
	/// Shows the belt running the way of its state.
	/// </summary>
	public virtual void AlignAnimationWithDirection()
	{
		SetAnimation(state == 2 ? BACKWARD_ANIM : FORWARD_ANIM, animating);
	}

	/// <summary>
	/// Starts a new pass, or returns true when this belt has been visited in this pass already.
	/// </summary>
	public bool LoopCheck(ref HashSet<Belt> loopCheck)
	{
		if (loopCheck == null)
		{
			loopCheck = new HashSet<Belt>();
		}
		if (loopCheck.Contains(this))
		{
			return true;
		}
		loopCheck.Add(this);
		return false;
	}

	public void CalculateDirection()
	{
		CalculateDirection(null);
	}

	/// <summary>
	/// Each side facing a neighbour's input or output asks for the opposite role; sides facing a
	/// piece with a hard direction (machines, sockets) count three times as much as belts. The
	/// state that agrees best is taken; when none agrees with anything the belt keeps its state. A
	/// change is handed on to the neighbouring belts, and a socket that this belt now outputs into
	/// and that is doing nothing becomes an export.
	/// </summary>
	public virtual void CalculateDirection(HashSet<Belt> loopCheck)
	{
		if (LoopCheck(ref loopCheck))
		{
			return;
		}

		int sides = adjacentCoords.Count;
		IOTile.IO[] wanted = new IOTile.IO[sides];
		int[] weight = new int[sides];
		for (int d = 0; d < sides; d++)
		{
			wanted[d] = IOTile.IO.DONT_CARE;
			Equipment e = backbone.grid.equipment[adjacentCoords[d]];
			if (e != null)
			{
				IOTile io = e.GetInputOutputAtCoordBuild(adjacentCoords[d], (adjacentDirections[d] + 2) % 4);
				if (io != null && io.io != IOTile.IO.DONT_CARE)
				{
					wanted[d] = io.io == IOTile.IO.OUTPUT ? IOTile.IO.INPUT : IOTile.IO.OUTPUT;
					weight[d] = e.IsDirectionHard() ? 3 : 1;
				}
			}
		}

		int oldState = state;
		int bestState = state;
		int bestScore = 0;
		int nStates = equipmentSpec.stateIO.states.Length;
		for (int s = 1; s < nStates; s++)
		{
			List<IOTile> tiles = GetIOTilesForState(s);
			int score = 0;
			for (int d = 0; d < sides; d++)
			{
				if (wanted[d] != IOTile.IO.DONT_CARE)
				{
					score += tiles[d].io == wanted[d] ? weight[d] : -weight[d];
				}
			}
			if (score > bestScore)
			{
				bestScore = score;
				bestState = s;
			}
		}
		state = bestState;

		if (state != oldState)
		{
			AlignAnimationWithDirection();
		}

		List<IOTile> myTiles = equipmentSpec.GetIOTilesBuild(this);
		for (int d = 0; d < sides; d++)
		{
			Equipment e = backbone.grid.equipment[adjacentCoords[d]];
			if (e == null)
			{
				continue;
			}
			if (e.IsOfTypeOrSubtype(typeof(Belt)))
			{
				Belt b = (Belt)e;
				if (state != oldState && !loopCheck.Contains(b))
				{
					b.CalculateDirection(loopCheck);
				}
			}
			else if (e.IsOfTypeOrSubtype(typeof(Socket)) && myTiles[d].io == IOTile.IO.OUTPUT)
			{
				Socket socket = (Socket)e;
				if (socket.state == Socket.State.NONE
				    && e.GetInputOutputAtCoordBuild(adjacentCoords[d], (adjacentDirections[d] + 2) % 4) != null)
				{
					socket.SetExport();
				}
			}
		}
	}

	/// <summary>
	/// The neighbour on side d is gone. The belt loses its direction and tells the belts it fed or
	/// was fed by; if a piece with a hard direction is still attached, the belt works its direction
	/// out again from that.
	/// </summary>
	public virtual void DisconnectedFrom(int d)
	{
		if (state == 0)
		{
			return;
		}
		state = 0;

		bool startIndependent = false;
		for (int i = 0; i < adjacentCoords.Count; i++)
		{
			if (adjacentDirections[i] == d)
			{
				continue;
			}
			Equipment e = backbone.grid.equipment[adjacentCoords[i]];
			if (e == null)
			{
				continue;
			}
			int reversed = (adjacentDirections[i] + 2) % 4;
			if (e.GetInputOutputAtCoordBuild(adjacentCoords[i], reversed) == null)
			{
				continue;
			}
			IDisconnectable dc = e as IDisconnectable;
			if (e.IsDirectionHard() || dc == null)
			{
				startIndependent = true;
			}
			else
			{
				dc.DisconnectedFrom(reversed);
			}
		}

		if (startIndependent)
		{
			CalculateDirection(null);
		}
		AlignAnimationWithDirection();
	}

	private List<IOTile> GetIOTilesForState(int s)
	{
		int current = state;
		state = s;
		List<IOTile> tiles = equipmentSpec.GetIOTilesBuild(this);
		state = current;
		return tiles;
	}

	public override void AddDrug(Drug drug, IOTile inputTile)
	{
		if (inputDrug != null)
		{
			Debug.LogWarning("Warning: Belt already holds a drug at " + Print());
			inputDrug.Recycle();
		}
		inputDrug = drug;
	}

	/// <summary>
	/// A belt with a drug on it takes another only when its own drug moves on.
	/// </summary>
	public override Full IsFull(IOTile tile)
	{
		if (inputDrug != null)
		{
			return Full.SOFT_FULL;
		}
		return Full.EMPTY;
	}

	public override void ClearOutputDrug(IOTile iot)
	{
		outputDrug = null;
	}

	public override Drug GetOutputDrug(IOTile iot)
	{
		return outputDrug;
	}

	public override void DeleteDrugs()
	{
		if (inputDrug != null)
		{
			inputDrug.Recycle();
			inputDrug = null;
		}
		if (outputDrug != null)
		{
			outputDrug.Recycle();
			outputDrug = null;
		}
		oldInputDrug = null;
	}

	public override void OnRemove()
	{
		base.OnRemove();
		DeleteDrugs();
	}
}
