/*
 * Fills the skin shop panel on Awake with one item per skin library entry, initialising each item
 * with its library entry and a reference to this panel. The items are kept in a list so that
 * choosing one skin enables its item and disables all the others.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Garmerel.UI;

public class AppearancesPanel : Panel
{
    private List<SkinShopItem> shopItems = new List<SkinShopItem>();

    public override void Present(params object[] completion)
    {
        base.Present(completion);
    }

    private void Awake()
    {
        LoadItems();
    }

    private void LoadItems()
    {
        foreach (SkinLibItem item in SkinLibrary.instance.items)
        {
            CreateItem(item);
        }
    }

    public void CreateItem(SkinLibItem libItem)
    {
        var item = CreateItem();
        var shopItem = item.GetComponent<SkinShopItem>();
        shopItem.Init(libItem, this);
        shopItems.Add(shopItem);
    }

    /// <summary>
    /// Items are compared by reference, so if the given item is not in the list, every item ends up
    /// disabled.
    /// </summary>
    public void SetActiveSkin(SkinShopItem shopItem){
        for (int i = 0; i < shopItems.Count; i++)
        {
            if (shopItems[i] == shopItem){
                shopItems[i].Enable();
            }else{
                shopItems[i].Disable();
            }
        }
    }

    public void DestroyPanel()
    {
        DestroyIt();
    }
}
