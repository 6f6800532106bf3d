/*
 * Runs a belt junction tile that takes the direction of each side from its neighbours and then
 * passes drugs through one chosen side at a time. CalculateDirection fills buildIOS from adjacent
 * equipment and settles undecided sides by the three- or four-side rules. UpdateType then
 * classifies the tile as splitter, merger, crossover or none, and UpdateMoveIOS picks the active
 * input and output. The movement overrides rotate that choice round-robin and swap in another side
 * when the chosen neighbour has nothing to give or cannot accept. DisconnectedFrom clears
 * directions and passes the change on to neighbours.
 */
using UnityEngine;
using System.Collections.Generic;

public class TBelt : Belt
{
	public enum Type
	{
		NONE,
		SPLITTER,
		MERGER,
		CROSSOVER
	}
	
	/// <summary>
	/// Direction of each side as fixed by the neighbours, indexed like adjacentCoords and
	/// adjacentDirections; DONT_CARE means undecided.
	/// </summary>
	public IOTile.IO[] buildIOS;
	/// <summary>
	/// Per-side directions for the current step, with at most one INPUT and one OUTPUT, rebuilt by
	/// UpdateMoveIOS and overridden by the fallback choices.
	/// </summary>
	public IOTile.IO[] moveIOS;
	/// <summary>
	/// Side indices whose buildIOS is INPUT, in side order unless a crossover reverses them;
	/// nextInput and lastInput index this list, not sides, and the same holds for outputs.
	/// </summary>
	private List<int> inputDirections = new List<int>();
	private List<int> outputDirections = new List<int>();
	public Type type;
    private bool[] validInput;
	private Drug oldDrug;
	/// <summary>
	/// Set when a fallback side is chosen, which stops the round-robin index from advancing this
	/// step; cleared at the end of DoMovementLast.
	/// </summary>
	public bool cannotToggle;
	public bool toggleThisTurn;
	public int nextOutput;
	/// <summary>
	/// List index of the side last taken as a fallback, so a three-way choice can alternate between
	/// the two other sides.
	/// </summary>
	public int lastOutput;
	public int nextInput;
	public int lastInput;
	
	void Start ()
	{
		UpdateType();
		base.Start();
		if (equipmentSpec == BigPharmaBase.backbone.store.cBeltEquipmentSpec)
		{
			SetAnimation(null, "belt_crossroad_s_<a>", true);
			SetAnimation(null, "belt_crossroad_a_<a>", true);
		}
		else
		{
			SetAnimation(null, "belt_junction_s_<a>", true);
			SetAnimation(null, "belt_junction_a_<a>", true);
		}
		PlayAnimations(buildIOS, true, true); //play animations, set "don't care" InputOutput too, and pause.

		Color cColor = GetPaintColorByNumber(cNumber);
		SetColorOfLayer("_b_", cColor, true);
		SetColorOfLayer("_c_", cColor, true);
		SetColorOfLayer("_d_", cColor, true);
		SetColorOfLayer("_e_", cColor, true);
	}
	
