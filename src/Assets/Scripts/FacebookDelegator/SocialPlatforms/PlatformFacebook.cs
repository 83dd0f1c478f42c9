/*
 * Wraps the Facebook SDK behind PlatformBase as a lazily created singleton that handles
 * initialisation, login and logout, profile and friends queries, wall posts and app-request
 * invites. The static isInit flag is shared by Init and LogIn, so FB.Init is called only until its
 * callback has run. A successful login stores the platform name and user id through ChangeProfile.
 * GetMe fills UserData and then calls TryGetFriends. Its error path and the no-argument GetFriends
 * report through OnGetAppFriendsDone, while the callback overload of GetFriends hands the list to
 * its caller.
 */
using System.Collections.Generic;
using Facebook;
using Newtonsoft.Json.Linq;
using Utilities;
using UnityEngine;

public class PlatformFacebook : PlatformBase
{
	/// <summary>
	/// Comma-separated permission list passed to every FB.Login call in this class.
	/// </summary>
	public const string PERMISSIONS = "publish_actions, email, public_profile, user_friends, user_location, user_birthday";

	/// <summary>
	/// Set only inside the init delegates, so it turns true after FB.Init has called back; until
	/// then Init and LogIn keep calling FB.Init.
	/// </summary>
	public static bool isInit;

	public static string name = "fb";

	private static PlatformFacebook _instance;

	public PlatformFacebook()
	{
	}

