/*
 * Builds a map by covering a sizeX by sizeZ grid with randomly chosen, rotated building templates,
 * and derives generator settings from a GameSettings object. Those settings are grid size,
 * ingredient specs, catalysts, side effects, and starting and disabled research.
 * CreateMapGeneratorFromSettings fills the fields that GenerateMap later reads. The static members
 * list, load and save custom maps as JSON files ending in .map under the user data Maps folder.
 */
using System;
using System.IO;
using System.Collections.Generic;

using UnityEngine;
using LitJson;

public class MapGenerator {

	public string id;

	public int sizeX;
	public int sizeZ;

	public GameSettings gameSettings;

	public IngredientSpec[] ingredients;

	public string playerCompanyName;

	public int mapFormat = 1;

	public int startingIngredients;

	public MapGenerator() {}
		
	private static string CUSTOM_MAP_PATH = Backbone.USER_DATA_PATH + "Maps/";

	/// <summary>
	/// Scans cells in order and stops at each one not yet covered. It draws up to ten random
	/// templates; for each, it tries all four rotations and every block as the one anchored on that
	/// cell, starting from a random rotation and block. A template that fits nowhere is dropped
	/// from this cell's candidates, and if nothing fits the cell stays empty. A placed template
	/// leaves the pool, so each appears at most once. startCoord is set only if a placed building
	/// covers the centre cell, e.g. (1,1) on a 3 by 3 grid.
	/// </summary>
	public Map GenerateMap (out Coord startCoord) {

		startCoord = null;

		List<Building> buildings = Building.LoadAll();

		Map map = new Map();
		map.sizeX = sizeX;
		map.sizeZ = sizeZ;

		Building b;
		int halfX = sizeX/2;
		int halfZ = sizeZ/2;

		Coord offset = new Coord(0,0);
		int rot = 0;
		int startRot = 0;

		int startIndex;
		List<Building> potentialBuildings;

		bool fits = false;

		int n = 0;

		NullDictionary<Coord, Building.Block> grid = new NullDictionary<Coord, Building.Block>();
		for (int m = 0; m < sizeX; m ++) {
			for (int l = 0; l < sizeZ; l++) {
				if (grid.ContainsKey(new Coord(m,l))) continue;
				// Works on a copy so that dropping failed candidates does not shrink the pool for
				// later cells.
				potentialBuildings = buildings.GetRange(0, buildings.Count);
				n = 0;
				do {
					int bi = UnityEngine.Random.Range(0, potentialBuildings.Count);
					b = potentialBuildings[bi];
					startRot = UnityEngine.Random.Range(0,4) * 90;
					startIndex = UnityEngine.Random.Range(0, b.blocks.Count);
				
					for (int i = 0; i < 4; i ++) {
						for (int j = 0; j < b.blocks.Count; j ++) {

							// Starts from the random rotation and wraps, e.g. startRot 270 gives
							// 270, 0, 90, 180.
							rot = (i + startRot/90)%4 * 90;
							// Chooses the offset that puts the rotated anchor block exactly on
							// cell (m,l).
							offset = new Coord(m,l) - (b.blocks[(j + startIndex) % b.blocks.Count]).pos.Rotate(rot);
							fits = CheckFit(grid, offset, rot, b);

							if (fits) {
								break;
							}
						}
						if (fits) {
							break;
						}
					}
					if (!fits) {
						potentialBuildings.Remove(b);
					}
					n ++;
				} while (!fits && n < 10 && potentialBuildings.Count > 0);

				if (!fits) continue;

				buildings.Remove(b);
				b = TWMath.DeepClone(b);
				// Rotation comes before the offset because the offset was computed from rotated
				// block positions.
				b.Rotate(rot);
				b.Offset(offset.m, offset.n);
				b.Paint();
		
				map.buildings.Add(b);

				if (b.ContainsBlockAt(new Coord(halfX, halfZ))) {
					startCoord = b.PurchaseStartingPlot();
				}

				// Marks the covered cells so the scan skips them later.
				foreach (Building.Block block in b.blocks) {
					grid[block.pos] = block;
				}

			}
		}

		return map;
	}

	/// <summary>
	/// Fails if any rotated, shifted block lands on an occupied cell or outside 0 to size-1 on
	/// either axis.
	/// </summary>
	public bool CheckFit (NullDictionary<Coord, Building.Block> grid, Coord offset, int rotation, Building building) {
		Coord pos;
		foreach (Building.Block block in building.blocks) {
			pos = block.pos.Rotate(rotation);
			pos += offset; 
			if (grid.ContainsKey(pos) || pos.m < 0 || pos.n < 0 || pos.m >= sizeX || pos.n >= sizeZ) {
				return false;
			}
		}
		return true;
	}

