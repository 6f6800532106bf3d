using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Previews belts in UpdateGraphics and places exactly that preview when Build runs on a click or
/// at drag end.
/// </summary>
public class BeltTool : MouseTool {
	private static Vector2[] cornerPositions = new Vector2[]{new Vector2(-0.5f, 0.5f),
															 new Vector2(-0.5f, -0.5f),
															 new Vector2(0.5f, -0.5f),
															 new Vector2(0.5f, 0.5f)};
	private static Vector2[] directions = new Vector2[]{new Vector2(1, 0),
														new Vector2(0, 1),
														new Vector2(-1, 0),
														new Vector2(0, -1)};

	/// <summary>
	/// Edge indices 0..3 are +m, +n, -m, -n, the same order as directions. Any offset other than
	/// one unit step throws KeyNotFoundException on lookup.
	/// </summary>
	private static Dictionary<Coord, int> DIRECTION_BY_COORD = new Dictionary<Coord, int>(){
																							{new Coord(-1,  0), 2},
																							{new Coord( 0, -1), 3},
																							{new Coord( 1,  0), 0},
																							{new Coord( 0,  1), 1}
																						   };

	/// <summary>
	/// Corners sit about 0.707 from the tile centre, so with this radius the middle of a tile
	/// always picks a straight.
	/// </summary>
	private float beltCornerRadius = 0.45f;
	private float soundEnvelope = 0.24f;
	private float volumeDecay = 0.9f;
	private int maxBeltSounds = 3;

	private List<Equipment.BuildSpec> beltSpecBuildList = new List<Equipment.BuildSpec>();

	public override string GetId() {
		return "BeltTool";
	}

	private GhostManager gm {
		get {
			return backbone.ghostManager;
		}
	}

	private int m;
	private int n;
	private int startDragM;
	private int startDragN;
	private bool layingBelts = false;
	private MouseTool.SpaceValid valid;

	/// <summary>
	/// These change only when the drag sound plays.
	/// </summary>
	private int lastCount = 0;
	private int lastSpecAngle = 0;

