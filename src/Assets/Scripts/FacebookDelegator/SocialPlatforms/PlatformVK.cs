/*
 * Wraps VKSDK behind PlatformBase as a lazily created singleton. Most entry points first call
 * Initialize when VKSDK.isInit is false. They then either call the SDK directly or, when not
 * logged in, log in and continue from an onLoginDone handler. Each asynchronous step subscribes a
 * handler to a VKSDK event just before the call, and the handler unsubscribes itself first, so one
 * subscription serves one response. Arguments and caller callbacks are kept in fields between a
 * request and its handler, so a second call of the same kind before the first finishes replaces
 * them.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Utilities;
using UnityEngine;

public class PlatformVK : PlatformBase
{
	public static string name = "vk";

	private static PlatformVK _instance;

	/// <summary>
	/// Pending login callbacks read by OnVKLogin; whichever one fires is cleared afterwards.
	/// </summary>
	private System.Action loginSuccessCallback;
	private System.Action loginFailCallback;

	private System.Action<List<JToken>> getFriendsCallback;

	private System.Action<List<JToken>> inviteFriends;

	/// <summary>
	/// Notification arguments kept so OnVKLoginNotification can send them once the login the send
	/// had to wait for succeeds.
	/// </summary>
	private string[] notificationParams;
	private System.Action notificationCallback;

	/// <summary>
	/// Wall post arguments kept for OnVKLoginWallpost in the same way.
	/// </summary>
	private string[] wallpostParams;
	private System.Action wallPostCallback;

	private System.Action<bool> groupIsMemberCallback;

	private System.Action groupJoinCallback;

	public PlatformVK()
	{
	}

	public static PlatformVK instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = new PlatformVK();
			}
			return _instance;
		}
	}

	/// <summary>
	/// The callback runs synchronously right after Initialize, without waiting for any SDK event.
	/// </summary>
	public override void Init(System.Action callback)
	{
		if(!VKSDK.isInit)
		{
			VKSDK.Initialize("YOUR_VK_APP_ID");
		}

		if(callback != null)
		{
			callback();
		}
	}

	/// <summary>
	/// Callbacks are stored before OnVKLogin is subscribed. An existing session is logged out, so
	/// VKSDK.Login(true) starts a new one. Both branches end in the same Login call and differ only
	/// in whether Initialize runs first.
	/// </summary>
	protected override void LogIn(System.Action successCallback = null, System.Action failCallback = null)
	{
		loginSuccessCallback = successCallback;
		loginFailCallback = failCallback;

        VKSDK.onLoginDone += OnVKLogin;

		if(VKSDK.isInit)
		{
			if(VKSDK.IsLogged())
			{
				VKSDK.Logout();
			}
			VKSDK.Login(true);
		}
		else
		{
			VKSDK.Initialize("YOUR_VK_APP_ID");
			VKSDK.Login(true);
		}
	}

	/// <summary>
	/// Unsubscribes first so a later login does not re-enter this handler. On SUCCESS,
	/// ChangeProfile stores the new platform and id before the success callback runs.
	/// </summary>
	void OnVKLogin(VKSDK.ResponseStatus status)
	{
		VKSDK.onLoginDone -= OnVKLogin;

		if(status == VKSDK.ResponseStatus.SUCCESS)
		{
			ChangeProfile();

			if(loginSuccessCallback != null)
			{
				loginSuccessCallback();
			}
			loginSuccessCallback = null;
		}
		else
		{
			if(loginFailCallback != null)
			{
				loginFailCallback();
			}
			loginFailCallback = null;
		}
	}

	public override void LogOut()
	{
		base.LogOut();

		if(!VKSDK.isInit)
		{
			VKSDK.Initialize("YOUR_VK_APP_ID");
		}

		VKSDK.Logout();
	}

	public override string GetName()
	{
		return name;
	}

	/// <summary>
	/// For example, if VKSDK.GetUserID returns null or "", the id saved by SettingsManager is
	/// returned instead.
	/// </summary>
	public override string GetUserId()
	{
		string vkID = string.Empty;

		if(!VKSDK.isInit)
		{
			VKSDK.Initialize("YOUR_VK_APP_ID");
		}

		vkID = VKSDK.GetUserID();

		if(string.IsNullOrEmpty(vkID))
		{
			vkID = SettingsManager.GetId();
		}

		return vkID;
	}

	public override void ChangeProfile()
	{
		SettingsManager.SetPlatform(GetName());
		SettingsManager.SetId(GetUserId());
	}

	/// <summary>
	/// A logged-out user goes through OnVKLoginGetMe, which requests the same fields after a
	/// successful login.
	/// </summary>
	public override void GetMe()
	{
		if(!VKSDK.isInit)
		{
			VKSDK.Initialize("YOUR_VK_APP_ID");
		}

		if(!VKSDK.IsLogged())
		{
			VKSDK.onLoginDone += OnVKLoginGetMe;
			VKSDK.Login(false);
		}
		else
		{
			VKSDK.onGetMeDone += OnGetMe;
			VKSDK.GetMe("photo_50, bdate, sex, city, country");	
		}
	}

	void OnVKLoginGetMe(VKSDK.ResponseStatus status)
	{
		VKSDK.onLoginDone -= OnVKLoginGetMe;

		if(status == VKSDK.ResponseStatus.SUCCESS)
		{
			VKSDK.onGetMeDone += OnGetMe;
			VKSDK.GetMe("photo_50, bdate, sex, city, country");

		}
		else
		{
			// A failed login reports an empty friend list, so OnGetAppFriendsDone listeners still
			// receive a result.
			OnGetAppFriendsDone(new List<JToken>());
		}
	}
		
	/// <summary>
	/// A null token means the profile request failed: saved data is reloaded and an empty friend
	/// list is reported. On success, gender is copied as the raw sex value and TryGetFriends
	/// continues the chain. City and country are not set on this path.
	/// </summary>
	void OnGetMe(JToken meToken)
	{
		VKSDK.onGetMeDone -= OnGetMe;

		if(meToken != null)
		{
			Debug.Log("LOGIN getMeDone token!=null");

			Debug.Log("GET ME DONE SOCIAL ID = " + (string)meToken["id"]);

			UserData.instance.firstName = (string)meToken["first_name"];
			UserData.instance.lastName = (string)meToken["last_name"];
			UserData.instance.birthday = (string)meToken["bdate"];
			UserData.instance.gender = (string)meToken["sex"];
			UserData.instance.avatar = (string)meToken["photo_50"];

			TryGetFriends();
		}
		else
		{
			Debug.Log("LOGIN getMeDone token==null");
			UserData.instance.LoadFromSave();
			OnGetAppFriendsDone(new List<JToken>());
		}
	}

	/// <summary>
	/// Results reach OnGetAppFriendsDone through VKGetAppFriendsDone. The "request" first argument
	/// is what distinguishes this list from the one GetInviteFriends asks for.
	/// </summary>
	public override void GetFriends()
	{
		if(!VKSDK.isInit)
		{
			VKSDK.Initialize("YOUR_VK_APP_ID");
		}

		if(!VKSDK.IsLogged())
		{
			VKSDK.onLoginDone += OnVKLoginGetFriends;
			VKSDK.Login(false);
		}
		else
		{
			VKSDK.onGetFriendsListDone += VKGetAppFriendsDone;

			VKSDK.GetFriendsList("request", true, 1000, 0, 1, "name, photo_50, has_mobile");
		}
	}

	void OnVKLoginGetFriends(VKSDK.ResponseStatus status)
	{
		VKSDK.onLoginDone -= OnVKLoginGetFriends;

		if(status == VKSDK.ResponseStatus.SUCCESS)
		{
			VKSDK.onGetFriendsListDone += VKGetAppFriendsDone;
			VKSDK.GetFriendsList("request", true, 1000, 0, 1, "name, photo_50, has_mobile");
		}
		else
		{
			OnGetAppFriendsDone(new List<JToken>());
		}
	}

	void VKGetAppFriendsDone(List<JToken> friends)
	{
		Debug.Log("LOGIN getAppFriendsDone");
		VKSDK.onGetFriendsListDone -= VKGetAppFriendsDone;

		OnGetAppFriendsDone(friends);
	}

	#region implemented abstract members of PlatformBase

	/// <summary>
	/// Both the failed-login path and the completed path pass a list to getFriendsCallback, an
	/// empty one on failure, and then clear it.
	/// </summary>
	public override void GetFriends (System.Action<List<JToken>> callback)
	{
		getFriendsCallback = callback;

		if(!VKSDK.isInit)
		{
			VKSDK.Initialize("YOUR_VK_APP_ID");
		}

		if(!VKSDK.IsLogged())
		{
			VKSDK.onLoginDone += OnVKLoginGetFriendsWithCallback;
			VKSDK.Login(false);
		}
		else
		{
			VKSDK.onGetFriendsListDone += VKGetAppFriendsDoneWithCallback;

			VKSDK.GetFriendsList("request", true, 1000, 0, 1, "name, photo_50, has_mobile");
		}
	}

	void OnVKLoginGetFriendsWithCallback(VKSDK.ResponseStatus status)
	{
		VKSDK.onLoginDone -= OnVKLoginGetFriendsWithCallback;

		if(status == VKSDK.ResponseStatus.SUCCESS)
		{
			VKSDK.onGetFriendsListDone += VKGetAppFriendsDoneWithCallback;
			VKSDK.GetFriendsList("request", true, 1000, 0, 1, "name, photo_50, has_mobile");
		}
		else
		{
			if(getFriendsCallback != null)
			{
				getFriendsCallback(new List<JToken>());
			}
			getFriendsCallback = null;
		}
	}

	void VKGetAppFriendsDoneWithCallback(List<JToken> friends)
	{
		Debug.Log("LOGIN getAppFriendsDone");
		VKSDK.onGetFriendsListDone -= VKGetAppFriendsDoneWithCallback;

		if(getFriendsCallback != null)
		{
			getFriendsCallback(friends);
		}
		getFriendsCallback = null;
	}

	#endregion

	/// <summary>
	/// Requests the list with "invite" and does not check login state first; the result reaches
	/// getFriends through OnGetInviteFriends.
	/// </summary>
	public void GetInviteFriends(System.Action<List<JToken>> getFriends)
	{
		if(!VKSDK.isInit)
		{
			VKSDK.Initialize("YOUR_VK_APP_ID");
		}

		inviteFriends = getFriends;

		VKSDK.onGetFriendsListDone += OnGetInviteFriends;
		VKSDK.GetFriendsList("invite", true, 1000, 0, 1, "name, photo_50, has_mobile");
	}

	void OnGetInviteFriends(List<JToken> friends)
	{
		VKSDK.onGetFriendsListDone -= OnGetInviteFriends;

		Debug.Log("OnGetInviteFriends: " + friends.Count);

		if(inviteFriends != null)
		{
			inviteFriends(friends);
		}
	}

	/// <summary>
	/// For example, first_name "Anna" and last_name "Petrova" give the name "Anna Petrova".
	/// </summary>
	public override FriendData GetFriendData(JToken data)
	{
		return new FriendData
		{
			name = (string)data["first_name"]+" "+(string)data["last_name"],
			avatar = (string)data["photo_50"]
		};
	}

	/// <summary>
	/// The four arguments reach SendAppNotification in this order. callBack runs once, either after
	/// the send or after a failed login, and may be null, as Invite passes.
	/// </summary>
	public void Notification(string message, string userId, string requestType, string nameLabel, System.Action callBack)
	{
		if(!VKSDK.isInit)
		{
			VKSDK.Initialize("YOUR_VK_APP_ID");
		}

		notificationParams = new string[4]{message, userId, requestType, nameLabel};

		notificationCallback = callBack;

		if(!VKSDK.IsLogged())
		{
			VKSDK.onLoginDone += OnVKLoginNotification;
			VKSDK.Login(false);
		}
		else
		{
			
			VKSDK.onNotificationDone += OnNotificationDone;
			VKSDK.SendAppNotification(message, userId, requestType, nameLabel);
		}
	}

	void OnVKLoginNotification(VKSDK.ResponseStatus status)
	{
		VKSDK.onLoginDone -= OnVKLoginNotification;

		if(status == VKSDK.ResponseStatus.SUCCESS)
		{
			VKSDK.onNotificationDone += OnNotificationDone;
			VKSDK.SendAppNotification(notificationParams[0], notificationParams[1], notificationParams[2], notificationParams[3]);
		}
		else
		{
			if(notificationCallback != null)
			{
				notificationCallback();
			}
			notificationCallback = null;
		}
	}

	void OnNotificationDone(string response)
	{
		VKSDK.onNotificationDone -= OnNotificationDone;

		Debug.Log("OnNotificationDone: " + response);


		if(notificationCallback != null)
		{
			notificationCallback();
		}
		notificationCallback = null;
	}

	public override void WallPost(string[] param, System.Action callback)
	{
		if(!VKSDK.isInit)
		{
			VKSDK.Initialize("YOUR_VK_APP_ID");
		}

		wallpostParams = param;
		wallPostCallback = callback;

		if(!VKSDK.IsLogged())
		{
			VKSDK.onLoginDone += OnVKLoginWallpost;
			VKSDK.Login(false);
		}
		else
		{
			VKSDK.onWallPostDone += WallPostDone;
			// The SDK receives param[2], param[4], param[0] and param[3] in that order; param[1]
			// and param[5] are not passed.
			VKSDK.WallPost (param [2], param [4], param [0], param [3]);
		}
	}

	void OnVKLoginWallpost(VKSDK.ResponseStatus status)
	{
		VKSDK.onLoginDone -= OnVKLoginWallpost;

		if(status == VKSDK.ResponseStatus.SUCCESS)
		{
			VKSDK.onWallPostDone += WallPostDone;
			VKSDK.WallPost (wallpostParams [2], wallpostParams [4], wallpostParams [0], wallpostParams [3]);
		}
		else
		{
			if(wallPostCallback != null)
			{
				wallPostCallback();
			}
			wallPostCallback = null;
		}
	}

	void WallPostDone(string response)
	{
		VKSDK.onWallPostDone -= WallPostDone;

		if(wallPostCallback != null) 
		{
			wallPostCallback ();
		}
		wallPostCallback = null;
	}

	/// <summary>
	/// A confirm dialog comes first. On OK, the invite friend list is fetched, a random friend is
	/// picked, an app notification is sent to them and an alert naming them is shown. callback gets
	/// ok, which is true on this path, once the alert closes. Cancelling, or getting no friend,
	/// gives false.
	/// </summary>
	public override void Invite(System.Action<bool> callback)
	{
		if(!VKSDK.isInit)
		{
			VKSDK.Initialize("YOUR_VK_APP_ID");
		}
		
		bool ok = false;

		System.Action<List<JToken>> OnFriendsGet =
			(List<JToken> list) =>
			{
				var friend = list.GetRandomElement();

				if(friend != null)
				{
					PlatformActionLibItem item = PlatformActionLibrary.instance.GetItem((int)PlatformAction.Invite);
					
					Notification(LocaleManager.instance.GetItem(item.message.GetRandomElement()), (string)friend["id"], "invite", string.Empty, null);

					var friendData = GetFriendData(friend);

					string message = LocaleManager.instance.GetItem("InviteAlertText");

					// The {friend} placeholder in the localized text is replaced with the chosen
					// friend's full name from GetFriendData.
					message = message.Replace("{friend}", friendData.name);

					WindowsDelegate.instance.ShowAlert(LocaleManager.instance.GetItem("InviteAlertTitle"), message, 
						() =>
						{
							if(callback != null)
							{
								callback(ok);
							}
						});
				}
				else
				{
					if(callback != null)
					{
						callback(false);
					}
				}

			};

		WindowsDelegate.instance.ShowConfirm(
			LocaleManager.instance.GetItem("inviteConfirmTitle"),
			LocaleManager.instance.GetItem("inviteConfirmText"),
			(isOK)=>
			{
				ok = isOK;
				
				if(isOK)
				{
					GetInviteFriends(OnFriendsGet);
				}
				else if(callback != null)
				{
					callback(false);
				}
			});
	}

	public void GroupIsMemeber(string groupID, string userID, System.Action<bool> callback)
	{
		if(!VKSDK.isInit)
		{
			VKSDK.Initialize("YOUR_VK_APP_ID");
		}

		groupIsMemberCallback = callback;

		VKSDK.onRequestDone += OnGroupIsMemeberDone;

		// Request arguments are passed as alternating name and value strings.
		VKSDK.CallVKRequest("groups.isMember", new[] { "group_id", groupID, "user_id", userID, "extended", "1"});
	}

	void OnGroupIsMemeberDone(string response)
	{
		VKSDK.onRequestDone -= OnGroupIsMemeberDone;

		// The member field is read as a string: {"response":{"member":1}} casts to "1" and gives
		// true, and any other value gives false.
		bool isMember = (string)JToken.Parse(response)["response"]["member"] == "1";

		if(groupIsMemberCallback != null)
		{
			groupIsMemberCallback(isMember);
		}
	}

	/// <summary>
	/// The callback runs on any response; the response text is not inspected.
	/// </summary>
	public void GroupJoin(string groupID, System.Action callback)
	{
		if(!VKSDK.isInit)
		{
			VKSDK.Initialize("YOUR_VK_APP_ID");
		}

		groupJoinCallback = callback;

		VKSDK.onRequestDone += OnGroupJoinDone;

		VKSDK.CallVKRequest("groups.join", new[] { "group_id", groupID });
	}

	void OnGroupJoinDone(string response)
	{
		VKSDK.onRequestDone -= OnGroupJoinDone;

		if(groupJoinCallback != null)
		{
			groupJoinCallback();
		}
	}
}
