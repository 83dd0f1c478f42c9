/*
 * Shows a locked location with two ways in: reaching a record on the preceding location, or buying
 * it. Present must receive the location ID; it fills the texts and preview and attaches the close,
 * go-to and buy handlers, which read the stored locationLib.
 */
using UnityEngine;
using UnityEngine.UI;


using Garmerel.UI;
using Garmerel.Utils;

using System;

public class LocationLockInfoWindow : Window
{
    [SerializeField] private Text title;
    [SerializeField] private Button closeBtn;

    [SerializeField] private Image locationImage;

    [SerializeField] private Button buyBtn;
    [SerializeField] private Text buyBtnTitle;
    [SerializeField] private Image BuyBtnImage;

    [SerializeField] private Button gotoBtn;

    [SerializeField] private Text unlockDescription;
    [SerializeField] private Text buyDescription;

    private LocationLibItem locationLib;

    protected override void Initialize ()
    {
        base.Initialize ();
    }

    public override void Present (params object[] completion)
    {
        base.Present(completion);

        locationLib = LocationLibrary.instance.GetItem((int)completion[0]);
        // The preceding location is the one named in this location's unlock data; its title and ID
        // drive the unlock text and the go-to button.
        LocationLibItem prevLib = LocationLibrary.instance.GetItem(locationLib.unlockData.locationId);

        title.text = LocaleManager.instance.GetItem(locationLib.title);

        // The localized template's {count} and {location} placeholders receive the required record
        // and the preceding location's title.
        string unlockDesc = LocaleManager.instance.GetItem("unlockDesc");
        unlockDesc = unlockDesc.Replace("{count}", locationLib.unlockData.count.ToString());
        unlockDesc = unlockDesc.Replace("{location}", LocaleManager.instance.GetItem(prevLib.title));
        unlockDescription.text = unlockDesc;
        buyDescription.text = LocaleManager.instance.GetItem("buyLocationDesc");

        buyBtnTitle.text = locationLib.unlockPrice.count.ToString();
        // Shows the first currency icon when the price holds any of the first currency, otherwise
        // the second.
        BuyBtnImage.sprite = locationLib.unlockPrice.GetCount(PriceLibrary.CURRENCY[0]) > 0 ? BankManager.instance.icons[0] : BankManager.instance.icons[1];
        
        LoadPreview();

        closeBtn.onClick.AddListener(() => 
        {
            Dismiss(null);
        });

        // Opens the preceding location's info window with all four buffs if the player's record
        // there reaches that location's own unlock count, otherwise its lock window.
        gotoBtn.onClick.AddListener(() => 
        {
            Dismiss(null);

            int record = UserData.instance.locations.GetRecord(prevLib.id);

            if (record >= prevLib.unlockData.count)
                WindowsDelegate.instance.ShowLocationInfo(prevLib.id, new int[] {(int)BuffLibrary.Buffs.Coin, (int)BuffLibrary.Buffs.Gold_Horseshoe, (int)BuffLibrary.Buffs.Heart, (int)BuffLibrary.Buffs.Pepper});
            else        
                WindowsDelegate.instance.ShowLocationLockInfo(prevLib.id, null);
        });

        buyBtn.onClick.AddListener(() => 
        {
            // Money is taken only when the balance covers the whole price; the location is then
            // unlocked, its info window opened with all four buffs, and the purchase logged as
            // hard currency. Otherwise the bank panel opens.
            if (UserData.instance.money.TestCovers(locationLib.unlockPrice))
            {
                UserData.instance.money.SubtractMoney(locationLib.unlockPrice);
                UserData.instance.locations.Unlock(locationLib.id);

                Dismiss(null);

                WindowsDelegate.instance.ShowLocationInfo(locationLib.id, new int[] {(int)BuffLibrary.Buffs.Coin, (int)BuffLibrary.Buffs.Gold_Horseshoe, (int)BuffLibrary.Buffs.Heart, (int)BuffLibrary.Buffs.Pepper});

                PFLogManager.Instance.AddBuyGame(PFLogManager.CURRENCY_TYPE.HARD, PFLogManager.BUY_GAME_OBJECT_TYPE.ZONE, locationLib.id, locationLib.unlockPrice.count);
            }
            else
            {
                PanelsDelegate.instance.ShowBankMoneys(null, false);
            }
        });
    }

    /// <summary>
    /// Loads the preview from the location's cached asset bundle with a centred pivot, or a
    /// placeholder sprite when the bundle is not cached.
    /// </summary>
    private void LoadPreview()
    {

        string url = string.Format("{0}{1}", Controls.instance.Url, locationLib.bundle.url);

        if(DLCManager.isCached(url, 0))
            StartCoroutine(DLCManager.DownloadAssetBundle(url, 0, Convert.ToUInt32(locationLib.bundle.crc), "preview_" + locationLib.id, (UnityEngine.Object obj) => 
            {
                Texture2D texture = obj as Texture2D;
                
                locationImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }));
        else
            locationImage.sprite = Resources.Load<Sprite>("Previews/preview_1");
    }

}
