using Garmerel.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Window delegate  manages all windows in game.
/// </summary>
[RequireComponent(typeof(WindowsData))]
public class WindowsDelegate : MonoBehaviour
{
    /// <summary>
    /// Window delegate instance.
    /// </summary>
    public static WindowsDelegate instance { get; private set; }

    /// <summary>
    /// Prefab table taken from the WindowsData component on this object; every Show method reads
    /// its prefab from here.
    /// </summary>
    private WindowPrefabs windowsData;
    private Canvas canvas;

    /// <summary>
    /// Stack of open windows: the last element is the one on top. Serialized so it shows in the
    /// Inspector.
    /// </summary>
    [SerializeField]
    private List<Window> presentedWindows = new List<Window>();

    /// <summary>
    /// Blocks creation with new; Unity creates this component, and Awake sets the static instance.
    /// </summary>
    private WindowsDelegate()
    {
    }

    /// <summary>
    /// Initialize window delegate instance.
    /// </summary>
    private void Awake()
    {
        // Whichever WindowsDelegate wakes last becomes the shared instance.
        instance = this;
        // RequireComponent guarantees WindowsData exists on this GameObject.
        windowsData = GetComponent<WindowsData>().prefabs;
    }

    /// <summary>
    /// Handles the window that was created last.
    /// </summary>
    public void HandleEscape()
    {
        // Escape acts only on the top window, and only on the frame the key goes down.
        if (Input.GetKeyDown(KeyCode.Escape) && HasOpenedWindows())
        {
            // A confirm window ignores Escape, so it has to be answered. A destroyed top entry
            // compares equal to null under Unity's operator and is left alone.
            if (presentedWindows[presentedWindows.Count - 1] is ConfirmWindow || presentedWindows[presentedWindows.Count - 1] == null)
                return;

            // Pause panel: resume the game and reset the settings button, then fall through to the
            // shared dismissal below.
            if (presentedWindows[presentedWindows.Count - 1] is PausePanel)
            {
                Player.Contollers.level.ResumeGame(true, true);
                Player.Contollers.ui.SetSettingsBtnState(false);
            }
            else if (presentedWindows[presentedWindows.Count - 1] is SaveWindow)
            {
                // Save window hands off to the result window instead of simply closing.
                presentedWindows[presentedWindows.Count - 1].Dismiss();
                ShowResult();
                return;
            }
            else if (presentedWindows[presentedWindows.Count - 1] is ResultWindow)
            {
                // Leaving the result window returns to the main menu scene.
                presentedWindows[presentedWindows.Count - 1].Dismiss();
                SceneManager.instance.LoadScene(Scenes.MainMenuScene);
                return;
            }

            presentedWindows[presentedWindows.Count - 1].Dismiss();
        }
    }

    /// <summary>
    /// Determines whether this instance has opened windows.
    /// </summary>
    /// <returns><c>true</c> if this instance has opened windows; otherwise, <c>false</c>.</returns>
    public bool HasOpenedWindows()
    {
        if (presentedWindows.Count > 0)
            return true;
        return false;
    }

    /// <summary>
    /// Presents the window
    /// </summary>
    /// <param name="window">Window.</param>
    public void AddWindowRef(Window window)
    {
        // The new window records the one it covers as its superView and hides it, so
        // RemoveWindowRef can show it again.
        if (presentedWindows.Count >= 1)
        {
            if (presentedWindows[presentedWindows.Count - 1] != null)
            {
                window.superView = presentedWindows[presentedWindows.Count - 1];
                presentedWindows[presentedWindows.Count - 1].Hide();
            }
            else
                presentedWindows.RemoveAt(presentedWindows.Count - 1);
        }
        presentedWindows.Add(window);
        MenuUI.HideBackButton();
    }

    public void RemoveWindowRef(Window window)
    {
        // Brings back the covered window before this one leaves the list.
        if (window.superView != null)
            window.superView.Show();
        // List.Remove drops only the first match and does nothing if the window is not listed.
        presentedWindows.Remove(window);
    }

    /// <summary>
    /// Get Presented windows count
    /// </summary>
    /// <returns></returns>
    public int GetPresentedCount()
    {
        return presentedWindows.Count;
    }

    /// <summary>
    /// Dismisses window panels.
    /// </summary>
    public void DismissAll()
    {
        // The count is read once, before any dismissal. Each pass dismisses whatever sits at index
        // 0 at that moment, so if a window leaves the list on dismissal, the next one moves to the
        // front.
        for (int i = presentedWindows.Count; i > 0; i--)
            presentedWindows[0].Dismiss();
    }

    /// <summary>
    /// Dismisses last presented window.
    /// </summary>
    public void DismissPresented()
    {
        // Unity's null check also skips a top entry whose object is already destroyed.
        if (GetPresentedWindow() != null)
            GetPresentedWindow().Dismiss();
    }

