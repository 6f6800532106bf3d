/*
 * Loads the game's static data from JSON files, parsed with LitJson, into lookup tables, and reads
 * and writes settings in an ini file. Calls must go in order: LoadGlobalSaveAndCheckForMods sets
 * globalSave and modPath, then LoadStrings builds stringSafe, whose language choice reads
 * globalSave. LoadStore then fills the tables and needs stringSafe. Each data file is looked up in
 * the mod folder first and in the game data folder otherwise. If a load fails while a mod is
 * active, the mod is dropped, the failing file name is kept on the backbone and the game restarts;
 * CheckForRevert later reports that file once in a dialog.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using LitJson;
using UnityEngine.SocialPlatforms;

public class Store
{
    #region "Init"

    public MapGenerator freeBuild;
    public Dictionary<string, Challenge> challengeById;
    public Dictionary<string, AISpec> aiSpecById;
    public List<AvailableResolution> availableResolutions;
    public StringSafe stringSafe;
    public PaintSpec paintData;
    public GlobalSave globalSave;
    public Dictionary<string, EventSpec> eventsById;
    public Dictionary<string, LoanSpec> loansById;
    public EquipmentSpec straightBeltEquipmentSpec;
    public EquipmentSpec cornerBeltEquipmentSpec;
    public EquipmentSpec tBeltEquipmentSpec;
    public EquipmentSpec cBeltEquipmentSpec;

    public string modPath;
    public ModInfo modInfo;
    public List<Scenario> scenarios;


    private const string SECTION_DISPLAY = "DisplaySettings";
    private const string RESOLUTION_WIDTH = "resolutionWidth";
    private const string RESOLUTION_HEIGHT = "resolutionHeight";
    private const string FULL_SCREEN = "fullScreen";
    private const string MIP_MAP_BIAS = "MIP_MAP_BIAS";
    private const string V_SYNC = "VSYNC";

    private const string SECTION_LANGUAGES = "Languages";
    private const string LANGUAGE_LIST = "languageList";

    public const string SECTION_AUDIO = "AUDIO";
    public const string SECTION_DEBUG = "DEBUG";

    /// <summary>
    /// Filled by LoadEffects: effectsByLevel keeps every effect in file order per level, allEffects
    /// maps id to effect, and effectsByFamily maps family, then level, to one effect.
    /// </summary>
    public Dictionary<int, List<Effect>> effectsByLevel = new Dictionary<int, List<Effect>>();
    public Dictionary<string, Effect> allEffects = new Dictionary<string, Effect>();
    public Dictionary<string, Dictionary<int, Effect>> effectsByFamily = new Dictionary<string, Dictionary<int, Effect>>();
    public Dictionary<string, EquipmentSpec> equipmentSpecsById = new Dictionary<string, EquipmentSpec>();
    public List<LocationSpec> locations = new List<LocationSpec>();
    public Dictionary<string, LocationSpec> locationsById = new Dictionary<string, LocationSpec>();
    public Dictionary<string, ResearchSpec> researchById = new Dictionary<string, ResearchSpec>();
    /// <summary>
    /// Pass-throughs to stringSafe; both stay null until LoadStore's final UpdateLanguage call,
    /// because the call inside LoadStrings runs before the per-language name tables exist.
    /// </summary>
    public DrugNameSpec drugNames { 
        get {return stringSafe.drugNames;}
    }
    public NameSpec nameSpec {
        get {return stringSafe.nameSpec;}   
    }

    public static Backbone backbone {
        get { return SingletonPrefab<Backbone>.instance; }
    }

    /// <summary>
    /// Returns true only when a mod is active. In that case it logs the failure, clears modPath,
    /// asks globalSave to drop the mod and stores the file name for CheckForRevert. It then starts
    /// a coroutine that runs RestartGame through TWMath.DoInOneFrame. Callers return false on true
    /// and rethrow on false.
    /// </summary>
    private bool CheckIfModAndRestart(string currentFile)
    {
        if (modPath != null)
        {
            Debug.Log("Something went wrong when loading file: " + currentFile + ". Note this file might be in the mod or something in the mod has made something in the original game file incompatible.");
            modPath = null;
            backbone.revertedToVanilla = currentFile;
            globalSave.SetMod(null);
            backbone.StartCoroutine(TWMath.DoInOneFrame(backbone.RestartGame));
            return true;
        }

        return false;
    }

    /// <summary>
    /// Must run before LoadStrings and LoadStore, which read globalSave and modPath. If
    /// ModInfo.LoadModAtPath returns null, only the in-memory modPath is cleared, so data loads
    /// from the game folder while globalSave still holds the mod path.
    /// </summary>
    public void LoadGlobalSaveAndCheckForMods()
    {
        LoadGlobalSave();
        modPath = globalSave.modPath;
        if (modPath != null)
        {
            modInfo = ModInfo.LoadModAtPath(modPath);

            if (modInfo != null)
            {
                Debug.Log("Loading mod: " + modPath);
            }
            else
            {
                Debug.Log("Could not load mod: " + modPath);
                modPath = null;
            }
        }
    }

    /// <summary>
    /// Builds a new StringSafe on each call; the name passed to CheckIfModAndRestart is only the
    /// label shown to the player, not a real path.
    /// </summary>
    public bool LoadStrings()
    {
        try
        {
            stringSafe = new StringSafe();
            stringSafe.LoadStrings(modPath);
        }
        catch (Exception e)
        {
            if (CheckIfModAndRestart("strings-XX.data"))
            {
                return false;
            }
            else
            {
                throw e;
            }
        }
        return true;
    }

    /// <summary>
    /// Load all the data we need except the strings. If a mod caused an error, revert to Vanilla and return false.
    /// Otherwise return true.
    /// </summary>
    /// <returns></returns>
    public bool LoadStore()
    {
        // Set before each step so the catch block can report which file was being read; the last
        // step's value is a label rather than a file name.
        string currentFile = null;

        try
        {
            // Effects load first because LoadEvents checks cure ids against allEffects.
            currentFile = "effects.data";
            LoadEffects();

            // LoadNames walks stringSafe.languageList, so LoadStrings must already have run.
            currentFile = "names-xx.data";
            stringSafe.LoadNames();

            currentFile = "locations.data";
            LoadLocations();

            currentFile = "research.data";
            LoadResearch();

            currentFile = "equipment.data";
            LoadEquipment();

            currentFile = "paint.data";
            LoadPaint();

            currentFile = "resolutions.data";
            LoadResolutions();

            currentFile = "scenarios.data";
            LoadScenarios();

            currentFile = "events.data";
            LoadEvents();

            currentFile = "loans.data";
            LoadLoans();

            currentFile = "ai.data";
            LoadAis();

            currentFile = "drugNames-xx.data";
            stringSafe.LoadDrugNames();

            // Runs last because UpdateLanguage assigns nameSpec and drugNames only once their
            // per-language tables exist; the call made inside LoadStrings leaves them unset.
            currentFile = "updating language...";
            stringSafe.UpdateLanguage();
        }
        catch (Exception e)
        {
            if (CheckIfModAndRestart(currentFile))
            {
                return false;
            }
            else
            {
                throw e;
            }
        }

        return true;
    }

    public void CheckForRevert()
    {
        // revertedToVanilla holds the file name stored by CheckIfModAndRestart; it is passed as
        // the first insert of the localized message and then cleared, so the dialog appears once
        // per revert.
        if (backbone.revertedToVanilla != null)
        {
            SingletonPrefab<Backbone>.instance.CreateYesNoDialog().AnimateIn(
                    SingletonPrefab<Backbone>.instance.SS("&revertedToVanillaTitle>"),
                    SingletonPrefab<Backbone>.instance.SS("&revertedToVanilla>", new string[] { backbone.revertedToVanilla }),
                    true,
                    false,
                    true,
                    0.0f
                );
            backbone.revertedToVanilla = null;
        }
    }

    /// <summary>
    /// A mod file of the same name wins when it exists, and any exception from the check falls back
    /// to the game data folder. Paths are joined by plain concatenation, so modPath and
    /// GAME_DATA_PATH need their trailing separator. For example, 'effects.data' with no mod gives
    /// GAME_DATA_PATH + 'effects.data'.
    /// </summary>
    private string GetPathForFile(string file)
    {
        try
        {
            if (modPath != null && File.Exists(modPath + file))
            {
                return modPath + file;
            }
            else
            {
                return Backbone.GAME_DATA_PATH + file;
            }
        }
        catch (Exception)
        {
            return Backbone.GAME_DATA_PATH + file;
        }
    }

    #endregion

    #region "Effects"

    private void LoadEffects()
    {
        string fullPath = GetPathForFile("effects.data");
        string json = File.ReadAllText(fullPath);
        Effect[] effects = JsonMapper.ToObject<Effect[]>(json);
        foreach (Effect e in effects)
        {
            // helpRate falls back to cureRate, then to 50: helpRate 0 with cureRate 30 gives 30,
            // and both 0 gives 50. A nonzero helpRate is kept as it is.
            if (e.helpRate == 0)
            {
                e.helpRate = e.cureRate;
                if (e.helpRate == 0)
                {
                    e.helpRate = 50; //If rate not set, set it to this
                }
            }
            // Init gets the already loaded strings before the effect is indexed.
            e.Init(stringSafe);
            // A repeated id replaces the earlier entry here, but both effects stay in
            // effectsByLevel; in effectsByFamily the last effect for a given family and level
            // wins.
            allEffects[e.id] = e;
            if (!effectsByLevel.ContainsKey(e.level))
            {
                effectsByLevel[e.level] = new List<Effect>();
            }
            effectsByLevel[e.level].Add(e);
            if (e.family != null)
            {
                if (!effectsByFamily.ContainsKey(e.family))
                {
                    effectsByFamily[e.family] = new Dictionary<int, Effect>();
                }
                effectsByFamily[e.family][e.level] = e;
            }
        }
        // 'none' is a key whose value is null, so ContainsKey('none') is true, as LoadEvents
        // checks, and looking up 'none' returns null instead of throwing.
        allEffects["none"] = null;
    }

    public Dictionary<int, List<Effect>> GetEffectLists()
    {
        return TWMath.DeepCopyDictionaryOfLists(this.effectsByLevel);
    }

    /// <summary>
    /// Returns a new list of the same Effect objects, so callers can add or remove entries without
    /// changing the store's list; a level with no effects throws KeyNotFoundException.
    /// </summary>
    public List<Effect> GetEffectList(int level)
    {
        return new List<Effect>(effectsByLevel[level]);
    }

    #endregion

    #region "Locations"

    /// <summary>
    /// A new list, in the order left by the shuffle in LoadLocations.
    /// </summary>
    public List<LocationSpec> GetLocationList()
    {
        return new List<LocationSpec>(locations);
    }

    #endregion

    #region "Formatting"

    /// <summary>
    /// Uses the player's product name when GetProduct finds a product with a name. Otherwise it
    /// joins the ids of the non-null effects, sums their character codes, and lets nameSpec choose
    /// a chemical name from that sum and the type. Addition ignores order, so the same effects in
    /// any order give the same name; for example, ids 'a' and 'b' give 97 + 98 = 195. When nPacked
    /// is above 1, ' x n' is appended, as in 'Name x 3'.
    /// </summary>
    public string CalculateNameFromString(Effect[] effects, int concentration, Drug.Type type, int nPacked)
    {
        ProductData d = backbone.currentGame.GetProduct(effects, concentration, type, GameState.PLAYER);
        string name;
        if (d == null || d.name == null)
        {
            string totalString = string.Empty;
            foreach (Effect e in effects)
            {
                if (e != null)
                {
                    totalString += e.id;
                }
            }
            int sum = 0;
            foreach (char c in totalString)
            {
                sum = sum + c;
            }
            name = nameSpec.GetChemicalName(sum, type);
        }
        else
        {
            name = d.name;
        }
        if (nPacked > 1)
        {
            name = name + " x " + nPacked;
        }
        return name;
    }

    #endregion
    #region "Equipment"

    private void LoadEquipment()
    {
        string fullPath = GetPathForFile("equipment.data");
        string json = File.ReadAllText(fullPath);
        EquipmentSpec[] equipment = JsonMapper.ToObject<EquipmentSpec[]>(json);
        // A repeated id overwrites the earlier spec; CalculateAllValues runs on each spec right
        // after it is indexed.
        foreach (EquipmentSpec e in equipment)
        {
            equipmentSpecsById[e.id] = e;
            e.CalculateAllValues();
        }

        // These four ids must be present in the loaded equipment file; a missing one throws
        // KeyNotFoundException, which LoadStore handles.
        straightBeltEquipmentSpec = equipmentSpecsById["belt_straight"]; 
        cornerBeltEquipmentSpec = equipmentSpecsById["belt_corner"]; 
        tBeltEquipmentSpec = equipmentSpecsById["t_belt"]; 
        cBeltEquipmentSpec = equipmentSpecsById["c_belt"]; 
    }

    #endregion
    #region "Paint"

    private void LoadPaint()
    {
        string fullPath = GetPathForFile("paint.data");
        string json = File.ReadAllText(fullPath);
        paintData = JsonMapper.ToObject<PaintSpec>(json);
    }

    #endregion

    #region "Locations"

    private void LoadLocations()
    {
        string fullPath = GetPathForFile("locations.data");
        string json = File.ReadAllText(fullPath);
        LocationSpec[] locationList = JsonMapper.ToObject<LocationSpec[]>(json);
        foreach (LocationSpec d in locationList)
        {
            locations.Add(d);
            locationsById[d.id] = d;
        }
        // Shuffled in place after loading, so the list order can change between loads while
        // locationsById is unaffected.
        TWMath.KnuthShuffle(locations);
    }

    #endregion
    #region "Research"

    private void LoadResearch()
    {
        string fullPath = GetPathForFile("research.data");
        string json = File.ReadAllText(fullPath);
        ResearchSpec[] researchList = JsonMapper.ToObject<ResearchSpec[]>(json);
        foreach (ResearchSpec d in researchList)
        {
            researchById[d.id] = d;
        }
        //Calculate connections after we've built a list of all the research
        //else we might try to connect to a piece of research that doesn't exist yet
        foreach (ResearchSpec d in researchList)
        {
            d.CacheConnections();
        }
    }
    #endregion

    #region "Resolutions"

    private void LoadResolutions()
    {
        string fullPath = GetPathForFile("resolutions.data");
        string json = File.ReadAllText(fullPath);
        AvailableResolution[] resolutions = JsonMapper.ToObject<AvailableResolution[]>(json);
        availableResolutions = new List<AvailableResolution>(resolutions);
    }

    #endregion 

    #region "Scenarios"
    private void LoadScenarios()
    {
        string fullPath = GetPathForFile("scenarios.data");
        string json = File.ReadAllText(fullPath);
        scenarios = JsonMapper.ToObject<List<Scenario>>(json);

        challengeById = new Dictionary<string, Challenge>();
        foreach (Scenario s in scenarios)
        {
            // Scenarios without challenges are skipped; all scenarios share one challenge table,
            // so a repeated challenge id keeps the last one.
            if (s.challenges != null)
            {
                foreach (Challenge c in s.challenges)
                {
                    challengeById[c.id] = c;
                }
            }
        }
        // The free-build generator lives in a Scenarios subfolder and can also be overridden by
        // the mod.
        string freebuildPath = GetPathForFile("Scenarios/freebuild.gen");
        string freeBuildJson = File.ReadAllText(freebuildPath);
        freeBuild = JsonMapper.ToObject<MapGenerator>(freeBuildJson);
    }
    #endregion
    #region "Global save"
    private void LoadGlobalSave()
    {
        // Read from GlobalSave.GetPath() directly, never from the mod folder; a missing file gives
        // a default GlobalSave, and Init runs in both cases.
        if (File.Exists(GlobalSave.GetPath()))
        {
            string fileString = File.ReadAllText(GlobalSave.GetPath());
            globalSave = JsonMapper.ToObject<GlobalSave>(fileString);
        }
        else
        {
            globalSave = new GlobalSave();
        }
        globalSave.Init();
    }
    #endregion

    #region "Events"

    private void LoadEvents()
    {
        string fullPath = GetPathForFile("events.data");
        eventsById = new Dictionary<string, EventSpec>();

        string json = File.ReadAllText(fullPath);
        EventSpec[] events = JsonMapper.ToObject<EventSpec[]>(json);
        foreach (EventSpec e in events)
        {
            eventsById[e.id] = e;

            // An unknown cure id only logs a warning and loading continues; the check relies on
            // LoadEffects having filled allEffects first.
            foreach (EventSpec.CureDemand cureDemand in e.cureDemandChanges)
            {
                if (!allEffects.ContainsKey(cureDemand.cureId))
                {
                    Debug.LogWarning("Warning: cureId '" + cureDemand.cureId + "' does not exist.");
                }
            }
        }
    }

    private void LoadLoans()
    {
        string fullPath = GetPathForFile("loans.data");
        loansById = new Dictionary<string, LoanSpec>();

        string json = File.ReadAllText(fullPath);
        LoanSpec[] loans = JsonMapper.ToObject<LoanSpec[]>(json);
        foreach (LoanSpec e in loans)
        {
            // A repeated id keeps the last loan.
            loansById[e.id] = e;
        }
    }

    #endregion

    #region "AIs"

    private void LoadAis()
    {
        string fullPath = GetPathForFile("ai.data");
        aiSpecById = new Dictionary<string, AISpec>();
        string json = File.ReadAllText(fullPath);
        AISpec[] aiList = JsonMapper.ToObject<AISpec[]>(json);
        foreach (AISpec p in aiList)
        {
            // A repeated id keeps the last AI spec.
            aiSpecById[p.id] = p;
        }
    }

    #endregion

    #region "Get research"

    /// <summary>
    /// Scans every research entry, comparing GetMachine() with the given spec using ==; it returns
    /// the first match in dictionary order, or null when none match.
    /// </summary>
    public ResearchSpec GetResearchForMachine(EquipmentSpec machine)
    {
        foreach (ResearchSpec research in researchById.Values)
        {
            if (research.GetMachine() == machine)
            {
                return research;
            }
        }

        return null;
    }

    #endregion

    #region "INI"
    private IniParser iniParser;
    /// <summary>
    /// Created on first use by any settings call; the config path is always under GAME_DATA_PATH,
    /// never the mod folder.
    /// </summary>
    private void InitParser()
    {
        if (iniParser == null)
        {
            iniParser = new IniParser(Backbone.GAME_DATA_PATH + "Settings/config.ini");
        }
    }
    /// <summary>
    /// Each setter writes its value and saves the whole file at once, so several changes mean
    /// several saves.
    /// </summary>
    public void SetFloatSetting(string section, string setting, float value)
    {
        InitParser();
        iniParser.AddSetting(section, setting, value + "");
        iniParser.SaveSettings();
    }

    public void SetBoolSetting(string section, string setting, bool value)
    {
        InitParser();
        // Booleans are stored as '1' or '0', which matches how GetBoolSetting and
        // LoadResolutionFromIni read them.
        iniParser.AddSetting(section, setting, value ? "1" : "0");
        iniParser.SaveSettings();
    }

    public void SetIntSetting(string section, string setting, int value)
    {
        InitParser();
        iniParser.AddSetting(section, setting, value + "");
        iniParser.SaveSettings();
    }

    public float GetFloatSetting(string section, string setting, float defaultValue)
    {
        InitParser();
        string valueString = iniParser.GetSetting(section, setting);
        float outValue;

        // A missing setting or unparsable text falls back to defaultValue, because float.Parse
        // throws on null or bad input.
        try
        {
            outValue = float.Parse(valueString);
        }
        catch (Exception)
        {
            outValue = defaultValue;
        }

        return outValue;
    }

    public bool GetBoolSetting(string section, string setting, bool defaultValue)
    {
        InitParser();
        string valueString = iniParser.GetSetting(section, setting);
        bool outValue;

        try
        {
            // Only the integer 1 is true: '1' gives true, '0' or '2' give false, and missing or
            // non-numeric text gives defaultValue.
            outValue = int.Parse(valueString) == 1;
        }
        catch (Exception)
        {
            outValue = defaultValue;
        }

        return outValue;
    }

    public int GetIntSetting(string section, string setting, int defaultValue)
    {
        InitParser();
        string valueString = iniParser.GetSetting(section, setting);
        int outValue;

        try
        {
            outValue = int.Parse(valueString);
        }
        catch (Exception)
        {
            outValue = defaultValue;
        }

        return outValue;
    }

    public string GetStringSetting(string section, string setting, string defaultValue)
    {
        InitParser();
        string valueString = iniParser.GetSetting(section, setting);

        // Only a missing setting uses defaultValue; any non-null value, even an empty one, is
        // returned as is.
        if (valueString == null)
        {
            valueString = defaultValue;
        }

        return valueString;
    }

    public void LoadResolutionFromIni()
    {
        InitParser();
        string screenWidthString = iniParser.GetSetting(SECTION_DISPLAY, RESOLUTION_WIDTH);
        string screenHeightString = iniParser.GetSetting(SECTION_DISPLAY, RESOLUTION_HEIGHT);
        string fullScreenString = iniParser.GetSetting(SECTION_DISPLAY, FULL_SCREEN);

        // The display's current mode is the fallback for width and height.
        int currentWidth = Screen.currentResolution.width;
        int currentHeight = Screen.currentResolution.height;

        int newWidth;
        int newHeight;
        try
        {
            // Width and height are parsed together, so if either is missing or bad, both fall back
            // to the current values.
            int parsedNewWidth = int.Parse(screenWidthString);
            int parsedNewHeight = int.Parse(screenHeightString);
            newWidth = parsedNewWidth;
            newHeight = parsedNewHeight;
        }
        catch (Exception)
        {
            newWidth = currentWidth;
            newHeight = currentHeight;
        }


        bool currentFullScreen = Screen.fullScreen;
        bool newFullScreen;

        try
        {
            newFullScreen = int.Parse(fullScreenString) == 1;
        }
        catch (Exception)
        {
            newFullScreen = currentFullScreen;
        }

        // SetResolution runs only when size or full-screen state differs from the current one.
        if (newFullScreen != currentFullScreen || newWidth != currentWidth || newHeight != currentHeight)
        {
            Screen.SetResolution(newWidth, newHeight, newFullScreen);
        }

        //We want VSync on
        QualitySettings.vSyncCount = 1;
    }

    /// <summary>
    /// A null argument leaves that setting as it was; the file is saved once at the end.
    /// </summary>
    public void SaveResolutionToIni(int? newWidth, int? newHeight, bool? fullScreen)
    {
        InitParser();
        if (newWidth != null)
        {
            iniParser.AddSetting(SECTION_DISPLAY, RESOLUTION_WIDTH, "" + (int)newWidth);
        }
        if (newHeight != null)
        {
            iniParser.AddSetting(SECTION_DISPLAY, RESOLUTION_HEIGHT, "" + (int)newHeight);
        }
        if (fullScreen != null)
        {
            int fullScreenNumber = (bool)fullScreen ? 1 : 0;
            iniParser.AddSetting(SECTION_DISPLAY, FULL_SCREEN, "" + fullScreenNumber);
        }

        iniParser.SaveSettings();
    }
    #endregion
}
