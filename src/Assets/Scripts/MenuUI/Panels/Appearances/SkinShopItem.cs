/*
 * A shop tile for one downloadable skin. Init fills the texts, price icon, bundle address and
 * checksum from a library entry, starts the icon download, and then sets up the tile by cache and
 * ownership state. Tapping the tile toggles its description, and a static reference closes
 * whichever tile was opened before. The buy button first downloads the skin's resources one at a
 * time, each finished download starting the next through DownloadBundle. Once the bundle is
 * cached, the same button buys the skin if the player's money covers the price, or else opens the
 * bank. Selecting the checkbox makes the skin current and reports it to the owning panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Garmerel.Utils;
using Garmerel.Constants;
using System;
using Garmerel;

public class SkinShopItem : MonoBehaviour {
	[SerializeField] private Text title;
	[SerializeField] private Text effectText;
	[SerializeField] private Text description;
	[SerializeField] private Text priceText;
	[SerializeField] private Image priceIcon;
	[SerializeField] private Image icon;
	[SerializeField] private Button buyButton;
	[SerializeField] private GameObject bundlePanel;
	[SerializeField] private Toggle checkbox;
	[SerializeField] private GameObject checkmark;

    private int itemID;
    private Animator animator;
    private bool isDescription;
    private int price;
    /// <summary>
    /// Shared by every tile, so opening one tile's description can collapse the tile opened before
    /// it.
    /// </summary>
    private static SkinShopItem lastShopItem;

    private string bundleUrl;
    private uint crc;
    /// <summary>
    /// Queue of resource names still to download; the front entry is the one currently being
    /// fetched.
    /// </summary>
    private List<string> objList = new List<string>();
    /// <summary>
    /// Kept so that a new preload can stop a chain that is still running.
    /// </summary>
    private IEnumerator lastBundleRequest;

    private AppearancesPanel appearancesPanel;

    private void Awake()
    {
        animator = GetComponent<Animator>();
        GetComponent<Button>().onClick.AddListener(() =>
        {
            if (isDescription)
                animator.Play("HideDescription");
            else
                animator.Play("ShowDescription");
            // Only one description stays open: the previous tile is hidden and its flag reset, so
            // its next tap shows the description again.
            if (lastShopItem != null && lastShopItem != this)
            {
                lastShopItem.animator.Play("HideDescription");
                lastShopItem.isDescription = false;
            }
            AudioManager.instance.PlaySound(AudioClips.ShopButton, false);
            isDescription = !isDescription;
            lastShopItem = this;
        });

        buyButton.onClick.AddListener(() =>
        {
            PreloadBundle();
        });

        checkbox.onValueChanged.AddListener(OnCheckboxChanged);
    }
	
	public void Init (SkinLibItem libItem, AppearancesPanel rootPanel) {
        StartCoroutine(LoadingIcon(libItem.GetPictureUrl()));
        description.text = LocaleManager.instance.GetItem(libItem.description);
        title.text = LocaleManager.instance.GetItem(libItem.title);
		priceText.text = libItem.price.count.ToString ();
        effectText.text = libItem.efficiency;
        itemID = libItem.id;
        // If the price has a count above zero in the first currency, the first bank icon is shown;
        // otherwise the second is shown.
        priceIcon.sprite = libItem.price.GetCount(PriceLibrary.CURRENCY[0]) > 0 ? BankManager.instance.icons[0] : BankManager.instance.icons[1];
        appearancesPanel = rootPanel;
        crc = Convert.ToUInt32 (libItem.bundle.crc);
		bundleUrl = Controls.instance.Url + libItem.bundle.url;

        CheckCacheStatus();
    }
	
	/// <summary>
	/// Unchecks the box and makes it clickable again, so this skin can be picked later.
	/// </summary>
	public void Disable () {
	    checkbox.isOn = false;
	    checkbox.enabled = true;
    }

	public void Enable () {
        // Setting isOn from false to true raises onValueChanged, which runs OnCheckboxChanged and
        // makes this skin current.
        checkbox.isOn = true;
    }

    private void OnCheckboxChanged(bool isSelect)
    {
        // Unchecking does nothing here; only a selection changes the current skin.
        if (isSelect)
        {
            UserData.instance.skins.SetSkin(itemID);
            // The box is disabled after selection, so the active skin can't be unchecked by
            // tapping it again; Disable turns it back on.
            checkbox.enabled = false;
            appearancesPanel.SetActiveSkin(this);
        }
    }

    private void CheckCacheStatus()
    {
        // An uncached bundle shows the download panel; a cached one shows the price icon on the
        // buy button.
        if (!(DLCManager.isCached(bundleUrl, 0)))
        {
            bundlePanel.gameObject.SetActive(true);
            Debug.Log(" Not cached : " + itemID);
        }
        else
        {
            buyButton.transform.FindChild("PriceIcon").gameObject.SetActive(true);
            Debug.Log(" Is cached : " + itemID);
        }

        // An owned skin swaps the buy button for the checkbox, and the current skin's box is
        // checked.
        if (UserData.instance.skins.GetAvailableSkins().Contains(itemID))
        {
            buyButton.gameObject.SetActive(false);
            checkbox.gameObject.SetActive(true);
            if (UserData.instance.skins.GetCurrentSkin() == itemID) Enable();
        }
    }

    private void PreloadBundle()
    {
        if (!(DLCManager.isCached(bundleUrl, 0)))
        {
            Debug.Log("Preload skin");

            List<string> skinRes = CELL.FindSkinRes(itemID);

            // Stopping the old chain keeps two download chains from consuming objList at once.
            if (lastBundleRequest != null) StopCoroutine(lastBundleRequest);
            objList.Clear();
            foreach (string s in skinRes)
            {
                objList.Add(s);
            }
            Debug.Log("Start load from " + bundleUrl);
            // Only the first name is requested here. With three names, DownloadBundle removes each
            // loaded name and requests the next, so three requests run in sequence before the
            // panel is hidden.
            lastBundleRequest = DLCManager.DownloadAssetBundle(bundleUrl, 0, crc, objList[0], DownloadBundle);
            StartCoroutine(lastBundleRequest);
            bundlePanel.GetComponent<Animator>().Play("BundleLoad");
            
        }
        else
        {
            AudioManager.instance.PlaySound(AudioClips.ShopBuy, false);
            Price p = SkinLibrary.instance.GetItem(itemID).price;

            Debug.Log("Price : " + p.count);

            // Money is deducted and the skin is added and made current only when the balance
            // covers the price.
            if (UserData.instance.money.TestCovers(p))
            {
                UserData.instance.money.SubtractMoney(p);
                UserData.instance.skins.AddNewSkin(itemID);
                UserData.instance.skins.SetSkin(itemID);
                buyButton.gameObject.SetActive(false);
                checkbox.gameObject.SetActive(true);
                UserData.instance.skins.SetSkin(itemID);
                checkbox.enabled = false;
                appearancesPanel.SetActiveSkin(this);
                Debug.Log("Skin purchased");
				PFLogManager.Instance.AddBuyGame ( PFLogManager.CURRENCY_TYPE.SOFT, PFLogManager.BUY_GAME_OBJECT_TYPE.SKIN, itemID, p.count);
            }
            else
            {
                // After the bank screen, the back button leads to the skins screen again.
                MenuUI.instance.backBtnCallback = () =>
                {
                    PanelsDelegate.instance.ShowSkins();
                };
                PanelsDelegate.instance.ShowBankMoneys();
            }
        }
    }

    private void DownloadBundle(UnityEngine.Object obj)
    {
        Debug.Log("Download skin callback " + bundleUrl);
        if (obj != null)
        {
            // Drops the name that just loaded, so the front of the list is the next one to fetch.
            objList.RemoveAt(0);

            if (objList.Count > 0)
            {
                Debug.Log("Load " + objList[0]);
                lastBundleRequest = DLCManager.DownloadAssetBundle(bundleUrl, 0, crc, objList[0], DownloadBundle);
				StartCoroutine(lastBundleRequest);
            }
            else
            {
                Debug.Log("Cache Loaded");
                bundlePanel.gameObject.SetActive(false);
                buyButton.transform.FindChild("PriceIcon").gameObject.SetActive(true);
            }
        } else
        {
            // A null result shows an alert and ends the chain; the failed name stays at the front
            // until the next preload clears the list.
            WindowsDelegate.instance.ShowAlert(LocaleManager.instance.GetItem("alertLoadBundleErrorTitle"),
                LocaleManager.instance.GetItem("alertLoadBundleErrorText"));
            Debug.LogError("Downloaded obj is null. "+objList[0]);
        } 
    }

    private IEnumerator LoadingIcon(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        // The sprite covers the whole downloaded texture, with its pivot at the bottom-left
        // corner.
        Sprite sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0f, 0f));
        icon.sprite = sprite;
    }
}