	public override void UpdateGraphics(Vector3 toolWorldPos, int m, int n) {
		//set these so they know where the cursor is
		this.m = m;
		this.n = n;
		//only allow belt placement in tiles you own
		if(backbone.grid.tiles[m, n] == null) {
			beltSpecBuildList.Clear();
			gm.ghostsVisible = false;
			valid = MouseTool.SpaceValid.NO_TILE;
			return;
		} else {
			gm.ghostsVisible = true;
		}

		//dragging the ghost belt around
		if(!layingBelts || (m == startDragM && n == startDragN)) {
			Equipment.BuildSpec toAddBuildSpec = null;

			/* logic for belt and junction laying */
			Equipment e = backbone.grid.equipment[new Coord(m, n)];
			//if there is an existing belt here, try to create a junction or use the existing one
			if(e != null && e.IsOfTypeOrSubtype(typeof(Belt))) {
				toAddBuildSpec = GetJunctionSpecForCoord(e, toolWorldPos.x, toolWorldPos.z);
			} else if(backbone.control.IsKey(Control.Key.MANUAL_BELT)) {
				//otherwise, place a straight belt or corner belt as appropriate
				toAddBuildSpec = GetBeltSpecForCoord(toolWorldPos.x, toolWorldPos.z);
			} else {
				//auto connect will put a belt in the middle and angle it automatically (for joining two things)
				toAddBuildSpec = GetBeltThatConnectsToAdjacent(m, n);
			}

			//only show this single ghost
			beltSpecBuildList.Clear();
			beltSpecBuildList.Add(toAddBuildSpec);
		} 
		//drag an 'long belt' around
		else {
			//1. get coords of path
			List<Coord> path = null;
			// A neighbour path of 99 or more entries is never chosen.
			int shortestDistance = 99; //I don't know there are any grids this circuitous on the map already!
			int counter = 0;
			Coord newCoord = new Coord(m, n);
			foreach(Coord c in BrimeTec.centreThenAdjacents) {
				List<Coord> pathAway = backbone.grid.pathFinder.GetPathBetween(new Coord(startDragM, startDragN), newCoord + c);
				//cannot lay a belt to there, that area is blocked off somehow
				if(pathAway != null) {
					//if it's on the direct line of the cursor, that's the one we want, so stop looking for a better one
					if(counter == 0) {
						path = pathAway;
						break;
					}
					//the machine we're laying belts against, if any
					Equipment eAgainst = backbone.grid.equipment[newCoord];
					//cancel the operation if it's not a belt or socket we're laying against
					if(eAgainst != null && !eAgainst.IsOfTypeOrSubtype(typeof(Belt))) {
						// Returning here, or when no path is found, leaves last frame's list and
						// valid untouched, so releasing now still builds the last good preview.
						return;
					}
					//if it's shorter than the shortest so far, it's probably the best so far
					if(pathAway.Count < shortestDistance) {
						shortestDistance = pathAway.Count;
						path = pathAway;
						//it needs to go all the way to the machine, otherwise it would be a gap
						path.Add(newCoord);
					}
				}
				counter++;
			} 
			//no path whatsoever was found, so cancel
			if(path == null) {
				return;
			//otherwise the path is all good
			} else {
				//2. put ghosts on those coords
				beltSpecBuildList.Clear();
				Coord last;
				Coord next;
				for(int i = 0; i < path.Count; i++) {
					Coord current = path[i];
					//first tile
					if(i == 0) {
						//if the path back is shorter, this first tile is itself an end tile
						last = GetCoordOfAdjacent(current.m, current.n);
						next = path[i+1];
						beltSpecBuildList.Add(GetBeltSpecForLastCurrentNext(last, current, next));
					//last tile
					} else if(i == path.Count - 1) {
						//if the path back is shorter, this first tile is itself an end tile
						last = path[i-1];
						next = GetCoordOfAdjacent(current.m, current.n);
						beltSpecBuildList.Add(GetBeltSpecForLastCurrentNext(last, current, next));
					//belt in middle
					} else {
						last = path[i-1];
						next = path[i+1];
						beltSpecBuildList.Add(GetBeltSpecForLastCurrentNext(last, current, next));
					}
				}
			}
			//every part except the first and last piece for that we need to check for T junctions
			TryDragJunction(beltSpecBuildList);
		}

		valid = CheckBeltValidity(beltSpecBuildList);

		int numberOfGhosts = 0;
		switch(valid) {
		case MouseTool.SpaceValid.NO_TILE:
			//a tile not bought: hide the ghosts and silently fail
			gm.HideExtraGhosts(numberOfGhosts);
			break;
			
		case MouseTool.SpaceValid.BLOCKED:
		case MouseTool.SpaceValid.MISMATCH:
			//in both cases, the beltSpecBuild list's content is reliable even if empty
			for(int k = 0; k < beltSpecBuildList.Count; k++) {
				Ghost ghost = gm.GetGhostAt(k);
				ghost.AssignGhostSpec(beltSpecBuildList[k], true);
				numberOfGhosts++;
			}
			gm.HideExtraGhosts(numberOfGhosts);
			break;

		case MouseTool.SpaceValid.VALID:
			for(int k = 0; k < beltSpecBuildList.Count; k++) {
				Ghost ghost = gm.GetGhostAt(k);
				ghost.AssignGhostSpec(beltSpecBuildList[k], false);
				numberOfGhosts++;
			}
			gm.HideExtraGhosts(numberOfGhosts);
			//play a sound if the size of the valid line has changed, or if the angle has changed on the long arm
			if(lastCount != beltSpecBuildList.Count || 
			   beltSpecBuildList.Count > 1 && lastSpecAngle != beltSpecBuildList[beltSpecBuildList.Count - 1].angle) {
				backbone.soundBox.PlaySound("belt_drag", 1f);
				lastCount = beltSpecBuildList.Count;
				lastSpecAngle = beltSpecBuildList[beltSpecBuildList.Count - 1].angle;
			}
			break;
		}
	}

	public override void OnLeftDown() {}
	public override void OnLeftUp() {}
	public override void OnRightDown() {}
	public override void OnRightUp() {}

	public override void OnLeftClick() {
		Build();
	}

