/*
 * Acts as the scene's singleton entry point. Awake publishes the instance, and Start keeps the
 * screen awake, allows running in the background, activates the Google Play Games platform and
 * signs in the local user when the internet is reachable. Each frame it sends the Escape key (the
 * Android back button) to a quit confirmation, the panel and window managers, or the level pause
 * flow. On application quit it saves user data and logs the user.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;

public class Main : MonoBehaviour
{
    public bool isProduction;
    public static string leaderbordID = "YOUR_LEADERBOARD_ID";

    public static Main instance {
        get {
            return _instance;
        }
    }

    public bool isShowedDailyQuests = false;
    [NonSerialized]
    public bool needLevelGrid = false;
    public bool newSession = true;

    /// <summary>
    /// The private constructor stops other code from calling new; Unity still creates the component
    /// itself.
    /// </summary>
    private Main() {
    }

    void Awake() {
        // Set in Awake so that other scripts' Start methods can already reach instance; a second
        // Main would overwrite it.
        _instance = this;
    }

    void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.runInBackground = true;
        Application.backgroundLoadingPriority = ThreadPriority.High;
        PlayGamesPlatform.Activate();
        
        if (InternetHelper.Available()) {
            Social.localUser.Authenticate((bool success) => {
                if (!success) {
                    Debug.Log("Social error");
                }
            });
        }
    }

    void Update() {        
        HandleEscape();
    }

    private void HandleEscape() {
        if (Input.GetKeyDown (KeyCode.Escape)) {
            // While a tutorial highlight is active, Escape does nothing at all.
            if (TutorialManager.Instance.HighlightIsActive) {
                return;
            }

            if (PanelsDelegate.instance.GetPresentedPanel () == null || PanelsDelegate.instance.GetPresentedPanel() is LocationsPanel) {
                if (!WindowsDelegate.instance.HasOpenedWindows ()) {
                    // The flag stops repeated presses from stacking quit dialogs until the
                    // dialog's callback clears it.
                    if (quitGameWindowEnabled) {
                        return;
                    }
                    // The quit confirmation is never offered inside the level scene.
                    if (SceneManager.instance.scene != Scenes.LevelScene) {
                        quitGameWindowEnabled = true;
                        WindowsDelegate.instance.ShowConfirm(
                        LocaleManager.instance.GetItem("confirmQuitTitle"),
                        LocaleManager.instance.GetItem("confirmQuitText"),
                        (isOK) => {
                            quitGameWindowEnabled = false;
                            if (isOK) {
                                StartCoroutine(Quit());
                            }
                        });
                    }
                }
            }

            // This runs even right after the confirmation is shown, so the panels and the level or
            // window branch below also react to the same press.
            PanelsDelegate.instance.HandleEscape();
            if (LevelUI.instance != null && TutorialManager.Instance.levelTutorialIsComplete && !TutorialManager.Instance.HighlightIsActive) {
                // In a level, Escape pauses a running game; if the game is already paused, it
                // opens the location info window with four buffs.
                if (!Player.Contollers.level.isPause) {
                    LevelUI.instance.PauseClick();
                } else {
                    WindowsDelegate.instance.ShowLocationInfo(LevelController.id, new int[] {
                        (int)BuffLibrary.Buffs.Coin,
                        (int)BuffLibrary.Buffs.Gold_Horseshoe,
                        (int)BuffLibrary.Buffs.Heart,
                        (int)BuffLibrary.Buffs.Pepper
                    });
                }
            } else {
                WindowsDelegate.instance.HandleEscape();
            }
        }
    }

    IEnumerator Quit() {
        // A time scale of 0 freezes scaled time, and waiting for the end of the frame lets the
        // current frame finish before Application.Quit.
        Time.timeScale = 0;
        yield return new WaitForEndOfFrame();
        Application.Quit();
    }

    void OnApplicationQuit() {        
        UserData.instance.Save ();
        PFLogManager.Instance.AddUser ();
    }

    private static Main _instance;
    private bool quitGameWindowEnabled = false;
}
