/*
 * Holds the current player's profile and owns the per-topic data objects (money, boosts, skins,
 * buffs, locations) behind one static instance. Init builds those objects once. LoadFromSave
 * rebuilds them through Clean, reads the JSON stored in PlayerPrefs under the platform and user id
 * joined by an underscore, and hands it to ParseData, which spreads it over the data objects, the
 * quest and achievement managers, the profile fields and the tutorial flags. Save reverses this
 * through MakeJsonData and SaveData under the same key. Server replies go through LoadFromServer,
 * LoadGifts and LoadTasks, while the static ForSync methods read a separate snapshot that GetSave
 * parses.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Garmerel.Extension;
using System.Collections.Generic;
using UnityEngine;

public class UserData
{
	public string firstName;
	public string lastName;
	public string avatar;
	public string gender;
	public string country;
	public string city;
	public string birthday;
	public int lastEnterDay ;
	public bool isRated;
	public int lastShowRateApp;
	public bool socialInvited;
	public bool socialGroup;
	
	public bool socialRated;
	
    public bool socialAwardTaken;
	public double serverTimestamp;
	public double serverDeltaTime;
    public int session;
    public bool isTutorialComplete;

	public int daysWithoutRateWindow;

    public string uid;
    public bool jumpOnTap;
	
	/// <summary>
	/// Guards Init so repeated calls keep the existing data objects; Clean clears it to force a
	/// rebuild.
	/// </summary>
	private bool isInit;
	
	public PlayerMoneyData money {get; private set;}
    public PlayerBoostsData boosts {get; private set;}
	public PlayerSkinsData skins {get; private set;}
	public PlayerBuffsData buffs {get; private set;}
	public PlayerLocationData locations {get; private set;}

	/*****************Singletton part**********************/
	private static readonly UserData _instance = new UserData();
	/// <summary>
	/// Snapshot parsed by GetSave for any platform and id; the ForSync methods read this, not the
	/// live objects, and it stays null until GetSave finds a save.
	/// </summary>
	private static JObject dataJson = null;
	

	public static UserData instance {
		get {
			return _instance;
		}
	}

	/// <summary>
	/// Must run before anything touches money, boosts, skins, buffs or locations, since those stay
	/// null until then.
	/// </summary>
	public void Init ()
	{
		if (!this.isInit) {
			this.isInit = true;
			
			this.money = new PlayerMoneyData ();
			this.boosts = new PlayerBoostsData ();
			this.skins = new PlayerSkinsData ();
			this.buffs = new PlayerBuffsData ();
			this.locations = new PlayerLocationData ();
		}
	}

	public void LoadFromSave()
	{
		Debug.Log ("LoadFromSave");

		// Rebuilds only the data objects, so currencies, boosts and the rest start from defaults,
		// while profile fields keep whatever values they held before.
		this.Clean ();
        var platform = SettingsManager.GetPlatform();
        var userId = SettingsManager.GetId();
		// HasLocalCopy tests this same key; without a stored save the parse below fails.
		string info = PlayerPrefs.GetString(platform + "_" + userId);

		JObject json = JObject.Parse (info);

		//Parse data
		ParseData (json);
	}

	// Загрузка пользователей при старте
	public void LoadFromServer(JToken data)
	{
		// A missing sessionCount sets session to 0 rather than keeping the saved value.
		this.session = data ["sessionCount"] != null ? (int)data ["sessionCount"] : 0;
		this.uid = (string)data["id"];
	}

	public void LoadGifts(JToken data)
	{
		// The data must be a JSON array, and every item needs integer count and value fields even
		// when its type uses only one; unknown types are skipped.
		foreach (JToken item in (JArray)data)
		{
			int count = (int)item["count"];
			int value = (int)item["value"];
			
			switch (item["type"].ToString())
			{
			// Hard maps to Moneys and soft to Coins, going through the Currency overload so quest
			// progress and onMoneyChange fire too.
			case "hard":
				money.AddCount(Currency.Moneys, count);
				break;
			case "soft":
				money.AddCount(Currency.Coins, count);
				break;
			case "boost":
				boosts.Upgrade(value, count);
				break;
			case "skin":
				skins.AddNewSkin(value);
				break;
			case "buff":
				buffs.AddCount(value, count);
				break;
			default:
				break;
			}
		}
	}

	public void LoadTasks(JToken data)
	{
		// Both keys are optional; an entry {"id":3,"score":12} unlocks location 3 and sets its
		// record to 12.
		JArray items = (JArray)data["addLocation"];
		
		if (items != null)
		{
			foreach (JToken item in items)
			{
				int location = (int)item["id"];
				int score = (int)item["score"];
				
				this.locations.Unlock(location);
				this.locations.SetRecord(location, score);
			}
		}
		
		JArray quests = (JArray)data["addQuest"];

        if (quests != null && quests.Count > 0)
        {
			foreach (JToken innerQuest in quests)
			{
				int questId = (int)innerQuest["id"];

				// Appends each quest looked up by id without checking for one already in the list.
				QuestManager.instance.currentDailyQuests.Add(QuestData.CreateQuestData(QuestLibrary.instance.GetItem(questId)));
			}
		}
	}

	/// <summary>
	/// Parses the saved data.
	/// </summary>
	/// <param name="data">Data.</param>
	void ParseData (JObject data)
	{
        // Each data object and manager reads its own sub-object, so the money, boosts, skins,
        // buffs, locations, quests and achievements keys are needed.
        money.LoadFromSave(data["money"]);
		boosts.LoadFromSave (data["boosts"]);
		skins.LoadFromSave (data ["skins"]);
		buffs.LoadFromSave (data ["buffs"]);
		locations.LoadFromSave (data ["locations"]);

		QuestManager.instance.LoadFromSave (data ["quests"]);
		AchievementsManager.instance.LoadFromSave ((JObject)data["achievements"]);

		// The remaining keys are optional; an absent one leaves its field unchanged, which for
		// profile fields after Clean means the value from before the load.
		if (data.GetValue ("lastLocation") != null) {
			locations.lastLocation = (int)data.GetValue ("lastLocation");
		}
		if (data.GetValue ("lastLine") != null) {
			locations.lastLine = (int)data.GetValue ("lastLine");
		}
		if (data.GetValue ("lastTemplate") != null) {
			locations.lastTemplate = (int)data.GetValue ("lastTemplate");
		}
		if (data.GetValue ("firstName") != null) {
			this.firstName = (string)data.GetValue ("firstName");
		}
		if (data.GetValue ("lastName") != null) {
			this.lastName = (string)data.GetValue ("lastName");
		}
		if (data.GetValue ("avatar") != null) {
			this.avatar = (string)data.GetValue ("avatar");
		}
		if (data.GetValue ("gender") != null) {
			this.gender = (string)data.GetValue ("gender");
		}
		if (data.GetValue ("birthday") != null) {
			this.birthday = (string)data.GetValue ("birthday");
		}
		if (data.GetValue ("city") != null) {
			this.city = (string)data.GetValue ("city");
		}
		if (data.GetValue ("country") != null) {
			this.country = (string)data.GetValue ("country");
		}
		if (data.GetValue ("lastEnterDay") != null) {
			this.lastEnterDay = (int)data.GetValue ("lastEnterDay");
		}
		if (data.GetValue ("isRated") != null) {
			this.isRated = (bool)data.GetValue ("isRated");
		}
		if (data.GetValue ("lastShowRateApp") != null) {
			this.lastShowRateApp = (int)data.GetValue ("lastShowRateApp");
		}
		if (data.GetValue ("session") != null) {
			this.session = (int)data.GetValue ("session");
		}
		if (data.GetValue ("socialInvited") != null) {
			this.socialInvited = (bool)data.GetValue ("socialInvited");
		}
		if (data.GetValue ("socialGroup") != null) {
			this.socialGroup = (bool)data.GetValue ("socialGroup");
		}
		if (data.GetValue ("socialRated") != null) {
			this.socialRated = (bool)data.GetValue ("socialRated");
		}
		if (data.GetValue ("socialAwardTaken") != null) {
			this.socialAwardTaken = (bool)data.GetValue ("socialAwardTaken");
		}
        if (data.GetValue("isTutorialComplete") != null)
        {
            this.isTutorialComplete = (bool)data.GetValue("isTutorialComplete");
        }
        if (data.GetValue ("socialGroup") != null) {
			this.socialGroup = (bool)data.GetValue ("socialGroup");
		}
		if (data.GetValue ("daysWithoutRateWindow") != null) {
			this.daysWithoutRateWindow = (int)data.GetValue ("daysWithoutRateWindow");
		}
		if (data.GetValue ("uid") != null) {
			this.uid = (string)data.GetValue ("uid");
		}
        if (data.GetValue("levelTutorialIsComplete") != null)
        {
            TutorialManager.Instance.levelTutorialIsComplete =
                (bool)data.GetValue("levelTutorialIsComplete");
        }
        if (data.GetValue("lifeBuffPurchased") != null)
        {
            TutorialManager.Instance.lifeBuffPurchased =
                (bool)data.GetValue("lifeBuffPurchased");
        }

        if (data.GetValue("isRocketUpgraded") != null)
        {
            TutorialManager.Instance.isRocketUpgraded =
                (bool)data.GetValue("isRocketUpgraded");
        }
        if (data.GetValue("dailyQuestCompleted") != null)
        {
            TutorialManager.Instance.dailyQuestCompleted =
                (bool)data.GetValue("dailyQuestCompleted");
        }
        // The stored value is lowered by one on load, so a saved 3 sets currentCircle to 2, while
        // MakeJsonData writes currentCircle as it is.
        if (data.GetValue("tutorialCircle") != null)
        {
            TutorialManager.Instance.currentCircle =
                (int)data.GetValue("tutorialCircle") - 1;
        }
        if (data.GetValue("lastMenuUIStepShowed") != null)
        {
            TutorialManager.Instance.lastMenuUIStepShowed =
                (bool)data.GetValue("lastMenuUIStepShowed");
        }
        if (data.GetValue("jumpOnTap") != null)
        {
            this.jumpOnTap = (bool)data.GetValue("jumpOnTap");
        }
    }

	/// <summary>
	/// Serialises the whole state and writes it synchronously to PlayerPrefs.
	/// </summary>
	public void Save ()
	{
		Debug.Log ("User save");
		string data = this.MakeJsonData ();
		SaveData(data);
	}

	private string MakeJsonData ()
	{
		// Key names here must match those ParseData reads; null strings are written as JSON null
		// and come back as null.
		JObject json = new JObject(
			new JProperty("money", money.ToJson()),
			new JProperty("boosts", this.boosts.ToJson()),
			new JProperty("skins", this.skins.ToJson()),
			new JProperty("buffs", this.buffs.ToJson()),
			new JProperty("locations", this.locations.ToJson()),
			new JProperty("quests", QuestManager.instance.ToJson()),
			new JProperty("achievements", AchievementsManager.instance.ToJson()),
			
			new JProperty("lastLocation", locations.lastLocation),
			new JProperty("lastLine", locations.lastLine),
			new JProperty("lastTemplate", locations.lastTemplate),

			new JProperty("firstName", this.firstName),
			new JProperty("lastName", this.lastName),
			new JProperty("avatar", this.avatar),
			new JProperty("gender", this.gender),
			new JProperty("birthday", this.birthday),
			new JProperty("city", this.city),
			new JProperty("country", this.country),
			new JProperty("lastEnterDay", this.lastEnterDay),
			new JProperty("isRated", this.isRated),
			new JProperty("lastShowRateApp", this.lastShowRateApp),
			new JProperty("session", this.session),
			new JProperty("uid", this.uid),
            new JProperty("isTutorialComplete", this.isTutorialComplete),
			new JProperty("socialInvited", this.socialInvited),
			new JProperty("socialGroup", this.socialGroup),
			new JProperty("socialRated", this.socialRated),
			new JProperty("socialAwardTaken", this.socialAwardTaken),
			new JProperty("daysWithoutRateWindow", this.daysWithoutRateWindow),

            new JProperty("levelTutorialIsComplete", TutorialManager.Instance.levelTutorialIsComplete),
            new JProperty("lifeBuffPurchased", TutorialManager.Instance.lifeBuffPurchased),
		    new JProperty("isRocketUpgraded", TutorialManager.Instance.isRocketUpgraded),
         	new JProperty("dailyQuestCompleted", TutorialManager.Instance.dailyQuestCompleted),
		    new JProperty("tutorialCircle", TutorialManager.Instance.currentCircle),
            new JProperty("lastMenuUIStepShowed", TutorialManager.Instance.lastMenuUIStepShowed),
		    new JProperty("jumpOnTap", this.jumpOnTap)
		);
		return json.ToString ();
	}

	void  SaveData (string data)
	{
		var platform = SettingsManager.GetPlatform ();
		var userId = SettingsManager.GetId ();
        PlayerPrefs.SetString(platform + "_" + userId, data);
        // Flushes PlayerPrefs to disk now rather than at application quit.
        PlayerPrefs.Save();
	}

    /// <summary>
    /// Uses the same platform-and-id key as LoadFromSave and SaveData.
    /// </summary>
    public static bool HasLocalCopy()
    {
        var platform = SettingsManager.GetPlatform();
        var userId = SettingsManager.GetId();
       return PlayerPrefs.HasKey(platform + "_" + userId);
    }

	void Clean ()
	{
		// Only the money listener is carried across the rebuild; listeners on the other data
		// objects are not copied.
		var onMoneyChange = this.money.onMoneyChange;
		this.isInit = false;
		this.Init ();
		this.money.onMoneyChange = onMoneyChange;
	}
    

	/// <summary>
	/// On a missing key it logs and returns, leaving dataJson as it was, including any snapshot
	/// loaded earlier.
	/// </summary>
	public static void GetSave (string platform, string id)
	{
		if (!PlayerPrefs.HasKey (platform + "_" + id)) {
			Debug.Log("User " + platform + "_" + id + " not found!");
			return;
		}
		var data = PlayerPrefs.GetString (platform + "_" + id);

		dataJson = JObject.Parse (data);

	}

	/// <summary>
	/// Copies each currency property into a new object, keeping the string values ToJson wrote;
	/// with no snapshot it returns an empty string.
	/// </summary>
	public static string MoneyForSync ()
	{
		if (dataJson == null) { return string.Empty;}
		JToken token = dataJson["money"];
		JObject json = JObject.Parse (token.ToString ());
		JObject result = new JObject();
		foreach(KeyValuePair<string, JToken> data in json)
		{
			result.Add(data.Key, data.Value);
		}
		return result.ToString ();
	}

	public static string BoostForSync ()
	{
		if (dataJson == null) { return string.Empty;}
		JToken token = dataJson["boosts"];
		JObject json = JObject.Parse (token.ToString ());
		JObject result = new JObject();
		foreach(KeyValuePair<string, JToken> data in json)
		{
			result.Add(data.Key, data.Value);
		}
		return result.ToString ();
	}

	public static string SkinForSync ()
	{
		if (dataJson == null) { return string.Empty;}
		// Returns the stored skins token text as it is, without rebuilding it.
		return dataJson["skins"].ToString ();
	}

	public static string BuffForSync ()
	{
		if (dataJson == null) { return string.Empty;}
		JToken token = dataJson["buffs"];
		JObject json = JObject.Parse (token.ToString ());
		JObject result = new JObject();
		foreach(KeyValuePair<string, JToken> data in json)
		{
			result.Add(data.Key, data.Value);
		}
		return result.ToString ();
	}

	public static string LocationForSync ()
	{
		if (dataJson == null) { return string.Empty;}
		// Turns the records object into an array, so {"3":12} becomes [{"id":"3","score":12}] with
		// the id kept as a string.
		JToken token = dataJson["locations"]["records"];
		JObject json = JObject.Parse (token.ToString ());
		JArray records = new JArray();
		foreach(KeyValuePair<string, JToken> data in json)
		{
			JObject record = new JObject();
			record.Add("id", data.Key);
			record.Add("score", data.Value);
			records.Add(record);
		}
		return records.ToString ();
	}

	public static string LastLocationForSync()
	{
		// Returns the raw token text, or an empty string when there is no snapshot or no such key.
		if (dataJson == null) { return string.Empty;}
		if (dataJson["lastLocation"] != null)
		{
			return dataJson["lastLocation"].ToString();
		}
		return string.Empty;
	}

	public static string LastDotIdForSync()
	{
		if (dataJson == null) { return string.Empty;}
		if (dataJson["lastTemplate"] != null)
		{
			return dataJson["lastTemplate"].ToString();
		}
		return string.Empty;
	}

	public static string LastTemplateForSync()
	{
		if (dataJson == null) { return string.Empty;}
		if (dataJson["lastLine"] != null)
		{
			return dataJson["lastLine"].ToString();
		}
		return string.Empty;
	}

    public static string StarsCountForSync()
    {
        if (dataJson == null) { return string.Empty; }
        // Sums every record score, so {"1":3,"2":2} gives "5"; each value must convert to an
        // integer.
        JToken token = dataJson["locations"]["records"];
        JObject json = JObject.Parse(token.ToString());
        int starsCount = 0;
        foreach (KeyValuePair<string, JToken> data in json)
        {
            starsCount += (int)data.Value;
        }
        return starsCount.ToString();
    } 
}