	public override void DoPreMovement()
	{
		// Runs for a merger, or for a crossover with more than one input, and picks which input is
		// read this step.
		if (type == Type.MERGER || type == Type.CROSSOVER && inputDirections.Count > 1)
		{
			// An entry stays false when there is no neighbour or no facing IO tile; for an input
			// on direction 1, the neighbour is asked about its side (1 + 2) % 4 = 3.
			validInput = new bool[inputDirections.Count];
			for (int i = 0; i < inputDirections.Count; i++)
			{
				Coord adjacentCoord = adjacentCoords[inputDirections[i]];
				Equipment equipment = BigPharmaBase.backbone.grid.equipment[adjacentCoord];
				if (equipment != null)
				{
					IOTile adjacentIO = equipment.GetInputOutputAtCoordBuild(adjacentCoord, (adjacentDirections[inputDirections[i]] + 2) % 4);
					if (adjacentIO != null) 
					{
						Equipment.Full equipmentFull = equipment.IsFull(adjacentIO);
						// An input is ready when the neighbour's facing tile is not EMPTY, or when
						// the neighbour is a Socket with a drugSpec set.
						validInput[i] = equipmentFull != Equipment.Full.EMPTY || equipment.GetType() == typeof(Socket) && ((Socket)equipment).drugSpec != null;
					}
				}
			}
			
			if (!validInput[nextInput])
			{
				// With two inputs the other one is used without checking it, and lastInput is left
				// unchanged.
				if (validInput.Length == 2)
				{
					moveIOS[inputDirections[nextInput]] = IOTile.IO.DONT_CARE;
					moveIOS[inputDirections[(nextInput + 1) % inputDirections.Count]] = IOTile.IO.INPUT;
				}
				else
				{
					// With three inputs on sides 0, 1 and 3, nextInput 0 empty and lastInput 0,
					// side 1 is tried first and, if ready, lastInput becomes 1. If side 0 is still
					// empty on the next step, side 3 is tried first.
					if (lastInput == (nextInput + 1) % inputDirections.Count) //which path was last taken override while waiting?
					{
						if (validInput[(nextInput + 2) % inputDirections.Count]) //third input
						{
							moveIOS[inputDirections[(nextInput % inputDirections.Count)]] = IOTile.IO.DONT_CARE;
							moveIOS[inputDirections[(nextInput + 1) % inputDirections.Count]] = IOTile.IO.DONT_CARE;
							moveIOS[inputDirections[(nextInput + 2) % inputDirections.Count]] = IOTile.IO.INPUT;
							lastInput = (nextInput + 2) % inputDirections.Count;
						}
						else if (validInput[(nextInput + 1) % inputDirections.Count]) //second input
						{
							moveIOS[inputDirections[(nextInput % inputDirections.Count)]] = IOTile.IO.DONT_CARE;
							moveIOS[inputDirections[(nextInput + 1) % inputDirections.Count]] = IOTile.IO.INPUT;
							moveIOS[inputDirections[(nextInput + 2) % inputDirections.Count]] = IOTile.IO.DONT_CARE;
							lastInput = (nextInput + 1) % inputDirections.Count;
						}
					}
					else
					{
						if (validInput[(nextInput + 1) % inputDirections.Count]) //next input
						{
							moveIOS[inputDirections[(nextInput % inputDirections.Count)]] = IOTile.IO.DONT_CARE;
							moveIOS[inputDirections[(nextInput + 1) % inputDirections.Count]] = IOTile.IO.INPUT;
							moveIOS[inputDirections[(nextInput + 2) % inputDirections.Count]] = IOTile.IO.DONT_CARE;
							lastInput = (nextInput + 1) % inputDirections.Count;
						}
						else if (validInput[(nextInput + 2) % inputDirections.Count]) //third input
						{
							moveIOS[inputDirections[(nextInput % inputDirections.Count)]] = IOTile.IO.DONT_CARE;
							moveIOS[inputDirections[(nextInput + 1) % inputDirections.Count]] = IOTile.IO.DONT_CARE;
							moveIOS[inputDirections[(nextInput + 2) % inputDirections.Count]] = IOTile.IO.INPUT;
							lastInput = (nextInput + 2) % inputDirections.Count;
						}
					}
				}
				// Set even when no other input is ready; moveIOS then keeps its current input.
				cannotToggle = true;
			}
		}
	}
	
