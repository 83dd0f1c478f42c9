/*
 * Loads the game's data library and localization from an asset bundle cached at
 * persistentDataPath/Library/Library.unity3d. CreateLibrary seeds that file from StreamingAssets
 * when it is missing and loads it, and UpdateLibrary replaces it with a newer downloaded bundle.
 * LoadLanguage swaps only the localization, while UpdateLibraryFromJSON builds both from a server
 * JSON response. CreateLibrary, UpdateLibrary and LoadLanguage call their callback after success
 * and after the failures they catch.
 */
using Newtonsoft.Json.Linq;
using Utilities;
using Garmerel.Server;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class LibraryManager : MonoBehaviour
{
	public static LibraryManager instance;

	/// <summary>
	/// Both must be set before InitLibrary runs, since it calls Init on each of their sections.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	private LibraryAsset library;
	[SerializeField]
	[HideInInspector]
	private LocalizationLibrary localization;

	/// <summary>
	/// Kept from the latest CreateLibrary call, so a reload after a failed load reports to the same
	/// caller.
	/// </summary>
	private Action callback;
	/// <summary>
	/// Allows one StreamingAssets fallback, so a bundle that still fails does not retry forever.
	/// </summary>
	private bool isReloaded = false;

	void Awake()
	{
		LibraryManager.instance = this;
	}

	public void CreateLibrary(Action callback = null)
	{
		this.callback = callback;
		StartCoroutine(CreateLibraryCoroutine());
	}

	private IEnumerator CreateLibraryCoroutine()
	{
		if (!Directory.Exists(Application.persistentDataPath + "/Library"))
		{
			Directory.CreateDirectory(Application.persistentDataPath + "/Library");
		}
		// An existing cache, possibly an update written by UpdateBundleCoroutine, is reused; only
		// a missing file is seeded from the packaged copy.
		if (!File.Exists(Application.persistentDataPath + "/Library/Library.unity3d"))
		{
			yield return StartCoroutine(CopyFromStreamingAssets());
		}
		yield return StartCoroutine(LoadLibrary());
	}

	private IEnumerator CopyFromStreamingAssets()
	{
		Debug.Log("CopyFromStreamingAssets");
		string platform = "and";
		
		string path = Application.streamingAssetsPath + "/Library_" + platform + ".unity3d";

		WWW www = new WWW(path);
		yield return www;
		byte[] loadBytes = www.bytes;
		File.WriteAllBytes(Application.persistentDataPath + "/Library/Library.unity3d", loadBytes);
		// Version "0" marks the packaged copy, so any downloaded bundle whose URL carries version
		// 1 or more replaces it.
		SettingsManager.SetLibraryVersion("0");
		Debug.Log("Create bundle.");
	}

	private IEnumerator LoadLibrary()
	{
		Debug.Log("LoadLibrary");
		WWW www = new WWW("file:///" + Application.persistentDataPath + "/Library/Library.unity3d");
		yield return www;
		try
		{
			// An unreadable bundle or a missing asset throws here or in InitLibrary and lands in
			// the catch below.
			library = (LibraryAsset)www.assetBundle.Load("LibraryAsset", typeof(LibraryAsset));
			localization = (LocalizationLibrary)www.assetBundle.Load("LocalizationLibrary_" + SettingsManager.GetLanguage(), typeof(LocalizationLibrary));

			if (localization == null)
			{
				localization = (LocalizationLibrary)www.assetBundle.Load("LocalizationLibrary_" + LocalizationLibrary.DEFAULT_LANGUAGE, typeof(LocalizationLibrary));
			}
			www.assetBundle.Unload(false);
			InitLibrary();
		}
		catch (Exception e)
		{
			// The first failure recopies the packaged bundle and loads again; that inner
			// LoadLibrary calls the callback, so this one exits without it. A second failure just
			// calls it.
			if (!isReloaded)
			{
				StartCoroutine(ReloadFromStreamingAssets());
				yield break;
			}
			if (callback != null)
			{
				callback();
			}
			yield break;
		}
		if (callback != null)
		{
			callback();
		}
	}

	private IEnumerator ReloadFromStreamingAssets()
	{
		Debug.Log("ReloadFromStreamingAssets");
		isReloaded = true;
		yield return StartCoroutine(CopyFromStreamingAssets());
		yield return StartCoroutine(LoadLibrary());
	}
	
	public void UpdateLibrary(string libraryURL, Action callback = null)
	{
		StartCoroutine(UpdateBundleCoroutine("https://" + libraryURL, callback));
	}

	private IEnumerator UpdateBundleCoroutine(string libraryURL, Action callback)
	{
		int newVersion = 0;
		// For ".../Library_12.unity3d" this yields "12". A URL without digits in that position
		// yields an empty string, which TryParse leaves as 0, so it cannot exceed a stored version
		// of 0 or more.
		Regex libraryVersionRegex = new Regex("(?<=_)[0-9]{0,}(?=.unity3d)");
		Match libraryVersionRegexMatch = libraryVersionRegex.Match(libraryURL);
		string libraryVersionString = libraryVersionRegexMatch.ToString();
		Debug.Log(libraryVersionString);
		int.TryParse(libraryVersionString, out newVersion);

		int oldVersion = 0;
		int.TryParse(SettingsManager.GetLibraryVersion(), out oldVersion);

		Debug.Log("Library url: " + libraryURL);
		Debug.Log("Current version: " + oldVersion);
		Debug.Log("New version: " + newVersion);

		if (newVersion > oldVersion)
		{
			Debug.Log("Library update. New version: " + newVersion);
			var www = new WWW(libraryURL);
			int timestamp = Helpers.GetTimestamp();
			// Polls each frame and gives up once more than 10 units of Helpers.GetTimestamp pass,
			// which the log reports as seconds; the callback still runs.
			while (!www.isDone)
			{
				int delay = Helpers.GetTimestamp() - timestamp;
				if (delay > 10)
				{
					www.Dispose();
					Debug.Log("<color=#FFFF66>Library download error! Request timeout! Response longer then " + delay + " s.</color>");
					if (callback != null)
					{
						callback();
					}
					yield break;
				}
				yield return null;
			}
			yield return www;
			if (www.error == null)
			{
				try
				{
					library = (LibraryAsset)www.assetBundle.Load("LibraryAsset", typeof(LibraryAsset));
					localization = (LocalizationLibrary)www.assetBundle.Load("LocalizationLibrary_" + LocalizationLibrary.GetApplicationSystemLanguage(), typeof(LocalizationLibrary));
					
					if (localization == null)
					{
						localization = (LocalizationLibrary)www.assetBundle.Load("LocalizationLibrary_" + LocalizationLibrary.DEFAULT_LANGUAGE, typeof(LocalizationLibrary));
					}
					www.assetBundle.Unload(false);
					InitLibrary();
					// The bytes are cached and the version stored only after InitLibrary returns.
					// A bundle that throws therefore keeps the old cache and version, and a later
					// call retries.
					File.WriteAllBytes(Application.persistentDataPath + "/Library/Library.unity3d", www.bytes);
					SettingsManager.SetLibraryVersion(newVersion.ToString());
				}
				catch (Exception e)
				{
				}
			}
			else
			{
				Debug.Log(www.error);
			}
		}
		if (callback != null)
		{
			callback();
		}
	}

	private void InitLibrary()
	{
		Debug.Log("InitLibrary");

		library.price.Init();
		library.location.Init();
		library.template.Init();
		library.gTemplate.Init();
		library.cell.Init();
		library.boost.Init();
		library.skin.Init();
		library.buff.Init();
		library.controls.Init();
		library.quests.Init();
		library.bank.Init();
		library.platformAction.Init();
		library.achievements.Init();
		localization.Init();
	}

	public void LoadLanguage(string language, Action callback = null)
	{
		StartCoroutine(LoadLanguageCoroutine(language, callback));
	}

	/// <summary>
	/// Reloads only localization from the cached bundle. A missing language throws before Unload
	/// and Init, and the catch still calls the callback.
	/// </summary>
	private IEnumerator LoadLanguageCoroutine(string language, Action callback = null)
	{
		WWW www = new WWW("file:///" + Application.persistentDataPath + "/Library/Library.unity3d");
		yield return www;
		try
		{
			localization = (LocalizationLibrary)www.assetBundle.Load("LocalizationLibrary_" + language, typeof(LocalizationLibrary));
			if (localization == null)
			{
				throw new Exception("Localization load fail!");
			}
			www.assetBundle.Unload(false);
			localization.Init();
			if (callback != null)
			{
				callback();
			}
		}
		catch (Exception e)
		{
			if (callback != null)
			{
				callback();
			}
		}
	}

	public void UpdateLibraryFromJSON(Action callback = null)
	{
		string serverAddress = "https://library.example/barunner-and/lib/";

		// For language "en" this builds {"platformId":1,"locale":"en","libver":"try"}.
		string authVars = "{";
		string platformIdAuthVar = "\"platformId\":1";
		string localeAuthVar = "\"locale\":\"" + SettingsManager.GetLanguage() + "\"";
		string libverAuthVar = "\"libver\":\"try\"";
		authVars += platformIdAuthVar + "," + localeAuthVar + "," + libverAuthVar;
		authVars += "}";

		Debug.Log(serverAddress + "?authvars=" + authVars);

		WWWForm form = new WWWForm();
		form.AddField("authvars", authVars);
		
		WWW www = new WWW(serverAddress, form);
		while (!www.isDone) { }
		Debug.Log(www.text);
		JToken sourceJSON = JObject.Parse(www.text);

		// A redirect reply names another host and pid; the same form is posted there, and its
		// reply is used instead.
		if (sourceJSON["redirect"] != null)
		{
			serverAddress = "https://" + (string)sourceJSON["redirect"]["host"] + "/barunner-and/" + (string)sourceJSON["redirect"]["pid"] + "/lib/";
			WWW secondWWW = new WWW(serverAddress, form);
			while (!secondWWW.isDone) { }
			Debug.Log(secondWWW.text);
			sourceJSON = JObject.Parse(secondWWW.text);
		}
		
		// Localization is set before the library load starts inside its callback, so InitLibrary
		// runs with both fields set, and the callback is reached only through this chain.
		LibraryLoader.LoadLocalization(sourceJSON["response"]["locale"]["client"], (LocalizationLibrary loc) =>
		{
			localization = loc;
			LibraryLoader.LoadLibrary(sourceJSON["response"], (LibraryAsset lib) =>
			{
				library = lib;
				InitLibrary();
				if (callback != null)
				{
					callback();
				}
			});
		});
	}

}
