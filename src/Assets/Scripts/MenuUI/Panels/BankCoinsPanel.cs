/*
 * Shows the coin shop. Present keeps a dismiss callback, shows the loader and asks the Android
 * bank manager for every identifier in the bank library. When the products arrive, one row is
 * built per coin entry the store returned, the grid is sized to the rows and the loader is hidden.
 * A successful purchase adds the entry's amount to the first currency, saves the user data and
 * consumes the product.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using Garmerel.UI;

public class BankCoinsPanel : Panel
{
    [SerializeField]
    private GameObject backBtn;
    [SerializeField]
    private GameObject fade;
    [SerializeField]
    private Button socialFreeBtn;
    [SerializeField]
    private Text socialAwardCount;

    private Action dismissAction;
    public override void Present(params object[] completion)
    {
        base.Present(completion);

        Loader.Show();

        // completion must hold at least one element, and the first must be an Action or null; an
        // optional true second element shows the back button and its fade.
        dismissAction = (Action)completion[0];

        if (completion.Length > 1 && (bool)completion[1])
        {
            backBtn.SetActive(true);
            fade.SetActive(true);
        }

        backBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            DestroyPanel();
        });

        AndroidBankManager.instance.GetProducts(OnProductsGet, BankLibrary.instance.identifiers.ToArray());

        socialAwardCount.text = Controls.instance.socialAward.ToString();

        // The social reward row is hidden once the award is taken or while the current scene is
        // the level scene.
        if (UserData.instance.socialAwardTaken || SceneManager.instance.scene == Scenes.LevelScene)
        {
            socialFreeBtn.transform.parent.gameObject.SetActive(false);
        }

        socialFreeBtn.onClick.AddListener(() =>
        {
            WindowsDelegate.instance.ShowSocialWindow();
        });
    }

    private void OnProductsGet(BankManager.productRetrieveResults result, List<GoogleSkuInfo> infos)
    {
        Debug.Log("Products get. Count = " + infos.Count);

        float totalHeight = 0f;

        // Reserves height for the social reward row while that award is untaken; for example,
        // three matched products with cell height 100 and spacing 10 give 4 × 110 = 440.
        if (!UserData.instance.socialAwardTaken)
        {
            totalHeight += (grid.cellSize.y + grid.spacing.y);
        }

        foreach (BankLibItem lib in BankLibrary.instance.GetCurrancyCoins())
        {
            // Store entries are matched to library items by product id; library items the store
            // did not return get no row and are only logged.
            GoogleSkuInfo sku = infos.Find(i => { return i.productId == lib.identifier; });
            if (sku != null)
            {
                var item = CreateItem().GetComponent<BankCoinItem>();
                item.Load(lib, sku.price, Buy);
                totalHeight += (grid.cellSize.y + grid.spacing.y);
            }
            else
            {
                Debug.Log("Bank lib item with indentifier '" + lib.identifier + "' not found!");
            }
        }

        grid.GetComponent<RectTransform>().sizeDelta = new Vector2(grid.GetComponent<RectTransform>().sizeDelta.x, totalHeight);
        Loader.Hide();
    }

    private void OnPurchaseSuccesful(string productIdentifier)
    {
        Debug.Log("@@@@@@@@@@@@@ PURCHASED " + productIdentifier);
        // The credited amount comes from the bank library entry for the identifier, not from store
        // data.
        int bal = BankLibrary.instance.GetByIdentifier(productIdentifier).amount;
        UserData.instance.money.AddCount(PriceLibrary.CURRENCY[0], bal);
        UserData.instance.Save();
        AndroidBankManager.instance.Consume(productIdentifier, null);
    }

    /// <summary>
    /// Builds a row for every coin library entry with the fixed price text "100 usd", without
    /// consulting store data, and sizes the grid the same way.
    /// </summary>
    private void OnProductsGet(BankManager.productRetrieveResults result)
    {
        float totalHeight = 0f;
        if (!UserData.instance.socialAwardTaken)
        {
            totalHeight += (grid.cellSize.y + grid.spacing.y);
        }

        foreach (BankLibItem lib in BankLibrary.instance.GetCurrancyCoins())
        {
            var item = CreateItem().GetComponent<BankCoinItem>();
            item.Load(lib, "100 usd", Buy);
            totalHeight += (grid.cellSize.y + grid.spacing.y);
        }

        grid.GetComponent<RectTransform>().sizeDelta = new Vector2(grid.GetComponent<RectTransform>().sizeDelta.x, totalHeight);
        Loader.Hide();
    }

    private void Buy(string sku)
    {
        AndroidBankManager.instance.Purchase(OnPurchaseSuccesful, sku);
    }

    public override void Show()
    {
        base.Show();

        // Re-checked on each Show, so the social reward row disappears once the award is taken
        // while the panel is still alive.
        if (UserData.instance.socialAwardTaken)
        {
            socialFreeBtn.transform.parent.gameObject.SetActive(false);
        }
    }

    public void DestroyPanel()
    {
        Loader.Hide();
        DestroyIt();

        // The dismiss callback from Present runs after DestroyIt, and is skipped when null.
        if (dismissAction != null)
            dismissAction();
    }
}
