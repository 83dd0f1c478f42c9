/*
 * Tracks the one panel currently presented and creates panels from PanelsData prefabs under the
 * scene Canvas. Each Show method instantiates a prefab and calls Present, and Panel.Present calls
 * SetPanelRef back, so opening a panel dismisses the previous one and hides the presented window.
 * HandleEscape dismisses the current panel and, in the main menu scene, returns to the locations
 * panel. The static instance is set in Awake, so other scripts can use it only after that has run.
 */
using UnityEngine;

[RequireComponent(typeof(PanelsData))]
public class PanelsDelegate : MonoBehaviour 
{
    public int locationInfoID;

    private PanelPrefabs panelsData;

    public static PanelsDelegate instance
    {
        get;
        private set;
    }

    private Garmerel.UI.Panel presented;
    private Canvas canvas;

    private PanelsDelegate()
    {
    }

    void Awake()
    {
        instance = this;
        panelsData = GetComponent<PanelsData>().prefabs;
    }

    public void HandleEscape()
    {
        // Acts only on the frame Escape goes down, and never while the locations panel is
        // presented; with no panel presented the is test is false, so the check passes.
        if(Input.GetKeyDown(KeyCode.Escape) &&
            !(instance.GetPresentedPanel() is LocationsPanel))
        {

            if(presented != null)
            {
                presented.Dismiss();
                presented = null;
            }

            // ShowLocations creates a new locations panel whose Present registers it here, so
            // presented is already null and nothing is dismissed twice.
            if(SceneManager.instance.scene == Scenes.MainMenuScene)
            {
                MenuUI.instance.SwitchMenuToMain();
                ShowLocations();
            }
        }
    }

    public void SetPanelRef(Garmerel.UI.Panel panel)
    {
        // For example, opening quests while boosts is presented dismisses the boosts panel first.
        if(presented != null)
        {
            DismissPanel(presented);
        }

        presented = null;
        WindowsDelegate.instance.HidePresented();

        presented = panel;

        MenuUI.ShowBackButton();
    }

    public Garmerel.UI.Panel GetPresentedPanel()
    {
        return presented;
    }

    public void DismissPanel(Garmerel.UI.Panel panel)
    {
        panel.Dismiss();
    }

    public void ShowLocations()
    {
        GameObject go = InstantiateWindow(panelsData.locations);
        Garmerel.UI.Panel p = go.GetComponent<Garmerel.UI.Panel>();

        p.Present();
    }

    public void ShowBankCoins(System.Action OnDismiss = null, bool withBackBtnAndFade = false)
    {
        // Without a connection no panel is created; the back-button callback is cleared and a
        // localized alert is shown, with OnDismiss passed to it.
        if(InternetHelper.Available())
        {
            AudioManager.instance.PlaySound(AudioClips.BankButton);

            GameObject go = InstantiateWindow(panelsData.bankCoins);
            Garmerel.UI.Panel p = go.GetComponent<Garmerel.UI.Panel>();

            // Both arguments reach Present in this order, as its params array.
            p.Present(OnDismiss, withBackBtnAndFade);
        }
        else
        {
            MenuUI.instance.backBtnCallback = null;
            
            WindowsDelegate.instance.ShowAlert(LocaleManager.instance.GetItem("alertInternetErrorTitle"), 
                                              LocaleManager.instance.GetItem("alertInternetErrorText"),
                                              OnDismiss);
        }
    }

    public void ShowBankMoneys(System.Action OnDismiss = null, bool withBackBtnAndFade = false)
    {
        if(InternetHelper.Available())
        {
            AudioManager.instance.PlaySound(AudioClips.BankButton);

            GameObject go = InstantiateWindow(panelsData.bankMoneys);
            Garmerel.UI.Panel p = go.GetComponent<Garmerel.UI.Panel>();

            p.Present(OnDismiss, withBackBtnAndFade);
        }
        else
        {
            MenuUI.instance.backBtnCallback = null;

            WindowsDelegate.instance.ShowAlert(LocaleManager.instance.GetItem("alertInternetErrorTitle"), 
                                              LocaleManager.instance.GetItem("alertInternetErrorText"),
                                              OnDismiss);
        }
    }

    public void ShowBoosts()
    {
        GameObject go = InstantiateWindow(panelsData.boostsPanel);
        Garmerel.UI.Panel p = go.GetComponent<Garmerel.UI.Panel>();

        p.Present();
    }

    public void ShowSkins()
    {
        GameObject go = InstantiateWindow(panelsData.appearancesPanel);
        Garmerel.UI.Panel p = go.GetComponent<Garmerel.UI.Panel>();
        
        p.Present();
    }

    public void ShowBuffs(int fromLocationInfoID = 0)
    {
        // Set before instantiation, so the value is in place when the new panel's Awake and
        // Present run.
        locationInfoID = fromLocationInfoID;

        GameObject go = InstantiateWindow(panelsData.skillsPanel);
        Garmerel.UI.Panel p = go.GetComponent<Garmerel.UI.Panel>();

        p.Present();
    }

    public void ShowTopList()
    {
        GameObject go = InstantiateWindow(panelsData.topFriends);
        Garmerel.UI.Panel p = go.GetComponent<Garmerel.UI.Panel>();
        
        p.Present();
    }

    public void ShowQuests()
    {
        GameObject go = InstantiateWindow(panelsData.quests);
        Garmerel.UI.Panel p = go.GetComponent<Garmerel.UI.Panel>();
        
        p.Present();
    }

    public void ShowAuthPanel()
    {
        GameObject go = InstantiateWindow(panelsData.authPanel);
        Garmerel.UI.Panel p = go.GetComponent<Garmerel.UI.Panel>();
        
        p.Present();
    }

    GameObject InstantiateWindow(Transform prefab)
    {
        Transform item = Instantiate(prefab) as Transform;

        // The Canvas is looked up once and cached; Unity's null check also reports a destroyed
        // Canvas as null, so a new one is found after it is gone. GameObject.Find only returns an
        // active object named Canvas.
        if(canvas == null)
        {
            canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
        }

        item.transform.SetParent(canvas.transform);
        // SetParent keeps the world transform by default, so local position and scale are reset to
        // zero and one.
        item.transform.localPosition = Vector3.zero;
        item.transform.localScale = Vector3.one;

        return item.gameObject;
    }
}