	public override void OnRightClick() {
		//if there's a non-beltToolin the way, this should delete it
		Equipment e = backbone.grid.equipment[new Coord(m, n)];
		// When not dragging, a right-click over a belt sells it. Anywhere else it ends any drag
		// and drops the tool.
		if(!layingBelts && e != null && e.IsOfTypeOrSubtype(typeof(Belt))) {
			backbone.toolPicker.SellEquipment(e);
		} else {
			//stop laying belts, and trigger deselecting the tool thank you very much goodnight
			layingBelts = false;
			backbone.toolPicker.DeselectTool();
		}
	}

	public override void OnDragStart(Vector3 startPos, int m, int n) {
		layingBelts = true;
		startDragM = m;
		startDragN = n;
	}

	public override void OnDragEnd(Vector3 endPos, int m, int n) {
		// Build uses the list and validity left by the last UpdateGraphics call.
		layingBelts = false;
		Build();
	}

	private void Build() {
		if(valid != MouseTool.SpaceValid.VALID) {
			backbone.soundBox.PlaySound("invalid_position", 1f);
			backbone.soundBox.PlaySound("VO.invalid_position", 1f);
			return;
		}			

		// Every piece is charged at the first spec's cost: 5 pieces at 10 need 50 up front, then
		// each piece subtracts its 10 separately.
		int cost = backbone.currentGame.playerResearch.GetMachineCost(beltSpecBuildList[0].spec);
		if(!backbone.money.IsHaveEnoughMoney(cost * beltSpecBuildList.Count)) {
			backbone.soundBox.PlaySound("cannot_afford", 1f);
			backbone.notificationBox.SetText(BigPharmaBase.SS("&insufficientfunds>"));
			backbone.soundBox.PlaySound("VO.insufficient_funds", 1f);
			return;
		}

		//create real belts and their materials
		float counter = 0;
		float currentVolume = 1f;
		foreach(Equipment.BuildSpec spec in beltSpecBuildList) {
			// With 4 pieces the money popups come at 0, 0.06, 0.12 and 0.18 s. With 5 pieces the
			// three build sounds come at 0, 0.08 and 0.16 s, at volumes 1, 0.9 and 0.81.
			float delay = (counter / beltSpecBuildList.Count) * soundEnvelope;
			float beltSoundDelay = (counter / Mathf.Min(maxBeltSounds, beltSpecBuildList.Count)) * soundEnvelope;

			Equipment equip = backbone.grid.equipment[new Coord(spec.m, spec.n)];
			// An existing belt is being replaced by a junction. Its drugs are detached before
			// deletion and then set on the replacement, so the contents carry over.
			if(equip != null && equip.IsOfTypeOrSubtype(typeof(Belt))) {
				Belt oldBelt = (Belt)equip;
				Drug d = oldBelt.inputDrug;
				Drug o = oldBelt.outputDrug;
				oldBelt.inputDrug = null;
				oldBelt.outputDrug = null;
				backbone.DeleteEquipment(oldBelt);
				Belt newBelt = backbone.grid.AddBeltAt(spec);
				newBelt.inputDrug = d;
				newBelt.outputDrug = o;
			} else {
				backbone.grid.AddBeltAt(spec);
			}

			backbone.money.SubtractMoney(cost, new Vector3(spec.m, 0, spec.n), delay);
			backbone.currentGame.AddCapitalCost(cost);

			if(counter < maxBeltSounds) {
				backbone.soundBox.PlaySound("build_belt", currentVolume, beltSoundDelay);
			}
			counter++;
			currentVolume *= volumeDecay;
		}

	}

	public override void SetSubtype(string subtype) {}
	
	public override Vector3 GetToolOffset() {
		return Vector3.zero;
	}

	public override bool RotateTool(float direction) {
		return false;
	}