	public static PlatformFacebook instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = new PlatformFacebook();
			}
			return _instance;
		}
	}

	/// <summary>
	/// When already initialised, the same delegate runs synchronously, so callback fires either
	/// way: after FB.Init completes or at once.
	/// </summary>
	public override void Init(System.Action callback)
	{
		InitDelegate init = 
			() =>
			{
				isInit = true;

				if(callback != null)
				{
					callback();
				}
			};

		if(!isInit)
		{
			FB.Init(init);
		}
		else
		{
			init();
		}
	}

	/// <summary>
	/// Before initialisation, the init delegate re-enters LogIn with the same callbacks, and that
	/// call then takes the isInit branch. Success is judged by FB.IsLoggedIn, not by the result
	/// object. ChangeProfile runs before successCallback, so the stored id is already the new one.
	/// </summary>
	protected override void LogIn(System.Action successCallback = null, System.Action failCallback = null)
	{
			FacebookDelegate authorize =
					(FBResult res) =>
					{
							if(FB.IsLoggedIn)
							{
									Debug.Log("ACCESS TOKEN received");
									ChangeProfile();

									if(successCallback != null)
									{
											successCallback();
									}
							}
							else
							{
									if(failCallback != null)
									{
											failCallback();
									}
							}
					};

			InitDelegate init =
					() =>
					{
							isInit = true;

							LogIn(successCallback, failCallback);
					};

			if(isInit)
			{
					// An existing session is logged out first, so FB.Login performs a new login
					// with PERMISSIONS.
					if(FB.IsLoggedIn)
					{
							FB.Logout();
					}

					FB.Login(PERMISSIONS, authorize);
			}
			else
			{
					FB.Init(init);
			}
	}

	public override void LogOut()
	{
		base.LogOut();

		FB.Logout();
	}

	public override string GetName()
	{
		return name;
	}

	/// <summary>
	/// Returns the SDK user id while logged in; otherwise it returns the id SettingsManager last
	/// stored, for example from an earlier ChangeProfile.
	/// </summary>
	public override string GetUserId()
	{
		if(FB.IsLoggedIn)
		{
			return FB.UserId;
		}

		return SettingsManager.GetId();
	}

	public override void ChangeProfile()
	{
		SettingsManager.SetPlatform(GetName());
		SettingsManager.SetId(GetUserId());
	}

	public override void GetMe()
	{
		if(!FB.IsLoggedIn)
		{
			// When not logged in, the /me request is made from inside the login callback.
			FB.Login(PERMISSIONS, (res)=>
			{
				FB.API("/me?fields=id,first_name,last_name,picture.height(250).width(250),gender,location,birthday", Facebook.HttpMethod.GET, FacebookGetMeCallback);
			});
		}
		else
		{
			FB.API("/me?fields=id,first_name,last_name,picture.height(250).width(250),gender,location,birthday", Facebook.HttpMethod.GET, FacebookGetMeCallback);
		}
	}

	void FacebookGetMeCallback(FBResult result)
	{
		// On an error the saved profile is reloaded and an empty friend list is reported, so
		// listeners of OnGetAppFriendsDone still receive a result.
		if(result.Error != null)
		{
			Debug.Log("LOGIN getMeDone token==null");
			UserData.instance.LoadFromSave();
			OnGetAppFriendsDone(new List<JToken>());
		}
		else
		{
			Debug.Log("LOGIN getMeDone token!=null");
			JToken data = JToken.Parse(result.Text);
			Debug.Log("GET ME DONE SOCIAL ID = " + (string)data["id"]);

			UserData.instance.firstName = (string)data["first_name"];
			UserData.instance.lastName = (string)data["last_name"];
			UserData.instance.avatar = (string)data["picture"]["data"]["url"];
			UserData.instance.gender = (string)data["gender"];
			UserData.instance.birthday = (string)data["birthday"];

            string city = string.Empty;
			string country = string.Empty;

			// The location name is split on commas: "Riga, Latvia" gives city "Riga" and country
			// "Latvia", while "Riga" alone gives an empty country. Without a location, both stay
			// empty.
			if(data["location"] != null)
			{
                string location = (string)data["location"]["name"];
                string[] loc = location.Split(',');
                city = loc[0].Trim();
                country = loc.Length > 1 ? loc[1].Trim() : string.Empty;
			}

			UserData.instance.country = country;
            UserData.instance.city = city;

			TryGetFriends();
		}
	}

	public override void GetFriends()
	{
		if(!FB.IsLoggedIn)
		{
			FB.Login(PERMISSIONS, (res)=>
			{
				FB.API("/me/friends?fields=id,name,picture.height(250).width(250)", Facebook.HttpMethod.GET, FacebookGetAppFriendsCallback);
			});
		}
		else
		{
			FB.API("/me/friends?fields=id,name,picture.height(250).width(250)", Facebook.HttpMethod.GET, FacebookGetAppFriendsCallback);
		}
	}

	/// <summary>
	/// Each element of the response's data array becomes one JToken in the list; an error yields an
	/// empty list.
	/// </summary>
	void FacebookGetAppFriendsCallback(FBResult result)
	{
		if(result.Error != null)
		{
			OnGetAppFriendsDone(new List<JToken>());
			return;
		}

        JToken data = JToken.Parse(result.Text);

        List<JToken> friendsData = new List<JToken>();

        foreach(JToken friend in data["data"])
        {
            friendsData.Add(friend);
        }

		Debug.Log("FRIENDS COUNT = " + friendsData.Count);

		OnGetAppFriendsDone(friendsData);
	}

	/// <summary>
	/// Runs the same query as GetFriends(), but the parsed list, or an empty list on error, goes to
	/// callback instead of OnGetAppFriendsDone.
	/// </summary>
	public override void GetFriends(System.Action<List<JToken>> callback)
	{
			System.Action<FBResult> OnGet =
					(FBResult res) =>
					{
							if(res.Error != null)
							{
									if(callback != null)
									{
											callback(new List<JToken>());
									}
									return;
							}

							JToken data = JToken.Parse(res.Text);

							List<JToken> friendsData = new List<JToken>();

							foreach(JToken friend in data["data"])
							{
									friendsData.Add(friend);
							}

							if(callback != null)
							{
									callback(friendsData);
							}
			};

			if(!FB.IsLoggedIn)
			{
					FB.Login(PERMISSIONS, (res)=>
					{
							FB.API("/me/friends?fields=id,name,picture.height(250).width(250)", Facebook.HttpMethod.GET, result => OnGet(result));
					});
			}
			else
			{
					FB.API("/me/friends?fields=id,name,picture.height(250).width(250)", Facebook.HttpMethod.GET, result => OnGet(result));
			}
	}

	public override FriendData GetFriendData(JToken data)
	{
		return new FriendData
		{
			name = (string)data["name"],
			avatar = (string)data["picture"]["data"]["url"]
		};
	}

	/// <summary>
	/// param[0] is the key the encoded object is posted under, and the value "friend" sets
	/// fb:explicitly_shared to false. param[1] is the graph path, and param[2] to param[5] are
	/// title, image, description and url. The callback runs on any response.
	/// </summary>
	public override void WallPost(string[] param, System.Action callback)
	{
		var data = CreateJObject(param[2],param[3],param[4],param[5]).ToString();

		Debug.Log("DATA: " + data);
		

		var dict = new Dictionary<string, string>();
		dict["fb:explicitly_shared"] = param[0] == "friend" ? "false" : "true";
		dict[param[0]] = data;
		dict["privacy"] = new JObject
		{
			{"value","EVERYONE"}
		}.ToString();

		FB.API(param[1], Facebook.HttpMethod.POST, 
		(res)=>
		{
			if(callback != null)
			{
				callback();
			}
			Debug.Log(res.Text);
		}, dict);
	}

	JObject CreateJObject(string title, string image, string desc, string url)
	{
		return new JObject
		{
			{"og:title", title},
			{"og:image", image},
			{"og:description", desc},
			{"og:url", url}
		};
	}

	/// <summary>
	/// Opens an app request limited to app_non_users with a randomly picked localized message;
	/// callback receives true whatever the result.
	/// </summary>
	public override void Invite(System.Action<bool> callback)
	{
		List<object> filters = new List<object>();

		filters.Add("app_non_users");

		PlatformActionLibItem item = PlatformActionLibrary.instance.GetItem((int)PlatformAction.Invite);

		FB.AppRequest(
			LocaleManager.instance.GetItem(item.message.GetRandomElement()),
			null, filters, null, null, string.Empty, string.Empty,
			result =>
			{
				Debug.Log(result.Text);

				if(callback != null)
				{
					callback(true);
				}
			});
	}
}
