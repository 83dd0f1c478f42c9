/*
 * Stores a small set of settings as "name value" lines joined by CRLF in one PlayerPrefs string
 * under the key "Settings", and caches each value in a static field after it is first read. Every
 * write goes through SetSettingValue, which reads the whole string, replaces or appends one line
 * and saves the whole string back. Every read splits the string again and picks the line whose
 * first space-separated word equals the enum name. If the key is absent on first access, a default
 * set of lines is written and saved. Public setters update storage before the cache, and getters
 * go to storage only while the cache still holds its unset marker.
 */
using UnityEngine;
using System.Collections.Generic;

public class SettingsManager : MonoBehaviour {

	public enum SETTINGS { platform, id, isAuthorized, lang, musicEnabled, soundEnabled, libraryVersion }

	static string	platform = string.Empty;
	static string id = string.Empty;
	static string language = string.Empty;
	/// <summary>
	/// -1 marks "not read yet"; after a read or a set these hold 0 or 1, so the stored text is
	/// parsed at most once per run unless a setter changes it.
	/// </summary>
	static int		isAuthorized = -1; 
	static int		soundEnabled = -1; 
	static int		musicEnabled = -1; 
	static string 	libVer = string.Empty;

	static string GetSettingValue(SETTINGS settingName)
	{
		return ParseSettingValue(GetSettingData(settingName));
	}

	/// <summary>
	/// If reading the stored text throws, the list stays empty and the saved string ends up holding
	/// only this one setting.
	/// </summary>
	static void SetSettingValue(SETTINGS settingName, string settingValue)
	{
		List<string>	settingsData = new List<string>();
		try{
			settingsData = GetSettingsFileContentsSplit();
		} catch {}
		int settingsDataCount = settingsData.Count;
		int index = 0;

		foreach(string setting in settingsData){
			string name = ParseSettingName(setting);
			if (name == settingName.ToString())
			{
				// The enum converts to its name in the concatenation, so the line keeps the "name
				// value" shape that ParseSettingName matches.
				settingsData[index] = settingName + " " + settingValue;
				break;
			}
			index++;
		}

		// index reaches the count only when the loop ends without a match; for example, 7 stored
		// lines and no match leave index at 7, so the setting is appended as a new line.
		if (index == settingsDataCount) {
			settingsData.Add(settingName + " " + settingValue);
		}

		string contents = ConcatSettings(settingsData);
		SetSettingsFileContents(contents);
	}

	/// <summary>
	/// A missing key produces the default lines, so reads and writes always find a string to work
	/// on from the very first call.
	/// </summary>
	static string GetSettingsFileContents()
	{
		if (PlayerPrefs.HasKey("Settings"))
		{
			return PlayerPrefs.GetString("Settings");
		} else {
			List<string> settingsData = new List<string>();
			settingsData.Add(SETTINGS.platform.ToString() + " " + "local");
			settingsData.Add(SETTINGS.id.ToString() + " " + SystemInfo.deviceUniqueIdentifier);
			settingsData.Add(SETTINGS.isAuthorized.ToString() + " " + "false");
			settingsData.Add(SETTINGS.lang.ToString() + " " + LocalizationLibrary.GetApplicationSystemLanguage());
			settingsData.Add(SETTINGS.musicEnabled.ToString() + " " + "1");
			settingsData.Add(SETTINGS.soundEnabled.ToString() + " " + "1");
			settingsData.Add(SETTINGS.libraryVersion.ToString() + " " + "0");
			string settingsFileContents = ConcatSettings(settingsData);
			PlayerPrefs.SetString("Settings", settingsFileContents);
			PlayerPrefs.Save();
			return settingsFileContents;
		}
	}

	static void SetSettingsFileContents(string settingsFileContents)
	{
		PlayerPrefs.SetString("Settings", settingsFileContents);
		PlayerPrefs.Save();
	}

	static string GetSettingData(SETTINGS settingName)
	{
		List<string>	settingsData = GetSettingsFileContentsSplit();
		string			settingNameString = settingName.ToString();

		foreach(string setting in settingsData){
			if (ParseSettingName(setting) == settingNameString)
			{
				return setting;
			}
		}

		return string.Empty;
	}