    /// <summary>
    /// Hides last presented window.
    /// </summary>
    public void HidePresented()
    {
        if (GetPresentedWindow() != null)
            GetPresentedWindow().Hide();
    }

    /// <summary>
    /// Gets the currently presented window.
    /// </summary>
    /// <returns>The presented window.</returns>
    public Window GetPresentedWindow()
    {
        // Null when no window is open. The top entry may also be a destroyed object.
        if (presentedWindows.Count > 0)
            return presentedWindows[presentedWindows.Count - 1];
        return null;
    }

    /// <summary>
    /// Shows the settings window.
    /// </summary>
    public void ShowSettings()
    {
        var window = InstantiateWindow(windowsData.settings);

        // Null means this window is already on top, so nothing new is opened.
        if (window == null)
            return;

        Window settings = window.GetComponent<Window>();
        settings.Present();
    }

    /// <summary>
    /// Shows an alert window.
    /// </summary>
    /// <param name="title">Title.</param>
    /// <param name="description">Description.</param>
    /// <param name="callback">Callback.</param>
    public void ShowAlert(string title, string description, Action callback = null)
    {
        var window = InstantiateWindow(windowsData.alert);

        if (window == null)
            return;
       
        Window alert = window.GetComponent<Window>();
        alert.Present(title, description, callback);
    }
	
	/// <summary>
	/// Shows a confirm window.
	/// </summary>
	/// <param name="title">Title.</param>
	/// <param name="description">Description.</param>
	/// <param name="callback">Callback.</param>
	public void ShowConfirm(string title, string description, Action<bool> callback = null)
	{
        var window = InstantiateWindow(windowsData.confirm);
        
        if (window == null)
            return;
        
        Window confirm = window.GetComponent<Window>();
		confirm.Present(title, description, callback);
	}
    /// <summary>
    /// Shows a confirm window with two buttons.
    /// </summary>
    /// <param name="title">Title.</param>
    /// <param name="description">Description.</param>
    /// <param name="callback">Callback.</param>
    public void ShowConfirmTextBtn(string title, string description, Action<bool> callback = null, string cancelText = "Cancel", string confirmText = "Confirm")
    {
        var window = InstantiateWindow(windowsData.confirmTextBtn);

        if (window == null)
            return;
        
        Window confirm = window.GetComponent<Window>();
        confirm.Present(title, description, callback, cancelText, confirmText);
    }
	
	/// <summary>
	/// Shows a game update window.
	/// </summary>
	/// <param name="title">Title.</param>
	/// <param name="description">Description.</param>
	/// <param name="updateBtnText">Button text.</param>
	public void ShowUpdateGame(string title, string description, string updateBtnText = "Update")
	{
        var window = InstantiateWindow(windowsData.update);
        
        if (window == null)
            return;
        
        Window update = window.GetComponent<Window>();
		update.Present(title, description, updateBtnText);
	}
	
	/// <summary>
	/// Shows a rate window.
	/// </summary>
	/// <param name="callback">Callback on OK button.</param>
	public void ShowRate(Action callback = null)
	{
        var window = InstantiateWindow(windowsData.rate);
        
        if (window == null)
            return;
        
        Window rate = window.GetComponent<Window>();
        rate.Present(callback);
    }
	
	/// <summary>
	/// Shows a level info window.
	/// </summary>
	/// <param name="levelID">Level to load on play button press.</param>
	/// <param name="buffsID">Buff IDs that must be selected by default.</param>
	public void ShowLocationInfo(int levelID, int[] buffsID)
	{
        var window = InstantiateWindow(windowsData.locationInfo);

        if (window == null)
            return;

        Window info = window.GetComponent<Window>();
        info.Present(levelID, buffsID);
    }
	
	
	/// <summary>
	/// Shows a level lock info window.
	/// </summary>
	/// <param name="locationID">Location to navigate to.</param>
	public void ShowLocationLockInfo(int locationID, Sprite sprite)
	{
        var window = InstantiateWindow(windowsData.locationLockInfo);
        
        if (window == null)
            return;
        
        Window info = window.GetComponent<Window>();
        info.Present(locationID, sprite);
    }
	
	
	/// <summary>
	/// Shows a result window.
	/// </summary>
	public void ShowResult()
	{
        var window = InstantiateWindow(windowsData.result);
        
        if (window == null)
            return;
        
        Window result = window.GetComponent<Window>();
        result.Present();
    }
	
	/// <summary>
	/// Shows a save window.
	/// </summary>
	public void ShowSave()
	{
        var window = InstantiateWindow(windowsData.savePanel);
        
        if (window == null)
            return;
        
        Window save = window.GetComponent<Window>();
        save.Present();
    }
    
    /// <summary>
    /// Shows the social window.
    /// </summary>
    public void ShowSocialWindow()
    {
        var window = InstantiateWindow(windowsData.socialWindow);
        
        if (window == null)
            return;
        
        Window social = window.GetComponent<Window>();
        social.Present();
    }