	private Equipment.BuildSpec GetBeltSpecForCoord(float x, float z) {
		Vector2 pos = new Vector2(x, z);
		int flooredX = Mathf.RoundToInt(x);
		int flooredZ = Mathf.RoundToInt(z);

		int counter = 0;
		foreach(Vector2 corner in cornerPositions) {
			if(((pos - corner) - new Vector2(flooredX, flooredZ)).magnitude < beltCornerRadius) {
				// The corner angle follows the order of cornerPositions: (-0.5,0.5) gives 0,
				// (-0.5,-0.5) gives 90, (0.5,-0.5) gives 180 and (0.5,0.5) gives 270.
				return new Equipment.BuildSpec(backbone.store.cornerBeltEquipmentSpec, counter, flooredX, flooredZ);
			}
			counter += 90;
		}
		Vector2 delta = (pos - new Vector2(flooredX, flooredZ));
		float ang = Mathf.Atan2(delta.y, delta.x) / Mathf.PI * 180f; 

		// An offset pointing mostly along z gives a 90 straight. Anything else, including exact
		// diagonals, gives 0.
		if((ang > 45 && ang < 135) || (ang > -135 && ang < -45)) {
			return new Equipment.BuildSpec(backbone.store.straightBeltEquipmentSpec, 90, flooredX, flooredZ);
		} else {
			return new Equipment.BuildSpec(backbone.store.straightBeltEquipmentSpec, 0, flooredX, flooredZ);
		}
	}

	private Equipment.BuildSpec GetJunctionSpecForCoord(Equipment existing, float x, float z) {
		//if the existing machine is a straight belt, we might have made a T junction
		if(existing.equipmentSpec == backbone.store.straightBeltEquipmentSpec) {
			// withinTile is the cursor's place inside the tile on each axis, with the tile centre
			// at 0.5.
			Vector3 withinTile = new Vector3(BrimeTec.mod(x + 0.5f, 1f), BrimeTec.mod(z + 0.5f, 1f));
			//just make sure that it's not pointing the wrong way for the junction
			int angleForJunc = -existing.angle;
			// && binds before ||. A straight at 0 gets a T at 180 when the cursor is in the lower
			// z half of the tile, and at 0 otherwise. A straight at 90 gets 90 or 270 depending on
			// the x half.
			if(existing.angle == 0 && withinTile.y < 0.5f || existing.angle == 90 && withinTile.x < 0.5f) {
				angleForJunc += 180;
			}
			return new Equipment.BuildSpec(backbone.store.tBeltEquipmentSpec, 
										   BrimeTec.mod(angleForJunc, 360),
										   this.m, this.n);
		//if the existing machine is a corner belt, we will make a re-orienting corner
		} else if (existing.equipmentSpec == backbone.store.cornerBeltEquipmentSpec) {
			//corner part should be up or down to make a valid junction
			Vector3 withinTile = new Vector3(BrimeTec.mod(x + 0.5f, 1f), BrimeTec.mod(z + 0.5f, 1f));
			int angleForJunc = existing.angle;
			// Angles 0 and 180 split the tile along the x+y=1 diagonal, and 90 and 270 along x=y.
			// The XOR with angle>=180 swaps halves for the opposite orientation. For example, a
			// corner at 0 with the cursor at (0.2, 0.2) has 0.4 < 1, so it gets a T at 90.
			if(existing.angle % 180 == 0) {
				//90 and 270 are the cases we're looking out for here
				if((existing.angle >= 180) ^ (withinTile.x + withinTile.y < 1f)) {
					angleForJunc += 90;
				}
			} else {
				if((existing.angle >= 180) ^ (withinTile.x > withinTile.y)) {
					angleForJunc += 90;
				}
			}
			return new Equipment.BuildSpec(backbone.store.tBeltEquipmentSpec, 
										   BrimeTec.mod(angleForJunc, 360),
										   this.m, this.n);
		}
		//if it's not a straight or corner belt, we want to make a cross bar belt regardless of our cursor position
		return new Equipment.BuildSpec(backbone.store.cBeltEquipmentSpec, 0, 
									   this.m, this.n);
	}

	//1. If the existing machine is a straight belt, a T junction might be a better fit (or split into two if none)
	//2. if the existing machine is a corner belt, check it's wrong side
	private void TryDragJunction(List<Equipment.BuildSpec> buildList) {
		TryTJunctionInPosition(buildList, 0);
		TryTJunctionInPosition(buildList, buildList.Count - 1);
	}

