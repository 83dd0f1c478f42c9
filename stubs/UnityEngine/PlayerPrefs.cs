// Stand-in for UnityEngine.PlayerPrefs: one JSON file, PlayerPrefs.json, under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		internal static Dictionary<string, string> prefs;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath ?? ".", "PlayerPrefs.json"); } }

		static Dictionary<string, string> Prefs
		{
			get
			{
				if (prefs == null)
					prefs = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
				return prefs;
			}
		}

		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static string GetString(string key, string defaultValue = "") { string v; return Prefs.TryGetValue(key, out v) ? v : defaultValue; }
		/// <summary>
		/// Each SetString writes the whole file at once, while Unity keeps changes in memory until
		/// Save or quit.
		/// </summary>
		public static void SetString(string key, string value) { Prefs[key] = value; Save(); }

		public static void Save()
		{
			if (prefs == null) return;
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(prefs, Formatting.Indented));
		}
	}
}
