/*
 * The menu panel for choosing a location. When presented, it fills its grid with one button per
 * library location in ascending id order, then adds a locked "under construction" button. It sets
 * the grid's height from the number of two-button rows. Once the show animation finishes, it may
 * start the tutorial on the first location. Each time the panel is shown, every button re-checks
 * its unlock and cache state.
 */
using UnityEngine;
using System.Collections.Generic;
using Garmerel.UI;
using UnityEngine.UI;

public class LocationsPanel : Panel
{
    [SerializeField]
    private GameObject buttonObject;

    private float rowSizeY;
    private List<LocationButton> locationButtons = new List<LocationButton>();

    private void Awake()
    {
        
    }

    public override void Present(params object[] completion)
    {
        base.Present(completion);
        MenuUI.HideBackButton();
        LoadButtons();
        // The handler is added after the base Present, so TutorialCheck runs when the show
        // animation has completed.
        GetFinishAnimationCallback().onShowAnimationComplete += TutorialCheck;
    }

    private void TutorialCheck()
    {
        if (!TutorialManager.Instance.TutorialIsComplete)
        {
            if (!TutorialManager.Instance.levelTutorialIsComplete)
            {
                // The tutorial points at the first button, which after sorting is the lowest id.
                // Its callback clears the highlight and popup, then clicks the button itself.
                TutorialManager.Instance.currentCircle = 0;
                var locationButtonForHighlight = locationButtons[0].GetComponent<Button>();
                TutorialManager.Instance.ShowHighlighOnUI(locationButtonForHighlight.transform,
                    () => {
                        TutorialManager.Instance.HideHighlight();
                        TutorialManager.Instance.HidePopup();
                        locationButtonForHighlight.onClick.Invoke();
                    });
                TutorialManager.Instance.ShowPopup("tutorial_1", false);
                TutorialManager.Instance.ShowTutorialButton(locationButtonForHighlight);
            }
        }
    }

    private void LoadButtons()
    {
        var rt = grid.GetComponent<RectTransform>();
        // One row's height is the cell height plus the vertical spacing.
        rowSizeY = grid.cellSize.y + grid.spacing.y;
        float totalHeight = 0f;

        var locations = new List<LocationLibItem>(LocationLibrary.instance.items);
        // The comparer subtracts ids, so locations are sorted in ascending order.
        locations.Sort((a, b) => { return a.id - b.id; });

        for (int i = 0; i < locations.Count; i++)
        {
            // Two buttons share a row, so a row is added at each even index. For example, five
            // locations add rows at indices 0, 2 and 4.
            if (i % 2 == 0)
            {
                totalHeight += rowSizeY;
            }

            var go = MonoBehaviour.Instantiate(buttonObject, Vector3.zero, Quaternion.identity) as GameObject;
            var button = go.GetComponent<LocationButton>();
            go.transform.SetParent(grid.transform);
            go.transform.localScale = Vector3.one;
            button.SetLevelID(locations[i].id);
            locationButtons.Add(button);
        }

        // With an even count, the extra button starts a new row: four locations give two rows plus
        // one. With an odd count, it fits the last row's empty slot.
        if (locations.Count % 2 == 0)
        {
            totalHeight += rowSizeY;
        }

        //under construction
        var underConstructionGo = MonoBehaviour.Instantiate(buttonObject, Vector3.zero, Quaternion.identity) as GameObject;
        var underConstructionButton = underConstructionGo.GetComponent<LocationButton>();
        // Level id 0 with a lock image and a hidden count marks this placeholder; its callback
        // only shows an alert.
        underConstructionButton.SetLevelID(0);
        underConstructionButton.SetImage(Resources.Load<Sprite>("Previews/preview_lock"));
        underConstructionButton.SetName(LocaleManager.instance.GetItem("locationButtonUnderConstruction"));
        underConstructionButton.DisableCount(true);
        underConstructionButton.SetCallback(()=>
        {
            WindowsDelegate.instance.ShowAlert(LocaleManager.instance.GetItem("alertLocationUnderConstructionTitle"),
                LocaleManager.instance.GetItem("alertLocationUnderConstructionText"));
        });
        underConstructionGo.transform.SetParent(grid.transform);
        underConstructionGo.transform.localScale = Vector3.one;

        // Only the height changes; the grid keeps its width.
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, totalHeight);
    }

    public override void Show()
    {
        base.Show();
        MenuUI.HideBackButton();

        // Unlock and cache state are re-evaluated on every Show, not just when the buttons are
        // built.
        foreach (var item in locationButtons)
        {
            item.CheckUnlock();
            item.CheckCacheStatus();
        }
    }

    public void DestroyPanel()
    {
        DestroyIt();
    }
}