	private void TryTJunctionInPosition(List<Equipment.BuildSpec> buildList, int pos) {
		// BuildSpec is a reference held in the list, so changing build here edits the list entry
		// itself and nothing is written back.
		Equipment.BuildSpec build = buildList[pos];
		Equipment junction = backbone.grid.equipment[new Coord(build.m, build.n)];
		if(junction != null) {
			//T, C always come out as crosses
			if(junction.GetType() == typeof(TBelt)) {
				build.spec = backbone.store.cBeltEquipmentSpec;
				build.angle = 0;
				return;
			//if it's a straight, it can become a junction only if the direction is wrong
			} else if(junction.GetType() == typeof(Belt)) {
				// At both ends directionBack points along the drag: from the first tile to the
				// second, or from the second-last tile to the last.
				Coord directionBack;
				if(pos == 0) {
					directionBack = new Coord(buildList[pos+1].m, buildList[pos+1].n) - 
										new Coord(build.m, build.n);
				} else {
					directionBack = new Coord(build.m, build.n) -
										new Coord(buildList[pos-1].m, buildList[pos-1].n);
				}

				int directionIndex = DIRECTION_BY_COORD[directionBack];
				//if it's a straight belt, it becomes a T only if one of the corners is wrong
				if(junction.equipmentSpec == backbone.store.straightBeltEquipmentSpec) {
					//if the straight belt is perpendicular then there is an issue
					if(BrimeTec.mod((directionIndex - 1) * 90, 180) == junction.angle) {
						//if it goes up like this |-, we want a one pointing down ~-
						if(pos == 0) {
							build.spec = backbone.store.tBeltEquipmentSpec;
							// For example, a first piece dragged towards +m (index 0) over a 90
							// straight gets a T at mod(-1,4)*90 = 270. A last piece gets
							// mod(1,4)*90 = 90.
							build.angle = BrimeTec.mod((directionIndex - 1), 4) * 90;
						//if it goes down like this -| we want a up one -~
						} else if(pos == buildList.Count - 1) {
							build.spec = backbone.store.tBeltEquipmentSpec;
							build.angle = BrimeTec.mod((directionIndex + 1), 4) * 90;
						//in the middle there aren't enough cases to do anything with direction here
						} else {}
					}
				//for belt exitings, we need to make a wrong angle T if it can be done
				} else if(junction.equipmentSpec == backbone.store.cornerBeltEquipmentSpec) {
					//if it's the last one, it has an out
					if(pos == 0) {
						// A first piece dragged towards +m: a corner at 0 gives a T at 0 and a
						// corner at 90 gives a T at 180. Any other corner angle keeps the spec,
						// and validity then reports BLOCKED.
						if((directionIndex == junction.angle / 90)) {
							build.spec = backbone.store.tBeltEquipmentSpec;
							build.angle = junction.angle;
						} else if(BrimeTec.mod((directionIndex + 1), 4) == junction.angle / 90) {
							build.spec = backbone.store.tBeltEquipmentSpec;
							build.angle = BrimeTec.mod(junction.angle + 90, 360);
						}
					//if it's the last one it has an in
					} else if(pos == buildList.Count - 1) {
						// A last piece dragged towards +m: a corner at 180 gives a T at 180 and a
						// corner at 270 gives a T at 0.
						if(BrimeTec.mod((directionIndex + 2), 4) == junction.angle / 90) {
							build.spec = backbone.store.tBeltEquipmentSpec;
							build.angle = junction.angle;
						} else if(BrimeTec.mod((directionIndex - 1), 4) == junction.angle / 90) {
							build.spec = backbone.store.tBeltEquipmentSpec;
							build.angle = BrimeTec.mod(junction.angle + 90, 360);
						}
					//in the middle there aren't enough cases to do anything with direction here
					} else {}
				}
			}
		}
	}