	public override void DoMovementFirst()
	{
		try
		{
			// Same fallback scheme as DoPreMovement, applied to a splitter's outputs, where an
			// output is usable when the neighbour can accept on its facing side.
			if (type == Type.SPLITTER)
			{
			    bool[] validOutput = new bool[outputDirections.Count];
			    for (int i = 0; i < outputDirections.Count; i++)
				{
			        Coord adjacentCoord = adjacentCoords[outputDirections[i]];
			        Equipment equipment = BigPharmaBase.backbone.grid.equipment[adjacentCoord];
			        if (equipment != null) 
					{
			            validOutput[i] = equipment.CanAcceptAt(adjacentCoord, (adjacentDirections[outputDirections[i]] + 2) % 4);
			        }
			    }
			    if (!validOutput[nextOutput]) 
				{
			        if (validOutput.Length == 2) 
					{
			            moveIOS[outputDirections[nextOutput]] = IOTile.IO.DONT_CARE;
			            moveIOS[outputDirections[(nextOutput + 1) % outputDirections.Count]] = IOTile.IO.OUTPUT;
			        } 
					else 
					{
			            if (lastOutput == (nextOutput + 1) % outputDirections.Count) 
						{
			                if (validOutput[(nextOutput + 2) % outputDirections.Count]) 
							{
			                    moveIOS[outputDirections[nextOutput % outputDirections.Count]] = IOTile.IO.DONT_CARE;
			                    moveIOS[outputDirections[(nextOutput + 1) % outputDirections.Count]] = IOTile.IO.DONT_CARE;
			                    moveIOS[outputDirections[(nextOutput + 2) % outputDirections.Count]] = IOTile.IO.OUTPUT;
			                    lastOutput = (nextOutput + 2) % outputDirections.Count;
			                } 
							else if (validOutput[(nextOutput + 1) % outputDirections.Count]) 
							{
			                    moveIOS[outputDirections[nextOutput % outputDirections.Count]] = IOTile.IO.DONT_CARE;
			                    moveIOS[outputDirections[(nextOutput + 1) % outputDirections.Count]] = IOTile.IO.OUTPUT;
			                    moveIOS[outputDirections[(nextOutput + 2) % outputDirections.Count]] = IOTile.IO.DONT_CARE;
			                    lastOutput = (nextOutput + 1) % outputDirections.Count;
			                }
			            } 
						else 
						{
			                if (validOutput[(nextOutput + 1) % outputDirections.Count]) 
							{
			                    moveIOS[outputDirections[nextOutput % outputDirections.Count]] = IOTile.IO.DONT_CARE;
			                    moveIOS[outputDirections[(nextOutput + 1) % outputDirections.Count]] = IOTile.IO.OUTPUT;
			                    moveIOS[outputDirections[(nextOutput + 2) % outputDirections.Count]] = IOTile.IO.DONT_CARE;
			                    lastOutput = (nextOutput + 1) % outputDirections.Count;
			                } 
							else if (validOutput[(nextOutput + 2) % outputDirections.Count]) 
							{
			                    moveIOS[outputDirections[nextOutput % outputDirections.Count]] = IOTile.IO.DONT_CARE;
			                    moveIOS[outputDirections[(nextOutput + 1) % outputDirections.Count]] = IOTile.IO.DONT_CARE;
			                    moveIOS[outputDirections[(nextOutput + 2) % outputDirections.Count]] = IOTile.IO.OUTPUT;
			                    lastOutput = (nextOutput + 2) % outputDirections.Count;
			                }
						}
					}
			        cannotToggle = true;
				}
			}
			base.DoMovementFirst();
		}
		catch (System.Exception e)
		{
			// The exception is logged as a warning and not rethrown.
			Debug.LogWarning("Caught exception: " + e.ToString() + "\n" + e.StackTrace);
		}
	}
	
	public override void DoMovement() 
	{
		try 
		{
			toggleThisTurn = false;
			// A splitter holding a drug in its output before the base move counts as sending one
			// this step.
			if (type == Type.SPLITTER && outputDrug != null)
			{
				toggleThisTurn = true;
			}
			base.DoMovement();
			// With two outputs, nextOutput 1 wraps to 0; the index does not advance in a step
			// where a fallback was used.
			if (type == Type.SPLITTER && toggleThisTurn && !cannotToggle) 
			{
			    nextOutput = (nextOutput + 1) % outputDirections.Count;
			}
		}
		catch (System.Exception e)
		{
			Debug.LogWarning("Caught exception: " + e.ToString() + "\n" + e.StackTrace);
		}
	}