    /// <summary>
    /// Shows the pause window.
    /// </summary>
    public void ShowPause()
    {
        var window = InstantiateWindow(windowsData.pausePanel);
        
        if (window == null)
            return;
        
        Window pause = window.GetComponent<Window>();
        pause.Present();
    }

    /// <summary>
    /// Shows window to share the achievement on success.
    /// </summary>
    /// <param name="achievementID">Achievement identifier to share.</param>
    /// <param name="closeCallback">Callback on window closing.</param>
    public void ShowAchievementsShareWindow(int achievementID, Action closeCallback = null)
    {
        var window = InstantiateWindow(windowsData.achievementShareWindow);

        if (window == null)
            return;

        Window share = window.GetComponent<Window>();
        share.Present(closeCallback, achievementID);
    }

    /// <summary>
    /// Shows window to share the distance to friend on success.
    /// </summary>
    /// <param name="closeCallback">Callback on window closing.</param>
    public void ShowDistanceShareWindow(Action closeCallback = null)
    {
        var window = InstantiateWindow(windowsData.distanceShareWindow);

        if (window == null)
            return;

        Window share = window.GetComponent<Window>();
        share.Present(closeCallback);
    }

    /// <summary>
    /// Shows window to share the first place on success.
    /// </summary>
    /// <param name="closeCallback">Callback on window closing.</param>
    public void ShowFirstPlaceShareWindow(Action closeCallback = null)
    {
        var window = InstantiateWindow(windowsData.firstPlaceShareWindow);

        if (window == null)
            return;

        Window share = window.GetComponent<Window>();
        share.Present(closeCallback);
    }


    /// <summary>
    /// Shows quests window.
    /// </summary>
    public void ShowQuestWindow(Action callback = null)
    {
        var window = InstantiateWindow(windowsData.questsWindow);

        if (window == null)
            return;

        Window quests = window.GetComponent<Window>();
        quests.Present(callback);
    }

    /// <summary>
    /// Shows the guide window.
    /// </summary>
    public void ShowGuide()
    {
        var window = InstantiateWindow(windowsData.guide);
        
        if (window == null)
            return;
        
        Window guide = window.GetComponent<Window>();
        guide.Present();
    }

    /// <summary>
    /// Shows the news window.
    /// </summary>
    /// <param name="data">News data to represent.</param>
    /// <param name="callback">Callback on window open.</param>
    public void ShowNews(NewsData data, Action callback = null)
    {
        var window = InstantiateWindow(windowsData.news);

        if (window == null)
            return;
        
        Window news = window.GetComponent<Window>();
        news.Present(data, callback);
    }

    /// <summary>
    /// Shows the location unlocked window.
    /// </summary>
    public void ShowLocationUnlocked()
    {
        var window = InstantiateWindow(windowsData.locationUnlocked);
        
        if (window == null)
            return;
        
        Window unlocked = window.GetComponent<Window>();
        unlocked.Present();
    }
    
    /// <summary>
    /// Shows the Facebook authorization window.
    /// </summary>
    /// <param name="successCallback">Callback on authorization success.</param>
    /// <param name="failCallback">Callback on authorization failure.</param>
    public void ShowAuthorize(Action<bool, string> successCallback = null, Action<bool> failCallback = null)
    {
        var window = InstantiateWindow(windowsData.authorizeWindow);

        if (window == null)
            return;

        Window authorize = window.GetComponent<Window>();
        authorize.Present(successCallback, failCallback);
    }


    /// <summary>
    /// Instantiates the window with provided prefab to presentation canvas.
    /// </summary>
    /// <returns>Instance of window object.</returns>
    /// <param name="prefab">Window GameObject.</param>
    private GameObject InstantiateWindow(Transform prefab)
    {
        Window currentWindow = GetPresentedWindow();
        // Unity names instances "Prefab(Clone)", so Contains matches a copy of the same prefab.
        // Only the top window is checked, so the same prefab lower in the stack does not block.
        // Any prefab whose name is contained in the top window's name also matches.
        if (currentWindow != null && currentWindow.gameObject.name.Contains(prefab.name))
            return null;

        Transform windowTransform = Instantiate(prefab) as Transform;
       
        // The canvas is found by the object name "Canvas" once and then cached. GameObject.Find
        // sees only active objects; if none is found, GetComponent is called on null and throws.
        if(canvas == null)
            canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
        // SetParent keeps world position and scale by default, so both are reset to sit centred on
        // the canvas at natural size.
        windowTransform.transform.SetParent(canvas.transform);
        windowTransform.transform.localPosition = Vector3.zero;
        windowTransform.transform.localScale = Vector3.one;

        // Hides the current panel so the window is not drawn over it.
        Panel panel = PanelsDelegate.instance.GetPresentedPanel();
        if (panel != null)
            panel.Hide();

        return windowTransform.gameObject;
    }
}