	private Equipment.BuildSpec TryAutoConnectJunction(Equipment.BuildSpec b, Equipment existing) {
		bool[] occupied = new bool[4]{false, false, false, false};
		//find where the existing belt goes
		if(existing.equipmentSpec == backbone.store.straightBeltEquipmentSpec) {
			for(int i = 0; i < 4; i++) {
				//hackily make a bool for vertical or horizontal and xor it with the existing angle's state machine-wise
				occupied[i] = (((i % 2 == 0) ^ (existing.angle == 90)));
			}
		} else {
			for(int i = 0; i < 4; i++) {
				//see if the index is on the open side of the corner making modded values relative to LEFT
				occupied[i] = (BrimeTec.mod((i - 1 - (existing.angle / 90)), 4) < 2);
			}
		}
		//find where the spec passed in would go
		if(b.spec == backbone.store.straightBeltEquipmentSpec) {
			for(int i = 0; i < 4; i++) {
				//hackily make a bool for vertical or horizontal and xor it with the existing angle's state machine-wise
				if(occupied[i] == false) {
					occupied[i] = (((i % 2 == 0) ^ (b.angle == 90)));
				}
			}
		} else {
			for(int i = 0; i < 4; i++) {
				//see if the index is on the open side of the corner making modded values relative to LEFT
				if(occupied[i] == false) {
					occupied[i] = (BrimeTec.mod((i - 1 - (b.angle / 90)), 4) < 2);
				}
			}
		}
		Equipment.BuildSpec specToMake = null;
		int openings = 0;
		for(int i = 0; i < 4; i++) {
			if(occupied[i] == false) {
				specToMake = new Equipment.BuildSpec(backbone.store.tBeltEquipmentSpec, BrimeTec.mod(i+1, 4) * 90, b.m, b.n);
				openings++;
				//if there are too many openings, a T junction won't do, a cross or an invalid not sure yet
				//we should fail gracefully here, not crash into a wall.
				if(openings > 1) { 
					return b;
				}
			}
		}
		if(specToMake != null) {
			return specToMake;
		} else {
			return b;
		}
	}

	/**
	 * Where there is no belt drawn between two machines, this will draw one automatically for the given tile.
	 */
	private Equipment.BuildSpec GetBeltThatConnectsToAdjacent(int m, int n) {
		Coord thisCoord = new Coord(m, n);
		Coord neighbour;
		Equipment adjacent;

		// -1 means no edge was found. The loop stops at the second machine, and socketEdge keeps
		// the last socket seen.
		int socketEdge = -1;
		int machineEdge1 = -1;
		int machineEdge2 = -1;
		/* to ensure sockets' edge direction gets precedence, order needs to runstarting from an edge,
		and going sock, machine, machine, as this function doesn't explicitly check the type of equipment */
		if(thisCoord != null) {
			for(int i = 0; i < 4; i++) {
				neighbour = thisCoord + BrimeTec.adjacents[i];	
				adjacent = backbone.grid.equipment[neighbour];
				if(adjacent != null) {
					//if the io at this angle is ok only, then make this belt's direction
					IOTile ioAtj = adjacent.GetInputOutputAtTileMove(neighbour, (i + 2) % 4);
					if(ioAtj != null) {
						int edge = i;
						if(adjacent.GetType() == typeof(Socket)) {
							socketEdge = edge;
						} else if(machineEdge1 == -1) {
							machineEdge1 = edge;
						} else {
							machineEdge2 = edge;
							break;
						}
					}
				}
			}
		}
		// Two machines are joined to each other. Otherwise the one machine is joined to a socket,
		// and missing edges fall back to a straight.
		if(machineEdge1 != -1 && machineEdge2 != -1) {
			return GetBeltSpecForInOutDirections(machineEdge1, machineEdge2);
		} else {
			return GetBeltSpecForInOutDirections(machineEdge1, socketEdge);
		}

	}

	private Equipment.BuildSpec GetBeltSpecForInOutDirections(int i, int o) {
		int angle = 0;
		EquipmentSpec eqSpec = null;
		if(i == -1 && o == -1) {
			eqSpec = backbone.store.straightBeltEquipmentSpec;
			angle = 0;
		//only one direction, just make it point that way
		} else if(i == -1) {
			eqSpec = backbone.store.straightBeltEquipmentSpec;
			// Edges 0 and 2 give angle 0, edges 1 and 3 give 90.
			angle = (o % 2) * 90; 
		//like above, flipped
		} else if(o == -1) {
			eqSpec = backbone.store.straightBeltEquipmentSpec;
			angle = (i % 2) * 90;
		//now for the meat - in one out another makes a straight or a corner, depending
		} else {
			//if they're same angle, then straight, else corner!
			if((i % 2) == (o % 2)) {
				eqSpec = backbone.store.straightBeltEquipmentSpec;
				angle = (o % 2) * 90;
			} else {
				eqSpec = backbone.store.cornerBeltEquipmentSpec;
				//work out the difference between them - going right is 3 (so 3+1 = 0 = straight right) - a straight right
				//going left is 1 (so 1+1 = 2 = reverse straight right)- 'another way to make a straight right' heh
				//going down is 2 so 2+1 = 3 = corner up
				//going up is 0, so 0 + 1 = 2 = corner down
				int difference = BrimeTec.mod(i - o, 4);
				// A corner's angle depends only on which two edges it joins, not on which way it
				// flows: i=0,o=1 gives (2-3-1)*45 = -90 and i=1,o=0 gives (0-1-1)*45 = -90, both
				// wrapping to 270. Edges {1,2} give 0, {2,3} give 90 and {3,0} give 180.
				angle = BrimeTec.mod(((2*o)-difference-1)*45, 360);
			}
		}
		// The position comes from the cursor fields m and n, not from the arguments.
		return new Equipment.BuildSpec(eqSpec, angle, m, n);
	}


