/*
 * Shows one boost card in the shop and sells upgrades for it. Init fills the title, description,
 * icon, fill bar, effect text and price from a BoostLibItem and the player's current level for
 * that id. Awake wires two listeners. Tapping the card toggles its description animation, and a
 * static field closes whichever other card was opened last. The buy button charges the next
 * level's price, upgrades by one, refreshes the card, and logs the purchase and achievement
 * progress; if funds fall short, it opens the coin bank instead.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class BoostShopItem : MonoBehaviour
{
    #region Variables
    [SerializeField]
    private Text name;

    [SerializeField]
    private Text effectText;

    [SerializeField]
    private Text description;

    [SerializeField]
    private Text priceText;
    [SerializeField]
    private Image priceIcon;

    [SerializeField]
    private Image icon;
    [SerializeField]
    private Image fillBar;

    [SerializeField]
    private Button buyButton;

	[SerializeField]
	private Image completeIcon;

	/// <summary>
	/// Fill amount for each level, indexed directly by the current level, so the 11 entries cover
	/// levels 0 through 10; a level above 10 would index out of range.
	/// </summary>
	private float[] fillUnits = {0f, 0.09f, 0.19f, 0.295f, 0.396f, 0.497f, 0.593f, 0.693f, 0.802f, 0.898f, 1f};

    [HideInInspector]
    private Animator animator;

    private bool isDescription;

    private int price;
    private BoostLibItem libItem;

    /// <summary>
    /// Shared by every boost card: the card whose description was toggled last, so opening another
    /// card can close it.
    /// </summary>
    private static BoostShopItem lastShopItem;
    #endregion

    #region Mono
    private void Awake()
    {
        this.animator = this.GetComponent<Animator>();

        // Example: card A is open (lastShopItem = A) and B is tapped. B plays ShowDescription, A
        // plays HideDescription and its flag is cleared, B's flag becomes true, and lastShopItem
        // becomes B.
        this.GetComponent<Button>().onClick.AddListener(() =>
        {
            if (isDescription)
				animator.Play("HideDescription");
            else
				animator.Play("ShowDescription");

            // The self check matters because when the same card is tapped twice, its own toggle
            // below closes it; clearing its flag here would break that toggle.
            if (lastShopItem != null && lastShopItem != this)
            {
                lastShopItem.animator.Play("HideDescription");
                lastShopItem.isDescription = false;
            }

            AudioManager.instance.PlaySound(AudioClips.ShopButton);

            // Flipped after the animation choice so the check above reads the state from before
            // this tap.
            isDescription = !isDescription;
            lastShopItem = this;

        });


        this.buyButton.onClick.AddListener(() =>
        {
            AudioManager.instance.PlaySound(AudioClips.ShopBuy);


			Price boostPrice = new Price();
			// Always charges the next level's price in the first currency entry; for example, at
			// level 3 it charges GetEfficiency(4).price.
			boostPrice.SetManual (PriceLibrary.CURRENCY[0], libItem.GetEfficiency(UserData.instance.boosts.GetCurrentLevel(libItem.id) + 1).price);

			if (UserData.instance.money.TestCovers(boostPrice))
			{
				UserData.instance.money.SubtractMoney (boostPrice);
				UserData.instance.boosts.Upgrade(libItem.id, 1);
				// The level is read again after Upgrade, so the bar and texts show the new level.
				fillBar.fillAmount = fillUnits [UserData.instance.boosts.GetCurrentLevel (libItem.id)];

				// The efficiencies array is indexed by level; when the level reaches its length,
				// the old effect text stays.
				if(libItem.efficiencies.Length > UserData.instance.boosts.GetCurrentLevel(libItem.id))
					effectText.text = LocaleManager.instance.GetItem("boostEfficiencyDesc").Replace("{count}", libItem.efficiencies[UserData.instance.boosts.GetCurrentLevel(libItem.id)].efficiency.ToString());


				PFLogManager.Instance.AddBuyGame(PFLogManager.CURRENCY_TYPE.SOFT, PFLogManager.BUY_GAME_OBJECT_TYPE.BOOST_UPGRADE, libItem.id, boostPrice.count);

				AchievementsManager.instance.WriteAchievemetProgress("Boosts", "improve", "none", libItem.id.ToString(), 1);

				// At level 10, the last fillUnits entry, the buy button is replaced by the
				// complete icon, and no price for level 11 is requested.
				if(UserData.instance.boosts.GetCurrentLevel(libItem.id) == 10)
				{
					AchievementsManager.instance.WriteAchievemetProgress("Boosts", "improve", "none", libItem.id+"_all", 1);
					buyButton.gameObject.SetActive(false);
					completeIcon.gameObject.SetActive(true);
				}else
					priceText.text = (libItem.GetEfficiency(UserData.instance.boosts.GetCurrentLevel(libItem.id)+1).price).ToString();
			} else
			{
				// Set before the bank opens, so the back button leads from the bank back to the
				// boosts panel.
				MenuUI.instance.backBtnCallback = (() => {
					PanelsDelegate.instance.ShowBoosts();
				});
				PanelsDelegate.instance.ShowBankCoins(null, false);
			}
        });
    }
    #endregion

    #region Interface
    /// <summary>
    /// Must run before the buy button is pressed, because the buy handler reads libItem.
    /// </summary>
    public void Init(BoostLibItem libItem)
    {
        this.libItem = libItem;

        // The bundled sprite shows at once; the coroutine may replace it with a downloaded one.
        this.icon.sprite = Resources.Load<Sprite>("Icons/Boosts/" + libItem.id);
        StartCoroutine(LoadingIcon(libItem.GetPictureUrl()));

		description.text = LocaleManager.instance.GetItem(libItem.description);

        name.text = LocaleManager.instance.GetItem(libItem.title);
        fillBar.fillAmount = this.fillUnits[UserData.instance.boosts.GetCurrentLevel(libItem.id)];

		if(libItem.efficiencies.Length > UserData.instance.boosts.GetCurrentLevel(libItem.id))
			effectText.text = LocaleManager.instance.GetItem("boostEfficiencyDesc").Replace("{count}", libItem.efficiencies[UserData.instance.boosts.GetCurrentLevel(libItem.id)].efficiency.ToString());
		

        if (UserData.instance.boosts.GetCurrentLevel(libItem.id) == 10)
        {
            this.buyButton.gameObject.SetActive(false);
			AchievementsManager.instance.WriteAchievemetProgress("Boosts", "improve", "none", libItem.id+"_all", 1);
			completeIcon.gameObject.SetActive(true);
        }
        else
        {
			priceText.text = (libItem.GetEfficiency(UserData.instance.boosts.GetCurrentLevel(libItem.id)+1).price).ToString();
            priceIcon.sprite = BankManager.instance.icons[0];
        }
    }

    /// <summary>
    /// On a download error the current sprite stays; on success the whole texture becomes a sprite
    /// pivoted at its bottom-left corner.
    /// </summary>
    IEnumerator LoadingIcon(string url)
    {
        WWW www = new WWW(url);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            Sprite icon = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));
            this.icon.sprite = icon;
        }
    }
    #endregion
}
