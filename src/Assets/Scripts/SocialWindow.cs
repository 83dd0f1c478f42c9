/*
 * Shows a window of social tasks (invite friends, join the group, rate the game) and a coin award
 * that can be taken once every task is done. Progress is kept as flags on UserData.instance;
 * MarkCompleted turns each set flag into a completed SocialConditionItem on the matching button's
 * parent, then CheckTakeButton decides whether to reveal the take button. Invite and group actions
 * first go through SocialLogin when the player is not authorized, passing the action on as the
 * callback. Every flag change is followed by UserData.instance.Save().
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Linq;

public class SocialWindow : Garmerel.UI.Window
{
    [SerializeField]
    private Button closeBtn;
    [SerializeField]
    private Button takeBtn;
    [SerializeField]
    private Text awardCountText;
    [SerializeField]
    private Image takeButtonBackground;
    [SerializeField]
    private Text description;
    [SerializeField]
    private GameObject conditionsGrid;
    [SerializeField]
    private Button authBtn;
    [SerializeField]
    private SocialConditionItem[] condtitons;
    [SerializeField]
    private Button inviteBtn;
    [SerializeField]
    private Button groupBtn;
    [SerializeField]
    private Button rateBtn;

    public override void Present(params object[] completion)
    {
        base.Present(completion);

        closeBtn.onClick.AddListener(delegate() 
        {
            Dismiss();
        });

        inviteBtn.onClick.AddListener(delegate() 
        {
            if(SettingsManager.IsAuthorized)
            {
                SocialInvite();
            }
            else
            {
                // The invite runs only after the authorize flow reports success; on failure
                // OnSignInFail handles the alerts instead.
                SocialLogin(delegate { SocialInvite(); });
            }
        });

        groupBtn.onClick.AddListener(delegate() 
        {
            if(SettingsManager.IsAuthorized)
            {
                GroupJoin();
            }
            else
            {
                SocialLogin(delegate { GroupJoin(); });
            }
        });

        // Nothing here sets socialRated; the click only re-applies the stored flags and saves
        // before the rate dialog opens.
        rateBtn.onClick.AddListener(delegate() 
        {
            MarkCompleted();
            UserData.instance.Save();

            WindowsDelegate.instance.ShowRate(null);
        });

        takeBtn.onClick.AddListener(delegate() 
        {
            // The award amount comes from Controls.instance.socialAward, the same value shown in
            // awardCountText below.
            UserData.instance.money.AddCount(Currency.Coins, Controls.instance.socialAward);
            // The taken flag is set in the same step as the coins are added, and both are saved
            // before the window closes.
            UserData.instance.socialAwardTaken = true;
            MarkCompleted();
            UserData.instance.Save();

            Dismiss();
        });

        awardCountText.text = Controls.instance.socialAward.ToString();

        if(!SettingsManager.IsAuthorized)
        {
            // After login the window closes and reopens, so Present runs again in the authorized
            // state with the normal layout.
            authBtn.onClick.AddListener(delegate() { 
                SocialLogin(delegate() 
                {
                    Dismiss();
                    WindowsDelegate.instance.ShowSocialWindow();
                });
            });

            // While unauthorized, the award count and the condition grid are hidden and only the
            // authorize block is shown.
            awardCountText.transform.parent.gameObject.SetActive(false);
            authBtn.transform.parent.gameObject.SetActive(true);
            conditionsGrid.SetActive(false);

            description.text = LocaleManager.instance.GetItem("socialWindowNeedAuth");
        }

        // Applies the saved flags so tasks finished in earlier sessions already appear completed.
        MarkCompleted();
    }

    /// <summary>
    /// Facebook counts as joined as soon as the group URL is opened, while VK waits for the join
    /// callback; on any other platform the click does nothing.
    /// </summary>
    void GroupJoin()
    {
        if(InternetHelper.Available())
        {
            if(SettingsManager.GetPlatform() == PlatformFacebook.name)
            {
                Application.OpenURL(Controls.instance.FBGroup);
                UserData.instance.socialGroup = true;
                MarkCompleted();
                UserData.instance.Save();
            }
            else if(SettingsManager.GetPlatform() == PlatformVK.name)
            {
                PlatformVK.instance.GroupJoin(Controls.instance.VKGroupID, delegate() 
                {
                    UserData.instance.socialGroup = true;
                    MarkCompleted();
                    UserData.instance.Save();

                    WindowsDelegate.instance.ShowAlert(LocaleManager.instance.GetItem("groupJoinDoneTitle"), LocaleManager.instance.GetItem("groupJoinDoneText"), null);
                });
            }
        }
        else
        {
            WindowsDelegate.instance.ShowAlert(LocaleManager.instance.GetItem("alertInternetErrorTitle"), 
                                               LocaleManager.instance.GetItem("alertInternetErrorText"),
                                               null);
        }
    }

    public override void Dismiss(System.Action completion = null)
    {
        base.Dismiss(completion);

        UserData.instance.Save();
    }

    /// <summary>
    /// Runs when the app regains focus (isPause false), for example after returning from an opened
    /// group page.
    /// </summary>
    void OnApplicationPause(bool isPause)
    {
        if(!isPause)
        {
            CheckTakeButton();
        }
    }

    /// <summary>
    /// Shows the take button only when all condition items are completed; any incomplete one
    /// returns early and leaves the layout unchanged.
    /// </summary>
    public void CheckTakeButton()
    {
        foreach (SocialConditionItem condition in condtitons)
        {
            if (!condition.isCompleted)
            {
                return;
            }
        }

        // Once every task is done, the individual condition rows are hidden and replaced by the
        // take button and the completion text.
        foreach (SocialConditionItem condition in condtitons)
        {
            condition.gameObject.SetActive(false);
        }

        takeBtn.transform.parent.gameObject.SetActive(true);
        description.text = LocaleManager.instance.GetItem("socialCompleteText");
    }

    /// <summary>
    /// Each stored flag completes the SocialConditionItem found on the parent of its button, so the
    /// button must sit under that item in the hierarchy.
    /// </summary>
    void MarkCompleted()
    {
        if(UserData.instance.socialInvited)
        {
            inviteBtn.transform.parent.GetComponent<SocialConditionItem>().Complete();
        }

        if(UserData.instance.socialGroup)
        {
            groupBtn.transform.parent.GetComponent<SocialConditionItem>().Complete();
        }


        if(UserData.instance.socialRated)
        {
            rateBtn.transform.parent.GetComponent<SocialConditionItem>().Complete();
        }

        CheckTakeButton();
    }

    public override void Show()
    {
        base.Show();

        // Re-applies the flags whenever the window is shown again, not only on Present.
        MarkCompleted();
    }

    void SocialInvite()
    {
        if(InternetHelper.Available())
        {
            // If isOK is false nothing is recorded, so the task stays open and can be tried again.
            PlatformCurrent.Invite(delegate(bool isOK) 
            {
                if(isOK)
                {
                    UserData.instance.socialInvited = true;
                    MarkCompleted();
                    UserData.instance.Save();
                    
                    var action = PlatformActionLibrary.instance.GetItem(PlatformActionLibrary.INVITE);
                    // The platform action is logged with the invite action id and the player's id;
                    // the remaining arguments are empty or zero.
                    PFLogManager.Instance.AddPlatformAction(PFLogManager.PLATFORM_ACTION_OBJECT_TYPE.INVITE,
                                                            action.id,
                                                            SettingsManager.GetId(),
                                                            string.Empty,
                                                            0,
                                                            0,
                                                            0);
                    AchievementsManager.instance.WriteAchievemetProgress("Single", "invite", "none", string.Empty, 1);
                }
            });
        }
        else
        {
            WindowsDelegate.instance.ShowAlert(LocaleManager.instance.GetItem("alertInternetErrorTitle"), 
                                               LocaleManager.instance.GetItem("alertInternetErrorText"),
                                               null);
        }
    }

    /// <summary>
    /// On success the loading overlay is hidden before the optional callback runs; a null callback
    /// only hides the overlay.
    /// </summary>
    void SocialLogin(System.Action callback)
    {
        WindowsDelegate.instance.ShowAuthorize(delegate(bool profileChange, string platform) 
        { 
            SceneManager.instance.HideLoading();
            if (callback != null)
                callback();

        }, OnSignInFail);
    }

    private void OnSignInFail(bool isSyncRequestError)
    {
        // A sync request error sends the player back to the main menu and shows the server error
        // alert after it loads.
        if (isSyncRequestError)
        {
            SceneManager.instance.ShowMainMenu(delegate()
            { 
                WindowsDelegate.instance.ShowAlert(LocaleManager.instance.GetItem("alertServerErrorTitle"),
                    LocaleManager.instance.GetItem("alertServerErrorText"),
                    null);
            });
        }
        else
        {
            // Other sign-in failures keep the player on this screen and only show the login error
            // alert.
            SceneManager.instance.HideLoading();

            WindowsDelegate.instance.ShowAlert(LocaleManager.instance.GetItem("alertFBErrorTitle"),
                LocaleManager.instance.GetItem("alertFBErrorText"),
                null);
        }
    }
}
