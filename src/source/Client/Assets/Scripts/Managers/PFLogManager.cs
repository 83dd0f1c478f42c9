/*
 * Collects analytics rows as JSON objects, each tagged with a "table" name and a creation time, in
 * a buffer capped at MAX_TABLES rows. LogSend merges rows saved on disk with the buffer. Offline,
 * it keeps the newest rows and writes them to LogTable.bin under persistentDataPath; online, it
 * passes them all to RequestLog and empties the buffer. While Controls.instance.logAvailable is
 * false, every Add method returns an empty JObject and records nothing, and LogSend does nothing.
 * Awake must run before other members, since it sets both the instance and the file path.
 */
using UnityEngine;
using System;
using Newtonsoft.Json.Linq;
using Utilities;
using System.IO;
using Garmerel.Server;
using System.Linq;

public class PFLogManager : MonoBehaviour
{
	/// <summary>
	/// Caps both the in-memory buffer, which drops its oldest row first, and the rows kept on disk
	/// while offline.
	/// </summary>
	private const int MAX_TABLES = 100;

	#region enums

	public enum PLATFORM_ACTION_OBJECT_TYPE
	{
		INVITE,
		POST,
		SEND,
		REFERRER
	}

	public enum QUEST_TYPE
	{
		LEVEL,
		DAILY
	}

	public enum CURRENCY_TYPE
	{
		HARD,
		SOFT,
		FREE
	}
	public enum BUY_LEVEL_OBJECT_TYPE
	{
		BUFF,
		LIFE
	}
	public enum BUY_GAME_OBJECT_TYPE
	{
		BOOST_UPGRADE,
		SKIN,
		ZONE
	}

	#endregion

	private static PFLogManager instance;
	/// <summary>
	/// Null until Awake runs; if several components wake, the last one wins.
	/// </summary>
	public static PFLogManager Instance { get { return instance; }}

	private static string PATH = string.Empty;

	private JArray tables = new JArray();

	void Awake()
	{
		PATH = Application.persistentDataPath + "/LogTable.bin";
		instance = this;
	}

	void OnApplicationPause(bool pause)
	{
		if (pause && SceneManager.instance.scene != Scenes.LoadScene)
		{
		}
	}

	void OnApplicationQuit()
	{
		// Quitting flushes the buffer, either by sending it or by saving it to disk.
		LogSend();
	}

	public void LogSend()
	{
		if (!Controls.instance.logAvailable)
			return;

		Debug.Log("LOG SEND");

		// ReadFromFile empties the file after reading, so saved rows live only in memory until
		// they are sent or written back.
		var saved = ReadFromFile();

		if (tables.Count > 0)
		{
			// Saved rows go first and new rows after them, so the trim below drops the oldest.
			saved = new JArray(saved.Concat(tables));
		}

		tables = saved;

		if (!InternetHelper.Available())
		{
			if (tables.Count > MAX_TABLES)
			{
				// Keeps the newest rows: with 130 rows, Skip(30).Take(100) keeps rows 31 to 130.
				tables = new JArray(tables.Skip(tables.Count - MAX_TABLES).Take(MAX_TABLES));
			}
			// On success this also clears the buffer; if writing fails, the rows stay in memory.
			WriteToFile();
			return;
		}

		if (tables.Count > 0)
		{
			RequestLog.Default(tables.ToString(), null);
			// The buffer is emptied as soon as the call returns; nothing here queues the rows
			// again.
			tables = new JArray();
		}
	}

	public JObject AddUser()
	{
		var jobj = new JObject();

		if (!Controls.instance.logAvailable)
			return jobj;

		jobj.Add("table", "user");
		jobj.Add("location", UserData.instance.locations.GetLastAvailable());
		// Note the key mapping: "dot_id" takes lastTemplate and "template" takes lastLine, the
		// same as in the level and buy_level rows.
		jobj.Add("dot_id", UserData.instance.locations.lastTemplate);
		jobj.Add("template", UserData.instance.locations.lastLine);
		// CURRENCY[1] is logged as hard currency and CURRENCY[0] as soft.
		jobj.Add("currency_hard", UserData.instance.money.GetCount(PriceLibrary.instance.GetItem(PriceLibrary.CURRENCY[1])));
        jobj.Add("currency_soft", UserData.instance.money.GetCount(PriceLibrary.instance.GetItem(PriceLibrary.CURRENCY[0])));
        // "H" is a 24-hour hour without a leading zero, so 9:05:07 in the morning is written as
        // "9:05:07" and 2:05:07 in the afternoon as "14:05:07".
        jobj.Add("creation", GetCreationDate().ToString("yyyy-MM-dd H:mm:ss"));

		AddToList(jobj);
		Debug.Log("LOG: " + jobj["table"]);
		return jobj;
	}

	/// <summary>
	/// The location, template and lastLine arguments default to 0 and go to "location", "dot_id"
	/// and "template" respectively.
	/// </summary>
	public JObject AddPlatformAction(PLATFORM_ACTION_OBJECT_TYPE objectType, int platformActionID, string fromPID, string toPID, int location = 0, int template = 0, int lastLine = 0)
	{
		var jobj = new JObject();

		if (!Controls.instance.logAvailable)
			return jobj;

		jobj.Add("table", "platform_action");
		jobj.Add("location", location);
		jobj.Add("dot_id", template);
		jobj.Add("template", lastLine);
		jobj.Add("object_type", objectType.ToString());
		jobj.Add("object_id", platformActionID);
		jobj.Add("from_pid", fromPID);
		jobj.Add("to_pid", toPID);
        jobj.Add("creation", GetCreationDate().ToString("yyyy-MM-dd H:mm:ss"));

		AddToList(jobj);
		Debug.Log("LOG: " + jobj["table"]);
		return jobj;
	}