	public override void DoMovementLast() 
	{
		try
		{
			base.DoMovementLast();
			if (type == Type.MERGER || type == Type.CROSSOVER)
			{
				// The input drug is compared by reference with the last one seen, so each new drug
				// advances the input once.
				if (inputDrug != null && inputDrug != oldDrug)
				{
				    if (!cannotToggle)
					{
				        nextInput = (nextInput + 1) % inputDirections.Count;
				        if (type == Type.CROSSOVER)
						{
				            // A crossover keeps its output index equal to its input index, pairing
				            // input list entries with output list entries by position.
				            nextOutput = nextInput;
				        }
				    }
				    oldDrug = inputDrug;
				}
			}
			if (moving)
			{
				PlayAnimations(moveIOS, false, false);        //only plays animations that changed to output from input or vice-versa
			}
			// Fallback choices last one step, because moveIOS is rebuilt here from nextInput and
			// nextOutput.
			cannotToggle = false;
			UpdateMoveIOS();
		}
		catch (System.Exception e)
		{
			Debug.LogWarning("Caught exception: " + e.ToString() + "\n" + e.StackTrace);
		}
	}
	
	/// <summary>
	/// Sizes both arrays to the side count and marks every side undecided; Start,
	/// CalculateDirection and UpdateType all index buildIOS.
	/// </summary>
	public void Init()
	{
		buildIOS = null;
		moveIOS = null;
		buildIOS = new IOTile.IO[adjacentDirections.Count];
		moveIOS = new IOTile.IO[adjacentDirections.Count];
		for (int i = 0; i < buildIOS.Length; i++)
		{
			buildIOS[i] = IOTile.IO.DONT_CARE;
		}
	}
	
	/// <summary>
	/// Left empty because PlayAnimations sets the animation of each side.
	/// </summary>
	public override void AlignAnimationWithDirection() {}
	
	public override void CalculateDirection(HashSet<Belt> loopCheck)
	{
		// LoopCheck receives the set of belts already visited; when it reports true nothing is
		// recalculated, which ends the back-and-forth through CheckAdjacentCoord.
		if (LoopCheck(ref loopCheck))
		{
			return;
		}
		bool update = false;
		IOTile[] adjacentIOTiles = new IOTile[buildIOS.Length];
		Equipment equipment;
		bool[] hardDirection = new bool[buildIOS.Length];
		for (int d = 0; d < adjacentCoords.Count; d++) //get adjacent IO
		{
			equipment = BigPharmaBase.backbone.grid.equipment[adjacentCoords[d]];
			if (equipment != null)
			{
				// A neighbour with a decided facing side fixes this side to the opposite: its
				// OUTPUT makes this side INPUT and the reverse. Sides without such a neighbour
				// keep their value.
				adjacentIOTiles[d] = equipment.GetInputOutputAtCoordBuild(adjacentCoords[d], (adjacentDirections[d] + 2) % 4);
				if (adjacentIOTiles[d] != null && adjacentIOTiles[d].io != IOTile.IO.DONT_CARE)
				{
					buildIOS[d] = adjacentIOTiles[d].io == IOTile.IO.OUTPUT ? IOTile.IO.INPUT : IOTile.IO.OUTPUT;
					hardDirection[d] = equipment.IsDirectionHard();
					update = true;
				}
			}
		}

		// Three sides: two consecutive sides with the same direction give the undecided third the
		// other one, and that neighbour is told; [INPUT, INPUT, DONT_CARE] becomes [INPUT, INPUT,
		// OUTPUT].
		if (buildIOS.Length == 3)
		{
			for (int i = 0; i < buildIOS.Length; i++)
			{
				if (buildIOS[i] == IOTile.IO.INPUT 
				    && buildIOS[(i + 1) % 3] == IOTile.IO.INPUT 
				    && buildIOS[(i + 2) % 3] == IOTile.IO.DONT_CARE) //if two inputs, make third output
				{
					buildIOS[(i + 2) % 3] = IOTile.IO.OUTPUT;
					update = true;
					CheckAdjacentCoord(adjacentCoords[(i + 2) % 3], IOTile.IO.OUTPUT);
				}
				if (buildIOS[i] == IOTile.IO.OUTPUT 
				    && buildIOS[(i + 1) % 3] == IOTile.IO.OUTPUT 
				    && buildIOS[(i + 2) % 3] == IOTile.IO.DONT_CARE) //if two outputs, make third input
				{
					buildIOS[(i + 2) % 3] = IOTile.IO.INPUT;
					update = true;
					CheckAdjacentCoord(adjacentCoords[(i + 2) % 3], IOTile.IO.INPUT);
				}
			}
		}
		else if (buildIOS.Length == 4)
		{
			// Four sides: an undecided side takes the opposite of side (i + 2) % 4, so [INPUT,
			// DONT_CARE, DONT_CARE, DONT_CARE] gets OUTPUT on side 2.
			for (int i = 0; i < buildIOS.Length; i++) 
			{
				if (buildIOS[i] == IOTile.IO.DONT_CARE) 
				{
					if (buildIOS[(i + 2) % 4] == IOTile.IO.INPUT) 
					{
						buildIOS[i] = IOTile.IO.OUTPUT;
						update = true;
						CheckAdjacentCoord(adjacentCoords[i], IOTile.IO.OUTPUT);
					}
					else if (buildIOS[(i + 2) % 4] == IOTile.IO.OUTPUT) 
					{
						buildIOS[i] = IOTile.IO.INPUT;
						update = true;
						CheckAdjacentCoord(adjacentCoords[i], IOTile.IO.INPUT);
					}
                }
			}
		}
		if (update)
		{
			UpdateType();
			UpdateMoveIOS();
		}
	}
	
