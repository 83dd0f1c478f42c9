/*
 * Shows the fail screen that offers to continue a run. It pauses the level and picks which
 * continue buttons to show from whether the free ad revive was used, internet access, life buffs
 * and tutorial state. Each way to continue, whether by ad, hard currency or life buff, ends in
 * Reincarnation, which clears visible obstacles, resets the character's animations, resumes the
 * level and dismisses the window. The character's own revive waits for the level's resume event,
 * which OnResume handles once. During the unfinished tutorial, the buff button is highlighted
 * after the show animation completes.
 */
using UnityEngine;
using UnityEngine.UI;
using Garmerel.UI;
using UnityEngine.Events;

public class SaveWindow : Window
{
    [SerializeField]
    Button  closeBtn;
    [SerializeField]
    Button  forMoneyBtn;
    [SerializeField]
    Button  forMoneyWideBtn;
    [SerializeField]
    Button  freeBtn;
    [SerializeField]
    Button  freeWideBtn;
    [SerializeField]
    Button  buffBtn;
    [SerializeField]
    Button  buffWideBtn;
    [SerializeField]
    Text    forMoneyText;
    [SerializeField]
    Text    forMoneyWideText;
    [SerializeField]
    Text    buffCount;
    [SerializeField]
    Text    buffCountWide;
    [SerializeField]
    Animator timerAnimator;

    /// <summary>
    /// Set when a visible obstacle tagged SpecialEventObj is left in place during Reincarnation,
    /// and passed on to the character's revive in OnResume.
    /// </summary>
    bool isSpecialCrash;
 
    protected override void Initialize()
    {
        // Closing gives up the continue: the window is dismissed and the result screen is shown
        // instead.
        closeBtn.onClick.AddListener(() => { Dismiss(); WindowsDelegate.instance.ShowResult(); });
        freeBtn.onClick.AddListener(() => { RessurectByAds(); });
        freeWideBtn.onClick.AddListener(() => { RessurectByAds(); });
        forMoneyBtn.onClick.AddListener(() => { TryRestartForMoneys(); });
        forMoneyWideBtn.onClick.AddListener(() => { TryRestartForMoneys(); });
        buffBtn.onClick.AddListener(() => 
        {
            // With the flag set, one life buff is spent before the revive; without it the buffs
            // panel opens and nothing is spent.
            if (TutorialManager.Instance.lifeBuffPurchased)
            {
                UserData.instance.buffs.AddCount(BuffTypes.Life, -1);
                Reincarnation();
            }
            else
            {
                PanelsDelegate.instance.ShowBuffs(0);
            }
        });
        buffWideBtn.onClick.AddListener(() => 
        {
            if (TutorialManager.Instance.lifeBuffPurchased)
            {
                UserData.instance.buffs.AddCount(BuffTypes.Life, -1);
                Reincarnation();
            }
            else
            {
                PanelsDelegate.instance.ShowBuffs(0);
            }
        });

        // Button visibility is decided once here, so it reflects the state at the moment the
        // window is initialized.
        CheckButtons();

        base.Initialize();

        AudioManager.instance.PlaySound(AudioClips.FailWindow);

        // The level stays paused until Reincarnation resumes it.
        Player.Contollers.level.SetPause(true);
    }

    private void TutorialCheck()
    {
        // The guard matches the tutorial override in CheckButtons, so the highlighted buff button
        // is the one that was activated there.
        if (!TutorialManager.Instance.TutorialIsComplete && !TutorialManager.Instance.lifeBuffPurchased)
        {
            timerAnimator.StartPlayback();

            TutorialManager.Instance.currentCircle = 6;

            // Tapping the highlight clears the tutorial overlay and then clicks the buff button.
            // Under this guard's condition the flag is false, so that click normally opens the
            // buffs panel rather than spending a buff.
            TutorialManager.Instance.ShowHighlighOnUI(buffBtn.transform, 
                delegate
                {
                    TutorialManager.Instance.HideHighlight();
                    TutorialManager.Instance.HidePopup();
                    buffBtn.onClick.Invoke();
                    Dismiss();
                }, 0.0f);

            TutorialManager.Instance.ShowTutorialButton(buffBtn);

            TutorialManager.Instance.ShowPopup("tutorial_8", true);
        }
    }
   
    private void TryRestartForMoneys()
    {
        Price price = new Price();

        // The charge is built from the current price before CalculateRestartPrice raises it. For
        // example, with restartPrice 10 and a delta of 5, this restart costs 10 and the next one
        // is shown as 15.
        price.SetManual(PriceLibrary.CURRENCY[1], Player.Contollers.level.restartPrice);

        if (UserData.instance.money.TestCovers(price))
        {
            CalculateRestartPrice();
            UserData.instance.money.SubtractMoney(price);
            Reincarnation();

            PFLogManager.Instance.AddBuyLevel(LevelController.id, (int)Player.Contollers.character.passDistance, PFLogManager.CURRENCY_TYPE.HARD, PFLogManager.BUY_LEVEL_OBJECT_TYPE.LIFE, 0, price.count);
        }
        else
        {
            Dismiss();

            // When funds are short, the bank opens with a callback that shows this save window
            // again.
            PanelsDelegate.instance.ShowBankMoneys(() => WindowsDelegate.instance.ShowSave(), true);
        }
    }

    private void RessurectByAds()
    {
        UnityAdsController.Instance.ShowAdvertisement(() => 
            {
                // Marking the free revive as used makes CheckButtons stop offering the Free button
                // on later showings.
                Player.Contollers.level.isUseFreeReincornetion = true;

                Reincarnation();

                PFLogManager.Instance.AddBuyLevel(LevelController.id, (int)Player.Contollers.character.passDistance, PFLogManager.CURRENCY_TYPE.FREE, PFLogManager.BUY_LEVEL_OBJECT_TYPE.LIFE, 0, 0);
            }, null);
    }

