/*
 * Keeps a static cache of friend records fetched from the current platform and looks them up by
 * their "id" field. GetFriends refreshes the cache only when the user is authorized, the platform
 * is not "local" and the internet is available; otherwise it keeps the old list and just runs the
 * callback.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Utilities;

public class FriendsManager
{
	private static List<JToken> friends = new List<JToken>();
	public static void GetFriends(System.Action callback)
	{
        if(!SettingsManager.IsAuthorized)
        {
            if(callback != null) callback();
            return;
        }

        if(SettingsManager.GetPlatform() == "local")
        {
            if(callback != null) callback();
            return;
        }

        if(!InternetHelper.Available())
        {
            if(callback != null) callback();
            return;
        }

        // The list is replaced inside this lambda, so the cache holds its previous contents until
        // the platform answers and the callback fires.
        PlatformCurrent.GetFriends((list) =>
        {
            friends = list;
            if(callback != null) callback();
        });
	}

    public static void SetFriends(List<JToken> list)
    {
        friends = list;
    }

	public static List<string> GetFriedsIDs()
	{
        List<string> ids = new List<string>();
        foreach(var friend in friends)
        {
            ids.Add((string)friend["id"]);
        }
		return ids;
	}

	public static JToken GetFriend(string id)
	{
		// Returns null when no cached friend has a matching "id".
		return friends.Find(t => (string)t["id"] == id);
	}
}