	private void CheckAdjacentCoord(Coord c, IOTile.IO io)
	{
		if (c != null)
		{
			Equipment e = BigPharmaBase.backbone.grid.equipment[c];
			if (e != null)
			{
				if (e.IsOfTypeOrSubtype(typeof(Belt)))
				{
					Belt belt = (Belt)e;
					// The neighbour belt recalculates with this belt already in its visited set.
					belt.CalculateDirection(new HashSet<Belt>(){this});
				}
				else if (io == IOTile.IO.OUTPUT && e.IsOfTypeOrSubtype(typeof(Socket)))
				{
					Socket socket = (Socket)e;
					// A socket in the Neither state that this belt outputs to gets SetExport.
					if (socket.GetState() == Socket.SpawnState.Neither)
					{
						socket.SetExport();
					}
				}
			}
		}
	}
	
	private void UpdateType()
	{
		inputDirections.Clear();
		outputDirections.Clear();
		for (int i = 0; i < buildIOS.Length; i++)
		{
			if (buildIOS[i] == IOTile.IO.INPUT)
			{
				inputDirections.Add(i);
			}
			else if (buildIOS[i] == IOTile.IO.OUTPUT)
			{
				outputDirections.Add(i);
			}
		}
		// Four decided sides split 2/2 make a crossover and 3/1 a merger or splitter. Three
		// decided sides give merger or splitter by majority, even on a four-sided tile, and fewer
		// give NONE.
		if (inputDirections.Count + outputDirections.Count == 4)
		{
			if (inputDirections.Count == outputDirections.Count)
			{
				type = Type.CROSSOVER;
				// When sides 0 and 1 share a direction, the input list is reversed, which changes
				// the output each input is paired with through nextOutput = nextInput.
				if (buildIOS[0] == buildIOS[1])
				{
					inputDirections.Reverse();
				}
			}
			else
			{
                type = inputDirections.Count > outputDirections.Count ? Type.MERGER : Type.SPLITTER;
			}
		}
		else if (inputDirections.Count + outputDirections.Count == 3)
		{
			type = inputDirections.Count > outputDirections.Count ? Type.MERGER : Type.SPLITTER;
		}
		else
		{
			type = Type.NONE;
        }
		
		// Indices are wrapped into the new list sizes so they stay valid after a list shrinks;
		// nextOutput 2 with two outputs becomes 0.
		if (outputDirections.Count > 0)
		{
			nextOutput = nextOutput % outputDirections.Count;
			lastOutput = lastOutput % outputDirections.Count;
		}
		if (inputDirections.Count > 0)
		{
			nextInput = nextInput % inputDirections.Count;
			lastInput = lastInput % inputDirections.Count;
		}

		PlayAnimations(buildIOS, false, false);//animations now correspond with updated IOS
	}