	private Coord GetCoordOfAdjacent(int m, int n) {
		Coord thisCoord = new Coord(m, n);
		Coord neighbour;
		Equipment adjacent;
		Coord socketCoord = null;
		if(thisCoord != null) {
			for(int i = 0; i < 4; i++) {
				neighbour = thisCoord + BrimeTec.adjacents[i];	
				adjacent = backbone.grid.equipment[neighbour];
				if(adjacent != null) {
					//if the io at this angle is ok only, then make this belt's direction
					IOTile ioAtj = adjacent.GetInputOutputAtTileMove(neighbour, (i + 2) % 4);
					if(ioAtj != null) {
						if(adjacent.GetType() == typeof(Socket)) {
							socketCoord = neighbour;
						} else {
							// The first non-socket neighbour in adjacents order wins. A socket is
							// used only when there is no machine, and null is returned when there
							// is neither.
							return neighbour;
						}
					}
				}
			}
		}
		return socketCoord;
	}

	private Equipment.BuildSpec GetBeltSpecForLastCurrentNext(Coord last, Coord current, Coord next) {
		if(last == null) {
			Coord delta = current - next;

			// A nonzero n step gives 90, otherwise 0. For example, next one step away in n gives
			// 90.
			return new Equipment.BuildSpec(backbone.store.straightBeltEquipmentSpec, Mathf.Abs(delta.n) * 90, current.m, current.n);
		} else if(next == null) {
			Coord delta = current - last;
			return new Equipment.BuildSpec(backbone.store.straightBeltEquipmentSpec, Mathf.Abs(delta.n) * 90, current.m, current.n);
		} else {
			Coord d1 = last - current;
			Coord d2 = next - current;
			int i = DIRECTION_BY_COORD[d1];
			int o = DIRECTION_BY_COORD[d2];
			//copied directly from GetBeltSpecForInOutDirections
			EquipmentSpec eqSpec;
			int angle;
			if((i % 2) == (o % 2)) {
				eqSpec = backbone.store.straightBeltEquipmentSpec;
				angle = (o % 2) * 90;
			} else {
				eqSpec = backbone.store.cornerBeltEquipmentSpec;
				//work out the difference between them - going right is 3 (so 3+1 = 0 = straight right) - a straight right
				//going left is 1 (so 1+1 = 2 = reverse straight right)- 'another way to make a straight right' heh
				//going down is 2 so 2+1 = 3 = corner up
				//going up is 0, so 0 + 1 = 2 = corner down
				int difference = BrimeTec.mod(i - o, 4);
				// Same corner formula as in GetBeltSpecForInOutDirections; the two must give the
				// same angle for the same pair of edges.
				angle = BrimeTec.mod(((2*o)-difference-1)*45, 360);
			}
			return new Equipment.BuildSpec(eqSpec, angle, current.m, current.n);
		}
	}
	
