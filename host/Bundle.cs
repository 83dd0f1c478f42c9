using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace BaRunner.Host
{
	/// <summary>
	/// What Unity's editor did: builds the library bundle Library_and.unity3d from the library's JSON form with the project's
	/// own LibraryLoader (assets "LibraryAsset", "LocalizationLibrary_en", "LocalizationLibrary_ru").
	/// </summary>
	public static class Bundle
	{
		public static void Make(string streamingAssets)
		{
			var json = Path.Combine(streamingAssets, "library.json");
			var bundle = Path.Combine(streamingAssets, "Library_and.unity3d");
			if (File.Exists(bundle) && File.GetLastWriteTimeUtc(bundle) >= File.GetLastWriteTimeUtc(json))
			{
				return;
			}
			File.WriteAllText(bundle, Build(JObject.Parse(File.ReadAllText(json)), JObject.Parse(File.ReadAllText(Path.Combine(streamingAssets, "locale_ru.json")))));
		}

		/// <summary>The bundle's text from the library (the shape of mobile.lib's response) and the Russian texts.</summary>
		public static string Build(JToken library, JToken russian)
		{
			var assets = new Dictionary<string, object>();
			// LoadLibrary writes the items' English names into the localization loaded last.
			LibraryLoader.LoadLocalization(library["locale"]["client"], loc => assets["LocalizationLibrary_en"] = loc);
			LibraryLoader.LoadLibrary(library, lib => assets["LibraryAsset"] = lib);
			LibraryLoader.LoadLocalization(russian["client"], loc => assets["LocalizationLibrary_ru"] = loc);
			return AssetBundle.Serialize(assets);
		}
	}
}