	private void UpdateMoveIOS()
	{
		// A single input or output side stays active, and among several only the one at nextInput
		// or nextOutput does. For inputs [0], outputs [1, 2] and nextOutput 1, the result is
		// [INPUT, DONT_CARE, OUTPUT].
		for (int i = 0; i < buildIOS.Length; i++)
		{
			moveIOS[i] = IOTile.IO.DONT_CARE;
			if (inputDirections.Count <= 1 && buildIOS[i] == IOTile.IO.INPUT)
			{
				moveIOS[i] = IOTile.IO.INPUT;
			}
			if (outputDirections.Count <= 1 && buildIOS[i] == IOTile.IO.OUTPUT)
			{
				moveIOS[i] = IOTile.IO.OUTPUT;
			}
		}
		if (outputDirections.Count > 1)
		{
			moveIOS[outputDirections[nextOutput]] = IOTile.IO.OUTPUT;
		}
		if (inputDirections.Count > 1)
		{
			moveIOS[inputDirections[nextInput]] = IOTile.IO.INPUT;
		}
	}
	
	public override void DisconnectedFrom(int d)
	{
		HashSet<int> dontCare = new HashSet<int>();
		HashSet<int> rippleOut = new HashSet<int>();
		// A crossover clears only side d and the side across from it and passes the change on
		// through that opposite side, leaving the other path set.
		if (type == Type.CROSSOVER)
		{
			dontCare.Add(d);
			int e = (d + 2) % 4;
			dontCare.Add(e);
			rippleOut.Add(e);
		}
		else 
		{
			// Other types clear every side and pass the change on to each side whose direction
			// differs from d.
			for (int i = 0; i < buildIOS.Length; i++)
			{
				dontCare.Add(i);
				if (adjacentDirections[i] != d)
				{ 
					rippleOut.Add(i);
				}
			}
		}
		bool calcDir = false;
		for (int i = 0; i < buildIOS.Length; i++)
		{
			if (dontCare.Contains(i))
			{
				if (buildIOS[i] != IOTile.IO.DONT_CARE)
				{
					buildIOS[i] = IOTile.IO.DONT_CARE;
					calcDir= true;
				} 
				else
				{
					// Sides that were already undecided are not passed on.
					rippleOut.Remove(i);
				}
			}
		}
		Equipment equipment;
		IDisconnectable idisconnectable;
		bool startIndependent = false;
		for (int i = 0; i < adjacentCoords.Count; i++) 
		{
			if (rippleOut.Contains(i))
			{
				equipment = BigPharmaBase.backbone.grid.equipment[adjacentCoords[i]];
				if (equipment != null) 
				{
                    int reversedADIndex = (adjacentDirections[i] + 2) % 4;
					IOTile adjacentIO = equipment.GetInputOutputAtCoordBuild(adjacentCoords[i], reversedADIndex);
					if (adjacentIO != null)  
					{
						// A neighbour with a hard direction is not disconnected; this belt instead
						// recomputes its sides from its neighbours after the loop.
						if (equipment.IsDirectionHard())
						{
							startIndependent = true;
						} 
						else 
						{
							idisconnectable  = equipment as IDisconnectable;
							if (idisconnectable  != null)
							{
								idisconnectable.DisconnectedFrom(reversedADIndex);
							} 
							else 
							{
								startIndependent = true; //if not hard, has direction, but can't disconnect. calc on own
							}
						}
					}
				}
			}
		}
		if (startIndependent)
		{
			// CalculateDirection refreshes type and moveIOS itself when it sets a side.
			CalculateDirection(null); 
		} 
		else if (calcDir) 
		{
			UpdateType();
            UpdateMoveIOS();
		}
	}
	