    override public void Present(params object[] completion)
    {
        base.Present(completion);

        // Subscribing after base.Present makes TutorialCheck run only once the show animation has
        // finished.
        GetFinishAnimationCallback().onShowAnimationComplete += TutorialCheck;
    }

    void CheckButtons()
    {
        // The choices are combined as flags. For example, with the ad revive unused, internet
        // available and two life buffs while the heart buff is allowed, the result is Free | Buff,
        // which shows the small free and buff buttons.
        SaveButtons availableButtons = SaveButtons.Undefined;

        if (!Player.Contollers.level.isUseFreeReincornetion && InternetHelper.Available())
        {
            availableButtons = SaveButtons.Free;

            if (Player.Contollers.character.heartBuffAvailable && UserData.instance.buffs.GetCount(BuffTypes.Life) > 0)
            {
                availableButtons |= SaveButtons.Buff;
            }
            else
            {
                availableButtons |= SaveButtons.ForMoney;
            }
        }
        else
        {
            if (Player.Contollers.character.heartBuffAvailable && UserData.instance.buffs.GetCount(BuffTypes.Life) > 0)
                availableButtons = SaveButtons.Buff;
            else
                availableButtons = SaveButtons.ForMoney;
        }

        // The tutorial overrides everything above and forces the money and buff pair.
        if (!TutorialManager.Instance.TutorialIsComplete && !TutorialManager.Instance.lifeBuffPurchased)
        {
            availableButtons = SaveButtons.ForMoney | SaveButtons.Buff;
        }

        // Two-flag combinations use the paired small buttons, and a single flag uses its wide
        // button.
        switch (availableButtons)
        {
            case SaveButtons.Free | SaveButtons.Buff:
            {
                freeBtn.gameObject.SetActive(true);
                buffCount.text = UserData.instance.buffs.GetCount(BuffTypes.Life).ToString();
                buffBtn.gameObject.SetActive(true);
                break;
            }
            case SaveButtons.Free | SaveButtons.ForMoney:
            {
                forMoneyText.text = Player.Contollers.level.restartPrice.ToString();
                freeBtn.gameObject.SetActive(true);
                forMoneyBtn.gameObject.SetActive(true);
                break;
            }
            case SaveButtons.ForMoney | SaveButtons.Buff:
            {
                forMoneyText.text = Player.Contollers.level.restartPrice.ToString();
                forMoneyBtn.gameObject.SetActive(true);
                buffCount.text = UserData.instance.buffs.GetCount(BuffTypes.Life).ToString();
                buffBtn.gameObject.SetActive(true);
                break;
            }
            case SaveButtons.Free:
            {
                freeWideBtn.gameObject.SetActive(true);
                break;
            }
            case SaveButtons.Buff:
            {
                buffCountWide.text = UserData.instance.buffs.GetCount(BuffTypes.Life).ToString();
                buffWideBtn.gameObject.SetActive(true);
                break;
            }
            case SaveButtons.ForMoney:
            {
                forMoneyWideText.text = Player.Contollers.level.restartPrice.ToString();
                forMoneyWideBtn.gameObject.SetActive(true);
                break;
            }
            // Any combination without a case here logs an error and activates no button.
            default:
                Debug.LogError("Can't present save window, for this buttons combinations");
                break;
        }
    }

    void Reincarnation()
    {
        AchievementsManager.instance.WriteAchievemetProgress("FailRessurect", "ressurection", "none", string.Empty, 1);

        Player.Contollers.level.restartCount++;

        //Vanish all obstacles onscreen
        Obstacle[] levelObstacles = Object.FindObjectsOfType<Obstacle>();       
        // Only obstacles whose renderer is currently visible are affected; off-screen ones stay in
        // the level.
        for (int i=0;i<levelObstacles.Length;i++)
        {
            if (levelObstacles[i].renderer.isVisible)
            {
                // Special-event obstacles are not recycled; meeting one only sets isSpecialCrash.
                if(levelObstacles[i].tag != "SpecialEventObj")
                    levelObstacles[i].gameObject.Recycle();
                else
                    isSpecialCrash = true;
            }
        }

        Player.Contollers.character.animator.SetBool("inHole", false);
        Player.Contollers.character.animator.SetBool("isRunning", true);
        Player.Contollers.character.animator.Play("Idle");

        // The handler is attached before ResumeGame so that it catches this resume.
        LevelController.OnResume += OnResume;
        Player.Contollers.level.ResumeGame(true, true, false);
        Dismiss();
    }

    private void OnResume()
    {
        Player.Contollers.character.Reincarnation(isSpecialCrash);

        Player.Contollers.ui.SetPauseBtnState(true);

        // Unsubscribing here makes the handler run once for each Reincarnation.
        LevelController.OnResume -= OnResume;
    }

    void CalculateRestartPrice()
    {
        // Each paid restart raises the stored price by the fixed delta, so prices grow linearly
        // with the number of paid restarts.
        Player.Contollers.level.restartPrice = Player.Contollers.level.restartPrice + Controls.instance.restartDeltaPrice;
    }
}

/// <summary>
/// The values are distinct powers of two, so they can be OR-ed together and matched exactly in the
/// switch in CheckButtons.
/// </summary>
[System.Flags]
public enum SaveButtons
{
    Undefined = 0,
    Free = 1,
    Buff = 2,
    ForMoney = 4
}