	private MouseTool.SpaceValid CheckBeltValidity(List<Equipment.BuildSpec> buildSpecs) {
		MouseTool.SpaceValid result = MouseTool.SpaceValid.VALID;
		//1. check if the tile's taken or non-existant first
		for(int i = 0; i < buildSpecs.Count; i++) {
			Tile t = backbone.grid.tiles[buildSpecs[i].m, buildSpecs[i].n];
			// A missing or unowned tile rejects the whole list at once. An occupied tile only
			// marks BLOCKED and scanning continues.
			if(t == null || !t.isPurchased) {
				return MouseTool.SpaceValid.NO_TILE;
			}
			if(t.equipment != null) {
				//could be a junction, we can make a T, C out of Ts and Straights out of belts
				//into new T junctions will try to retain existing ones by removing them (as there's no good overlap graphic)
				if(buildSpecs[i].spec == backbone.store.tBeltEquipmentSpec || 
						(buildSpecs[i].spec == backbone.store.cBeltEquipmentSpec && 
						t.equipment.equipmentSpec == backbone.store.tBeltEquipmentSpec)) {
					//simply pass
				}else {
					result = MouseTool.SpaceValid.BLOCKED;
				}
			}
		}
		if(result != MouseTool.SpaceValid.VALID) {
			return result;
		}
		//2. check mismatch, needs to process entire build first, hence two loops
		Coord[] dependants = new Coord[2];
		int[] dAngleRequired = new int[2];
		if(buildSpecs.Count == 1) {
			List<IOTile> io = buildSpecs[0].spec.GetIOTilesBuild(buildSpecs[0].angle); 
			Coord c = new Coord(buildSpecs[0].m, buildSpecs[0].n);
			dependants[0] = c + BrimeTec.adjacents[io[0].direction];
			dAngleRequired[0] = io[0].direction;
			dependants[1] = c + BrimeTec.adjacents[io[1].direction];
			dAngleRequired[1] = io[1].direction;
		} else {
			Coord[] d = new Coord[4];
			int[] r = new int[4];
			Coord front = new Coord(buildSpecs[0].m, buildSpecs[0].n);
			Coord back = new Coord(buildSpecs[buildSpecs.Count - 1].m, buildSpecs[buildSpecs.Count - 1].n);
			List<IOTile> frontIO = buildSpecs[0].spec.GetIOTilesBuild(buildSpecs[0].angle);
			d[0] = front + BrimeTec.adjacents[frontIO[0].direction];
			r[0] = frontIO[0].direction;
			d[1] = front + BrimeTec.adjacents[frontIO[1].direction];
			r[1] = frontIO[1].direction;
			List<IOTile> backIO = buildSpecs[buildSpecs.Count - 1].spec.GetIOTilesBuild(buildSpecs[buildSpecs.Count - 1].angle);
			d[2] = back + BrimeTec.adjacents[backIO[0].direction];
			r[2] = backIO[0].direction;
			d[3] = back + BrimeTec.adjacents[backIO[1].direction];
			r[3] = backIO[1].direction;
			//assign front coords first, then back coords - wasteful but will do because avian
			if(d[0].m != buildSpecs[1].m || d[0].n != buildSpecs[1].n) {
				dependants[0] = d[0];
				dAngleRequired[0] = r[0];
			} else {
				dependants[0] = d[1];
				dAngleRequired[0] = r[1];
			}

			if(d[2].m != buildSpecs[buildSpecs.Count - 2].m || d[2].n != buildSpecs[buildSpecs.Count - 2].n) {
				dependants[1] = d[2];
				dAngleRequired[1] = r[2];
			} else {
				dependants[1] = d[3];
				dAngleRequired[1] = r[3];
			}
		}

		Equipment[] dependantsEc = new Equipment[2];
		dependantsEc[0] = backbone.grid.equipment[dependants[0]];
		dependantsEc[1] = backbone.grid.equipment[dependants[1]];

		if(dependantsEc[0] == null || dependantsEc[1] == null) {
			return MouseTool.SpaceValid.VALID;
		}

		IOTile dependantAtSelf1 = dependantsEc[0].GetInputOutputAtCoordBuild(dependants[0], (dAngleRequired[0] + 2) % 4);
		IOTile dependantAtSelf2 = dependantsEc[1].GetInputOutputAtCoordBuild(dependants[1], (dAngleRequired[1] + 2) % 4);

		if(dependantAtSelf1 == null || dependantAtSelf2 == null) {
			return MouseTool.SpaceValid.VALID;
		}

		return MouseTool.SpaceValid.VALID;
	}
}
