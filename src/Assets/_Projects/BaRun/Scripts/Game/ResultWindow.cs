/*
 * Drives the end-of-run results screen: Present shows the run distance, loads the level preview,
 * reports the score to the social leaderboard, stores a new record and then picks one follow-up
 * (location unlock, achievement share or the friends top). LoadTop asks the server for the level's
 * top and, in its callback, fills up to four place slots and sets isLeader. When the player is not
 * the leader, it asks the server which friend was overtaken and sets isOvertaking and
 * overtakingId. Share reads those flags to choose which post or request to send, so its choice
 * depends on whether those responses have already arrived. Awake wires the buttons and sets the
 * visibility of the social controls from the authorization state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Garmerel.UI;
using Utilities;

using Facebook;
using Garmerel.Server;
using Garmerel.Utils;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

public class ResultWindow : Window
{
	
	[SerializeField] private Button closeBtn;
	[SerializeField] private Button replayBtn;
	[SerializeField] private Button authBtn;
	[SerializeField] private Button inviteBtn;
	[SerializeField] private Button shareBtn;
	[SerializeField] private Button shopBtn;	
	[SerializeField] private GameObject topPanel;
	[SerializeField] private Text authText;
	[SerializeField] private Image overtakenFriendImage;
	[SerializeField] private Image overtakenMyImage;
	[SerializeField] private Image leaderImage;
	[SerializeField] private Text recordText;
	[SerializeField] private Image preview;
	[SerializeField] private Button shareAndPlayBtn;
	/// <summary>
	/// Set by Present and the LoadTop callbacks. Share checks them in the order leader, overtaking,
	/// record, so a leader who also set a record posts only the first-place story.
	/// </summary>
	private bool isRecord;
	private bool isLeader;
	private bool isOvertaking;
	/// <summary>
	/// Platform id taken from the first entry of the overtaking response. Share sends the Facebook
	/// app request to this id.
	/// </summary>
	private string overtakingId;
	/// <summary>
	/// Record for this level as it stood before this run was stored. The leader and overtake checks
	/// compare against it, so a new record does not hide who was ahead before the run.
	/// </summary>
	private int prevRecord;

	private void Awake()
	{
		// Closing leaves the results and returns to the main menu scene.
		closeBtn.onClick.AddListener(() => {
			Dismiss();
			SceneManager.instance.LoadScene(Scenes.MainMenuScene);
		});
		
		replayBtn.onClick.AddListener(() => {
			Replay();
		});
		
		authBtn.onClick.AddListener(() => {
			SocialLogin();
		});
		
		inviteBtn.onClick.AddListener(() => {
			SocialInvite();
		});
		
		shareBtn.onClick.AddListener(() => {
			Share();
		});			
		
		// The boosts panel is opened from the callback, so it appears only once the main menu is
		// shown.
		shopBtn.onClick.AddListener(() => {
			Dismiss();
			SceneManager.instance.ShowMainMenu(() => PanelsDelegate.instance.ShowBoosts());
		});
		
		// This button is made visible only by LoadTop when the top has no friend entries. It
		// starts the replay first, then, when online, posts the same run-result story as the last
		// branch of Share.
		shareAndPlayBtn.onClick.AddListener(() => {
			Replay();
			if (!InternetHelper.Available()) return;

			var action = PlatformActionLibrary.instance.GetItem((int)PlatformActions.RUN_RESULT);
			var attach = action.wallpost.GetRandomElement();
            
            if (SettingsManager.GetPlatform() == PlatformFacebook.name)
            {
                PlatformCurrent.WallPost(new string[]{"location"
                ,"me/barunner:ran"
                ,LocaleManager.instance.GetItem(attach.title)
                ,Controls.instance.Url+LocaleManager.instance.GetItem(attach.picture)
                ,LocaleManager.instance.GetItem(attach.description)
                , "https://play.google.com/store/apps/details?id=com.garmerel.barunner"}, null);                     
            }
            else if (SettingsManager.GetPlatform() == PlatformVK.name)
            {
                PlatformCurrent.Invite(null);
            }

            PFLogManager.Instance.AddPlatformAction(PFLogManager.PLATFORM_ACTION_OBJECT_TYPE.POST, action.id, SettingsManager.GetId(), string.Empty, LevelController.id, 
                UserData.instance.locations.lastTemplate, UserData.instance.locations.lastLine);
		});
		
		// Hidden until a LoadTop response with no friends turns it on.
		shareAndPlayBtn.gameObject.SetActive(false);
		
		// Unauthorized players see only the sign-in button and its text; the top panel, share and
		// invite stay hidden for them.
		topPanel.SetActive(SettingsManager.IsAuthorized);
		
		shareBtn.gameObject.SetActive(SettingsManager.IsAuthorized);
		inviteBtn.gameObject.SetActive(SettingsManager.IsAuthorized);
		authBtn.gameObject.SetActive(!SettingsManager.IsAuthorized);
		authText.gameObject.SetActive(!SettingsManager.IsAuthorized);
	}
	
	/// <summary>
	/// Passed as the dismiss completion by Replay and SocialLogin. The very first call only stamps
	/// the current time, giving a delta of 0, so the prompt cannot appear before rateAppTimeout has
	/// passed. Example: stamp 1000, now 1500, timeout 300 gives delta 500 &gt; 300, so the prompt
	/// shows and the clock restarts at 1500.
	/// </summary>
	private void TryShowRateApp()
	{
		Debug.Log("TryShowRateApp");
		if (UserData.instance.lastShowRateApp == 0)
			UserData.instance.lastShowRateApp = Helpers.GetTimestamp();
		var delta = Helpers.GetTimestamp() - UserData.instance.lastShowRateApp;
	 	if (Controls.instance.needShowRate && !UserData.instance.isRated && delta > Controls.instance.rateAppTimeout)
		{
			UserData.instance.lastShowRateApp = Helpers.GetTimestamp();
			// Saves user data once the rate window reports back, which also persists the timestamp
			// set just above.
			WindowsDelegate.instance.ShowRate(()=>{UserData.instance.Save();});
		}	
	}
	
	private void PlayMenuTheme()
	{
		AudioManager.instance.PlayMusic(AudioClips.MenuMusic);
	}
	
	public override void Present(params object[] completion)
	{
		base.Present(completion);
		
    	// The distance is truncated to an int here and in every report and comparison below.
    	recordText.text = ((int)Player.Contollers.character.passDistance).ToString();
		LoadPreview();
		// Switches to the menu music after a 2.5 second delay.
		this.Invoke(2.5f, PlayMenuTheme);
		TryReportScore();

		// Must be read before SetRecord, which replaces the stored record when this run is longer.
		prevRecord = UserData.instance.locations.GetRecord(LevelController.id);
		// A true result is treated as a new record: it flags isRecord, shows the record popup and
		// counts the record achievement.
		if (UserData.instance.locations.SetRecord(LevelController.id, (int)Player.Contollers.character.passDistance))
		{
			isRecord = true;
			PopupDelegate.instance.ShowPopup(PopupDelegate.PopupType.Record);
			AchievementsManager.instance.WriteAchievemetProgress("Single", "record", "none", string.Empty, 1);
		}
		// Only one follow-up is shown: an unlocked location, a pending achievement share, or the
		// friends top. The top is loaded here only in the last case.
		if (LevelStatistics.Instance.CheckNextLevelUnlocked())
		{
            foreach (var lib in LocationLibrary.instance.items)
            {
                // Unlocks the first location whose unlock data points at the current level,
                // skipping the level itself.
                if (lib.unlockData.locationId == LevelController.id && lib.id != LevelController.id)
                {
                    UserData.instance.locations.Unlock(lib.id);
                    break;
                }
            }

            WindowsDelegate.instance.ShowLocationUnlocked();
		}
        else if(AchievementsManager.instance.needShowAchievementsShare)
        {
            WindowsDelegate.instance.ShowAchievementsShareWindow(AchievementsManager.instance.achievementForShare, null);
            AchievementsManager.instance.needShowAchievementsShare = false;
        }
		else
		{
			LoadTop();
		}

	    // Persists the record, the unlock and the cleared share flag in one save.
	    UserData.instance.Save();		
		
		// Earnings of this run are the current balance minus the balance captured before the
		// level. For example, 350 now and 200 before gives 150. CURRENCY[0] is paired with the
		// soft counter and [1] with the hard one.
		var moneyCount = UserData.instance.money.GetCount(PriceLibrary.CURRENCY[0]) - Player.Contollers.character.currencySoftBeforeLevel;
		var rubyCount = UserData.instance.money.GetCount(PriceLibrary.CURRENCY[1]) - Player.Contollers.character.currencyHardBeforeLevel;
		
		PFLogManager.Instance.AddLevel(LevelController.id, (int)Player.Contollers.character.passDistance, rubyCount,moneyCount);
		
		if (QuestManager.instance.HasCompleteDailyQuest())
		{
			WindowsDelegate.instance.ShowQuestWindow();
		}
		
	}
	
	/// <summary>
	/// Each later Show requests the top again and refreshes the place slots.
	/// </summary>
	public override void Show()
	{
		base.Show();
		LoadTop();
	}
	
	/// <summary>
	/// Dismisses with the rate check queued, then opens the info window for the same level with the
	/// same buffs.
	/// </summary>
	private void Replay()
	{
		Dismiss(TryShowRateApp);
		WindowsDelegate.instance.ShowLocationInfo(LevelController.id, LevelController.availableBuffsID);
	}
	
	/// <summary>
	/// Replay runs first, so the window closes whatever happens. When offline, nothing is posted or
	/// logged.
	/// </summary>
	private void Share()
	{
		Replay();
		if (!InternetHelper.Available()) return;
    	// Each branch posts a story on Facebook, opens the invite dialog on VK, and logs the
    	// action id on every platform.
    	if (isLeader)
        {
			var action = PlatformActionLibrary.instance.GetItem((int)PlatformActions.TAKE_FIRST_PLACE);
			var attach = action.wallpost.GetRandomElement();
            if (SettingsManager.GetPlatform() == PlatformFacebook.name)
            {
                PlatformCurrent.WallPost(new string[]{"location"
                ,"me/barunner:won_first_place"
                ,LocaleManager.instance.GetItem(attach.title)
                ,Controls.instance.Url+LocaleManager.instance.GetItem(attach.picture)
                ,LocaleManager.instance.GetItem(attach.description)
                , "https://play.google.com/store/apps/details?id=com.garmerel.barunner"}, null);
            }
            else if (SettingsManager.GetPlatform() == PlatformVK.name)
            {
                PlatformCurrent.Invite(null);
            }

            PFLogManager.Instance.AddPlatformAction(PFLogManager.PLATFORM_ACTION_OBJECT_TYPE.POST, action.id, SettingsManager.GetId(), string.Empty, LevelController.id, 
                UserData.instance.locations.lastTemplate, UserData.instance.locations.lastLine);
        }
        else if (isOvertaking)
        {
			// Unlike the other branches, the log entry is written before the request is sent. On
			// Facebook the message goes as an app request to the overtaken friend only.
			var action = PlatformActionLibrary.instance.GetItem((int)PlatformActions.OVER_TAKE_FRIEND);
            
            PFLogManager.Instance.AddPlatformAction(PFLogManager.PLATFORM_ACTION_OBJECT_TYPE.POST, action.id, SettingsManager.GetId(), string.Empty, LevelController.id,
                UserData.instance.locations.lastTemplate, UserData.instance.locations.lastLine);
            if (SettingsManager.GetPlatform() == PlatformFacebook.name)
                {
                FB.AppRequest(
                    message: LocaleManager.instance.GetItem(action.message.GetRandomElement()),
                    to: new[] { overtakingId }
                    );
            }
            else if (SettingsManager.GetPlatform() == PlatformVK.name)
            {
                PlatformCurrent.Invite(null);                
            }                
        }
		else if(isRecord)
		{
			// Uses the personal_score type instead of location for the wall post.
			var action = PlatformActionLibrary.instance.GetItem((int)PlatformActions.CHANGE_RECORD);
			var attach = action.wallpost.GetRandomElement();
            if (SettingsManager.GetPlatform() == PlatformFacebook.name)
            {
                PlatformCurrent.WallPost(new string[]{"personal_score"
                ,"me/barunner:overtake"
                ,LocaleManager.instance.GetItem(attach.title)
                ,Controls.instance.Url+LocaleManager.instance.GetItem(attach.picture)
                ,LocaleManager.instance.GetItem(attach.description)
                , "https://play.google.com/store/apps/details?id=com.garmerel.barunner"}, null);                 
            }
            else if (SettingsManager.GetPlatform() == PlatformVK.name)
            {
                PlatformCurrent.Invite(null);
            }
            PFLogManager.Instance.AddPlatformAction(PFLogManager.PLATFORM_ACTION_OBJECT_TYPE.POST, action.id, SettingsManager.GetId(), string.Empty, LevelController.id, 
                UserData.instance.locations.lastTemplate, UserData.instance.locations.lastLine);
		}
		else
		{
			// Default story when the run was neither a lead, an overtake nor a record.
			var action = PlatformActionLibrary.instance.GetItem((int)PlatformActions.RUN_RESULT);
			var attach = action.wallpost.GetRandomElement();
            
            if (SettingsManager.GetPlatform() == PlatformFacebook.name)
            {
                PlatformCurrent.WallPost(new string[]{"location"
                ,"me/barunner:ran"
                ,LocaleManager.instance.GetItem(attach.title)
                ,Controls.instance.Url+LocaleManager.instance.GetItem(attach.picture)
                ,LocaleManager.instance.GetItem(attach.description)
                , "https://play.google.com/store/apps/details?id=com.garmerel.barunner"}, null);                     
            }
            else if (SettingsManager.GetPlatform() == PlatformVK.name)
            {
                PlatformCurrent.Invite(null);
            }

            PFLogManager.Instance.AddPlatformAction(PFLogManager.PLATFORM_ACTION_OBJECT_TYPE.POST, action.id, SettingsManager.GetId(), string.Empty, LevelController.id, 
                UserData.instance.locations.lastTemplate, UserData.instance.locations.lastLine);
		}
	}
	
	/// <summary>
	/// Shows the level's preview from its cached asset bundle. When the bundle is not cached, it
	/// uses a bundled resource sprite instead of downloading.
	/// </summary>
	private void LoadPreview()
	{
		var libItem = LocationLibrary.instance.GetItem(LevelController.id);
		var url = string.Format("{0}{1}", Controls.instance.Url, libItem.bundle.url);
		
		if (DLCManager.isCached(url, 0))
		{
			// The crc from the library item is converted to uint, as the bundle loader expects.
			// The callback builds a sprite covering the whole texture with a centred pivot.
			StartCoroutine(DLCManager.DownloadAssetBundle(url, 0, crc: Convert.ToUInt32(libItem.bundle.crc), name: "preview_" + LevelController.id, 
				callback: (UnityEngine.Object obj) => {
					var texture = obj as Texture2D;
					preview.sprite = Sprite.Create (texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f));
				}));
		}
		else
		{
			preview.sprite = Resources.Load<Sprite>("Previews/preview_1");
		}		
	}
	
	/// <summary>
	/// The whole result handling lives in the callback. The request goes out only when authorized
	/// and online, so otherwise the flags stay false and Share falls to the record or default
	/// branch.
	/// </summary>
	private void LoadTop()
	{
		Action<Request.ResponseStatus, JToken> callback = (Request.ResponseStatus status, JToken response) => {
			
			// Unity's overloaded null check makes the callback do nothing when the window was
			// destroyed before the response arrived.
			if (this == null) return;

			List<JToken> friends = new List<JToken>();
	
			if (response["response"] != null)
			{
				foreach(JToken f in response["response"] as JArray)
				{
					// The player's own server row is skipped; it is added below from local data.
					if ((string)f["platform_id"] != PlatformCurrent.GetUserId())
					{					
						var friend = FriendsManager.GetFriend((string)f["platform_id"]);
						var friendData = PlatformCurrent.GetFriendData(friend);
						JObject friendEntry = new JObject();
						friendEntry.Add("id", (string)f["platform_id"]);
						friendEntry.Add("name", friendData.name);
						friendEntry.Add("avatar", friendData.avatar);
						friendEntry.Add("record", (int)f["distance"]);

						friends.Add(friendEntry);
					}
				}
			}
			
			// With no friends on the board, only the share-and-play button is offered and the
			// panel is left as it is.
			if (friends.Count == 0)
			{
				shareAndPlayBtn.gameObject.SetActive(true);
				return;	
			}
			
			// Sorts in descending order of record.
			friends.Sort((an, bn) => { return (int)bn["record"] - (int)an["record"]; });
			
			int max = (int)friends[0]["record"];
			
			// Leader means a friend was ahead of the old record but this run beats the best
			// friend. Example: prevRecord 800, best friend 1000, run 1200 gives leader. With
			// prevRecord 1100 the player was already ahead, so no lead is counted.
			if ((prevRecord < max)
			    && ((int)Player.Contollers.character.passDistance > max))
			{
			    isLeader = true;
				StartCoroutine(LoadAvatar(UserData.instance.avatar, (Sprite sprite) => {
					leaderImage.sprite = sprite;
				}));
				
			    leaderImage.gameObject.SetActive(true);
				// Shifts the window down 46 units and raises its pivot to make room for the extra
				// image.
				transform.localPosition -= new Vector3(0,46,0);
				GetComponent<RectTransform>().pivot = new Vector2(.5f,.65f);
                AchievementsManager.instance.WriteAchievemetProgress("Single", "win", "none", "1", 1);
			}
			
			JObject myObj = new JObject();
			myObj.Add("id", PlatformCurrent.GetUserId());
			myObj.Add("name", string.Format("{0} {1}", UserData.instance.firstName, UserData.instance.lastName));
			myObj.Add("avatar", UserData.instance.avatar);
			// Uses the stored record, which already holds this run if it set a new best.
			myObj.Add("record", UserData.instance.locations.GetRecord(LevelController.id));
			
			friends.Add(myObj);
			friends.Sort((an, bn) => { return (int)bn["record"] - (int)an["record"]; });
			
			// At most four slots exist, matching the four rows asked from the server.
			var placeCount = Math.Min(friends.Count, 4);
			GameObject go = null;
			for (int i = 0; i < placeCount; i++)
			{
				// Slots are found by child name under the top panel.
				if (i == 0) go = topPanel.transform.FindChild("1stPlace").gameObject;
				else if(i == 1) go = topPanel.transform.FindChild("2ndPlace").gameObject;
				else if(i == 2) go = topPanel.transform.FindChild("3rdPlace").gameObject;
				else if(i == 3) go = topPanel.transform.FindChild("4rdPlace").gameObject;
				
				// A slot is filled only for ranks that exist, so with fewer than four entries the
				// remaining slots are not touched.
				LoadFriend(go, (string)friends[i]["avatar"], (string)friends[i]["name"], (int)friends[i]["record"]);		
			}

			// The player's entry was just added to at least one friend, so index 1 always exists.
			if ((string)friends[1]["id"] == PlatformCurrent.GetUserId())
			{
				AchievementsManager.instance.WriteAchievemetProgress("Single", "win", "none", "2", 1);
			}

			// Third place needs at least three entries.
			if (friends.Count > 2 && (string)friends[2]["id"] == PlatformCurrent.GetUserId())
			{
				AchievementsManager.instance.WriteAchievemetProgress("Single", "win", "none", "3", 1);
			}
			
			// The overtake request runs only when no lead was found, so a leader never gets the
			// overtaking flag.
			if (!isLeader)
			{
				RequestOvertaking.Default(LevelController.id, (int)Player.Contollers.character.passDistance, (Request.ResponseStatus st, JToken resp) => {			
					 
					// Only the first response entry is examined, since both branches break. A
					// friend counts as overtaken when their distance was above the old record; for
					// example, prevRecord 500 and friend 700 gives an overtake.
					foreach (var f in resp["response"])
					{	
						overtakingId = (string)f["platform_id"];
						int distance = (int)f["distance"];
						
						if (prevRecord < distance)
						{
							var friend = FriendsManager.GetFriend(overtakingId);
						        	  
							var friendData = PlatformCurrent.GetFriendData(friend);
							StartCoroutine(LoadAvatar(friendData.avatar, (Sprite sprite) => {
								overtakenFriendImage.sprite = sprite;
							}));
							StartCoroutine(LoadAvatar(UserData.instance.avatar, (Sprite sprite) => {
								overtakenMyImage.sprite = sprite;
							}));
							
							overtakenFriendImage.gameObject.SetActive(true);
							transform.localPosition -= new Vector3(0,46,0);
							GetComponent<RectTransform>().pivot = new Vector2(.5f,.65f);	
							
							isOvertaking = true;
							AchievementsManager.instance.WriteAchievemetProgress("Single", "overtake", "none", string.Empty, 1);
							break;
						}
						else
						{
							break;
						}
					}
				});
			}

			// Reached only when at least one friend entry was found.
			topPanel.SetActive(true);
		};
		
		if (SettingsManager.IsAuthorized && InternetHelper.Available())
		{
			RequestTop.Level(LevelController.id, 4, callback);		
		}
	}
		
	/// <summary>
	/// Fills one place slot with score and avatar. The try covers only the synchronous part; the
	/// avatar callback runs later in the coroutine, outside it.
	/// </summary>
	private void LoadFriend(GameObject go, string avatar, string name, int record)
	{
		try
		{
			var scores = go.transform.FindChild("Scores").GetComponent<Text>();
			scores.text = record.ToString();
			go.SetActive(true);
			StartCoroutine(LoadAvatar(avatar, (Sprite sprite) => {
				var img = go.transform.FindChild("Photo").GetComponent<Image>();
				img.sprite = sprite;
			}));
		}
		catch (Exception e)
		{
			Debug.Log(e);	
		}

	}
	
	/// <summary>
	/// Downloads the image with WWW and wraps it in a sprite pivoted at the bottom-left corner. A
	/// null or empty URL ends without calling back.
	/// </summary>
	private IEnumerator LoadAvatar(string avatar, Action<Sprite> callback)
	{
		if (string.IsNullOrEmpty(avatar)) yield break;
		
		var www = new WWW(avatar);
		yield return www;

		Sprite sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));
		
		if (callback != null)
		{
			callback(sprite);
		}
	}
	
	/// <summary>
	/// When offline nothing is reported. When the local user is not signed in, authentication is
	/// requested first and the score is sent only if it succeeds.
	/// </summary>
	private void TryReportScore()
	{
		Debug.Log("Report score: " + (int)Player.Contollers.character.passDistance);
		if (InternetHelper.Available())
		{
			if (!Social.localUser.authenticated)
			{
				Social.localUser.Authenticate((bool success) => {
					if (success)
					{
						Social.ReportScore((int)Player.Contollers.character.passDistance, Main.leaderbordID, null);
					}
					else
					{
						Debug.Log("Social error");
					}
				});					
			}
			else
			{
				Social.ReportScore((int)Player.Contollers.character.passDistance, Main.leaderbordID, null);
			}
		}
	}
	
	/// <summary>
	/// The window is dismissed before the authorize window opens. Both sign-in outcomes show the
	/// result window again.
	/// </summary>
	private void SocialLogin()
	{
		if (InternetHelper.Available())
		{
			Dismiss(TryShowRateApp);
			WindowsDelegate.instance.ShowAuthorize(OnSignInSuccess, OnSignInFail);	
		}
		else
		{
			WindowsDelegate.instance.ShowAlert(LocaleManager.instance.GetItem("alertInternetErrorTitle"), LocaleManager.instance.GetItem("alertInternetErrorText"));
		}
	}
	
	private void OnSignInSuccess(bool profileChange, string platform)
    {
        WindowsDelegate.instance.ShowResult();
        SceneManager.instance.HideLoading();
    }
	
 	/// <summary>
 	/// Either way the result window returns and loading is hidden. The alert text depends on
 	/// whether the sync request failed or the social login did.
 	/// </summary>
 	private void OnSignInFail(bool isSyncRequestError)
    {
		if (isSyncRequestError)
		{
			WindowsDelegate.instance.ShowResult();            // Show Result Window
			SceneManager.instance.HideLoading();              // Hide Loading Window
			WindowsDelegate.instance.ShowAlert(LocaleManager.instance.GetItem("alertServerErrorTitle"), LocaleManager.instance.GetItem("alertServerErrorText"));    // Show Alert Window Server Error
		}
		else
		{
			WindowsDelegate.instance.ShowResult();            // Show Result Window
			SceneManager.instance.HideLoading();              // Hide Loading Window
			WindowsDelegate.instance.ShowAlert(LocaleManager.instance.GetItem("alertFBErrorTitle"), LocaleManager.instance.GetItem("alertFBErrorText"));    // Show Alert Window Facebook Error
		}
    }
	
	/// <summary>
	/// The invite is logged and counted for achievements only when the platform callback reports
	/// success.
	/// </summary>
	private void SocialInvite()
	{
		if (InternetHelper.Available())
		{
			PlatformCurrent.Invite((bool isOK) => { 
				
				if (isOK)
				{
					var action = PlatformActionLibrary.instance.GetItem((int)PlatformActions.CALL_FRIENDS_PESULT);
					PFLogManager.Instance.AddPlatformAction(PFLogManager.PLATFORM_ACTION_OBJECT_TYPE.INVITE, action.id, SettingsManager.GetId(), string.Empty, LevelController.id, 
						UserData.instance.locations.lastTemplate, UserData.instance.locations.lastLine);
					AchievementsManager.instance.WriteAchievemetProgress("Single", "invite", "none", string.Empty, 1);
				}
				
			});
		}
		else
		{
			WindowsDelegate.instance.ShowAlert(LocaleManager.instance.GetItem("alertInternetErrorTitle"), LocaleManager.instance.GetItem("alertInternetErrorText"));
		}		
	}
	
	/// <summary>
	/// Clears the pending achievement share so it is not shown after the window closes.
	/// </summary>
	public override void Dismiss(Action completion = null)
	{
		base.Dismiss(completion);
		AchievementsManager.instance.needShowAchievementsShare = false;
	}	
}
