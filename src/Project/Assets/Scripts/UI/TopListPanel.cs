/*
 * Shows a top list for authorized users and a sign-in prompt for others, plus buttons for the
 * platform leaderboard, achievements and invites. Present wires the buttons and then either
 * requests the server top list or shows the auth block. GetTop merges the server entries with a
 * locally built entry for the current user, sorts them by distance and creates one ranked row for
 * each. A successful sign-in reloads the scene and reopens this panel through the reload callback.
 */
using UnityEngine;
using System.Collections.Generic;
using Garmerel.UI;
using UnityEngine.UI;
using Garmerel.Server;
using Newtonsoft.Json.Linq;

public class TopListPanel : Panel {
	[SerializeField]
	private GameObject scroll;
	[SerializeField]
	private GameObject auth;
	[SerializeField]
	private Button authBtn;
	[SerializeField]
	private Button topBtn;
	[SerializeField]
	private Button achievBtn;
	[SerializeField]
	private Button inviteBtn;

    private void Awake() {  		
    }

	public override void Present(params object[] completion) {
		base.Present(completion);
		
		authBtn.onClick.AddListener(()=>{					
			SocialLogin();
		});

		topBtn.onClick.AddListener(()=>{					
			ShowTop();
		});

		achievBtn.onClick.AddListener(()=>{
			ShowAchievements();
		});

		inviteBtn.onClick.AddListener(()=>{					
			SocialInvite();
		});

		if(SettingsManager.IsAuthorized) {
			scroll.SetActive(true);
			GetTop();
		} else {
			auth.SetActive(true);
		}
	}

	private void GetTop() {
		RequestTop.All((status, response) => {
			// The response can arrive after the panel is destroyed; Unity's overloaded == makes a
			// destroyed component equal null, so the callback stops before touching the grid.
			if(this == null) {
				return;
			}

			List<JToken> list = new List<JToken>();

			if(status == Garmerel.Server.Request.ResponseStatus.Completed && this != null && response["response"] != null) {
				foreach(JToken item in (JArray)response["response"]) {
					// The server copy of the user's own row is dropped and replaced below by one
					// built from the local total record, so the user appears once with the local
					// distance.
					if((string)item["platform_id"] == PlatformCurrent.GetUserId()) {
						continue;
					}
					
					list.Add(item);
				}
			}

			JObject current = new JObject();
			current.Add("platform_id", PlatformCurrent.GetUserId());
			current.Add("distance", UserData.instance.locations.GetTotalRecord());

			list.Add(current);			
			// Sorts by distance in descending order: with first at 300 and second at 500 the
			// comparator returns 200, which puts 500 ahead. If the request failed, the list holds
			// only the user, ranked 1.
			list.Sort((JToken first, JToken second) => { return (int)second["distance"] - (int)first["distance"]; });

			RectTransform rect = grid.GetComponent<RectTransform>();
			float itemHeigth = grid.cellSize.y + grid.spacing.y;
			float height = 0;

			for(int i = 0; i < list.Count; i++) {
				TopListItem item = CreateItem().GetComponent<TopListItem>();
				item.Load(i + 1, (string)list[i]["platform_id"], (int)list[i]["distance"]);
				height += itemHeigth;
			}

			rect.sizeDelta = new Vector2(rect.sizeDelta.x, height);
		});
	}

	private void ShowTop() {
		if(InternetHelper.Available()) {
			// Unity's Social API needs an authenticated local user first; a failed authentication
			// is only logged and no UI opens.
			if(!Social.localUser.authenticated) {
				Social.localUser.Authenticate((bool success) => {
					if (success) {
						Social.ShowLeaderboardUI();
					} else {
						Debug.Log ("Social error");
					}
				});
			} else {
				Social.ShowLeaderboardUI();
			}
		} else {
			WindowsDelegate.instance.ShowAlert(LocaleManager.instance.GetItem("alertInternetErrorTitle"), LocaleManager.instance.GetItem("alertInternetErrorText"), null);
		}
	}

	private void ShowAchievements() {
		if(InternetHelper.Available()) {
			if(!Social.localUser.authenticated) {
				Social.localUser.Authenticate((bool success) => {
					if (success) {
						Social.ShowAchievementsUI();
					} else {
						Debug.Log ("Social error");
					}
				});
			} else {
				Social.ShowAchievementsUI();
			}
		} else {
			WindowsDelegate.instance.ShowAlert(LocaleManager.instance.GetItem("alertInternetErrorTitle"), LocaleManager.instance.GetItem("alertInternetErrorText"), null);
		}
	}

	private void SocialInvite() {
		if(InternetHelper.Available()) {
			PlatformCurrent.Invite((bool isOK) => {
				if(isOK) {
					PlatformActionLibItem inviteAction = PlatformActionLibrary.instance.GetItem(PlatformActionLibrary.INVITE);
					// No level is open here, so the location fields of the logged action are
					// passed as zeros.
					PFLogManager.Instance.AddPlatformAction(PFLogManager.PLATFORM_ACTION_OBJECT_TYPE.INVITE, inviteAction.id, SettingsManager.GetId(), string.Empty, 0, 0, 0);
					AchievementsManager.instance.WriteAchievemetProgress("Single", "invite", "none", string.Empty, 1);
				}
			});
		} else {
			WindowsDelegate.instance.ShowAlert(LocaleManager.instance.GetItem("alertInternetErrorTitle"), LocaleManager.instance.GetItem("alertInternetErrorText"), null);
		}
	}

	private void SocialLogin() {
		WindowsDelegate.instance.ShowAuthorize(OnSignInSuccess, OnSignInFail);
	}

	private void OnSignInSuccess(bool profileChange, string platform) {
		Dismiss();
		SceneManager.instance.ReloadScene(() => { PanelsDelegate.instance.ShowTopList(); });
	}

	/// <summary>
	/// Unlike the pause window, a sync error closes this panel, while a platform sign-in failure
	/// keeps it open and only shows an alert.
	/// </summary>
	private void OnSignInFail(bool isSyncRequestError) {
		if(isSyncRequestError) {
			Dismiss();
			SceneManager.instance.HideLoading();
			WindowsDelegate.instance.ShowAlert(LocaleManager.instance.GetItem("alertServerErrorTitle"), LocaleManager.instance.GetItem("alertServerErrorText"), null);
		} else {
			SceneManager.instance.HideLoading();
			WindowsDelegate.instance.ShowAlert(LocaleManager.instance.GetItem("alertFBErrorTitle"), LocaleManager.instance.GetItem("alertFBErrorText"), null);
		}
	}

	public void DestroyPanel() {
		DestroyIt();
	}
}
