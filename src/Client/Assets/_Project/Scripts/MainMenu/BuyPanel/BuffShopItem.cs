/*
 * Shows one consumable buff card in the shop and sells one unit per press. Init takes the price
 * and texts from a BuffLibItem, shows the owned count, and picks the price icon by currency.
 * SetPrice can replace that price afterwards. The card toggles its description like the other shop
 * cards, using a static field so opening one card closes the last one. A successful buy subtracts
 * the price, adds one to the owned count, logs the purchase and records achievement progress; a
 * failed buy sends the player to the bank for the currency the price uses.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class BuffShopItem : MonoBehaviour
{
    #region Variables
    [SerializeField]
	private Text name;

    [SerializeField]
    private Text count;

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
    private Button buyButton;

    [HideInInspector]
    private Animator animator;

    private bool isDescription;

    private BuffLibItem libItem;
    /// <summary>
    /// Read by the buy handler; set by Init or SetPrice, one of which must run before a purchase.
    /// </summary>
    private Price price;

    private static BuffShopItem lastShopItem;
    #endregion

    #region Mono
    private void Awake()
    {
        this.animator = this.GetComponent<Animator>();

        this.GetComponent<Button>().onClick.AddListener(() =>
        {
            if (isDescription)
                animator.Play("HideDescription");
            else
                animator.Play("ShowDescription");

            if (lastShopItem != null && lastShopItem != this)
            {
                lastShopItem.animator.Play("HideDescription");
                lastShopItem.isDescription = false;
            }

            AudioManager.instance.PlaySound(AudioClips.ShopButton);

            isDescription = !isDescription;
            lastShopItem = this;

        });


        this.buyButton.onClick.AddListener(() => {
    		AudioManager.instance.PlaySound(AudioClips.ShopBuy);
    		if (UserData.instance.money.TestCovers(this.price))
    		{
    			UserData.instance.money.SubtractMoney(this.price);
    			UserData.instance.buffs.AddCount(this.libItem.id, 1);

                // The logged amount is read from BuffLibrary's entry for this id rather than from
                // this.price.
                PFLogManager.Instance.AddBuyLevel(
                    UserData.instance.locations.GetLastAvailable(), 
                    0,
                    PFLogManager.CURRENCY_TYPE.HARD,
                    PFLogManager.BUY_LEVEL_OBJECT_TYPE.BUFF,
                    libItem.id,
                    BuffLibrary.instance.GetItem(libItem.id).price.count);
                this.count.text = UserData.instance.buffs.GetCount(libItem.id).ToString();
				AchievementsManager.instance.WriteAchievemetProgress("Purchases", "none", "none", "buffs", 1);
			} 
            else
            {
				// In the level scene the bank gets a callback that reopens the buffs panel;
				// elsewhere the return path goes through the menu back button instead.
				if (SceneManager.instance.scene == Scenes.LevelScene)
                {
					// The bank is chosen by whether the price has a positive amount in the first
					// currency; a price with zero there opens the money bank.
					if (this.price.GetCount(PriceLibrary.CURRENCY[0]) > 0)
					{
						PanelsDelegate.instance.ShowBankCoins (delegate {
							PanelsDelegate.instance.ShowBuffs(0);
						}, true);
					}
					else
					{
						PanelsDelegate.instance.ShowBankMoneys (delegate {
							PanelsDelegate.instance.ShowBuffs(0);
						}, true);
					}
				} else
				{
					MenuUI.instance.backBtnCallback = (() => {
						PanelsDelegate.instance.ShowBuffs(0);
					});

					if (this.price.GetCount(PriceLibrary.CURRENCY[0]) > 0)
						PanelsDelegate.instance.ShowBankCoins(null, false);
					else
						PanelsDelegate.instance.ShowBankMoneys(null, false);
				}
			}
        });
    }
    #endregion

    #region Interface
    /// <summary>
    /// The currency enum value is cast to an index into PriceLibrary.CURRENCY, and Coins is the
    /// default. A price of 0 shows the localized "free" text instead of "0".
    /// </summary>
    public void SetPrice(int price, Currency currency =  Currency.Coins)
    {
        this.price = new Price();
        this.price.SetManual(PriceLibrary.CURRENCY[(int)currency], price);

        priceText.text = price.ToString();
        if (price == 0)
            priceText.text = LocaleManager.instance.GetItem("free");
    }

    public void Init(BuffLibItem libItem)
    {
        this.libItem = libItem;
        this.price = libItem.price;

        icon.sprite = Resources.Load<Sprite>("Icons/Buffs/" + libItem.id);
        StartCoroutine(LoadingIcon(libItem.GetPictureUrl()));

        description.text = LocaleManager.instance.GetItem(libItem.description);

        name.text = LocaleManager.instance.GetItem(libItem.title);
        effectText.text = LocaleManager.instance.GetItem(libItem.efficiency);

        this.priceText.text = this.price.count.ToString();
        // Uses the same first-currency test as the bank choice: a positive amount picks icons[0],
        // otherwise icons[1].
        this.priceIcon.sprite = (this.price.GetCount(PriceLibrary.CURRENCY[0]) > 0) ? BankManager.instance.icons[0] : BankManager.instance.icons[1];
        this.count.text = UserData.instance.buffs.GetCount(libItem.id).ToString();
    }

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
