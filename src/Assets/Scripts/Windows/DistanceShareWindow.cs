/*
 * Share dialog for the distance run: Present builds the description from the passed distance and
 * location title, swaps in bundle art for the location when cached, and wires the share button.
 * Authorized and online, sharing goes through the current platform and afterwards appends
 * TryShowRateApp to the close callback; otherwise a ShareCommand takes the button. Close hands the
 * combined delegate to Dismiss.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Garmerel.UI;
using Garmerel.Utils;
using Utilities;

public class DistanceShareWindow : Window
{
	[SerializeField]
	private Button closeBtn;
	[SerializeField]
	private Button shareBtn;
	[SerializeField]
	private Image locationImage;
	[SerializeField]
	private Text description;
    

    /// <summary>
    /// Multicast delegate built up by Present (the caller's callback from completion[0]) and by the
    /// share completions (TryShowRateApp), combined in the order appended.
    /// </summary>
    private Action closeCallback;

	private void Awake()
	{
		closeBtn.onClick.AddListener(() => {
			Close();
		});
	}

	/// <summary>
	/// The first call only records the current time, so sinceLastShow is 0 and the prompt waits a
	/// full rateAppTimeout; e.g. timeout 3600, stamp 1000, now 5000 gives 4000 &gt; 3600, so it
	/// shows and resets the stamp.
	/// </summary>
	private void TryShowRateApp()
	{
		Debug.Log("TryShowRateApp");

		if (UserData.instance.lastShowRateApp == 0)
		{
			UserData.instance.lastShowRateApp = Helpers.GetTimestamp();
		}

		int sinceLastShow = Helpers.GetTimestamp() - UserData.instance.lastShowRateApp;
		
        if (Controls.instance.needShowRate && !UserData.instance.isRated && (sinceLastShow > Controls.instance.rateAppTimeout))
        {
			UserData.instance.lastShowRateApp = Helpers.GetTimestamp();

			WindowsDelegate.instance.ShowRate(() => {
				UserData.instance.Save();
			});
        }
	}

	public override void Present(params object[] completion)
	{
		base.Present(completion);

		if (SettingsManager.IsAuthorized && InternetHelper.Available())
		{
			shareBtn.onClick.AddListener(() => {
				PlatformActionLibItem shareAction = PlatformActionLibrary.instance.GetItem(PlatformActionLibrary.SHARE);
				PlatformActionWallpost wallpost = shareAction.wallpost.GetRandomElement();

				if (SettingsManager.GetPlatform() == PlatformFacebook.name)
				{
					PlatformCurrent.WallPost(new string[]{
						"location",
						"me/barunner:ran",
						LocaleManager.instance.GetItem(wallpost.title),
						Controls.instance.Url + LocaleManager.instance.GetItem(wallpost.picture),
						LocaleManager.instance.GetItem(wallpost.description),
						"https://play.google.com/store/apps/details?id=com.example.game"
					}, () => { 
						
						// The share click happens after Present has stored the caller's callback,
						// so TryShowRateApp is appended behind it; the else branch covers a null
						// delegate, since += on null would also work but keeps the shape explicit.
						if (closeCallback != null)
						{
							closeCallback += TryShowRateApp;
						}
						else
						{
							closeCallback = TryShowRateApp;
						}

						Close();	
					});
				}
				else if (SettingsManager.GetPlatform() == PlatformVK.name)
				{
					PlatformCurrent.Invite((bool isOK) => {
						
						if (closeCallback != null)
						{
							closeCallback += TryShowRateApp;
						}
						else
						{
							closeCallback = TryShowRateApp;
						}

						Close();	
					});
				}

				PFLogManager.Instance.AddPlatformAction(PFLogManager.PLATFORM_ACTION_OBJECT_TYPE.POST, shareAction.id, SettingsManager.GetId(), string.Empty, LevelController.id, UserData.instance.locations.lastTemplate, UserData.instance.locations.lastLine);
			});
		}
		else
		{		
			ExecuteCommand(new ShareCommand(), new object[]
			{
				shareBtn,
				(Action)(() =>
				{					
					Close();
				})
			});
		}

        if (closeCallback != null)
        {
            closeCallback += (Action)completion[0];
        }
        else
        {
            closeCallback = (Action)completion[0];
        }

		// Ids above 1 take their picture from the location's asset bundle, and only when isCached
		// reports it present; the loaded object is read as a texture and centred as a sprite.
		if (LevelController.id > 1)
		{
			LocationLibItem locationLib = LocationLibrary.instance.GetItem(LevelController.id);
			string fileUrl = string.Format("{0}{1}", Controls.instance.Url, locationLib.bundle.url);

			if (DLCManager.isCached(fileUrl, 0))
			{
				StartCoroutine(DLCManager.DownloadAssetBundle(fileUrl, 0, Convert.ToUInt32(locationLib.bundle.crc), "art_distance_" + LevelController.id, (UnityEngine.Object obj) => {
					Texture2D texture = obj as Texture2D;
					locationImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
				}));
			}
		}

		// {M} becomes the passed distance cast to int, e.g. 1234.7 gives "1234"; {L} becomes the
		// localized title of the current location.
		string desc = LocaleManager.instance.GetItem("share-distance-desc").Replace("{M}", ((int)Player.Contollers.character.passDistance).ToString());
		string titleKey = LocationLibrary.instance.GetItem(LevelController.id).title;
		desc = desc.Replace("{L}", LocaleManager.instance.GetItem(titleKey));
		
		description.text = desc;
	}
	
	private void Close()
	{
		Dismiss(closeCallback);
	}
}
