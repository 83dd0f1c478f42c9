/*
 * Shows the pre-level window for one location: its title, preview, current quest, buff toggles and
 * a leaderboard, and starts the level with the buffs the player ticked. Initialize wires the
 * buttons and hint listeners, and Present must then supply the level ID and buff IDs before
 * anything reads levelID or levelBuffs. InitBuff fills buffsKV, the toggle listeners keep
 * selectedBuffs in step with it, and the play button hands those IDs to SceneManager. The footer
 * switches between the buffs panel and a top-players panel that a server request fills.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System;

using Newtonsoft.Json.Linq;

using Utilities;

using Garmerel.UI;
using Garmerel.Utils;
using Garmerel.Server;
using Garmerel.Components.Animation;

public class LocationInfoWindow : Window
{
	#region SerializeFields
	[SerializeField] private Text title;
	[SerializeField] private Button playBtn;
	[SerializeField] private Button socialBtn;
	[SerializeField] private Button topBtn;
	[SerializeField] private Button buffsBtn;
	[SerializeField] private Button firstPlaceBtn;
	[SerializeField] private Button secondPlaceBtn;
	[SerializeField] private Button thirdPlaceBtn;
	[SerializeField] private Button fourthPlaceBtn;
	[SerializeField] private Button closeBtn;
	[SerializeField] private Toggle coin;
	[SerializeField] private Toggle pepper;
	[SerializeField] private Toggle heart;
	[SerializeField] private Toggle goldHorseshoe;
	[SerializeField] private GameObject buffsPanel;
	[SerializeField] private GameObject topFriendsPanel;
	/// <summary>
	/// Tap targets for hints; names must be unique because hintState is keyed by name, and any
	/// Toggle among them also gets the buff-selection listener.
	/// </summary>
	[SerializeField] private GameObject[] hintGOs;
	[SerializeField] private Text awardCount;
	[SerializeField] private Text questDescription;
	[SerializeField] private Image questIcon;
	[SerializeField] private Image preview;
	[SerializeField] private Text panelName;
	#endregion
	
	/// <summary>
	/// Per hint object name, true while its hint may be shown; false during the fade cycle run by
	/// Hint and HintChecker.
	/// </summary>
	private Dictionary<string, bool> hintState = new Dictionary<string, bool>();
	/// <summary>
	/// Maps a buff toggle's GameObject name to its buff ID; filled by InitBuff and read by the
	/// toggle listeners.
	/// </summary>
	private Dictionary<string, int> buffsKV = new Dictionary<string, int>();
	/// <summary>
	/// Buff IDs currently toggled on; Play passes them as an array to SceneManager.ShowLevel.
	/// </summary>
	private List<int> selectedBuffs = new List<int>(); 
	
	private int levelID;
	/// <summary>
	/// Buff IDs from Present; when null, no buff toggle is set up.
	/// </summary>
	private int[] levelBuffs;

	protected override void Initialize ()
	{			
		base.Initialize();

		InitHints();

		playBtn.onClick.AddListener( () => 
	   	{
			SceneManager.instance.ShowLevel(levelID, selectedBuffs.ToArray());
		} );
		
		socialBtn.onClick.AddListener( () =>
	  	{
			SocialLogin();
		} );

		topBtn.onClick.AddListener( () => 
		{
			ShowTop();
		} );

		buffsBtn.onClick.AddListener( () => 
		{
			ShowBuffs();
		} );

		// Closing while the level scene is loaded also returns to the main menu; elsewhere the
		// window only dismisses.
		closeBtn.onClick.AddListener( () =>
		{
			this.Dismiss(null);
			if (SceneManager.instance.scene == Scenes.LevelScene)
				SceneManager.instance.ShowMainMenu(null);
		} );


		// Only one footer button starts visible: login for guests, the leaderboard for authorised
		// players.
		if (!SettingsManager.IsAuthorized)
			socialBtn.gameObject.SetActive(true);
		else
			topBtn.gameObject.SetActive(true);
	}

	/// <summary>
	/// Makes the level quest fit this location: an ObstacleQuest for another location ID is
	/// regenerated, up to five times, and any other quest type is accepted as it is. After five
	/// regenerations the loop stops and keeps the last quest.
	/// </summary>
	private void CheckAvailableQuest()
	{
		var isFit = false;

		var i = 0;

		while (!isFit && i < 5)
		{
			if (QuestManager.instance.currentLevelQuest.bQuest is ObstacleQuest)
			{
				if ((QuestManager.instance.currentLevelQuest.bQuest as ObstacleQuest).locationID != levelID)
					QuestManager.instance.GenerateNewLevelQuest();
				else
					isFit = true;

				// The counter only advances on obstacle quests; a non-obstacle quest ends the loop
				// at once through isFit.
				i++;
			}
			else
				isFit = true;
		}
	}

	public override void Present (params object[] completion)
	{
		base.Present(completion);
		


		// completion[0] must be a boxed int level ID and completion[1] an int array of buff IDs or
		// null; the casts throw otherwise.
		levelID = (int)completion[0];
		
		title.text = LocaleManager.instance.GetItem(LocationLibrary.instance.GetItem(levelID).title);
		
		levelBuffs = (int[])completion[1];
		
		// Stored statically so LevelController can read which buffs this level allows.
		LevelController.availableBuffsID = levelBuffs;
		
		LoadPreview();
		
		CheckAvailableBuffs();
		
		// During the tutorial a tutorial quest is forced; otherwise a completed quest is replaced
		// before CheckAvailableQuest runs.
		if (!TutorialManager.Instance.TutorialIsComplete)
			QuestManager.instance.SetupTutorialQuest();
		else if (QuestManager.instance.currentLevelQuest.isCompleted)
			QuestManager.instance.GenerateNewLevelQuest();

		CheckAvailableQuest();
		
		// The icon is looked up by the quest object's full type name.
		questIcon.sprite = QuestManager.instance.GetQuestIcon(QuestManager.instance.currentLevelQuest.bQuest.GetType().ToString());
		questDescription.text = LocaleManager.instance.GetItem(QuestManager.instance.currentLevelQuest.bQuest.title);
		awardCount.text = QuestManager.instance.currentLevelQuest.bQuest.drop.count.ToString();

		// The tutorial step waits until the window's show animation has finished.
		GetFinishAnimationCallback().onShowAnimationComplete += TutorialCheck;
	}
	
	/// <summary>
	/// Highlights the quest description with the tutorial_2 popup; tapping it shows tutorial_3 and
	/// highlights Play, and tapping that clicks the real play button, starting the level.
	/// </summary>
	void TutorialCheck()
	{
		if (!TutorialManager.Instance.TutorialIsComplete && !TutorialManager.Instance.isRocketUpgraded)
		{
			TutorialManager.Instance.ShowHighlighOnUI(questDescription.transform, () => 
			{
				TutorialManager.Instance.HidePopup();

				TutorialManager.Instance.ShowTutorialButton(playBtn);
				TutorialManager.Instance.ShowHighlighOnUI(playBtn.transform, () => 
				{	
					TutorialManager.Instance.HideHighlight();
					TutorialManager.Instance.HidePopup();
	
					playBtn.onClick.Invoke();
				}, 0f);

				TutorialManager.Instance.ShowPopup("tutorial_3", false, 0f);
			}, 0.7f);
			TutorialManager.Instance.ShowPopup("tutorial_2", false, 0f);
		}
	}
	
	/// <summary>
	/// The bundle URL is the Controls base URL plus the location's relative bundle path; a
	/// non-cached bundle falls back to a placeholder sprite from Resources.
	/// </summary>
	private void LoadPreview()
	{
		LocationLibItem lib = LocationLibrary.instance.GetItem(levelID);

		string url = string.Format("{0}{1}", Controls.instance.Url, lib.bundle.url);

		if(DLCManager.isCached(url, 0))
			StartCoroutine(DLCManager.DownloadAssetBundle(url, 0, Convert.ToUInt32(lib.bundle.crc), "preview_" + levelID, (UnityEngine.Object obj) => 
			{
				Texture2D texture = obj as Texture2D;
				
				preview.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
			}));
		else
			preview.sprite = Resources.Load<Sprite>("Previews/preview_1");
	}

	private void SocialLogin()
	{
		WindowsDelegate.instance.ShowAuthorize(OnSignInSuccess, OnSignInFail);
	}
	
	/// <summary>
	/// On success the window is dismissed and opened again for the same level and buffs, then the
	/// loading overlay is hidden.
	/// </summary>
	private void OnSignInSuccess(bool profileChange, string platform)
	{
		Dismiss(null);
		WindowsDelegate.instance.ShowLocationInfo(levelID, levelBuffs);
		
		SceneManager.instance.HideLoading();
	}
	
	/// <summary>
	/// A sync request error keeps the window and shows a server error alert; any other failure
	/// reopens it for the same level and shows the login error alert.
	/// </summary>
	private void OnSignInFail(bool isSyncRequestError)
	{
		if (isSyncRequestError)
		{
			SceneManager.instance.HideLoading();
			WindowsDelegate.instance.ShowAlert(LocaleManager.instance.GetItem("alertServerErrorTitle"), LocaleManager.instance.GetItem("alertServerErrorText"), null);
		}
		else
		{
			Dismiss(null);
			WindowsDelegate.instance.ShowLocationInfo(levelID, levelBuffs);
			
			SceneManager.instance.HideLoading();
			WindowsDelegate.instance.ShowAlert(LocaleManager.instance.GetItem("alertFBErrorTitle"), LocaleManager.instance.GetItem("alertFBErrorText"), null);
		}
	}

	/// <summary>
	/// Enables one toggle per handled buff ID; other IDs are ignored, and a repeated ID makes
	/// InitBuff's Dictionary.Add throw.
	/// </summary>
	private void CheckAvailableBuffs()
	{
		if (levelBuffs == null)
			return;

		for (int i = 0; i < levelBuffs.Length; i++)
		{
			switch (levelBuffs[i])
			{
				case (int)BuffLibrary.Buffs.Coin: InitBuff(coin.gameObject, levelBuffs[i]); break;
				case (int)BuffLibrary.Buffs.Gold_Horseshoe: InitBuff(goldHorseshoe.gameObject, levelBuffs[i]); break;
				case (int)BuffLibrary.Buffs.Heart: InitBuff(heart.gameObject, levelBuffs[i]); break;
				case (int)BuffLibrary.Buffs.Pepper: InitBuff(pepper.gameObject, levelBuffs[i]); break;
			}
		}
	}

	private void ShowTop ()
	{
		Action<Garmerel.Server.Request.ResponseStatus, JToken> callback = delegate(Garmerel.Server.Request.ResponseStatus status, JToken response) 
		{
			List<JToken> data = new List<JToken>();

			// Friends are added only if the request succeeded, the window still exists (Unity's
			// overloaded null check), the top view is still selected (buffsBtn is visible only
			// then) and a response array is present.
			if (status == Garmerel.Server.Request.ResponseStatus.Success && this != null && buffsBtn.gameObject.activeSelf && response["response"] != null)
			{
				foreach (JToken item in (JArray)response["response"])
				{
					// The player's own server row is skipped; the player is added below from local
					// data.
					if ((string)item["platform_id"] != PlatformCurrent.GetUserId())
					{
						JToken friend = FriendsManager.GetFriend((string)item["platform_id"]);
						FriendData friendData = PlatformCurrent.GetFriendData(friend);

						JObject friendEntry = new JObject();
						
						friendEntry.Add("name", friendData.name);
						friendEntry.Add("avatar", friendData.avatar);
						friendEntry.Add("record", (int)item["distance"]);
							
						data.Add(friendEntry);
					}
				}
			}

			JObject player = new JObject();
			
			player.Add("name", UserData.instance.firstName + " " + UserData.instance.lastName);
			player.Add("avatar", UserData.instance.avatar);
			// The local record is used, so the player is listed even when the request failed.
			player.Add("record", UserData.instance.locations.GetRecord(levelID));
			
			data.Add(player);

			// Highest record first: records 80, 300 and 120 become 300, 120, 80.
			data.Sort((a,b) => { return (int)b["record"] - (int)a["record"]; });

			int length = Math.Min(data.Count, 4);

			GameObject go = null;

			for (int i = 0; i < length; i++)
			{
				if (i == 0) go = topFriendsPanel.transform.FindChild("1stPlace").gameObject;
				else if (i == 1) go = topFriendsPanel.transform.FindChild("2ndPlace").gameObject;
				else if (i == 2) go = topFriendsPanel.transform.FindChild("3rdPlace").gameObject;
				else if (i == 3) go = topFriendsPanel.transform.FindChild("4rdPlace").gameObject;

				StartCoroutine(LoadFriend(go, (string)data[i]["avatar"], (string)data[i]["name"], (int)data[i]["record"]));
			}

			// If the player switched back to buffs meanwhile, the slots are still filled but the
			// top panel stays hidden.
			if (buffsPanel.activeInHierarchy)
				return;

			topFriendsPanel.SetActive(true);
			panelName.text = LocaleManager.instance.GetItem("BestPlayers");
		};

		// Without a connection no request is sent and the callback never runs, yet the buttons and
		// buffs panel still switch.
		if (InternetHelper.Available())
			RequestTop.Level(levelID, 4, callback);
		topBtn.gameObject.SetActive(false);
		buffsBtn.gameObject.SetActive(true);
		buffsPanel.SetActive(false);
	}

	private void ShowBuffs ()
	{
		
		topBtn.gameObject.SetActive(true);
		buffsBtn.gameObject.SetActive(false);
		topFriendsPanel.SetActive(false);
		buffsPanel.SetActive(true);
		panelName.text = LocaleManager.instance.GetItem("chooseBuff");
	}

	/// <summary>
	/// Registers a buff toggle by name and shows its description and the player's stock. A stock of
	/// 3 shows "3" with the background; a stock of 0 leaves the text empty and shows the plus
	/// button, which the toggle listener treats as a request to buy.
	/// </summary>
	private void InitBuff(GameObject go, int buffID)
	{
		buffsKV.Add(go.name, buffID);

		int value = UserData.instance.buffs.GetCount(buffID);

		go.SetActive(true);
		go.transform.FindChild("Description").FindChild("Text").GetComponent<Text>().text = LocaleManager.instance.GetItem(BuffLibrary.instance.GetItem(buffID).description);
		go.gameObject.transform.FindChild("Text").GetComponent<Text>().text = value > 0 ? value.ToString() : string.Empty;
		go.gameObject.transform.FindChild("PlusBtn").gameObject.SetActive(value <= 0);
		go.gameObject.transform.FindChild("Background").gameObject.SetActive(value > 0);
	}

	/// <summary>
	/// Marks each hint ready before attaching listeners; Dictionary.Add throws if two hint objects
	/// share a name.
	/// </summary>
	private void InitHints()
	{
		for (int i = 0; i < hintGOs.Length; i++)
			hintState.Add(hintGOs[i].name, true);
		AddHintListiner(hintGOs);
	}

	/// <summary>
	/// Objects with a Button get the hint listener, otherwise a Toggle gets the buff listener;
	/// objects with neither are ignored.
	/// </summary>
	private void AddHintListiner(GameObject[] objs)
	{
		List<Button> buttons = new List<Button>();
		List<Toggle> toggles = new List<Toggle>();

		for (int i = 0; i < objs.Length; i++)
		{

			if (objs[i].GetComponent<Button>())
				buttons.Add(objs[i].GetComponent<Button>());
			else if (objs[i].GetComponent<Toggle>())
				toggles.Add(objs[i].GetComponent<Toggle>());
		}

		if (buttons.Count > 0)
		{
			foreach (var item in buttons)
			{
				Button b = item;

				b.onClick.AddListener( () =>
				{
					Hint(b.gameObject);
				});
			}
		}

		if (toggles.Count > 0)
		{
			foreach (var item in toggles)
			{
				Toggle t = item;

				t.onValueChanged.AddListener ( (isOn) =>
				                              
				{
					// The plus button is visible only when the player owns none of this buff, so
					// toggling opens the buff shop for this level instead of selecting.
					if (t.transform.FindChild("PlusBtn").gameObject.activeSelf)
					{
						Dismiss(null);
						
						PanelsDelegate.instance.ShowBuffs(levelID);
					}
					else
					{
						// Selecting adds the buff ID; deselecting removes one occurrence if
						// present.
						if (isOn)
							selectedBuffs.Add(buffsKV[t.gameObject.name]);
						else if (selectedBuffs.Contains(buffsKV[t.gameObject.name]))
							selectedBuffs.Remove(buffsKV[t.gameObject.name]);
					}
				});
			}
		}
	}


	/// <summary>
	/// Taps while a hint is showing are ignored until HintChecker re-arms it.
	/// </summary>
	private void Hint(GameObject go)
	{
		if (hintState[go.name])
		{
			hintState[go.name] = false;
			go.GetComponent<Alpha>().FadeIn(null);
			StartCoroutine(HintChecker(3f, go));
		}

	}

	/// <summary>
	/// After callAfter seconds (three, from Hint) fades the hint out and marks it ready again.
	/// </summary>
	private IEnumerator HintChecker(float callAfter, GameObject go)
	{
		yield return new WaitForSeconds(callAfter);
		go.GetComponent<Alpha>().FadeOut(null);
		hintState[go.name] = true;
	}

	private IEnumerator LoadingIcon(string url)
	{
		if (string.IsNullOrEmpty(url))
			yield break;

		WWW www = new WWW(url);
		yield return www;

		Sprite sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));
		questIcon.sprite = sprite;
	}

	/// <summary>
	/// Name and record are set and the slot shown before the avatar download, so a slot with an
	/// empty avatar URL still appears, without a photo.
	/// </summary>
	private IEnumerator LoadFriend(GameObject go, string avatar, string name, int record)
	{

		Text nameText = go.transform.FindChild("Description").FindChild("Text").GetComponent<Text>();
		nameText.text = name;

		Text recordText = go.transform.FindChild("Scores").GetComponent<Text>();
		recordText.text = record.ToString();
		
		go.SetActive(true);

		if (string.IsNullOrEmpty(avatar))
			yield break;

		WWW www = new WWW(avatar);
		yield return www;

		Sprite sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));

		Image avatarImage = go.transform.FindChild("Photo").GetComponent<Image>();
		avatarImage.sprite = sprite;
	}
}
