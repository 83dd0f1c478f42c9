/*
 * Shows the bucks shop in the same flow as the coin shop. Present keeps the dismiss callback,
 * shows the loader and requests the bank library's products from the Android bank manager. Rows
 * are built only for bucks entries the store returned. A successful purchase adds the entry's
 * amount to the second currency, then saves the user data and consumes the product. There is no
 * social reward row here.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using Garmerel.UI;

public class BankMoneysPanel : Panel
{
    [SerializeField]
    private GameObject backBtn;
    [SerializeField]
    private GameObject fade;

    private Action dismissAction;
    public override void Present(params object[] completion)
    {
        base.Present(completion);

        Loader.Show();

        // Requires at least one completion element, the first being an Action or null; a true
        // second element reveals the back button and fade.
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
    }

    private void OnProductsGet(BankManager.productRetrieveResults result, List<GoogleSkuInfo> infos)
    {
        Debug.Log("Products get. Count = " + infos.Count);

        float totalHeight = 0f;

        // The grid height is the row count times cell height plus spacing; for example, two
        // matched products at 100 plus 10 give 220.
        foreach (BankLibItem lib in BankLibrary.instance.GetCurrancyBucks())
        {
            GoogleSkuInfo sku = infos.Find(i => { return i.productId == lib.identifier; });
            if (sku != null)
            {
                var item = CreateItem().GetComponent<BankBucksItem>();
                item.Load(lib, sku.price, Buy);
                totalHeight += (grid.cellSize.y + grid.spacing.y);
            }else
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
        int bal = BankLibrary.instance.GetByIdentifier(productIdentifier).amount;
        UserData.instance.money.AddCount(PriceLibrary.CURRENCY[1], bal);

        UserData.instance.Save();
        AndroidBankManager.instance.Consume(productIdentifier, null);
    }

    /// <summary>
    /// Fills every bucks entry with the fixed price text "100 usd" without consulting store data.
    /// </summary>
    private void OnProductsGet(BankManager.productRetrieveResults result)
    {
        float totalHeight = 0f;

        
        foreach (BankLibItem lib in BankLibrary.instance.GetCurrancyBucks())
        {
            var item = CreateItem().GetComponent<BankBucksItem>();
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

    public void DestroyPanel()
    {
        Loader.Hide();

        // Here the dismiss callback runs before DestroyIt, the reverse of the coin panel's order.
        if (dismissAction != null)
            dismissAction();
        DestroyIt();
    }
}