	public static MapGenerator NewFreeBuild () {
		return SingletonPrefab<Backbone>.instance.store.freeBuild;
	}

	/// <summary>
	/// Coroutine that passes each .map file to the callback, newest first, waiting one frame after
	/// each file. A file that fails to load is passed as null.
	/// </summary>
	public static System.Collections.IEnumerator GetMapList(Action<GameSettings, string> callback) {

		if (!Directory.Exists(CUSTOM_MAP_PATH)) {
			Directory.CreateDirectory(CUSTOM_MAP_PATH);
		}
		DirectoryInfo di = new DirectoryInfo(CUSTOM_MAP_PATH); 
		
		FileInfo[] fiArray = di.GetFiles();

		Array.Sort(fiArray, delegate(FileInfo x, FileInfo y) { return StringComparer.OrdinalIgnoreCase.Compare(x.LastWriteTime, y.LastWriteTime); });
		Array.Reverse(fiArray);

		foreach(FileInfo fi in fiArray)
		{
			// Only names ending exactly in lower-case .map are reported.
			if (fi.Name.Substring(fi.Name.Length-4).Equals(".map")) {
				callback.Invoke(MapGenerator.Load(fi.FullName), fi.LastWriteTime.ToString("HH:mm, dd MMM yy"));
				yield return null;
			}
		}
	}

	
	/// <summary>
	/// Returns null and logs a warning if reading or parsing throws.
	/// </summary>
	private static GameSettings Load (string fullName) {
		try {
			return JsonMapper.ToObject<GameSettings>(File.ReadAllText(fullName));
		} catch (Exception e) {
			Debug.LogWarning("Warning: Could not load savegame with name: " + fullName + ", exception: " + e.ToString());
			return null;
		}
	}
	
	public static void Save (GameSettings mapToSave) {
		string json = JsonMapper.ToJson(mapToSave);
		if (!Directory.Exists(CUSTOM_MAP_PATH)) {
			Directory.CreateDirectory(CUSTOM_MAP_PATH);
		}
		
		// The file name is the title with unsafe characters removed, and an existing file of that
		// name is overwritten.
		string fullFileName = CUSTOM_MAP_PATH + MakeStringFileNameSafe(mapToSave.title) + ".map";
      	
		File.WriteAllText(fullFileName, json);
		Backbone.instance.logger.Log(Backbone.instance.SS("&mapsuccess>") + fullFileName);

	}

	public static bool DoesMapExist (string title) {
		return File.Exists(CUSTOM_MAP_PATH + MakeStringFileNameSafe(title) + ".map");
	}

	

	/// <summary>
	/// Removes the characters that are invalid in file names, e.g. "a/b:c" becomes "abc".
	/// </summary>
	public static string MakeStringFileNameSafe (string name) {
		return name
			.Replace("\\", String.Empty)
			.Replace("/", String.Empty)
			.Replace(":", String.Empty)
			.Replace("*", String.Empty)
			.Replace("?", String.Empty)
			.Replace("\"", String.Empty)
			.Replace("<", String.Empty)
			.Replace(">", String.Empty)
			.Replace("|", String.Empty);
	}

	/// <summary>
	/// Per-location ingredient plan: n is the ingredient count, projectSizes has one entry per
	/// ingredient, and catalysts counts catalysts per level index.
	/// </summary>
	public class IngredientSpec {
		public string type;
		public int n;
		public int[] catalysts;
		public int minSideEffects;
		public int extraSideEffects;
		public int noCatalystReq;
		public int maxConcAway;
		public int[] projectSizes;

		public IngredientSpec () {}

		public IngredientSpec (string type) {
			this.type = type;
		} 
	}

