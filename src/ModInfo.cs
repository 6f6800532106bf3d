using System;
using System.IO;
using LitJson;
using UnityEngine;

/// <summary>
/// Description of a mod folder, read from its modinfo.data. A mod folder holds replacement data
/// files under the same names as the game's own.
/// </summary>
public class ModInfo
{
	private const string INFO_FILE = "modinfo.data";

	public string modName;

	/// <summary>
	/// path is the mod folder and ends with a path separator. Returns null when the folder or its
	/// info file is missing or the info file cannot be read.
	/// </summary>
	public static ModInfo LoadModAtPath(string path) {
		try {
			string infoPath = path + INFO_FILE;
			if (!File.Exists(infoPath)) {
				return null;
			}
			return JsonMapper.ToObject<ModInfo>(File.ReadAllText(infoPath));
		} catch (Exception e) {
			Debug.LogWarning("Could not read mod info at " + path + ": " + e.Message);
			return null;
		}
	}
}
