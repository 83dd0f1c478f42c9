/*
 * Runs the title screen. It starts menu music, loads a logo for the current language, and shows
 * the sign-in button when unauthorized or the invite button when authorized. Play opens the main
 * menu and records install achievement progress. A failed sign-in goes two ways: a sync error
 * still opens the menu and then shows a server alert, while any other error hides loading and
 * shows a social alert. A successful invite logs a platform action and records invite achievement
 * progress; offline, an alert is shown instead.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Garmerel.UI;

public class StartUI : UIScene {
    [SerializeField]
    Button playBtn;
    [SerializeField]
    Button socialBtn;
    [SerializeField]
    Button socialInviteBtn;
    [SerializeField]
    Button settingsBtn;
    [SerializeField]
    Image logo;

    void Awake() {
        AudioManager.instance.PlayMusic(AudioClips.MenuMusic, true);

        settingsBtn.onClick.AddListener(() => WindowsDelegate.instance.ShowSettings());
        playBtn.onClick.AddListener(() => {

            SceneManager.instance.ShowMainMenu();
            AchievementsManager.instance.WriteAchievemetProgress("Single", "install", "none", string.Empty, 1);
        });
        socialBtn.onClick.AddListener(() => SocialLogin());
        socialInviteBtn.onClick.AddListener(() => SocialInvite());

        // The path is "Logos/logo_" plus the language; Resources.Load returns null when no such
        // sprite exists.
        logo.sprite = Resources.Load<Sprite>("Logos/logo_" + SettingsManager.GetLanguage());

        socialBtn.gameObject.SetActive(!SettingsManager.IsAuthorized);
        socialInviteBtn.gameObject.SetActive(SettingsManager.IsAuthorized);

        if (!TutorialManager.Instance.TutorialIsComplete) {
            TutorialManager.Instance.ShowTutorialButton(playBtn);
        }
    }

    void SocialLogin() {
        WindowsDelegate.instance.ShowAuthorize(OnSignInSuccess, OnSignInFail);
    }

    /// <summary>
    /// Any successful sign-in opens the main menu, whatever the arguments.
    /// </summary>
    void OnSignInSuccess(bool profileChange, string platform) {

        SceneManager.instance.ShowMainMenu();
    }

    void OnSignInFail(bool isSyncRequestError) {

        if (isSyncRequestError) {

            // The server alert is passed as the ShowMainMenu callback, so it appears after the
            // menu is shown.
            SceneManager.instance.ShowMainMenu(()=> {
                WindowsDelegate.instance.ShowAlert(
                    LocaleManager.instance.GetItem("alertServerErrorTitle"),
                    LocaleManager.instance.GetItem("alertServerErrorText"), null);
            });
        }
        else {

            SceneManager.instance.HideLoading();
            WindowsDelegate.instance.ShowAlert(LocaleManager.instance.GetItem("alertSocialErrorTitle"), LocaleManager.instance.GetItem("alertSocialErrorText"), null); ;
        }
    }

    void SocialInvite() {
        if (InternetHelper.Available()) {

            PlatformCurrent.Invite((isOK) => {

                // Nothing is logged or recorded when the invite reports failure.
                if (isOK) {
                    PlatformActionLibItem plActionItem = PlatformActionLibrary.instance.GetItem(PlatformActionLibrary.INVITE);
                    PFLogManager.Instance.AddPlatformAction(PFLogManager.PLATFORM_ACTION_OBJECT_TYPE.INVITE, plActionItem.id, SettingsManager.GetId(), string.Empty, 0, 0, 0);
                    AchievementsManager.instance.WriteAchievemetProgress("Single", "invite", "none", string.Empty, 1);
                }
            });

        }
        else {

            WindowsDelegate.instance.ShowAlert(LocaleManager.instance.GetItem("alertInternetErrorTitle"), LocaleManager.instance.GetItem("alertInternetErrorText"), null);
        }
    }
}
