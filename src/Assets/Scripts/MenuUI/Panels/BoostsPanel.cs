/*
 * Builds one boost shop row per boost library entry on Awake, sizes the grid to fit them and hooks
 * a tutorial step to the end of the panel's show animation. That step points the player at the
 * first boost's buy button. When the highlight is tapped, it performs the purchase click and hands
 * control back to the menu's tutorial.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Garmerel.UI;

public class BoostsPanel : Panel
{
    private List<BoostShopItem> boosts = new List<BoostShopItem>();

    public override void Present(params object[] completion)
    {
        base.Present(completion);
    }

    private void Awake()
    {
        LoadItems();
        GetFinishAnimationCallback().onShowAnimationComplete += TutorialCheck;
    }

    private void TutorialCheck()
    {
        // The step runs only while the tutorial is incomplete, the level tutorial is done and the
        // rocket upgrade flag is unset; it needs at least one boost row with a child named BuyBtn.
        if (!TutorialManager.Instance.TutorialIsComplete)
        {
            if (TutorialManager.Instance.levelTutorialIsComplete && !TutorialManager.Instance.isRocketUpgraded)
            {
                var buyButton = boosts[0].transform.Find("BuyBtn").GetComponent<Button>();
                TutorialManager.Instance.ShowTutorialButton(buyButton);
                TutorialManager.Instance.ShowHighlighOnUI(boosts[0].transform,
                    () => {
                        buyButton.onClick.Invoke();
                        TutorialManager.Instance.HideHighlight();
                        TutorialManager.Instance.HidePopup();
                        // Setting the flag stops this panel's check from offering the step again.
                        TutorialManager.Instance.isRocketUpgraded = true;
                        FindObjectOfType<MenuUI>().TutorialCheck();
                        TutorialManager.Instance.TurnOffTutorialButton(buyButton);
                    });
                TutorialManager.Instance.ShowPopup("tutorial_6", false);
            }
        }
    }

    private void LoadItems()
    {
        var totalHeight = 0f;
        foreach (BoostLibItem item in BoostLibrary.instance.items)
        {
            var uiItem = CreateItem(item);
            boosts.Add(uiItem);
            totalHeight+=grid.cellSize.y+grid.spacing.y;
        }
        grid.GetComponent<RectTransform>().sizeDelta = new Vector2(grid.GetComponent<RectTransform>().sizeDelta.x, totalHeight);
    }

    public BoostShopItem CreateItem(BoostLibItem libItem)
    {
        var item = CreateItem();
        var shopItem = item.GetComponent<BoostShopItem>();
        shopItem.Init(libItem);
        return shopItem;
    }

    public void DestroyPanel()
    {
        DestroyIt();
    }
}
