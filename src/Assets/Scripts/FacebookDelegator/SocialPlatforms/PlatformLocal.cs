/*
 * Implements the platform contract with no social backend. A lazily created shared instance
 * reports the name "local" and an empty user id, and runs the Init callback at once. Login,
 * profile, friend, posting and invite calls return without acting or invoking their callbacks, and
 * logging out only runs the base behaviour.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class PlatformLocal : PlatformBase
{
	private static PlatformLocal _instance;

	public PlatformLocal()
	{
	}

	public static PlatformLocal instance
	{
		get
		{
			// This instance is created on first access, but the public constructor still allows
			// separate instances.
			if(_instance == null)
			{
				_instance = new PlatformLocal();
			}
			return _instance;
		}
	}

	public override void Init(System.Action callback)
	{
		// Init completes synchronously, so the callback runs before Init returns; a null callback
		// is skipped.
		if(callback != null)
		{
			callback();
		}
	}

	protected override void LogIn(System.Action successCallback = null, System.Action failCallback = null)
	{
	}

	public override string GetName()
	{
		return "local";
	}

	public override string GetUserId()
	{
		return string.Empty;
	}

	public override void ChangeProfile()
	{
	}

	public override void GetMe()
	{
	}

	public override void GetFriends()
	{
	}

	#region implemented abstract members of PlatformBase

	public override void GetFriends (System.Action<List<JToken>> callback)
	{
	}

	public override FriendData GetFriendData (JToken data)
	{
		return default(FriendData);
	}

	#endregion

	public override void LogOut()
	{
		base.LogOut();
	}

	public override void WallPost(string[] param, System.Action callback)
	{
	}

	public override void Invite(System.Action<bool> callback)
	{
	}
}