	static List<string> GetSettingsFileContentsSplit()
	{
		// Splitting on '\r' and '\n' separately leaves an empty entry between each CR and LF and
		// after the final CRLF; the loop below drops those entries.
		char[]	split = new char[]{'\r','\n'};
		string[] splits = GetSettingsFileContents().Split(split, System.StringSplitOptions.None);

		List<string> result = new List<string>();

		foreach(string splItem in splits){
			if (splItem != string.Empty)
				result.Add(splItem);
		}
		return result;
	}

	static string[] SplitSettingData(string settingData)
	{
		return settingData.Split(' ');
	}

	static string ParseSettingName(string settingData)
	{
		return SplitSettingData(settingData)[0];
	}

	/// <summary>
	/// Only a line with exactly two space-separated parts yields a value; "lang en" gives "en",
	/// while "lang" or a value that contains a space gives an empty string, and so does the empty
	/// string returned when the setting is not found.
	/// </summary>
	static string ParseSettingValue(string settingData)
	{
		string[] settingParts = SplitSettingData(settingData);
		if (settingParts.Length == 2)
		{
			return settingParts[1];
		}
		return string.Empty;
	}

	/// <summary>
	/// Every line, including the last, ends with CRLF, which GetSettingsFileContentsSplit relies on
	/// when it splits and discards empty entries.
	/// </summary>
	static string ConcatSettings(List<string> settings)
	{
		string result = string.Empty;
		foreach(string item in settings){
			result = result + item + "\r\n";
		}
		return result;
	}

	public static void SetPlatform(string platformName)
	{
		SetSettingValue(SETTINGS.platform, platformName);
		platform = platformName;
	}

	public static void SetId(string idName)
	{
		SetSettingValue(SETTINGS.id, idName);
		id = idName;
	}

	public static void SetAuthorized(bool isAuth)
	{
		SetSettingValue(SETTINGS.isAuthorized, isAuth ? "true" : "false");
		isAuthorized = isAuth ? 1 : 0;
	}

	public static void SetLanguage(string lang)
	{
		SetSettingValue(SETTINGS.lang, lang);
		language = lang;
	}

	public static void SetSound(bool isON)
	{
		SetSettingValue(SETTINGS.soundEnabled, isON ? "1" : "0");
		soundEnabled = isON ? 1 : 0;
	}

	public static void SetMusic(bool isON)
	{
		SetSettingValue(SETTINGS.musicEnabled, isON ? "1" : "0");
		musicEnabled = isON ? 1 : 0;
	}

	public static void SetLibraryVersion(string version)
	{
		SetSettingValue(SETTINGS.libraryVersion, version);
		libVer = version;
	}

	/// <summary>
	/// An empty string doubles as "not cached", so a setting whose stored value parses to empty is
	/// read from PlayerPrefs again on every call.
	/// </summary>
	public static string GetPlatform()
	{
		if (platform == string.Empty)
		{
			platform = GetSettingValue(SETTINGS.platform);
		}
		return platform;
	}

	public static string GetId()
	{
		if (id == string.Empty)
		{
			id = GetSettingValue(SETTINGS.id);
		}
		return id;
	}

	/// <summary>
	/// Any stored value other than exactly "true" is cached as not authorized.
	/// </summary>
	public static bool IsAuthorized
	{
		get{
			if (isAuthorized == -1)
			{
				string authString = GetSettingValue(SETTINGS.isAuthorized);
				isAuthorized = authString == "true" ? 1 : 0;
			}
			return isAuthorized == 1;
		}
	}

	public static string GetLanguage()
	{
		if (language == string.Empty)
		{
			language = GetSettingValue(SETTINGS.lang);
		}
		return language;
	}

	/// <summary>
	/// Any stored value other than "1", including a missing line, is cached as disabled; the sound
	/// check below follows the same rule.
	/// </summary>
	public static bool IsMusicEnable()
	{
		if (musicEnabled == -1)
		{
			string music = GetSettingValue(SETTINGS.musicEnabled);
			musicEnabled = music == "1" ? 1 : 0;
		}
		return musicEnabled == 1;
	}

	public static bool IsSoundEnable()
	{
		if (soundEnabled == -1)
		{
			string sound = GetSettingValue(SETTINGS.soundEnabled);
			soundEnabled = sound == "1" ? 1 : 0;
		}
		return soundEnabled == 1;
	}

	public static string GetLibraryVersion()
	{
		if (libVer == string.Empty)
		{
			libVer = GetSettingValue(SETTINGS.libraryVersion);
		}
		return libVer;
	}

}
