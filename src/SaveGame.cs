/*
 * Persists the whole game state as JSON through LitJson, writing name.sav plus a name.png
 * thumbnail into a Saves folder under the user data path. Save stamps the filename, date and mod
 * before serializing. Load reads a save or scenario file back and immediately runs
 * UpgradeToLatestSaveFormat, which rescales challenge progress and market histories for files from
 * older formats. GetSaveList passes every save to a callback, one per frame.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LitJson;

public class SaveGame {
	
	/// <summary>
	/// Deserialization overwrites this with the file's stored value. A file without the field keeps
	/// 7, is treated as current and skips every upgrade step.
	/// </summary>
	public int saveFormatVersion = 7;
	
	public string mod;
	
	public MapGenerator generator;
	public Map map;
	public int tickNumber;
	public string tickState;
	public List<Ingredient> ingredients;
	public string playerFace;
	
	public GameSettings gameSettings;
	public Coord cameraPos;
	
	public List<CompanyData> companyDatas;
	public List<ProductData> productDatas;
	// if it is scenario mode.  could be used for other modes in the future possibly
	public bool editor = false;

	public MarketSimulator.Data marketData;
	
	public int zoomLevel;
	public string date;
	public string filename;
	public int gametime;
	public List<WorkforceData> workforceData;
	public List<ResearchProgress> researchProgress;
	
	public List<Tutorial> tutorial;
	
	// the ones below here are for challenge mode only
	public string scenarioId;
	public string challengeId;
	/// <summary>
	/// Multiplied by 100 when a pre-5 save is upgraded, so 3 becomes 300.
	/// </summary>
	public List<int> challengeProgress;
	//0 is incomplete, 1 is success -1 is failure
	public int challengeComplete;
	
	// ais in the game - can be null
	public List<AI> ais;
	public List<string> curesReached;
	public List<MaxStrengthConc> maxStrengthConcentrations;
	public List<string> disabledResearch;

	public int maxCureLevel;
	public AvailableLoan[] availableLoans;
	
	static int MIN_SAVE_FORMAT = 4;
	public static int GetMinSaveFormat(){
		return MIN_SAVE_FORMAT;
	}
	
	/// <summary>
	/// A fresh save starts with empty ingredient and research progress lists rather than null ones.
	/// </summary>
	public SaveGame(){
		Map map = new Map();
		this.ingredients = new List<Ingredient>();
		researchProgress = new List<ResearchProgress>();
	}
	
	public static bool DoesSaveExist(string name){
		string path = SaveGame.GetSavePath()+"/"+name+".sav";
		return File.Exists(path);
	}
	
	public static bool DeleteSave(string name){
		string path = SaveGame.GetSavePath()+"/"+name+".sav";
		string thumbpath = SaveGame.GetSavePath()+"/"+name+".png";
		// The thumbnail is deleted first and its errors are ignored. The return value reports only
		// whether the .sav existed and was deleted.
		if (File.Exists(thumbpath))
			try {
				File.Delete(thumbpath);
			} catch (Exception){}
		if (File.Exists(path)){
			try {
				File.Delete(path);
				return true;
			} catch (Exception){
				return false;
			}
		} else {
			return false;
		}
	}
	
	public static string GetSavePath(){
		string path = Backbone.USER_DATA_PATH+"Saves";
		// Creates the folder on first use, so callers can write to the returned path directly.
		if (!Directory.Exists(path)){
			Directory.CreateDirectory(path);
		}
		return path;
	}
	
	public static IEnumerator GetSaveList(Action<SaveGame> callback){
		DirectoryInfo di = new DirectoryInfo(GetSavePath());
		FileInfo[] aFiles = di.GetFiles();
		// For these non-string values the comparer falls back to DateTime comparison, sorting
		// oldest first. The reverse then puts the newest save first.
		Array.Sort(aFiles, (x,y) =>  StringComparer.OrdinalIgnoreCase.Compare(x.LastWriteTime, y.LastWriteTime));
		Array.Reverse(aFiles);
		foreach (FileInfo fi in aFiles){
			// Only names ending in .sav are loaded. A file that fails to load reaches the callback
			// as null.
			if (fi.Name.Substring(fi.Name.Length-4).Equals(".sav")){
				callback(SaveGame.Load(fi.FullName, false, true));
				yield return null;
			}
		}
	}
	
	public string Save(Backbone backbone, string name){
		this.filename = name;
		// These fields are set before serializing, so the JSON carries the name, timestamp and
		// active mod.
		this.date = System.DateTime.Now.ToString("HH:mm, dd MMM yy");
		ModInfo mInfo = backbone.store.modInfo;
		if (mInfo != null){
			this.mod = mInfo.modName;
		} else {
			this.mod = null;
		}
		string json = JsonMapper.ToJson(this);
		string path = GetSavePath()+"/"+name+".sav";
		try {
			File.WriteAllText(path, json);
		} catch (Exception){
			// Any write failure becomes a SaveGameException whose message is the localized error
			// text followed by the path.
			throw new SaveGameException(backbone.SS("&saveerror>") + path);
		}
		this.CreateSaveThumb(name);
		Debug.Log("Game saved to position: " + name);
		return path;
	}
	
	private void CreateSaveThumb(string name){
		string tempPath = SaveDialog.GetTempTexturePath();
		string path = GetSavePath()+"/"+name+".png";
		try {
			// A prepared temporary screenshot is copied over any existing thumbnail and ends the
			// method. If the copy throws, the code falls through to a fresh capture.
			if (File.Exists(tempPath)){
				File.Copy(tempPath, path, true);
				return;
			}
		} catch (Exception e){
			Debug.LogWarning("Error moving temp screenshot: " + e);
		}
		// Otherwise the path goes to a camera component picked by the active tab; the production
		// tab uses the main camera's draw-in-order camera.
		if (SingletonPrefab<Backbone>.instance.gameGUI.currentTab == GameGUI.Tab.PRODUCTION_TAB){
			SingletonPrefab<Backbone>.instance.mainCamera.drawInOrderCamera.captureSaveScreen = path;
		} else {
			SingletonPrefab<Backbone>.instance.guiCamera.GetComponent<TakeScreenshotCamera>().captureSaveScreen = path;
		}
	}
	
	public static SaveGame Load(string name, bool scenario = false, bool fullpath = false){
		string loadPath;
		if (scenario){
			loadPath = Backbone.GAME_DATA_PATH + "Scenarios";
		} else {
			loadPath = GetSavePath();
		}
		SaveGame save = null;
		try {
			string data;
			if (fullpath){
				data = File.ReadAllText(name);
			} else {
				data = File.ReadAllText(loadPath+"/"+name+".sav");
			}
			save = JsonMapper.ToObject<SaveGame>(data);
			// Each save returned from here has already been upgraded to the latest in-memory
			// format.
			save.UpgradeToLatestSaveFormat();
			return save;
		} catch (Exception e){
			// A scenario that fails to load is retried once from the mod's Scenarios folder. The
			// retry passes scenario as false, so it cannot retry again.
			if (scenario && SingletonPrefab<Backbone>.instance.store.modPath != null){
				return SaveGame.Load(SingletonPrefab<Backbone>.instance.store.modPath + "Scenarios/"+name+ ".sav", false, true);
			}
			Debug.LogWarning("Warning: Could not load savegame with name: " + name + ", exception: " + e);
			return null;
		}
	}
	
	public void SetMaxStrengths(Dictionary<Effect, int> maxConcs){
		maxStrengthConcentrations = new List<MaxStrengthConc>();
		foreach (Effect key in maxConcs.Keys){
			maxStrengthConcentrations.Add(new MaxStrengthConc(key.id, maxConcs[key]));
		}
	}
	
	public Dictionary<Effect, int> GetMaxStrengths(){
		// Returns null when nothing was stored. Ids no longer present in store.allEffects are
		// dropped.
		if (maxStrengthConcentrations == null){
			return null;
		}
		Dictionary<Effect, int> dic = new Dictionary<Effect, int>();
		foreach (MaxStrengthConc msc in maxStrengthConcentrations){
			if (SingletonPrefab<Backbone>.instance.store.allEffects.ContainsKey(msc.effect)){
				dic[SingletonPrefab<Backbone>.instance.store.allEffects[msc.effect]] = msc.conc;
			}
		}
		return dic;
	}
	
	public void GenerateRandomMap(){
		Map map = new Map();
	}
	
	public class Ingredient {
		public string[] effectIds;
		public int baseValue;
		public string locationId;
		public bool discovered;
		public string type;
		public string name;
		public int concentration;
		public int ingredientNumber;
		public int projectSize;
		
		public Ingredient(){
		}
		
		public Ingredient(DrugSpec d){
			// A null effect leaves a null id in the same slot, keeping positions aligned with the
			// spec.
			this.effectIds = new string[d.effects.Length];
			for (int i = 0; i < d.effects.Length; i ++){
				if (d.effects[i] != null){
					this.effectIds[i] = d.effects[i].id;
				}
			}
			this.baseValue = d.baseValue;
			this.type = Drug.NAME_FROM_TYPE[d.type];
			this.name =  d.name;
			this.concentration = d.concentration;
			this.ingredientNumber = d.ingredientNumber;
			// Location id and project size are copied only for ingredients that have a location;
			// others keep null and 0.
			if (d.location != null){
				this.locationId = d.location.id;
				this.projectSize = d.projectSize;
			}
		}
	}
	
	public class WorkforceData {
		public string id;
		public int n;
		
		public WorkforceData(){
		}
	}
	
	public class MaxStrengthConc {
		public int conc;
		public string effect;
		
		public MaxStrengthConc(){
		}
		
		public MaxStrengthConc(string effect, int conc){
			this.conc = conc;
			this.effect = effect;
		}
		
	}
	
	public void UpgradeToLatestSaveFormat(){
		// The steps are cumulative: a version 4 save runs this step and all three history blocks
		// in order, while a version 6 save runs only the last block.
		if (saveFormatVersion < 5 && challengeProgress != null){ // move over from integer challenge progress to hundreds for more detail return values
			for (int i = 0; i < challengeProgress.Count; i ++){
				challengeProgress[i] *= 100;
			}
		}
		if (saveFormatVersion < 5){
			// update histories to new automatic curedata figures
			Dictionary<string, int> sensitivities = new Dictionary<string, int>(){
		 		{"painkiller", 5000},
		 		{"migraine", 2500},
		 		{"antiseizure", 1000},
		 		{"anesthetic", 714},
		 		{"hypertension", 1666},
		 		{"angina", 714},
		 		{"stroke", 625},
		 		{"sicklecell", 333},
		 		{"antidepressants", 833},
		 		{"adhd", 625},
		 		{"bipoladisorder", 416},
		 		{"schizophrenia", 357},
		 		{"alzheimers", 625},
		 		{"antihistamine", 1666},
		 		{"insomnia", 900},
		 		{"anxiety", 555},
		 		{"cough", 1666},
		 		{"asthma", 1000},
		 		{"bronchitis", 625},
		 		{"tuberculosis", 4000},
		 		{"rash", 1000},
		 		{"acne", 1000},
		 		{"hairloss", 1500},
		 		{"cold", 2500},
		 		{"antibiotics", 1000},
		 		{"antimalarial", 5000},
		 		{"aids", 5000},
		 		{"hiv", 5000},
		 		{"acidreflux", 2500},
		 		{"gastroenteritis", 1250},
		 		{"appetite", 625},
		 		{"boweldisease", 700},
		 		{"diabetes", 1666},
		 		{"hyperthyroidism", 625},
		 		{"cancersymptoms", 625},
		 		{"multiplesclerosis", 400},
		 		{"cancervaccine", 5000},
		 		{"gout", 625},
		 		{"liverdisease", 625},
		 		{"warts", 2500},
		 		{"femalecontraceptive", 2000},
		 		{"erectiledysfunction", 1000},
		 		{"malecontraceptive", 2000}
	 		};
			UpdateHistories(sensitivities);
		}
		if (saveFormatVersion < 6){
			// update histories to new automatic curedata figures
			Dictionary<string, int> sensitivities = new Dictionary<string, int>(){
		 		{"malecontraceptive", 2250}
	 		};
			UpdateHistories(sensitivities);
		}
		if (saveFormatVersion < 7){
			// update histories to new automatic curedata figures
			Dictionary<string, int> sensitivities = new Dictionary<string, int>(){
				{"antimalarial", 3750},
		 		{"tuberculosis", 3750},
		 		{"aids", 3750},
		 		{"hiv", 3750},
		 		{"cancervaccine", 3000},
	 		};
			UpdateHistories(sensitivities);
		}
	}
	
	/// <summary>
	/// Rescales each listed effect's market history by its current sensitivity divided by the old
	/// one. A current 2000 over a listed 2500 passes 0.8 to ChangeEntireHistoryByFactor. Every key
	/// must exist in both store.allEffects and marketData.histories, because both lookups use the
	/// indexer.
	/// </summary>
	private void UpdateHistories(Dictionary<string, int> oldSensitivities){
		Dictionary<string, MarketSimulator.History> idToHist = new Dictionary<string, MarketSimulator.History>();
		foreach (MarketSimulator.History h in marketData.histories){
			idToHist[h.id] = h;
		}
		
		foreach (string key in oldSensitivities.Keys){
			Effect e = SingletonPrefab<Backbone>.instance.store.allEffects[key];
			MarketSimulator.History h = idToHist[key];
			// The float cast avoids integer division, which would truncate a factor such as 0.8 to
			// 0.
			float currFactor = (float)e.sensitivity / oldSensitivities[key];
			h.ChangeEntireHistoryByFactor(currFactor);
		}
	}
}