	public JObject AddQuests(QUEST_TYPE type, int id, int time, int currency)
	{
		var jobj = new JObject();

		if (!Controls.instance.logAvailable)
			return jobj;
        
		jobj.Add("table", "quest");
		jobj.Add("type", type.ToString());
        jobj.Add("quest_id", id);
		jobj.Add("time", time);
		jobj.Add("currency", currency);
        jobj.Add("creation", GetCreationDate().ToString("yyyy-MM-dd H:mm:ss"));
        
        AddToList(jobj);
		Debug.Log("LOG: " + jobj["table"]);
		return jobj;
	}

	public JObject AddLevel(int location, int distance, int currencyHard, int currencySoft)
	{
		var jobj = new JObject();

		if (!Controls.instance.logAvailable)
			return jobj;

		jobj.Add("table", "level");
		jobj.Add("skin_id", UserData.instance.skins.GetCurrentSkin());
		jobj.Add("location", location);
		jobj.Add("dot_id", UserData.instance.locations.lastTemplate);
		jobj.Add("template", UserData.instance.locations.lastLine);
		jobj.Add("distance", distance);
		jobj.Add("currency_hard", currencyHard);
		jobj.Add("currency_soft", currencySoft);
        jobj.Add("creation", GetCreationDate().ToString("yyyy-MM-dd H:mm:ss"));

		AddToList(jobj);
		Debug.Log("LOG: " + jobj["table"]);
		return jobj;
	}

	public JObject AddBuyLevel(int location, int distance, CURRENCY_TYPE currencyType, BUY_LEVEL_OBJECT_TYPE objectType, int objectID, int currency)
	{
		var jobj = new JObject();

		if (!Controls.instance.logAvailable)
			return jobj;

		jobj.Add("table", "buy_level");
		jobj.Add("location", location);
		jobj.Add("dot_id", UserData.instance.locations.lastTemplate);
		jobj.Add("template", UserData.instance.locations.lastLine);
		jobj.Add("distance", distance);
		jobj.Add("currency_type", currencyType.ToString());
		jobj.Add("object_type", objectType.ToString());
		jobj.Add("object_id", objectID);
		jobj.Add("currency", currency);
        jobj.Add("creation", GetCreationDate().ToString("yyyy-MM-dd H:mm:ss"));

		AddToList(jobj);
		Debug.Log("LOG: " + jobj["table"]);
		return jobj;
	}

	public JObject AddBuyGame(CURRENCY_TYPE currencyType, BUY_GAME_OBJECT_TYPE objectType, int objectID, int currency)
	{
		var jobj = new JObject();

		if (!Controls.instance.logAvailable)
			return jobj;

		jobj.Add("table", "buy_game");
		jobj.Add("currency_type", currencyType.ToString());
		jobj.Add("object_type", objectType.ToString());
		jobj.Add("object_id", objectID);
		jobj.Add("currency", currency);
        jobj.Add("creation", GetCreationDate().ToString("yyyy-MM-dd H:mm:ss"));

		AddToList(jobj);
		Debug.Log("LOG: " + jobj["table"]);
		return jobj;
	}

	public JObject AddTutorial(int tutorialStep)
	{
		var jobj = new JObject();

		if (!Controls.instance.logAvailable)
			return jobj;

		jobj.Add("table", "tutorial");
		jobj.Add("user_id", SettingsManager.GetId());
		jobj.Add("step", tutorialStep);
		jobj.Add("creation", GetCreationDate().ToString("yyyy-MM-dd H:mm:ss"));

		AddToList(jobj);
		Debug.Log("LOG : " + jobj["table"]);
		return jobj;
	}

	#region File and filters

	/// <summary>
	/// Evicts the oldest row when full, so adding a 101st row drops the first and the count stays
	/// at 100.
	/// </summary>
	private void AddToList(JObject table)
	{
		if (tables.Count >= MAX_TABLES)
		{
			tables.RemoveAt(0);
		}
		tables.Add(table);
	}

	private void WriteToFile()
	{
		try
		{
			if (!File.Exists(PATH))
			{
				File.Create(PATH).Close();
			}
			// Overwrites the whole file with the current buffer; any exception is swallowed and
			// the buffer is kept.
			File.WriteAllText(PATH, tables.ToString());
			tables = new JArray();
		}
		catch
		{
		}
	}

	/// <summary>
	/// Returns an empty array when there is no file or parsing fails; a file that cannot be parsed
	/// is reset to "[]", so the same parse failure does not repeat.
	/// </summary>
	private JArray ReadFromFile()
	{
		var saved = new JArray();
		try
		{
			if (File.Exists(PATH))
			{
				saved = JArray.Parse(File.ReadAllText(PATH));
				CleanupFile();
			}
		}
		catch
		{
			CleanupFile();
		}
		return saved;
	}

	private void CleanupFile()
	{
		try
		{
			if (File.Exists(PATH))
			{
				File.WriteAllText(PATH, new JArray().ToString());
			}
		}
		catch
		{
		}
	}

	#endregion

	/// <summary>
	/// A serverDeltaTime of exactly 0 is treated as having no server offset, so the local clock is
	/// used. Otherwise the server offset is added to Helpers.GetTimestamp() before converting back
	/// to a DateTime.
	/// </summary>
	private DateTime GetCreationDate()
    {
        if(UserData.instance.serverDeltaTime == 0d)
        {
            return DateTime.Now;
        }
        var timestamp = Helpers.GetTimestamp() + UserData.instance.serverDeltaTime;
        return Helpers.TimestampToDateTime(timestamp);
    }    
}
