using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Utilities;
using Garmerel.Server;
using UnityEngine;

/// <summary>
/// Base for sign-in platforms. Sign-in runs LogIn, then GetMe, then GetFriends, then Sync, and ends
/// in exactly one of onSyncSuccess or onSyncFail. The callbacks and snapshot fields are static, so
/// every instance shares them.
/// </summary>
public abstract class PlatformBase : IPlatform
{
	public static Action<bool, string> onSyncSuccess = null;
	public static Action<bool> onSyncFail;

	private static string oldPlatform;
	private static string oldID;
	private static bool profileChange;

	//Init the network, done only once on the application start
	public abstract void Init(Action callback);

	//The "Sign in" button routine. Shows authorization screen to get access token.
	public void SignIn(Action<bool, string> successCallback, Action<bool> failCallback)
	{
		onSyncSuccess = successCallback;
		onSyncFail = failCallback;

		// Snapshot taken before LogIn, which may store a new platform and id. OnLoginSuccess
		// compares against it to set profileChange.
		oldPlatform = SettingsManager.GetPlatform();
		oldID = SettingsManager.GetId();

		LogIn(OnLoginSuccess, OnLoginFail);
	}

	//General action all platforms perform on login
	protected abstract void LogIn(Action successCallback = null, Action failCallback = null);

	private void OnLoginSuccess()
	{
		string platform = SettingsManager.GetPlatform();
		string id = SettingsManager.GetId();

		SettingsManager.SetAuthorized(true);

		// True when either the platform or the id differs from the values before sign-in. It is
		// passed as the first argument of onSyncSuccess.
		profileChange = (oldPlatform != platform) || (oldID != id);

		TryGetMe();
	}

	private void OnLoginFail()
	{
		if (onSyncFail != null)
		{
			onSyncFail(false);
		}
	}

	//The "Sign out" button routine.
	public virtual void LogOut()
	{
		Debug.Log("Logout");
		SettingsManager.SetAuthorized(false);
	}

	//Get user info
	public abstract void GetMe();

	/// <summary>
	/// If GetMe throws, the chain skips straight to Sync so a sync callback still fires.
	/// </summary>
	private void TryGetMe()
	{
		try
		{
			PlatformCurrent.GetMe();
		}
		catch (Exception e)
		{
			Debug.Log(e);
			Sync(onSyncSuccess, onSyncFail);
		}
	}

	//Name user already knows - for HUD and stuff
	public abstract string GetName();

	//User identifier used as a key in Players table in our database along with platfrom id
	public abstract string GetUserId();

	//Get user's friends
	public abstract void GetFriends();

	//Get user's friends and pass them to callback
	public abstract void GetFriends(Action<List<JToken>> callback);

	/// <summary>
	/// If GetFriends throws, the chain continues with an empty friend list so Sync still runs.
	/// </summary>
	protected void TryGetFriends()
	{
		try
		{
			PlatformCurrent.GetFriends();
		}
		catch (Exception e)
		{
			Debug.Log(e);
			OnGetAppFriendsDone(new List<JToken>());
		}
	}

	protected void OnGetAppFriendsDone(List<JToken> friends)
	{
		// Friends must be stored before Sync, because RequestSync reads the friend ids into its
		// query.
		FriendsManager.SetFriends(friends);
		UserData.instance.Init();
		UserData.instance.Save();

		//After we get all needed user data, but before get his save data, we need to sync
		Sync(onSyncSuccess, onSyncFail);
	}

	//Single argument - retrieve one string value about user needed to populate profile and friends data
	public abstract FriendData GetFriendData(JToken data);

	//Show platform specific profile
	public abstract void ChangeProfile();

	//Bind user's save data to platform specific profile
	public void Sync(Action<bool, string> successCallback, Action<bool> failCallback)
	{
		// Replaces the stored callbacks; a later call overwrites those set by SignIn.
		onSyncSuccess = successCallback;
		onSyncFail = failCallback;

		Debug.Log("LOGIN sync");
		try
		{
			RequestSync.Default(OnSyncGet);
		}
		catch (Exception e)
		{
			Debug.Log(e);
			SyncError();
		}
	}

	private void OnSyncGet(Request.ResponseStatus status, JToken response)
	{
		Debug.Log("OnSyncGet");
		if (status == Request.ResponseStatus.ERROR)
		{
			Debug.Log(response);
			SyncError();
			return;
		}

		if (response == null || response["response"] == null)
		{
			Debug.Log("OnSyncGet: response == null");
			Debug.Log(response);
			SyncError();
			return;
		}

		// Read before response is reassigned to its inner "response" node.
		JToken systemData = response["system"];
		response = response["response"];
		if (response["error"] != null)
		{
			Debug.Log("OnSyncGet: Error != null");
			Debug.Log(response["error"]);
			SyncError();
			return;
		}

		UserData.instance.serverTimestamp = (double)systemData["time"];
		// Offset of the server clock from the local clock, e.g. server 1000, local 990 gives 10.
		UserData.instance.serverDeltaTime = UserData.instance.serverTimestamp - Helpers.GetTimestamp();
		// Local save is loaded first and server data after it, then the result is saved.
		UserData.instance.Init();
		if (UserData.HasLocalCopy())
		{
			UserData.instance.LoadFromSave();
		}
		JToken userData = response["user"];
		UserData.instance.LoadFromServer(userData);
		UserData.instance.Save();
		JToken news = response["news"];
		JToken gifts = response["gifts"];
		JToken tasks = response["tasks"];
		if (gifts != null)
		{
			UserData.instance.LoadGifts(gifts);
		}
		if (tasks != null)
		{
			UserData.instance.LoadTasks(tasks);
		}

		NewsManager.instance.Load(news);

		if (onSyncSuccess != null)
		{
			onSyncSuccess(profileChange, GetName());
		}
	}

	/// <summary>
	/// Falls back to the local copy. onSyncFail gets true here, while a login failure passes false.
	/// </summary>
	private void SyncError()
	{
		UserData.instance.Init();
		if (UserData.HasLocalCopy())
			UserData.instance.LoadFromSave();
		UserData.instance.Save();
		if (onSyncFail != null)
		{
			onSyncFail(true);
		}
	}

	//Get platform specific AD for the current user
	public abstract void WallPost(string[] param, Action callback);

	//Invite user and get callback on success
	public abstract void Invite(Action<bool> callback);
}
