/*
 * Holds a map's grid size and its saved sockets, machines, belts and buildings. Setup indexes
 * every building block by grid coordinate, then links the plots of neighbouring blocks that face
 * each other across a connection. GetBuildingByCoord relies on that index, so Setup must run
 * before it. The nested Instance classes copy the live state of a Machine, Belt or Socket into
 * plain fields. DrugInstance flattens drug data into effect ids, concentration, type name and
 * costs, plus an IO tile index when the drug sits on a machine tile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Map {

	public int sizeX;
	public int sizeZ;
	public List<SocketInstance> sockets;
	public List<MachineInstance> machines;
	public List<BeltInstance> belts;
	public List<Building> buildings;

	/// <summary>
	/// Index from grid coordinate to the block there. It is filled only by Setup, and empty cells
	/// come back as null, which the callers check.
	/// </summary>
	NullDictionary<Coord, Building.Block> blocks;

	public Map () {
		sockets = new List<SocketInstance>();
		machines = new List<MachineInstance>();
		belts = new List<BeltInstance>();
		buildings = new List<Building>();
	}

	/// <summary>
	/// Runs each building's own Setup before indexing its blocks, then visits every cell from (0,0)
	/// to (sizeX-1, sizeZ-1). For each connection slot i that is set, the plot on side i is linked
	/// to the neighbour's plot on side (i+2)%4, so side 0 pairs with side 2 and side 1 with side 3.
	/// When both blocks list the shared connection, the pair is linked once from each end.
	/// </summary>
	public void Setup () {
		blocks = new NullDictionary<Coord, Building.Block>();

		foreach (Building b in buildings) {
			b.Setup();
			foreach (Building.Block block in b.blocks) {
				// A block at the same coordinate as an earlier one replaces it in the index.
				blocks[block.pos] = block;
			}
		}

		Building.Block thisBlock;
		Building.Block neighbourBlock;
		// One Coord is mutated through both loops instead of being allocated per cell.
		Coord c = new Coord(0, 0);
		for (c.m = 0; c.m < sizeX; c.m ++) {
			for (c.n = 0; c.n < sizeZ; c.n ++) {
				thisBlock = blocks[c];
				if (thisBlock != null) {
					for (int i = 0; i < 4; i ++) {
						if (thisBlock.connections[i] != null) {
							neighbourBlock = blocks[c + TWMath.adjacents[i]];
							// With no block next door the connection stays unlinked.
							if (neighbourBlock != null) {
								thisBlock.GetPlotByConnectionDirection(i).AddPlotConnection(neighbourBlock.GetPlotByConnectionDirection((i+2)%4));
							}
						}
					}
				}
			}
		}
		
	}

	/// <summary>
	/// Returns the building that owns the block at c, or null for an empty cell.
	/// </summary>
	public Building GetBuildingByCoord (Coord c) {
		Building.Block block = blocks[c];
		if (block != null) {
			return block.GetParent();
		}
		return null;
	}

	public void SetNumberOfSockets (double numberOfSockets) {
        foreach (Building b in buildings) {
			b.SetNumberOfSockets(numberOfSockets);
		}
    }

	public int CountPlots () {
		int n = 0;
		foreach (Building b in buildings) {
			n += b.GetNumberOfPlots();
		}
		return n;
	}

	/// <summary>
	/// Returns true for a map with no buildings.
	/// </summary>
	public bool IsAllPlotsPurchased () {
		foreach (Building b in buildings) {
			if (!b.IsAllPlotsPurchased()) {
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Snapshot of a placed machine: master tile position, rotation, state as text, and the drugs
	/// on its IO tiles stored as lists tagged with the tile index.
	/// </summary>
	public class MachineInstance {
		public string id;
		public int m;
		public int n;
		public int angle;
		public List<bool> activeHistory;
		public bool inputsSwapped;
		public string state;
		public int finishOnTickNumber;
		public bool[] swapPositions;
		public int sequencerConc;

		public List<DrugInstance> finalDrugData = new List<DrugInstance>();
		public List<DrugInstance> newInputDrugs = new List<DrugInstance>();
		public List<DrugInstance> oldInputDrugs = new List<DrugInstance>();
		public List<DrugInstance> outputDrugs = new List<DrugInstance>();
		public List<DrugInstance> oldOutputDrugs = new List<DrugInstance>();

		public MachineInstance() {}

		public MachineInstance (Machine m) {
			this.m = m.masterTile.m;
			n = m.masterTile.n;
			id = m.equipmentSpec.id;
			angle = m.angle;

			// Incinerators keep no final drug data, and null entries are skipped.
			if (m.finalDrugData.Count > 0 && !m.equipmentSpec.incinerator) {
				foreach (DrugData d in m.finalDrugData) {
					if (d != null) {
						finalDrugData.Add(new DrugInstance(d));
					}
				}
			}

			CreateListFromDrugDic(m, m.GetNewInputDrugs(), newInputDrugs);
			CreateListFromDrugDic(m, m.outputDrugs, outputDrugs);
			CreateListFromDrugDataDic(m, m.GetOldInputDrugs(), oldInputDrugs);
			CreateListFromDrugDataDic(m, m.oldOutputDrugs, oldOutputDrugs);

			// These hold the machine's own list and array objects, not copies.
			activeHistory = m.activeHistory;
			state = m.state.ToString();

			inputsSwapped = m.inputsSwapped;
			finishOnTickNumber = m.finishOnTickNumber;
			swapPositions = m.swapPositions;

			sequencerConc = m.dropdownValue;
		}

		/// <summary>
		/// Walks the spec's IO tiles in build order and records each drug with its tile's position
		/// in that order. For example, a drug on the third tile gets ioTileNumber 2. Keys not among
		/// those tiles are dropped.
		/// </summary>
		void CreateListFromDrugDic (Machine m, Dictionary<IOTile, Drug> dic, List<DrugInstance> list) {
			if (dic.Count > 0) {
				List<IOTile> iot = m.equipmentSpec.GetIOTilesBuild(m);

				for (int i = 0; i < iot.Count; i ++) {
					if (dic.ContainsKey(iot[i])) {
						list.Add(new DrugInstance(dic[iot[i]].data, i));
					}
				}
			}
		}

		/// <summary>
		/// Same conversion for dictionaries whose values are DrugData rather than Drug.
		/// </summary>
		void CreateListFromDrugDataDic (Machine m, Dictionary<IOTile, DrugData> dic, List<DrugInstance> list) {
			if (dic.Count > 0) {
				List<IOTile> iot = m.equipmentSpec.GetIOTilesBuild(m);

				for (int i = 0; i < iot.Count; i ++) {
					if (dic.ContainsKey(iot[i])) {
						list.Add(new DrugInstance(dic[iot[i]], i));
					}
				}
			}
		}
	}

	public class BeltInstance {
		public string id;
		public int m;
		public int n;
		public int angle;

		public DrugInstance outputDrug;
		public DrugInstance inputDrug;

		public int nextOutput;
		public int lastOutput;
		public int nextInput;
		public int lastInput;

		public int c;

		public BeltInstance () {}

		public BeltInstance (Belt b) {
			m = b.masterTile.m;
			n = b.masterTile.n;
			id = b.equipmentSpec.id;
			angle = b.angle;

			if (b.outputDrug != null && b.outputDrug.data != null) {
				outputDrug = new DrugInstance(b.outputDrug.data);
			}
			if (b.inputDrug != null && b.inputDrug.data != null) {
				inputDrug = new DrugInstance(b.inputDrug.data);
			}
			
			// This is an exact type match, so any other belt type keeps all four counters at zero.
			if (b.GetType() == typeof(TBelt)) {
				TBelt t = (TBelt)b;
				nextOutput = t.nextOutput;
				lastOutput = t.lastOutput;
				nextInput = t.nextInput;
				lastInput = t.lastInput;
			}

			c = b.cNumber;
		}
	}	

	public class SocketInstance {
		public string id;
		public int m;
		public int n;
		public int angle;

		public int importIngredientNumber;

		public DrugInstance outputDrug;
		public DrugInstance inputDrug;

		public SocketInstance () {}

		/// <summary>
		/// Positioned by the socket's master wall rather than a tile, and the imported ingredient
		/// is stored by its number.
		/// </summary>
		public SocketInstance (Socket s) {
			m = s.masterWall.m;
			n = s.masterWall.n;
			angle = s.angle;

			importIngredientNumber = s.drugSpec.ingredientNumber;

			if (s.outputDrug != null && s.outputDrug.data != null) {
				outputDrug = new DrugInstance(s.outputDrug.data);
			}
			if (s.inputDrug != null && s.inputDrug.data != null) {
				inputDrug = new DrugInstance(s.inputDrug.data);
			}
		}
	}

	public class DrugInstance {
		public string[] effectIds;
		public int concentration;
		public string type;

		public int rawCost;
		public int processCost;
		public int nPacked;

		public int ioTileNumber;

		public DrugInstance () {}

		public DrugInstance (DrugData d) {
			SetFromData(d);
		}

		public DrugInstance (DrugData d, int ioNumber) {
			ioTileNumber = ioNumber;
			SetFromData(d);
		}

		/// <summary>
		/// Effects keep their slot positions, and a null effect leaves a null id in that slot. The
		/// type is stored as the name from Drug.NAME_FROM_TYPE.
		/// </summary>
		void SetFromData (DrugData d) {
			effectIds = new string[4];
			for (int i = 0; i < d.effects.Length; i ++) {
				if (d.effects[i] != null) {
					effectIds[i] = d.effects[i].id;
				}
			}
			concentration = d.concentration;
			type = Drug.NAME_FROM_TYPE[d.type];
			rawCost = d.rawCost;
			processCost = d.processCost;
			nPacked = d.nPacked;
		}
	}
}