	public static MapGenerator CreateMapGeneratorFromSettings (GameSettings gameSettings) {

		MapGenerator mg = new MapGenerator();
		mg.gameSettings = gameSettings;

		// mapSize 4 and any value not listed give a 3 by 3 grid.
		if (gameSettings.mapSize == 0) {
			mg.sizeX = 1;
			mg.sizeZ = 2;
		} else if (gameSettings.mapSize == 1) {
			mg.sizeX = 2;
			mg.sizeZ = 2;
		} else if (gameSettings.mapSize == 2) {
			mg.sizeX = 2;
			mg.sizeZ = 3;
		} else if (gameSettings.mapSize == 3) {
			mg.sizeX = 2;
			mg.sizeZ = 4;
		} else if (gameSettings.mapSize == 6) {
			mg.sizeX = 4;
			mg.sizeZ = 4;
		} else if (gameSettings.mapSize == 5) {
			mg.sizeX = 3;
			mg.sizeZ = 4;
		} else {
			mg.sizeX = 3;
			mg.sizeZ = 3;
		}

		List<IngredientSpec> specs = new List<IngredientSpec>();
		

		// Forest always gets two specs; desert is added from 1 location, arctic from 2 and ocean
		// from 3.
		int l = (int)Math.Round(gameSettings.locationsIncluded);

		IngredientSpec forest = new IngredientSpec("forest");
		specs.Add(forest);
		forest.maxConcAway = 2;

		IngredientSpec forest2 = new IngredientSpec("forest");
		specs.Add(forest2);

		forest2.maxConcAway = 2;

		IngredientSpec desert = null;
		IngredientSpec arctic = null;
		IngredientSpec ocean = null;

		if (l >= 1) {
			desert = new IngredientSpec("desert");
			desert.maxConcAway = 3;
			specs.Add(desert);
		}
		if (l >= 2) {
			arctic = new IngredientSpec("arctic");
			arctic.maxConcAway = 4;
			specs.Add(arctic);
		}
		if (l >= 3) {
			ocean = new IngredientSpec("ocean");
			ocean.maxConcAway = 5;
			specs.Add(ocean);
		}

		mg.startingIngredients = (int)Math.Round(gameSettings.numberOfStartingIngredients);
		forest.n += mg.startingIngredients;

		// Covers up to two forest ingredients.
		forest.noCatalystReq = Mathf.Min(forest.n, 2);
		forest.minSideEffects = 1;
		
		int ni = (int)Math.Round(gameSettings.numberOfIngredients - gameSettings.numberOfStartingIngredients);
		// Deals the remaining ingredients in this fixed order, skipping locations that are not
		// included. With only forest and ni 3, forest2 gets two and forest one. Anything left
		// after the table runs out is dropped.
		IngredientSpec[] o = new IngredientSpec[] {forest2, desert, arctic, ocean, forest2, desert, forest, desert, arctic, forest2, desert, arctic, ocean, forest, desert, arctic, ocean, desert, arctic, ocean};
		int i = 0;
		while (ni > 0 && i < o.Length) {
			if (o[i] != null) {
				o[i].n ++;
				ni --;
			}
			i ++;
		}

		forest.projectSizes = new int[forest.n];
		for (i = 0; i < forest.projectSizes.Length; i ++) {
			forest.projectSizes[i] = 1;
		}

		// The sizes run 2, 2, 3, 4 and so on, because the first step undoes the increment.
		forest2.projectSizes = new int[forest2.n];
		int k = 2;
		for (i = 0; i < forest2.projectSizes.Length; i ++) {
			forest2.projectSizes[i] = k;
			if (i == 0) {
				k --;
			}
			k ++;
		}


		if (desert != null) {
			desert.projectSizes = new int[desert.n];
			k = 2;
			

			for (i = 0; i < desert.projectSizes.Length; i ++) {
				desert.projectSizes[i] = k;
				if (i == 0) {
					k --;
				}
				k ++;
			}
		}

		// Arctic sizes start at 3 and ocean sizes at 4, each rising by one.
		if (arctic != null) {
			arctic.projectSizes = new int[arctic.n];
			k = 3;
			for (i = 0; i < arctic.projectSizes.Length; i ++) {
				arctic.projectSizes[i] = k;
				k ++;
			}
		}

		if (ocean != null) {
			ocean.projectSizes = new int[ocean.n];
			k = 4;
			for (i = 0; i < ocean.projectSizes.Length; i ++) {
				ocean.projectSizes[i] = k;
				k ++;
			}
		}

		int nl = (int)Math.Round(gameSettings.maxCatalystLevel);
		if (nl > 0) {
			
			int ncats = (int)Math.Round(gameSettings.numberOfIngredients * gameSettings.numberOfCatalysts);

			int[] levels = new int[nl];
			// Levels at or above nl are skipped. With nl 2 and ncats 3, the counts become level 0
			// two and level 1 one.
			int[] levelI = new int[] {0, 1, 2, 3, 4, 0, 1, 2, 3, 0, 1, 2, 0, 1, 0, 4, 3, 2, 1, 0, 4, 3, 2, 1, 0, 4, 3, 2, 1, 0};
			i = 0;
			while (ncats > 0 && i < levelI.Length) {
				if (levelI[i] < levels.Length) {
					levels[levelI[i]] ++;
					ncats --;
				}
				i ++;
			}	

			// Gives out catalysts from the highest level down, round-robin over present locations,
			// and k carries across levels. The forest spec never gets catalysts. Because forest2
			// always exists, each while loop ends.
			o = new IngredientSpec[] {ocean, arctic, desert, forest2};
			k = 0;
			for (i = levels.Length -1; i >= 0; i --) {
				while (levels[i] > 0) {
					if (o[k % o.Length] != null) {
						if (o[k % o.Length].catalysts == null) {
							o[k % o.Length].catalysts = new int[levels.Length];
						}
						o[k % o.Length].catalysts[i] ++;
						levels[i] --;				
					}
					k ++;
				}
			}
		}

		// Each location holds at most 3 per ingredient, counting catalysts plus extra side
		// effects. After four misses in a row the remainder goes to forest only, and four further
		// misses stop the loop.
		int ne = (int)Math.Round(gameSettings.numberOfIngredients * gameSettings.numberOfSideEffects) - mg.startingIngredients;

		o = new IngredientSpec[] {ocean, arctic, desert, forest2};

		k = 0;
		int missing = 0;
		IngredientSpec candidate;
		while (ne > 0) {
			candidate = o[k%o.Length];
			if (candidate != null && (TWMath.GetSumOfIntArray(candidate.catalysts) + candidate.extraSideEffects) < candidate.n * 3) {
				
				candidate.extraSideEffects ++;
				ne --;
				missing = 0;
			} else {
				missing ++;
				if (missing >= 4) {
					Debug.Log("Ran out of space for side-effects");
					if (o.Length == 4) {
						Debug.Log("Add to starting ingredients");
						o = new IngredientSpec[] {forest};
						missing = 0;

					} else {
						Debug.Log("Ran out of space again, break.");
						break;
					}
				}
			}
			k ++;
		}

		mg.ingredients = specs.ToArray();

		List<string> disablablePool;

		List<string> randomPool = new List<string>();
		// Copies an empty list, so the two pools are filled independently below.
		disablablePool = new List<string>(randomPool);




		foreach (ResearchSpec spec in Backbone.instance.store.researchById.Values) {
			if (!CustomGameDialog.ALWAYS_START_WITH.Contains(spec.id)) {
				randomPool.Add(spec.id);
			}
			if (!CustomGameDialog.NOT_DISABLABLE.Contains(spec.id)) {
				disablablePool.Add(spec.id);
			}
		}
		if (mg.gameSettings.disabledResearch == null) {
			mg.gameSettings.disabledResearch = new List<string>();
		}
		if (mg.gameSettings.startingResearch == null) {
			mg.gameSettings.startingResearch = new List<string>();
		}

		foreach (string s in CustomGameDialog.ALWAYS_START_WITH) {
			mg.gameSettings.startingResearch.Add(s);
		}

		int tryCount = 0;
		// Loops over a copy because picks are added to startingResearch inside the loop.
		List<string> startList = new List<string>(mg.gameSettings.startingResearch);
		string item = null;

		foreach (string s in startList) {
			if (s == "random") {
				// Rerolls while the pick is already starting or disabled, for at most ten tries.
				// The last pick is added even if every try clashed.
				while ((item == null || mg.gameSettings.startingResearch.Contains(item) || mg.gameSettings.disabledResearch.Contains(item)) && tryCount < 10) {
					item = randomPool[UnityEngine.Random.Range(0, randomPool.Count)];
					tryCount ++;
				}
				tryCount = 0;
				
				mg.gameSettings.startingResearch.Add(item);
			}
		}
		mg.gameSettings.startingResearch.RemoveAll(IsRandom);

		item = null;

		startList.Clear();
		startList.AddRange(mg.gameSettings.disabledResearch);

		foreach (string s in startList) {
			if (s == "random") {
				// Same picking rule for "random" entries in the disabled list, drawn from the
				// disablable pool.
				while ((item == null || mg.gameSettings.disabledResearch.Contains(item) || mg.gameSettings.startingResearch.Contains(item)) && tryCount < 10) {
					item = disablablePool[UnityEngine.Random.Range(0, disablablePool.Count)];
					tryCount ++;
				}
				tryCount = 0;
				
				mg.gameSettings.disabledResearch.Add(item);
			}
		}
		mg.gameSettings.disabledResearch.RemoveAll(IsRandom);

		// Anything both starting and disabled ends up starting.
		foreach (string s in mg.gameSettings.startingResearch) {
			mg.gameSettings.disabledResearch.Remove(s);
		}
		
		return mg;

	}

	static bool IsRandom(string s) {
		return s == "random";
	}
}
