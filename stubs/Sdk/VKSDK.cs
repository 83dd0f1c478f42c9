// Stands in for the VK SDK plugin (static VKSDK) as PlatformVK calls it: log-in succeeds for the stand-in user
// (StandInUser.cs), users.get and the friends list answer from that user with the fields asked, notifications and wall
// posts succeed and are logged, groups.join / groups.isMember keep the groups joined. Each answer's event fires before
// the call returns (PlatformVK subscribes before it calls).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class VKSDK
{
	public enum ResponseStatus { SUCCESS }

	public static bool isInit;
	static bool logged;
	static int requests;
	static HashSet<string> joined;   // made on first use: a reset of the statics empties it

	public static event Action<ResponseStatus> onLoginDone;
	public static event Action<JToken> onGetMeDone;
	public static event Action<List<JToken>> onGetFriendsListDone;
	public static event Action<string> onNotificationDone;
	public static event Action<string> onWallPostDone;
	public static event Action<string> onRequestDone;

	public static void Initialize(string appId)
	{
		isInit = true;
		Debug.Log("VK: init");
	}

	public static bool IsLogged() { return logged; }

	public static string GetUserID() { return logged ? StandInUser.Id : ""; }

	public static void Login(bool revoke)
	{
		logged = true;
		Debug.Log("VK: logged in as " + StandInUser.Name + " (" + StandInUser.Id + ")");
		if (onLoginDone != null) onLoginDone(ResponseStatus.SUCCESS);
	}

	public static void Logout()
	{
		logged = false;
		Debug.Log("VK: logged out");
	}

	public static void GetMe(string fields)
	{
		Debug.Log("VK: users.get " + fields);
		var me = Person(StandInUser.Id, StandInUser.Name);
		var date = StandInUser.Birthday.Split('/');   // MM/DD/YYYY -> D.M.YYYY
		me["bdate"] = int.Parse(date[1]) + "." + int.Parse(date[0]) + "." + date[2];
		me["sex"] = StandInUser.Gender == "female" ? 1 : 2;
		var place = StandInUser.Location.Split(',');
		me["city"] = new JObject { { "title", place[0].Trim() } };
		me["country"] = new JObject { { "title", place[place.Length - 1].Trim() } };
		if (onGetMeDone != null) onGetMeDone(StandInUser.Pick(me, "id,first_name,last_name," + fields));
	}

	public static void GetFriendsList(string type, bool extended, int count, int offset, int order, string fields)
	{
		Debug.Log("VK: friends (" + type + ") " + fields);
		var friends = StandInUser.Friends().Skip(offset).Take(count)
			.Select(f => (JToken)StandInUser.Pick(Person(f.Key, f.Value), "id,first_name,last_name," + fields)).ToList();
		if (onGetFriendsListDone != null) onGetFriendsListDone(friends);
	}

	public static void SendAppNotification(string message, string userId, string type, string name)
	{
		Debug.Log("VK: apps.sendRequest (" + type + ") to " + userId + ": " + message);
		if (onNotificationDone != null) onNotificationDone(new JObject { { "response", ++requests } }.ToString());
	}

	public static void WallPost(string title, string description, string type, string picture)
	{
		Debug.Log("VK: wall.post (" + type + ") " + title + ": " + description + " " + picture);
		if (onWallPostDone != null) onWallPostDone(new JObject { { "response", new JObject { { "post_id", ++requests } } } }.ToString());
	}

	// args: name, value, name, value ...
	public static void CallVKRequest(string method, string[] args)
	{
		Debug.Log("VK: " + method + " " + string.Join(", ", args));
		int at = Array.IndexOf(args, "group_id");
		string group = at >= 0 && at + 1 < args.Length ? args[at + 1] : "";
		JToken response = 1;
		joined = joined ?? new HashSet<string>();
		if (method == "groups.join") joined.Add(group);
		if (method == "groups.isMember") response = new JObject { { "member", joined.Contains(group) ? 1 : 0 } };
		if (onRequestDone != null) onRequestDone(new JObject { { "response", response } }.ToString());
	}

	static JObject Person(string id, string name)
	{
		return new JObject { { "id", id }, { "first_name", StandInUser.First(name) }, { "last_name", StandInUser.Last(name) },
			{ "photo_50", "" }, { "has_mobile", 1 } };
	}
}
