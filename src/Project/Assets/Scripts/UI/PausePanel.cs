/*
 * Runs the pause window: Awake wires the continue, exit, sign-in and invite buttons, shows sign-in
 * or invite depending on authorization, plays the pause sound and fills in the current level
 * quest. The sign-in callbacks replace this window with a fresh pause window, so a new Awake reads
 * authorization again; invites need internet and are logged only when the platform reports
 * success.
 */
using UnityEngine;
using Garmerel.UI;
using UnityEngine.UI;
using Garmerel.Server;

public class PausePanel : Window {
	[SerializeField]
	private Button continueBtn;
	[SerializeField]
	private Button exitBtn;
	[SerializeField]
	private Button authBtn;
	[SerializeField]
	private Button inviteBtn;
	[SerializeField]
	private Text questDescription;
	[SerializeField]
	private Text needCountQuest;
	[SerializeField]
	private Text currentCountQuest;
	[SerializeField]
	private Text awardCount;
	[SerializeField]
	private Image completeMarker;
	[SerializeField]
	private Image questIcon;

	private void Awake () {
		continueBtn.onClick.AddListener(() => {
			Player.Contollers.level.ResumeGame(true);
            Player.Contollers.ui.SetSettingsBtnState(false);
			Dismiss();
		});

		exitBtn.onClick.AddListener(() => {
			WindowsDelegate.instance.ShowResult();
			Dismiss();
		});

		authBtn.onClick.AddListener(() => {					
			SocialLogin();
		});

		inviteBtn.onClick.AddListener(() => {					
			SocialInvite();
		});
		
		// Exactly one of the two buttons is visible: sign-in for guests, invite once authorized.
		authBtn.gameObject.SetActive(!SettingsManager.IsAuthorized);
		inviteBtn.gameObject.SetActive(SettingsManager.IsAuthorized);

		AudioManager.instance.PlaySound(AudioClips.PauseWindow);

		ShowLevelQuestProgress();
	}

	/// <summary>
	/// Everything comes from QuestManager's current level quest: the target comes from its base
	/// quest definition and the progress from the quest itself. Once the quest is completed, the
	/// marker replaces both counters and the counter's parent container.
	/// </summary>
	private void ShowLevelQuestProgress() {
		questDescription.text = LocaleManager.instance.GetItem(QuestManager.instance.currentLevelQuest.bQuest.title);
		needCountQuest.text = QuestManager.instance.currentLevelQuest.bQuest.value.ToString();
		currentCountQuest.text = QuestManager.instance.currentLevelQuest.value.ToString();
		completeMarker.gameObject.SetActive(QuestManager.instance.currentLevelQuest.isCompleted);
		needCountQuest.gameObject.SetActive(!QuestManager.instance.currentLevelQuest.isCompleted);
		currentCountQuest.gameObject.SetActive(!QuestManager.instance.currentLevelQuest.isCompleted);
		currentCountQuest.transform.parent.gameObject.SetActive(!QuestManager.instance.currentLevelQuest.isCompleted);
		// The icon key is the runtime type name of the base quest, so each quest class maps to one
		// icon.
		questIcon.sprite = QuestManager.instance.GetQuestIcon(QuestManager.instance.currentLevelQuest.bQuest.GetType().ToString());
		awardCount.text = QuestManager.instance.currentLevelQuest.bQuest.drop.count.ToString();
	}

	private void SocialLogin() {
		WindowsDelegate.instance.ShowAuthorize(OnSignInSuccess, OnSignInFail);
	}

	private void SocialInvite() {
		if(InternetHelper.Available()) {
			PlatformCurrent.Invite((bool isOK) => {
				if(isOK) {
					PlatformActionLibItem inviteAction = PlatformActionLibrary.instance.GetItem(PlatformActionLibrary.INVITE);
					// The location context for the log is the current level id plus the last
					// template and line stored in user data.
					PFLogManager.Instance.AddPlatformAction(PFLogManager.PLATFORM_ACTION_OBJECT_TYPE.INVITE, inviteAction.id, SettingsManager.GetId(), string.Empty, LevelController.id, UserData.instance.locations.lastTemplate, UserData.instance.locations.lastLine);
					AchievementsManager.instance.WriteAchievemetProgress("Single", "invite", "none", string.Empty, 1);
				}
			});
		} else {
			WindowsDelegate.instance.ShowAlert(LocaleManager.instance.GetItem("alertInternetErrorTitle"), LocaleManager.instance.GetItem("alertInternetErrorText"), null);
		}
	}

	private void OnSignInSuccess(bool profileChange, string platform) {
		Dismiss();
		WindowsDelegate.instance.ShowPause();
		SceneManager.instance.HideLoading();	
	}

	private void OnSignInFail(bool isSyncRequestError) {
		// A sync error leaves this panel open and only hides loading; any other failure rebuilds
		// the pause window before showing the sign-in alert.
		if(isSyncRequestError) {
			SceneManager.instance.HideLoading();
			WindowsDelegate.instance.ShowAlert(LocaleManager.instance.GetItem("alertServerErrorTitle"), LocaleManager.instance.GetItem("alertServerErrorText"), null);
		} else {
			Dismiss();
			WindowsDelegate.instance.ShowPause();
			SceneManager.instance.HideLoading();
			WindowsDelegate.instance.ShowAlert(LocaleManager.instance.GetItem("alertFBErrorTitle"), LocaleManager.instance.GetItem("alertFBErrorText"), null);
		}
	}
}
