// Stand-in for the IniParser helper class (an .ini settings file: read on creation, settings got
// and added by section and name, saved back to the same file). Reading and writing are handed on
// to the ini-parser-netstandard package, referenced under the alias IniParserPackage because its
// namespace is also called IniParser.
extern alias IniParserPackage;

using System.Text;
using FileIniDataParser = IniParserPackage::IniParser.FileIniDataParser;
using IniData = IniParserPackage::IniParser.Model.IniData;

public class IniParser {
	readonly string iniFilePath;
	readonly FileIniDataParser parser = new FileIniDataParser();
	readonly IniData data;

	// Reads the file at iniPath; section and setting names are matched ignoring case.
	public IniParser(string iniPath) {
		iniFilePath = iniPath;
		parser.Parser.Configuration.CaseInsensitive = true;
		data = parser.ReadFile(iniPath);
	}

	// The setting's value, or null when the section or setting isn't there.
	public string GetSetting(string sectionName, string settingName) {
		if (!data.Sections.ContainsSection(sectionName)) {
			return null;
		}
		return data[sectionName][settingName];
	}

	// Sets the setting, adding the section or setting when missing.
	public void AddSetting(string sectionName, string settingName, string settingValue) {
		data[sectionName][settingName] = settingValue;
	}

	// Writes every section and setting back to the file read.
	public void SaveSettings() {
		parser.WriteFile(iniFilePath, data, new UTF8Encoding(false));
	}
}
