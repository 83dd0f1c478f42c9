/*
 * A settings popup that shows the saved music, sound, language, jump-control and sign-in state,
 * and lets the player change them. Initialize wires every button to a handler and copies the
 * current settings into the UI. It also picks one of two layouts, depending on whether the player
 * is authorized. Music, sound and jump control change at once through SettingsManager or UserData.
 * Language is only previewed by flag until the apply button runs ChangeLanguage, which loads the
 * language, closes the window and opens it again. Every Dismiss on this window saves UserData
 * first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Garmerel;
using System.Collections.Generic;
using Garmerel.UI;

public class SettingsWindow : Window
{
    /// <summary>
    /// Chooses the layout in ChangeWindowSize: full when the player is authorized and the name,
    /// avatar and logout block is shown, withoutLogout otherwise.
    /// </summary>
    private enum WindowContent
    {
        full = 0,
        withoutLogout
    }

    /// <summary>
    /// The member names are turned into locale keys with ToString(), so renaming a member changes
    /// the text key that is looked up.
    /// </summary>
    private enum JumpContol
    {
        jumpOnTap = 0,
        jumpOnSwipe
    }

    [Header("Window")]
    [SerializeField]
    Button  closeBtn;
    [SerializeField]
    Text    title;
    [SerializeField]
    Image   foreground;
    [SerializeField]
    Image   background;
    [SerializeField]
    RectTransform   group;

    [Header("Buttons")]
    [SerializeField]
    Button  musicBtn;
    [SerializeField]
    Button  soundBtn;
    [SerializeField]
    Button  helpBtn;
    [SerializeField]
    Button  socialBtn;
    [SerializeField]
    Button  socialInviteBtn;
    [SerializeField]
    Button  reportErrorBtn;
    [SerializeField]
    Text    versionText;
    [SerializeField]
    Text    uidText;
    /// <summary>
    /// Tint given to the music and sound icons while that setting is off.
    /// </summary>
    [SerializeField]
    Color   diableBtnColor;

    [Header("Language")]
    [SerializeField]
    Button  prevLangBtn;
    [SerializeField]
    Button  nextLangBtn;
    [SerializeField]
    Button  langApplyBtn;
    [SerializeField]
    Image   langFlag;
    /// <summary>
    /// Indexed by the same index as LocalizationLibrary.AVAILABLE_LANGUAGES, so its order and
    /// length must match that list.
    /// </summary>
    [SerializeField]
    Sprite[] flagSprites;

    [Header("Jump control")]
    [SerializeField]
    Button  leftControlBtn;
    [SerializeField]
    Button  rightControlBtn;
    [SerializeField]
    Text    controlText;

    [Header("Logout")]
    [SerializeField]
    Button  logoutBtn;
    [SerializeField]
    Text    name;
    [SerializeField]
    Image   avatar;
    


    /// <summary>
    /// Position in AVAILABLE_LANGUAGES of the language shown by the flag; it can differ from the
    /// saved language until ChangeLanguage applies it.
    /// </summary>
    int     currentLanguageIndex;
    Image   musicBtnImage;
    Image   soundBtnImage;
    /// <summary>
    /// Editor tints of the icons, restored when a setting is switched back on.
    /// </summary>
    Color   musicBtnColor;
    Color   soundBtnColor;

    protected override void Initialize()
    {
        base.Initialize();

        // Finds the child named "Image" under each button, then takes the first Image on it or its
        // children.
        this.musicBtnImage = musicBtn.transform.FindChild("Image").GetComponentInChildren<Image>();
        this.soundBtnImage = soundBtn.transform.FindChild("Image").GetComponentInChildren<Image>();
        // These must be read before the tints below are overwritten; otherwise a setting that is
        // already off would store the disabled color as its "on" color.
        this.musicBtnColor = this.musicBtnImage.color;
        this.soundBtnColor = this.soundBtnImage.color;

        this.closeBtn.onClick.AddListener(() => { Dismiss(); });
        this.musicBtn.onClick.AddListener(() => { SwitchMusic(); });
        this.soundBtn.onClick.AddListener(() => { SwitchSound(); });
        this.helpBtn.onClick.AddListener(() => { OpenHelp(); });
        this.socialBtn.onClick.AddListener(() => { SocialLogin(); });
        this.socialInviteBtn.onClick.AddListener(() => { SocialInvite(); });
        this.prevLangBtn.onClick.AddListener(() => { PrevLanguage(); });
        this.nextLangBtn.onClick.AddListener(() => { NextLanguage(); });
        this.langApplyBtn.onClick.AddListener(() => { ChangeLanguage(); });
        this.reportErrorBtn.onClick.AddListener(() => { ReportError(); });
        this.leftControlBtn.onClick.AddListener(() => { PrevControl(); });
        this.rightControlBtn.onClick.AddListener(() => { NextControl(); });
        this.logoutBtn.onClick.AddListener(() => { Logout(); });

        // Exactly one of these two buttons is shown: login when not authorized, invite when
        // authorized.
        this.socialBtn.gameObject.SetActive(!SettingsManager.IsAuthorized);
        this.socialInviteBtn.gameObject.SetActive(SettingsManager.IsAuthorized);
        this.uidText.text = LocaleManager.instance.GetItem("idText") + " " + UserData.instance.uid;


        // The saved language must be in AVAILABLE_LANGUAGES, because its position selects the flag
        // sprite.
        currentLanguageIndex = LocalizationLibrary.AVAILABLE_LANGUAGES.IndexOf(SettingsManager.GetLanguage());
        this.langFlag.sprite = this.flagSprites[currentLanguageIndex];
        // Hidden until the previewed language differs from the saved one.
        this.langApplyBtn.gameObject.SetActive(false);

        this.musicBtnImage.color = SettingsManager.IsMusicEnable() ? this.musicBtnColor : this.diableBtnColor;
        this.soundBtnImage.color = SettingsManager.IsSoundEnable() ? this.soundBtnColor : this.diableBtnColor;

        this.versionText.text = LocaleManager.instance.GetItem("settingsWindowVersion").Replace("{version}", DeviceInfo.bundleVersion);

        this.controlText.text = UserData.instance.jumpOnTap ? LocaleManager.instance.GetItem(JumpContol.jumpOnTap.ToString()) : LocaleManager.instance.GetItem(JumpContol.jumpOnSwipe.ToString());

        // The authorized layout shows the parent of the name text and starts the avatar download;
        // the callback replaces the sprite once the download finishes.
        if (SettingsManager.IsAuthorized)
        {
            this.name.transform.parent.gameObject.SetActive(true);
            this.ChangeWindowSize(WindowContent.full);
            this.name.text = UserData.instance.firstName + "\n" + UserData.instance.lastName;
            StartCoroutine(LoadAvatar(UserData.instance.avatar, (Sprite sprite) => { this.avatar.sprite = sprite; }));
        }
        else
        {
            this.name.transform.parent.gameObject.SetActive(false);
            this.ChangeWindowSize(WindowContent.withoutLogout);
        }

    }

    /// <summary>
    /// Sets world positions through transform.position, not anchored positions. Compared with full,
    /// withoutLogout makes the foreground 200 shorter and the background 100 shorter, and moves the
    /// title down from 125 to 105, the close button from 130 to 108 and the group from 53 to 30.
    /// </summary>
    private void ChangeWindowSize(WindowContent content)
    {
        switch (content)
        {
        case WindowContent.full:
        {
            this.foreground.GetComponent<RectTransform>().sizeDelta = new Vector2(1300f, 1400f);
            this.background.GetComponent<RectTransform>().sizeDelta = new Vector2(550f, 550f);
            this.title.transform.position = new Vector3(0f, 125f, 0f);
            this.closeBtn.transform.position = new Vector3(118f, 130f, 0f);
            this.group.transform.position = new Vector3(0f, 53f, 0f);
        }
        break;
        case WindowContent.withoutLogout:
        {
            this.foreground.GetComponent<RectTransform>().sizeDelta = new Vector2(1300f, 1200f);
            this.background.GetComponent<RectTransform>().sizeDelta = new Vector2(550f, 450f);
            this.title.transform.position = new Vector3(0f, 105f, 0f);
            this.closeBtn.transform.position = new Vector3(118f, 108f, 0f);
            this.group.transform.position = new Vector3(0f, 30f, 0f);
        }
        break;
        }
    }

    /// <summary>
    /// Coroutine that ends with no callback when the URL is null or empty, so the avatar keeps its
    /// current sprite. Otherwise it waits for the WWW download and builds a sprite from the whole
    /// texture, with its pivot at the bottom-left corner (0,0).
    /// </summary>
    private IEnumerator LoadAvatar(string avatar, System.Action<Sprite> callback)
    {
        if (string.IsNullOrEmpty(avatar))
            yield break;

        WWW www = new WWW(avatar);      
              
        yield return www;

        Sprite sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));

        if (callback != null)
            callback(sprite);
    }
    
    override public void Present(params object[] completion)
    {
        base.Present(completion);
    }
    
    /// <summary>
    /// Reads the saved state, flips it, updates the icon tint and starts or stops music right away.
    /// </summary>
    void SwitchMusic()
    {
        if (SettingsManager.IsMusicEnable())
        {
            SettingsManager.SetMusic(false);
            this.musicBtnImage.color = this.diableBtnColor;
            AudioManager.instance.StopMusic();
        }
        else
        {
            SettingsManager.SetMusic(true);
            this.musicBtnImage.color = this.musicBtnColor;
            AudioManager.instance.PlayMusic();
        }
    }
    
    /// <summary>
    /// Unlike music, this only stores the flag and the tint; no AudioManager call is made here.
    /// </summary>
    void SwitchSound()
    {
        if (SettingsManager.IsSoundEnable())
        {
            SettingsManager.SetSound(false);
            this.soundBtnImage.color = this.diableBtnColor;
        }
        else
        {
            SettingsManager.SetSound(true);
            this.soundBtnImage.color = this.soundBtnColor;
        }
    }
    
    void OpenHelp()
    {
        Debug.Log("Open user guide");
        WindowsDelegate.instance.ShowGuide();
    }
    
    void SocialLogin()
    {       
        WindowsDelegate.instance.ShowAuthorize(OnSignInSuccess, OnSignInFail);
    }
    
    /// <summary>
    /// Closes the window first, then routes by scene: the start scene goes to the main menu, the
    /// level scene only hides the loading overlay, and any other scene reloads.
    /// </summary>
    void OnSignInSuccess(bool profileChange, string platform)
    {
        this.Dismiss();
        
        if (SceneManager.instance.scene == Scenes.StartScene)
        {
            SceneManager.instance.ShowMainMenu();
        }
        else if (SceneManager.instance.scene == Scenes.LevelScene)
        {
            SceneManager.instance.HideLoading();
        }
        else
        {
            SceneManager.instance.ReloadScene();
        }

    }
    
    /// <summary>
    /// A sync-request error closes the window; any other failure leaves it open behind the alert.
    /// Both paths hide the loading overlay.
    /// </summary>
    void OnSignInFail(bool isSyncRequestError)
    {
        if (isSyncRequestError)
        {
            this.Dismiss();
            SceneManager.instance.HideLoading();
            WindowsDelegate.instance.ShowAlert(LocaleManager.instance.GetItem("alertServerErrorTitle"),
                                         LocaleManager.instance.GetItem("alertServerErrorText"), null);    
        }
        else
        {
            SceneManager.instance.HideLoading();
            WindowsDelegate.instance.ShowAlert(LocaleManager.instance.GetItem("alertFBErrorTitle"),
                                         LocaleManager.instance.GetItem("alertFBErrorText"), null);
        }
    }
    
    /// <summary>
    /// Steps back with wrap-around; with 3 languages, index 0 becomes 2.
    /// </summary>
    void PrevLanguage()
    {
        --this.currentLanguageIndex;
        if (this.currentLanguageIndex < 0)
        {
            this.currentLanguageIndex = LocalizationLibrary.AVAILABLE_LANGUAGES.Count - 1;
        }

        this.langFlag.sprite = this.flagSprites[currentLanguageIndex];
        // Stepping back to the saved language hides the apply button again.
        this.langApplyBtn.gameObject.SetActive(LocalizationLibrary.AVAILABLE_LANGUAGES[currentLanguageIndex] != SettingsManager.GetLanguage());

    }
    
    /// <summary>
    /// Steps forward with wrap-around; with 3 languages, index 2 goes to 3, which equals Count, so
    /// it becomes 0.
    /// </summary>
    void NextLanguage()
    {
        ++this.currentLanguageIndex;

        if (this.currentLanguageIndex == LocalizationLibrary.AVAILABLE_LANGUAGES.Count)
        {
            this.currentLanguageIndex = 0;
        }
        
        this.langFlag.sprite = this.flagSprites[currentLanguageIndex];
        this.langApplyBtn.gameObject.SetActive(LocalizationLibrary.AVAILABLE_LANGUAGES[currentLanguageIndex] != SettingsManager.GetLanguage());

    }
    
    /// <summary>
    /// Shows the loading overlay, then does the rest only after the language has loaded: save,
    /// dismiss (which saves again), store the new language, then reopen settings. The level scene
    /// reopens the window directly and hides loading. Other scenes reload first and reopen the
    /// window in the reload callback.
    /// </summary>
    void ChangeLanguage()
    {
        SceneManager.instance.ShowLoading();
        LibraryManager.instance.LoadLanguage(LocalizationLibrary.AVAILABLE_LANGUAGES[this.currentLanguageIndex], () => 
        {
            UserData.instance.Save();

            this.Dismiss();

            SettingsManager.SetLanguage(LocalizationLibrary.AVAILABLE_LANGUAGES[this.currentLanguageIndex]);

            if (SceneManager.instance.scene == Scenes.LevelScene)
            {
                WindowsDelegate.instance.ShowSettings();
                SceneManager.instance.HideLoading();
            }
            else
            {
                SceneManager.instance.ReloadScene(() => 
                    {
                        WindowsDelegate.instance.ShowSettings();
                    });
            }
        });
    }
    
    /// <summary>
    /// Invites only when the internet is available. A successful invite logs the Invite platform
    /// action and adds 1 to the "invite" achievement progress.
    /// </summary>
    void SocialInvite()
    {
        if (InternetHelper.Available())
        {
            PlatformCurrent.Invite((isOK) => {
                if (isOK)
                {
                    PlatformActionLibItem platformAction = PlatformActionLibrary.instance.GetItem((int)PlatformActionLib.AllMechActions.Invite);
                    PFLogManager.Instance.AddPlatformAction(PFLogManager.PLATFORM_ACTION_OBJECT_TYPE.INVITE, platformAction.id, SettingsManager.GetId(), string.Empty, 0, 0, 0);

                    AchievementsManager.instance.WriteAchievemetProgress("Single", "invite", "none", string.Empty, 1);
                }
            });
        }
        else
        {
            WindowsDelegate.instance.ShowAlert(LocaleManager.instance.GetItem("alertInternetErrorTitle"),
                                          LocaleManager.instance.GetItem("alertInternetErrorText"), null);

        }
    }
    
    /// <summary>
    /// Adds "2" to the support page address when the language is "ru", and "1" for every other
    /// language.
    /// </summary>
    void ReportError()
    {
        Application.OpenURL(Controls.instance.supportPage + (SettingsManager.GetLanguage() == "ru" ? "2" : "1"));
    }

    /// <summary>
    /// With only two jump modes, both arrows just flip jumpOnTap. The change is written to disk
    /// when Dismiss calls Save.
    /// </summary>
    void PrevControl()
    {
        UserData.instance.jumpOnTap = !UserData.instance.jumpOnTap;

        this.controlText.text = UserData.instance.jumpOnTap ? LocaleManager.instance.GetItem(JumpContol.jumpOnTap.ToString()) : LocaleManager.instance.GetItem(JumpContol.jumpOnSwipe.ToString());
    }

    void NextControl()
    {
        UserData.instance.jumpOnTap = !UserData.instance.jumpOnTap;

        this.controlText.text = UserData.instance.jumpOnTap ? LocaleManager.instance.GetItem(JumpContol.jumpOnTap.ToString()) : LocaleManager.instance.GetItem(JumpContol.jumpOnSwipe.ToString());
    }

    /// <summary>
    /// The confirm dialog appears only for authorized players. On confirm, the callback logs out
    /// and closes the window. It then hides the loading overlay in the level scene and shows the
    /// start screen in every other scene.
    /// </summary>
    void Logout()
    {
        System.Action<bool> completion = (isOK) =>
        {
            if (isOK)
            {
                PlatformCurrent.LogOut();
                this.Dismiss();
                if (SceneManager.instance.scene == Scenes.StartScene)
                {
					SceneManager.instance.ShowStartScreen();
                }
                else if (SceneManager.instance.scene == Scenes.LevelScene)
                {
                    SceneManager.instance.HideLoading();
                }
                else
                {
                    SceneManager.instance.ShowStartScreen();
                }
            }
        };


        if (SettingsManager.IsAuthorized)
        {
            WindowsDelegate.instance.ShowConfirm(LocaleManager.instance.GetItem("confirmLogoutTitle"), LocaleManager.instance.GetItem("confirmLogoutText"), completion);
        }
    }

    /// <summary>
    /// Close, sign-in success, language change and logout all close through this override, so
    /// UserData (jump control included) is saved before the base class dismisses.
    /// </summary>
    override public void Dismiss(System.Action completion = null)
    {
        UserData.instance.Save();

        base.Dismiss(completion);
    }
}
