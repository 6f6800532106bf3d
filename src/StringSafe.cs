/*
 * Loads localized text for every language found as strings-<code>.data files, plus per-language
 * name and drug-name tables, and expands codes inside text. LoadStrings reads the game data
 * folder, then the mod folder, where matching codes overwrite the game's text. UpdateLanguage then
 * points the current tables at the language from globalSave, or at the first listed language if
 * none is set. SS turns &CODE> into text, {n} into inserts and &$> into the currency sign with
 * grouped digits, repeating its pass so text pulled in by a code is expanded too. The currency
 * sign and separator are static and set by UpdateMoneySign.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using System.IO;
public class StringSafe
{
    public List<string> languageList;
    private Dictionary<string, string> currentLanguageStrings;
    private Dictionary<string, DrugNameSpec> drugNamesByLanguage;
    public DrugNameSpec drugNames;
    private Dictionary<string, NameSpec> nameSpecByLanguage;
    public NameSpec nameSpec;
    /// <summary>
    /// Language code, then text code, then text; both load paths write into this same table, so mod
    /// files merge into the game's entries.
    /// </summary>
    private Dictionary<string, Dictionary<string, string>> strings = new Dictionary<string, Dictionary<string, string>>();
    private string currentLanguageCode;
    private Regex codeRegex;
    private Regex insertRegex;
    private Regex currencyRegex;
    private const int MAX_RECURSIONS = 5;
    /// <summary>
    /// Lazy, so '&amp;A&gt; and &amp;B&gt;' gives two matches, A and B. insertPattern takes exactly
    /// one character, so only {0} to {9} can be filled. currencyPattern matches '&amp;$&gt;' or
    /// '&amp;&gt;', an optional space, then digits, capturing the digits; for example, '&amp;$&gt;
    /// 2500' captures '2500'.
    /// </summary>
    private const string codePattern = @"&(.*?)>";
    private const string insertPattern = @"{(.)}";
    private const string currencyPattern = @"&\$?> ?([0-9]+)";
    public StringSafe()
    {
        codeRegex = new Regex(codePattern);
        insertRegex = new Regex(insertPattern);
        currencyRegex = new Regex(currencyPattern);
    }

    private static string PATH = Backbone.GAME_DATA_PATH;

    public class TextCode
    {
        public TextCode() { }
        public string code { get; set; }
        public string text { get; set; }
    }

    public void LoadStrings(string modPath)
    {
        languageList = new List<string>();
        LoadStringsAtPath(PATH);
        if (modPath != null)
        {
            LoadStringsAtPath(modPath);
        }
		UpdateLanguage();
        UpdateMoneySign();
    }

    private void LoadStringsAtPath(string path)
    {
        DirectoryInfo dir = new DirectoryInfo(path);
        FileInfo[] info = dir.GetFiles();
        // Sorted by name ignoring case, so each folder's languages are added in alphabetical order
        // and languageList[0] is predictable.
        Array.Sort(info, (x, y) => StringComparer.OrdinalIgnoreCase.Compare(x.Name, y.Name));

        //Load all "strings" files sequentially.
        string filePath;
        string languageCode;

        foreach (FileInfo f in info)
        {
            // The name must start with 'strings-' and end with '.data', both case-sensitive, and
            // the code is what lies between: 'strings-en.data' has 15 characters, and Substring(8,
            // 2) gives 'en'.
            if (f.Name.Length > 8 &&
                f.Name.Substring(0, 8).Equals("strings-") &&
                f.Name.Substring(f.Name.Length - 5).Equals(".data"))
            {
                languageCode = f.Name.Substring(8, f.Name.Length - 13);
                // Languages found only in the mod are appended after the game's; a language
                // already listed is not added again.
                if (!languageList.Contains(languageCode))
                {
                    languageList.Add(languageCode);
                }
            }
        }

        //Now we should have load ALL languages
        foreach (string code in languageList)
        {
            // On the mod pass this also visits the game's languages. A missing file is skipped,
            // and a later file's text replaces earlier text for the same code, while codes it
            // lacks keep their earlier text.
            filePath = path + "strings-" + code + ".data";
            if (!strings.ContainsKey(code))
            {
                strings[code] = new Dictionary<string, string>();
            }
            
            if (File.Exists(filePath))
            {
                string json = System.IO.File.ReadAllText(filePath);
                TextCode[] textLines = JsonMapper.ToObject<TextCode[]>(json);
                foreach (TextCode tc in textLines)
                {
                    strings[code][tc.code] = tc.text;
                }
            }
        }
    }

    public void UpdateLanguage()
    {
        // Needs store.globalSave already loaded, and the chosen code must have a strings table, or
        // the indexer throws.
        currentLanguageCode = Backbone.instance.store.globalSave.GetLanguageCode();
        if (currentLanguageCode == null)
        {
            currentLanguageCode = languageList[0];
        }
        currentLanguageStrings = strings[currentLanguageCode];
        // The name tables stay unset until LoadNames and LoadDrugNames have run, so a later call
        // is needed to assign drugNames and nameSpec.
        if (drugNamesByLanguage != null)
        {
            drugNames = drugNamesByLanguage[currentLanguageCode];
        }
        if (nameSpecByLanguage != null)
        {
            nameSpec = nameSpecByLanguage[currentLanguageCode];
        }
    }

    public void UpdateMoneySign()
    {
        // A missing symbol becomes '$'. The separator setting is a word mapped to a character, and
        // a missing or unknown word gives ','.
        string symbol = Backbone.instance.store.globalSave.GetGenericSetting<string>("currencySymbol");
        if(symbol == null){
            symbol = "$";
        }
        string delimiter = Backbone.instance.store.globalSave.GetGenericSetting<string>("currencySeparator");
        if(delimiter == "comma"){
            delimiter = ",";
        }
        else if(delimiter == "apostrophe"){
            delimiter = "'";
        }
        else if(delimiter == "space"){
            delimiter = " ";
        }
        else if(delimiter == "none"){
            delimiter = string.Empty;
        }
        else if (delimiter == "fullstop")
        {
            delimiter = ".";
        }
        else{
            delimiter = ",";
        }
        MONEY_SIGN = symbol;
        // Zero decimal digits make the 'n' format print whole numbers only: with the 'space'
        // setting, AddSeparators(1234567) gives '1 234 567', and with 'none' it gives '1234567'.
        THOUSAND_SEPARATOR = new System.Globalization.NumberFormatInfo(){ NumberGroupSeparator = delimiter, NumberDecimalDigits = 0 };
    }

    public static string MONEY_SIGN;
    public static System.Globalization.NumberFormatInfo THOUSAND_SEPARATOR;
/*
Parses the string for codes (pattern is &CODE_NAME>) with CODE_NAME being the key in the current language's strings
Setting the second parameter fills {0}, {1}, ... inserts, NOT RECOMMENDED for localization
The code &$> is replaced by the money sign, and the number after it gets thousand separators
Codes that cannot be found are logged as errors
Examples:
	SS("&TITLE>")		->	displays the corresponding text
	SS("Hello &NAME>")	->	Hello World! (assuming NAME is a code for World)
*/
    public string SS(string s)
    {
        return SS(s, null);
    }

    public static string AddSeparators(int value)
    {
        // Uses the format set by UpdateMoneySign.
        return value.ToString("n", THOUSAND_SEPARATOR);
    }

    public string SS(string s, string[] inserts)
    {
        MatchCollection ms;
        MatchCollection ins = null;
        int count = 0;
        // Always runs MAX_RECURSIONS passes, so codes nested up to five deep expand. Each pass
        // fills inserts before codes, so a {0} brought in by a code's text is filled on the next
        // pass.
        for (; count < MAX_RECURSIONS; count++)
        {
            //Handle inserts
            if (inserts != null)
            {
                ins = insertRegex.Matches(s);
                foreach (Match mm in ins)
                {
                    try
                    {
                        // Replace swaps every occurrence of the token; an index that is not a
                        // digit or lies past the end of inserts is logged, and the token is left
                        // in the text.
                        s = s.Replace(mm.Groups[0].Value, inserts[int.Parse(mm.Groups[1].Value)]);
                    }
                    catch (Exception)
                    {
                        Debug.LogError("Insert code could not be found in StringSafe:" + mm.Groups[1].Value);
                    }
                }
            }

            ms = codeRegex.Matches(s);
            foreach (Match m in ms)
            {
                try
                {
                    // A &$> token groups the digits of every currency amount in the string, then
                    // every &$> becomes MONEY_SIGN. With ',' and '$', '&$> 1500' becomes '&$>
                    // 1,500' and then '$ 1,500'.
                    if (m.Groups[1].Value == "$")
                    {
                        MatchCollection currency = currencyRegex.Matches(s);
                        
                        // Last match first, so each splice leaves the earlier matches' positions as
                        // they were.
                        for (int i = currency.Count - 1; i >= 0; i--)
                        {
                            Group group = currency[i].Groups[1];
                            string addedSeparators = AddSeparators(int.Parse(group.Value));
                            s = s.Remove(group.Index, group.Length).Insert(group.Index, addedSeparators);
                        }
                        s = s.Replace(m.Groups[0].Value, MONEY_SIGN);
                    }
                    else
                    {
                        // An unknown code throws in the lookup, is logged and stays in the text,
                        // so it is logged again on each later pass.
                        s = s.Replace(m.Groups[0].Value, currentLanguageStrings[m.Groups[1].Value]);
                    }
                }
                catch (Exception)
                {
                    // Amounts beyond the int range also fail in int.Parse and are logged here with
                    // the code '$'.
                    Debug.LogError("Replace code could not be found in StringSafe:" + m.Groups[1].Value);
                }
            }
        }
        return s;
    }

    /// <summary>
    /// Looks up any language, not only the current one, and returns null instead of throwing when
    /// the language or code is missing.
    /// </summary>
    public string GetStringFromCode(string languageCode, string stringCode)
    {
        if (strings.ContainsKey(languageCode))
        {
            Dictionary<string, string> languageStrings = strings[languageCode];
            if (languageStrings.ContainsKey(stringCode))
            {
                return languageStrings[stringCode];
            }
        }
        return null;
    }

    /// <summary>
    /// Same rule as Store's lookup: a mod copy wins when present, and any exception falls back to
    /// the game data folder.
    /// </summary>
    private string GetPathForFile(string file)
    {
        try
        {
            if (Backbone.instance.store.modPath != null && File.Exists(Backbone.instance.store.modPath + file))
            {
                return Backbone.instance.store.modPath + file;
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

    /// <summary>
    /// Reads one file per language in languageList, each looked up in the mod folder first; a
    /// missing file throws from ReadAllText, which LoadStore catches. nameSpec itself changes only
    /// on the next UpdateLanguage.
    /// </summary>
    public void LoadNames()
    {
        nameSpecByLanguage = new Dictionary<string, NameSpec>();

        foreach (string langCode in languageList)
        {
            string fullPath = GetPathForFile("names-" + langCode + ".data");
            string json = File.ReadAllText(fullPath);
            NameSpec nameSpec = JsonMapper.ToObject<NameSpec>(json);
            nameSpecByLanguage[langCode] = nameSpec;
        }
    }

    public void LoadDrugNames()
    {
        drugNamesByLanguage = new Dictionary<string, DrugNameSpec>();

        foreach (string langCode in languageList)
        {
            string fullPath = GetPathForFile("drugNames-" + langCode + ".data");
            string json = File.ReadAllText(fullPath);
            DrugNameSpec drugNameSpec = JsonMapper.ToObject<DrugNameSpec>(json);
            // Init runs on each spec before it is stored.
            drugNameSpec.Init();
            drugNamesByLanguage[langCode] = drugNameSpec;
        }
    }
}
