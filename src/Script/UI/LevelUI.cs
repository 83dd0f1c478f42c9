/*
 * Runs the in-level HUD: score and coin labels, pause and settings buttons, the stamina bar, buff
 * icons and the pepper button. Awake registers the singleton, wires the buttons and fills in the
 * starting labels. OnPlayerReady must be called once the player exists: it subscribes to state,
 * money and reincarnation events and turns on the stamina tick in FixedUpdate. IncreaseStamina and
 * DecreaseStamina only set targets in shared fields. UpdateStaminaBar then animates the fill and
 * colors toward those targets and drains stamina on a timer. On death, a save window or a level
 * reload is scheduled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Garmerel.UI;

public class LevelUI : UIScene {
    [SerializeField]
    Button pauseBtn;
    [SerializeField]
    Button settingsBtn;
    [SerializeField]
    Text scoreLabel;
    [SerializeField]
    Text cointsLabel;
    [SerializeField]
    Image staminaBar;
    [SerializeField]
    GameObject staminaActivator;
    [SerializeField]
    Image staminaBottomIcon;
    /// <summary>
    /// Not serialized; Awake takes it from the staminaActivator's Image component.
    /// </summary>
    Image staminaTopIcon;
    [SerializeField]
    Color staminaBarNormalColor;
    [SerializeField]
    Color staminaBarActiveColor;
    [SerializeField]
    Color staminaBarAddColor;
    /// <summary>
    /// Multiplies the lerp progress; staminaBarDuration divides it, and DecreaseStamina overwrites
    /// the duration on each call.
    /// </summary>
    float staminaBarSpeed = 1.0f;
    float staminaBarDuration = 1.0f;
    [SerializeField]
    GameObject[] buffsIcons;
    [SerializeField]
    private Button pepperBtn;
    [SerializeField]
    private Image pepperBtnBackground;
    [SerializeField]
    private Text pepperBtnText;

    int cointsScore;
    bool decreaseStamina = false;
    bool increaseStamina = false;

    bool isBuffsPresented = false;
    /// <summary>
    /// Time at which the current fill animation began; both lerps measure their progress from it.
    /// </summary>
    float startLerpTime = 0;
    float staminaValue = 0;
    float verticalSpeedVelocity = 0;
    float prevStaminaVal = 0;
    /// <summary>
    /// Countdown to the next automatic stamina drain. IncreaseStamina resets it to
    /// staminaDelayTimer, so a refill postpones draining.
    /// </summary>
    float cabbageTimer = 0;
    Animator staminaAnimator;
    Color pepperBtnStartColor;
    bool isPlayerReady;

    /// <summary>
    /// Set to 1 while the bar is filling, so the next idle step restores the normal color exactly
    /// once.
    /// </summary>
    int staminaState;

    public static LevelUI instance { get; private set; }

    private LevelUI() {
    }

    void Awake() {
        instance = this;

        staminaAnimator = staminaActivator.GetComponent<Animator>();
        staminaTopIcon = staminaActivator.GetComponent<Image>();

        pauseBtn.onClick.AddListener(PauseClick);
        settingsBtn.onClick.AddListener(() => WindowsDelegate.instance.ShowSettings());
        pepperBtn.onClick.AddListener(OnPepperBtnClick);
        pepperBtnStartColor = pepperBtnBackground.color;
        // Shows the current coin count right away; live updates start only after OnPlayerReady
        // subscribes.
        OnMoneyChange();
        SetScore(0);
        TutorialCheck();
    }

    /// <summary>
    /// Until this runs, isPlayerReady stays false and FixedUpdate skips every stamina update.
    /// </summary>
    public void OnPlayerReady() {
        Player.Contollers.state.onStateChange += OnStateChange;

        AudioManager.instance.PlayLevelMusic();
        UserData.instance.money.onMoneyChange += OnMoneyChange;
        Player.Contollers.character.OnReincarnation += OnReincarnation;
        isPlayerReady = true;
    }

    void FixedUpdate() {
        // While paused, neither the bar nor the drain timer advances.
        if (isPlayerReady && !Player.Contollers.level.isPause) {
            UpdateStaminaBar();
        }
    }

    void TutorialCheck() {
        if (!TutorialManager.Instance.TutorialIsComplete && !TutorialManager.Instance.isRocketUpgraded) {
            pauseBtn.gameObject.SetActive(false);
        }
    }

    void OnDestroy() {
        UserData.instance.money.onMoneyChange -= OnMoneyChange;

        Player.Contollers.state.onStateChange -= OnStateChange;

        Player.Contollers.character.OnReincarnation -= OnReincarnation;
        pepperBtn.onClick.RemoveListener(OnPepperBtnClick);
    }

    public void SetScore(int val) {
        scoreLabel.text = val.ToString();
    }

    public void SetCoints(int val) {
        cointsScore = val;
        cointsLabel.text = cointsScore.ToString();
    }

    void OnStateChange(PlayerState state) {
        switch (state) {
            case PlayerState.Die:
                SetPauseBtnState(false);
                Player.Contollers.character.Die();
                AchievementsManager.instance.WriteAchievemetProgress("FailRessurect", "fail", "none", string.Empty, 1);
                CheckSaveWinConditions();
                break;

            default:
                break;
        }
    }

    void CheckSaveWinConditions() {
        InvokeSaveWindow();
    }

    void OnMoneyChange() {
        SetCoints(UserData.instance.money.GetCount(PriceLibrary.CURRENCY[0]));
    }

    void UpdateStaminaBar() {
        if (cabbageTimer > 0) {
            cabbageTimer -= Time.deltaTime;
        }
        // Drains one staminaDelta per timer period, with a floor. For example, stamina 0.5 and
        // delta 0.1 give 0.4, but stamina 0.15 gives 0.05, which is below 0.1, so it becomes 0.
        if (cabbageTimer <= 0 && Player.Data.stamina > 0) {
            float value = Player.Data.stamina - Player.Contollers.level.staminaDelta;
            if (value < Player.Contollers.level.staminaDelta) {
                value = 0;
            }
            DecreaseStamina(value, 0.5f);
            cabbageTimer = Controls.instance.staminaDecreaseTimer;
        }
        // Lerps from prevStaminaVal to the target. With speed 1 and duration 0.5, t = elapsed*2,
        // so the target is reached after 0.5 s. Meanwhile verticalSpeed eases toward startSpeed,
        // with godDuration as the smoothing time.
        if (decreaseStamina && staminaBar.fillAmount > staminaValue) {
            staminaBar.fillAmount = Mathf.Lerp(prevStaminaVal, staminaValue, (Time.time - startLerpTime) * staminaBarSpeed / staminaBarDuration);
            Player.Contollers.character.verticalSpeed = Mathf.SmoothDamp(Player.Contollers.character.verticalSpeed, Player.Data.startSpeed, ref verticalSpeedVelocity, Player.Contollers.character.godDuration);
        }
        else if (increaseStamina && staminaBar.fillAmount < staminaValue) {
            staminaState = 1;
            // Lerps from the current fill rather than a fixed start, and t is not divided by a
            // duration, so the fill closes in faster each step.
            staminaBar.fillAmount = Mathf.Lerp(staminaBar.fillAmount, staminaValue, (Time.time - startLerpTime) * staminaBarSpeed);
            Garmerel.Components.Animation.Color colorAnim = staminaBar.GetComponent<Garmerel.Components.Animation.Color>();
            colorAnim.from = staminaBar.color;
            colorAnim.to = staminaBarAddColor;
            colorAnim.Play();
        }
        else {
            // Reached once the bar has met its target or no animation is running.
            decreaseStamina = false;
            // Only after a fill does the color animate back to normal, so ordinary drain steps
            // leave the color alone.
            if (staminaState > 0) {
                Garmerel.Components.Animation.Color colorAnim = staminaBar.GetComponent<Garmerel.Components.Animation.Color>();
                colorAnim.StopPingPong();
                colorAnim.from = staminaBar.color;
                colorAnim.to = staminaBarNormalColor;
                colorAnim.Play();
            }
            staminaState = 0;
            // The pepper button is re-enabled only while the bar is idle and peppers remain in
            // stock.
            if (UserData.instance.buffs.GetCount((int)BuffLibrary.Buffs.Pepper) > 0) {
                pepperBtn.interactable = true;
                pepperBtnBackground.color = pepperBtnStartColor;
            }
        }
    }

    public void PauseClick() {
        WindowsDelegate.instance.ShowPause();
        Player.Contollers.level.SetPause(true);
        SetSettingsBtnState(true);
    }

    public void IncreaseStamina() {
        // A full bar (stamina >= 1) triggers special mode and a ping-pong color effect. Either
        // way, the fill target is set and the next drain is delayed.
        if (Player.Data.stamina >= 1) {
            Player.Contollers.character.SpecialMode();
            Garmerel.Components.Animation.Color colorAnim = staminaBar.GetComponent<Garmerel.Components.Animation.Color>();
            colorAnim.from = staminaBarAddColor;
            colorAnim.to = staminaBarActiveColor;
            colorAnim.PingPong();
        }
        startLerpTime = Time.time;
        staminaValue = Player.Data.stamina;
        increaseStamina = true;
        cabbageTimer = Controls.instance.staminaDelayTimer;
    }

    public void DecreaseStamina(float value, float duration = 1.0f) {
        // At 0.04 or below, the call does nothing. Otherwise the stored stamina drops at once, and
        // only the bar animates toward it.
        if (Player.Data.stamina > 0.04f) {
            startLerpTime = Time.time;
            staminaValue = value;
            prevStaminaVal = Player.Data.stamina;
            staminaBarDuration = duration;
            Player.Data.stamina = value;
            decreaseStamina = true;
        }
    }

    #region PUBLIC METHODS
    public void SetPauseBtnState(bool state) {
        pauseBtn.interactable = state;
    }

    public void SetSettingsBtnState(bool state) {
        pauseBtn.gameObject.SetActive(!state);
        settingsBtn.gameObject.SetActive(state);
    }

    public void InitPepperBtn() {
        int count = UserData.instance.buffs.GetCount((int)BuffLibrary.Buffs.Pepper);
        pepperBtnText.text = count.ToString();
        // With a nonzero count, the button's state and color are left as they are.
        if (count == 0) {
            pepperBtn.interactable = false;
            pepperBtnBackground.color = Color.white;
        }
    }
    #endregion

    #region BUFFS EFFECTS
    public void ShowAvailableBuffs(int[] buffsIDs) {
        // The flag is set only after the coroutine finishes showing every icon, so calls made
        // before then run again.
        if (isBuffsPresented || buffsIDs == null) return;

        // Gold_Horseshoe maps to buffsIcons[0], Heart to [1] and Coin to [2]; any other id is
        // skipped. For example, {Coin, Heart, Pepper} queues [2] and then [1].
        Queue<GameObject> icons = new Queue<GameObject>(buffsIDs.Length);
        for (int i = 0; i < buffsIDs.Length; i++) {
            switch (buffsIDs[i]) {
                case (int)BuffLibrary.Buffs.Gold_Horseshoe: icons.Enqueue(buffsIcons[0]); break;
                case (int)BuffLibrary.Buffs.Heart: icons.Enqueue(buffsIcons[1]); break;
                case (int)BuffLibrary.Buffs.Coin: icons.Enqueue(buffsIcons[2]); break;
                default: break;
            }
        }
        StartCoroutine(ShowBuffIcons(icons.ToArray()));
    }

    System.Collections.IEnumerator ShowBuffIcons(GameObject[] icons) {
        // Icons appear in reverse queue order, one per second. The queue [2],[1] therefore shows
        // icon [1] first.
        for (int i = icons.Length - 1; i >= 0; i--) {
            icons[i].SetActive(true);
            yield return new WaitForSeconds(1);
        }
        isBuffsPresented = true;
    }
    #endregion

    void OnReincarnation() {
        // Hides the Heart icon (index 1) once no lives are left.
        if(UserData.instance.buffs.GetCount(BuffTypes.Life) <= 0) {
            buffsIcons[1].SetActive(false);
        }
    }

    void OnPepperBtnClick() {
        // Clicks are ignored while the character is locked.
        if (Player.Contollers.character.isLock) return;
        pepperBtn.interactable = false;
        pepperBtnBackground.color = Color.white;
        UserData.instance.buffs.AddCount((int)BuffLibrary.Buffs.Pepper, -1);
        int count = UserData.instance.buffs.GetCount((int)BuffLibrary.Buffs.Pepper);
        pepperBtnText.text = count.ToString();
        // First sets stamina just below 1 so the fill starts without special mode. FillStamina
        // then sets it to exactly 1 and calls IncreaseStamina again, which starts special mode.
        Player.Data.stamina = 0.99f;
        Player.Contollers.ui.IncreaseStamina();
        StartCoroutine(FillStamina());
    }

    System.Collections.IEnumerator FillStamina() {
        yield return new WaitForSeconds(0.01f);
        Player.Data.stamina = 1;
        Player.Contollers.ui.IncreaseStamina();
    }

    public void ReskinStaminaBar(int playerSkin) {
        switch (playerSkin) {
            // Only skin 3 replaces the sprites; any other value leaves the current sprites
            // unchanged.
            case 3:
                Texture2D bottomTex = Player.Contollers.level.skinObjs["bar_buttom"] as Texture2D;
                Sprite buttomSprite = Sprite.Create(bottomTex, new Rect(0, 0, bottomTex.width, bottomTex.height), new Vector2(0.5f, 5f));
                staminaBottomIcon.sprite = buttomSprite;
                Texture2D topTex = Player.Contollers.level.skinObjs["bar_top"] as Texture2D;
                Sprite topTitleSprite = Sprite.Create(topTex, new Rect(0, 0, topTex.width, topTex.height), new Vector2(0.5f, 5f));
                staminaTopIcon.sprite = topTitleSprite;
                break;
        }
    }

    void InvokeSaveWindow() {
        // While the tutorial is unfinished and the rocket is not upgraded, death reloads level 1
        // instead of opening the save window.
        if (!TutorialManager.Instance.TutorialIsComplete && !TutorialManager.Instance.isRocketUpgraded) {
            this.Invoke(1, () => SceneManager.instance.ShowLevel(1, null));
        }
        else {
            this.Invoke(1, WindowsDelegate.instance.ShowSave);
        }
    }

    void InvokeResultWindow() {
        this.Invoke(1, WindowsDelegate.instance.ShowResult);
    }
}
