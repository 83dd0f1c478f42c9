/*
 * Shows an earned achievement's localized title in a window and lets the player close it or share
 * it. Present expects the close callback in completion[0] and the achievement id in completion[1].
 * When the user is authorized and online, the share button builds a platform-specific parameter
 * array from a randomly picked wall post and sends it through PlatformCurrent.WallPost. It then
 * logs the post through PFLogManager. Otherwise the share button is handed to a ShareCommand
 * through ExecuteCommand. Every close path goes through Close, which dismisses the window with the
 * stored callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Utilities;
using Garmerel.UI;

public class AchievementsWindowShare : Window {

    [SerializeField]
    Button closeBtn;
    [SerializeField]
    Button shareBtn;
    [SerializeField]
    Text achievementTitle;
    
    Action closeCallback;

    public AchievementsWindowShare() {

    }

    void Awake() {

        closeBtn.onClick.AddListener(() => Close());
    }

    /// <summary>
    /// completion must hold an Action at index 0 and an int achievement id at index 1, or the casts
    /// below throw.
    /// </summary>
    public override void Present(params object[] completion) {
        base.Present(completion);

        closeCallback = (Action)completion[0];
        achievementTitle.text = LocaleManager.instance.GetItem(AchievementsLibrary.instance.GetItem((int)completion[1]).title);

        if (SettingsManager.IsAuthorized && InternetHelper.Available()) {

            shareBtn.onClick.AddListener(() => {
                PlatformActionLibItem item = PlatformActionLibrary.instance.GetItem(PlatformActionLibrary.GOT_ACHIEVEMENT);
                PlatformActionWallpost wallpost = item.wallpost.GetRandomElement();
                // On a platform that is neither Facebook nor VK, this empty array is passed to
                // WallPost unchanged.
                string[] completionParams = new string[0];

                if (SettingsManager.GetPlatform() == PlatformFacebook.name) {

                    completionParams = new string[] {

                        "achievement",
                        "me/barunner:get",
                        LocaleManager.instance.GetItem(wallpost.title),
                        Controls.instance.Url + LocaleManager.instance.GetItem(wallpost.picture),
                        LocaleManager.instance.GetItem(wallpost.description),
                        "https://play.google.com/store/apps/details?id=com.garmerel.barunner"
                    };
                }
                else if (SettingsManager.GetPlatform() == PlatformVK.name) {

                    completionParams = new string[] {

                        SettingsManager.GetId(),
                        LocaleManager.instance.GetItem(wallpost.title),
                        LocaleManager.instance.GetItem(wallpost.description),
                        Controls.instance.Url + LocaleManager.instance.GetItem(wallpost.picture),
                        "https://play.google.com/store/apps/details?id=com.garmerel.barunner"
                    };
                }

                // Close runs only from the WallPost completion callback, so the window stays open
                // until the platform answers. The log entry below is written as soon as the call
                // is made.
                PlatformCurrent.WallPost(completionParams, () => {

                    Close();
                });

                PFLogManager.Instance.AddPlatformAction(PFLogManager.PLATFORM_ACTION_OBJECT_TYPE.POST, item.id, SettingsManager.GetId(), string.Empty, 0, 0, 0);
            });
        }
        else {

            Action closeCompletion = () => Close();
            ExecuteCommand(new ShareCommand(), shareBtn, closeCompletion);
        }
    }

    void Close() {

        // Dismiss receives the callback that Present stored.
        Dismiss(closeCallback);
    }
}
