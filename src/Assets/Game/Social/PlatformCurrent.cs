/*
 * Static entry point that forwards each social call (sign-in, friends, sync, wall posts, invites)
 * to one platform implementation. The implementation is looked up again on every call from the
 * platform string in the settings, so a changed setting redirects later calls. Sign-in is the one
 * call that adds behaviour: it records an achievement before the caller's success callback runs.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

public class PlatformCurrent
{

	//
	// Common properties and methods.
	//

	public static string GetName()
	{
		return GetCurrentPlatform().GetName();
	}

	public static string GetUserId()
	{
		return GetCurrentPlatform().GetUserId();
	}

	public static void Init(Action callback)
	{
		GetCurrentPlatform().Init(callback);
	}

	//
	// General flow methods.
	//

	public static void SignIn(Action<bool, string> successCallback, Action<bool> failCallback)
	{
		// The wrapper writes the "signin" achievement progress first, then passes both arguments
		// unchanged to the caller; the fail callback is handed through unwrapped.
		Action<bool, string> action = (bool succsess, string platform) =>
		{
			AchievementsManager.instance.WriteAchievemetProgress("Single", "signin", "none", string.Empty, 1);
			successCallback(succsess, platform);
		};
		GetCurrentPlatform().SignIn(action, failCallback);
	}

	public static void GetMe()
	{
		GetCurrentPlatform().GetMe();
	}

	public static void GetFriends()
	{
		GetCurrentPlatform().GetFriends();
	}

	public static void GetFriends(Action<List<JToken>> callback)
	{
		GetCurrentPlatform().GetFriends(callback);
	}

	public static FriendData GetFriendData(JToken data)
	{
		return GetCurrentPlatform().GetFriendData(data);
	}

	//
	// Server interaction methods.
	//

	public static void Sync(Action<bool, string> successCallback, Action<bool> failCallback)
	{
		GetCurrentPlatform().Sync(successCallback, failCallback);
	}

	//
	// Misc methods.
	//

	public static void LogOut()
	{
		GetCurrentPlatform().LogOut();
	}

	public static void WallPost(string[] param, Action callback)
	{
		GetCurrentPlatform().WallPost(param, callback);
	}

	public static void Invite(Action<bool> callback)
	{
		GetCurrentPlatform().Invite(callback);
	}

	//
	// Private methods.
	//

	private static IPlatform GetCurrentPlatform()
	{
		IPlatform currentPlatform = null;
		// Any value other than "vk", "fb" or "local" leaves this null, and each forwarding method
		// would then throw when calling into it.
		switch (SettingsManager.GetPlatform())
		{
			case "vk":
				currentPlatform = PlatformVK.instance;
				break;
			case "fb":
				currentPlatform = PlatformFacebook.instance;
				break;
			case "local":
				currentPlatform = PlatformLocal.instance;
				break;
		}
		return currentPlatform;
	}

}