	public override void Paint(int colorNumber)
	{
		// The stored colour number is one above the argument and is read back through
		// GetPaintColorByNumber, as Start also does.
		cNumber = colorNumber + 1;

		Color nColor = GetPaintColorByNumber(cNumber);
		SetColorOfLayer("_b_", nColor, true);
		SetColorOfLayer("_c_", nColor, true);
		SetColorOfLayer("_d_", nColor, true);
		if (equipmentSpec == BigPharmaBase.backbone.store.cBeltEquipmentSpec)
		{
			SetColorOfLayer("_e_", nColor, true);
		}
	}
    
    /// <summary>
    /// Gives each side's layer its in or out animation; DONT_CARE sides keep theirs unless
    /// setDontCare gives them the out one. Crossroad layers b, c, d and e follow sides 1, 2, 3 and
    /// 0, and junction layers b, c and d follow sides 2, 1 and 0.
    /// </summary>
    private void PlayAnimations(IOTile.IO[] ioBySide, bool setDontCare, bool pause)
    {
        if (equipmentSpec == BigPharmaBase.backbone.store.cBeltEquipmentSpec)
        {
            if (ioBySide[1] == IOTile.IO.INPUT)
            {
                SetAnimation("i", "belt_crossroad_b_<a>_<anim>");
            }
            else if (setDontCare || ioBySide[1] == IOTile.IO.OUTPUT)
            {
                SetAnimation("o", "belt_crossroad_b_<a>_<anim>");
            }
            if (ioBySide[2] == IOTile.IO.INPUT)
            {
                SetAnimation("i", "belt_crossroad_c_<a>_<anim>");
            }
            else if (setDontCare || ioBySide[2] == IOTile.IO.OUTPUT)
            {
                SetAnimation("o", "belt_crossroad_c_<a>_<anim>");
            }
            if (ioBySide[3] == IOTile.IO.INPUT)
            {
                SetAnimation("i", "belt_crossroad_d_<a>_<anim>");
            }
            else if (setDontCare || ioBySide[3] == IOTile.IO.OUTPUT)
            {
                SetAnimation("o", "belt_crossroad_d_<a>_<anim>");
            }
            if (ioBySide[0] == IOTile.IO.INPUT)
            {
                SetAnimation("i", "belt_crossroad_e_<a>_<anim>");
            }
            else if (setDontCare || ioBySide[0] == IOTile.IO.OUTPUT)
            {
                SetAnimation("o", "belt_crossroad_e_<a>_<anim>");
            }
        }
        else
        {
            if (ioBySide[2] == IOTile.IO.INPUT)
            {
                SetAnimation("i", "belt_junction_b_<a>_<anim>");
            }
            else if (setDontCare || ioBySide[2] == IOTile.IO.OUTPUT)
            {
                SetAnimation("o", "belt_junction_b_<a>_<anim>");
            }
            if (ioBySide[1] == IOTile.IO.INPUT)
            {
                SetAnimation("i", "belt_junction_c_<a>_<anim>");
            }
            else if (setDontCare || ioBySide[1] == IOTile.IO.OUTPUT)
            {
                SetAnimation("o", "belt_junction_c_<a>_<anim>");
            }
            if (ioBySide[0] == IOTile.IO.INPUT)
            {
                SetAnimation("i", "belt_junction_d_<a>_<anim>");
            }
            else if (setDontCare || ioBySide[0] == IOTile.IO.OUTPUT)
            {
                SetAnimation("o", "belt_junction_d_<a>_<anim>");
            }
        }
        if (pause)
        {
            Stop();
        }
	}
}
