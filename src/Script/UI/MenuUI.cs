/*
 * Drives the main menu. It wires the bank, settings, quests, shop, top-list and tab buttons to
 * PanelsDelegate and WindowsDelegate, and defines the back button's navigation. Awake generates
 * the level quest, starts menu music, sends pending logs and runs the tutorial step for this
 * screen. Start runs a CallChain of news and then daily quests, and shows the locations panel when
 * the chain ends if no panel is open. Coin and buck labels follow money events from Start until
 * OnDestroy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Garmerel.UI;

public class MenuUI : UIScene {
    public static MenuUI instance;

    [SerializeField]
    Button bankCoinsBtn;
    [SerializeField]
    Button bankMoneysBtn;
    [SerializeField]
    Button settingsBtn;
    [SerializeField]
    Button questsBtn;
    [SerializeField]
    Button shopBtn;
    [SerializeField]
    Button topListBtn;
    [SerializeField]
    Button backBtn;

    [SerializeField]
    Button boostsBtn;
    [SerializeField]
    Button appearanceBtn;
    [SerializeField]
    Button skillsBtn;

    [SerializeField]
    private Animator bottomPanelAnimator;

    [SerializeField]
    Text coinsText;
    
    [SerializeField]
    Text bucksText;

    /// <summary>
    /// One-shot override for the back button: it is invoked once, cleared, and replaces the default
    /// navigation.
    /// </summary>
    public Action backBtnCallback;

    CallChain callChain;

    public MenuUI() {

    }

    void Awake() {
        instance = this;

        // Any presented panel is dismissed first. When a callback is set, the return skips the
        // rest: the button animation, hiding the back button, the bottom-panel switch and the
        // locationInfoID reset.
        backBtn.onClick.AddListener(() => {

            Garmerel.UI.Panel presentedPanel = PanelsDelegate.instance.GetPresentedPanel();
            if (presentedPanel != null) {
                presentedPanel.Dismiss();
            }

            if (backBtnCallback != null) {

                backBtnCallback.Invoke();
                backBtnCallback = null;
                return;
            }
            else {

                // Fallback order: re-show the presented window, else open the locations list when
                // locationInfoID is 0, else reopen that location's info window with four buff ids.
                Garmerel.UI.Window window = WindowsDelegate.instance.GetPresentedWindow();
                if (window != null) {
                    window.Show();
                }
                else {
                    if (PanelsDelegate.instance.locationInfoID == 0) {
                        PanelsDelegate.instance.ShowLocations();
                    }
                    else {
                        WindowsDelegate.instance.ShowLocationInfo(PanelsDelegate.instance.locationInfoID, new int[] {(int)BuffLibrary.Buffs.Coin, (int)BuffLibrary.Buffs.Gold_Horseshoe, (int)BuffLibrary.Buffs.Heart, (int)BuffLibrary.Buffs.Pepper});
                    }
                }
            }

            if (MenuButton.lastButton != null) {
                MenuButton.lastButton.Play("GrassInverse");
            }

            // Checked after navigation, so the back button hides when the locations panel is now
            // the one showing.
            if(PanelsDelegate.instance.GetPresentedPanel() is LocationsPanel) {
                HideBackButton();
            }

            bottomPanelAnimator.Play("SwichToMain");

            // Cleared so the next back press without a window opens the locations list.
            PanelsDelegate.instance.locationInfoID = 0;
        });

        bankCoinsBtn.onClick.AddListener(() => PanelsDelegate.instance.ShowBankCoins());
        bankMoneysBtn.onClick.AddListener(() => PanelsDelegate.instance.ShowBankMoneys());
        settingsBtn.onClick.AddListener(() => WindowsDelegate.instance.ShowSettings());
        questsBtn.onClick.AddListener(() => PanelsDelegate.instance.ShowQuests());

        shopBtn.onClick.AddListener(() => {

            // Invoking boostsBtn's click runs its listener, so the shop opens on the boosts panel.
            boostsBtn.onClick.Invoke();
            bottomPanelAnimator.Play("SwichToShop");
        });

        boostsBtn.onClick.AddListener(() => PanelsDelegate.instance.ShowBoosts());
        appearanceBtn.onClick.AddListener(() => PanelsDelegate.instance.ShowSkins());
        skillsBtn.onClick.AddListener(() => PanelsDelegate.instance.ShowBuffs(0));

        topListBtn.onClick.AddListener(() => {

            if (InternetHelper.Available()) {

                PanelsDelegate.instance.ShowTopList();
            }
            else {
                // Offline, an alert appears, and its close callback reverses the last menu
                // button's animation.
                WindowsDelegate.instance.ShowAlert(LocaleManager.instance.GetItem("alertInternetErrorTitle"), LocaleManager.instance.GetItem("alertInternetErrorText"), () => MenuButton.lastButton.Play("GrassInverse"));
            }
        });

        QuestManager.instance.GenerateNewLevelQuest();
        QuestManager.instance.currentLevelQuest.ResetQuestProgress();

        AudioManager.instance.PlayMusic(AudioClips.MenuMusic, true);

        PFLogManager.Instance.LogSend();
        TutorialCheck();
    }

    public void TutorialCheck() {
        // Acts only after the level tutorial is done and before the whole tutorial is complete.
        if (TutorialManager.Instance.TutorialIsComplete || !TutorialManager.Instance.levelTutorialIsComplete) return;
        if (TutorialManager.Instance.dailyQuestCompleted) {
            questsBtn.onClick.Invoke();
        }
        else {
            // This flag stops the back-button step from repeating once it has been shown.
            if (TutorialManager.Instance.lastMenuUIStepShowed) return;
            if (TutorialManager.Instance.isRocketUpgraded) {
                TutorialManager.Instance.ShowTutorialButton(backBtn);
                TutorialManager.Instance.ShowHighlighOnUI(backBtn.transform, () => {
                    TutorialManager.Instance.HideHighlight();
                    TutorialManager.Instance.HidePopup();
                    backBtn.onClick.Invoke();
                    TutorialManager.Instance.ShowPopup("tutorial_7", false, 2.3f);
                    TutorialManager.Instance.lastMenuUIStepShowed = true;
                }, 0);
                TutorialManager.Instance.ShowPopup("tutorial_4");
            }
            else {
                TutorialManager.Instance.currentCircle = 3;
                // The highlight targets the shop button's Image child; tapping it clears the
                // highlight and popup and opens the shop.
                TutorialManager.Instance.ShowHighlighOnUI(shopBtn.transform.Find("Image").transform, () => {
                    TutorialManager.Instance.HideHighlight();
                    TutorialManager.Instance.HidePopup();
                    shopBtn.onClick.Invoke();
                }, 0.6f);
                TutorialManager.Instance.SetHighlightOffset(new Vector3(0, -12, 0));
                TutorialManager.Instance.ShowPopup("tutorial_5");
            }
        }
    }

    public static void HideBackButton() {
        if (instance != null) {
            instance.backBtn.gameObject.SetActive(false);
        }
    }

    public static void ShowBackButton() {
        if (instance != null) {
            instance.backBtn.gameObject.SetActive(true);
        }
    }

    public void SwitchMenuToMain() {
        bottomPanelAnimator.Play("SwichToMain");
    }

    void Start() {

        // Runs after every step has called ChainComplete; clearing callChain ends the chain.
        callChain = new CallChain(()=> {
            callChain = null;
            Debug.Log("Chain complete");
            if (PanelsDelegate.instance.GetPresentedPanel() == null) {
                PanelsDelegate.instance.ShowLocations();
            }
        });
        callChain.AddChain(TryShowNews);
        callChain.AddChain(TryShowDailyQuestsWindow);
        callChain.Start();

        UserData.instance.money.onMoneyChange += OnMoneyChange;
        OnMoneyChange();

        QuestManager.instance.ResetLevelQuestIcon();
    }

    /// <summary>
    /// Each chain step must call ChainComplete once on every branch, or the chain never finishes.
    /// </summary>
    void TryShowNews() {
        Debug.Log("TryShowNews");
        NewsManager.instance.ShowNews(()=> {
            callChain.ChainComplete();
        });
    }

    void TryShowDailyQuestsWindow() {
        Debug.Log("TryShowDailyQuestsWindow");
        if (!Main.instance.isShowedDailyQuests) {

            // The flag is set before checking, so later menu loads skip this window while Main
            // lives.
            Main.instance.isShowedDailyQuests = true;

            QuestManager.instance.CheckNewQuestForDay();
            // The quests window opens only after the tutorial is complete and when quests exist;
            // otherwise the step completes at once.
            if (QuestManager.instance.currentDailyQuests.Count > 0 && TutorialManager.Instance.TutorialIsComplete) {
                WindowsDelegate.instance.ShowQuestWindow(()=> {
                    callChain.ChainComplete();
                });
            }
            else {
                callChain.ChainComplete();
            }
        }
        else {
            callChain.ChainComplete();
        }
    }

    void OnMoneyChange() {
        coinsText.text = UserData.instance.money.GetCount(PriceLibrary.CURRENCY[0]).ToString();
        bucksText.text = UserData.instance.money.GetCount(PriceLibrary.CURRENCY[1]).ToString();
    }

    void OnDestroy() {
        UserData.instance.money.onMoneyChange -= OnMoneyChange;
    }
}
