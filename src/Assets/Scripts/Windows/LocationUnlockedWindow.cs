/*
 * Announces the location that the just-finished level unlocks, reports it to analytics and
 * achievements, and offers sharing before closing. InitNextLevel must run first, since LoadPreview
 * and the reporting calls read nextLevelId. Closing goes through Close, which dismisses the window
 * and then runs the rate-app check.
 */
using UnityEngine;
using UnityEngine.UI;

using Utilities;

using Garmerel.UI;
using Garmerel.Utils;

public class LocationUnlockedWindow : Window
{
	[SerializeField] private Button closeBtn;
	[SerializeField] private Button shareBtn;
	[SerializeField] private Image preview;
	[SerializeField] private Text locationTitle;
	
	/// <summary>
	/// Location whose unlock data names LevelController.id; keeps its previous value (0 on first
	/// use) if none does.
	/// </summary>
	private int nextLevelId;
	
	private void Awake()
	{
		closeBtn.onClick.AddListener( () => 
		{
			Close();
		});
	}
	
	public override void Present (params object[] completion)
	{
		base.Present(completion);
		
		InitNextLevel();
		LoadPreview();
		
		AppsFlyerHelper.SendLevelAchieved(nextLevelId.ToString());
        AchievementsManager.instance.WriteAchievemetProgress("Locations", "none", "none", nextLevelId.ToString(), 1);
		
		// Authorised players with a connection share through their platform; anyone else gets the
		// generic ShareCommand bound to the share button.
		if (SettingsManager.IsAuthorized && InternetHelper.Available())
		{
			shareBtn.onClick.AddListener(() => 
			{
				PlatformActionLibItem shareAction = PlatformActionLibrary.instance.GetItem(PlatformActionLibrary.OPEN_LOCATION);
				PlatformActionWallpost wallpost = shareAction.wallpost.GetRandomElement();
				
				PFLogManager.Instance.AddPlatformAction(PFLogManager.PLATFORM_ACTION_OBJECT_TYPE.POST, shareAction.id, SettingsManager.GetId(), string.Empty, 0, 0, 0);

				// Platforms other than Facebook and VK log the action but post nothing and leave
				// the window open.
				if (SettingsManager.GetPlatform() == PlatformFacebook.name)
				{
					PlatformCurrent.WallPost(new string[]
					                         {
						"location",
						"me/barunner:open", 
						LocaleManager.instance.GetItem(wallpost.title),
						Controls.instance.Url + LocaleManager.instance.GetItem(wallpost.picture),
						LocaleManager.instance.GetItem(wallpost.description),
						"https://play.google.com/store/apps/details?id=YOUR_APP_PACKAGE_ID"
					}, () =>
					{
						Close();
					});
				}
				else if (SettingsManager.GetPlatform() == PlatformVK.name)
				{
					PlatformCurrent.Invite( isOK =>
					{
						Close();
					});
				}
			});
		}
		else 
		{
			var shareCallback = new System.Action(() => {
				Close();
			});
			
			ExecuteCommand(new ShareCommand(), shareBtn, shareCallback);
		}
	}
	
	private void InitNextLevel()
	{
		// Takes the first location in library order that names the current level as its
		// prerequisite, skipping the current level itself.
		foreach (var item in LocationLibrary.instance.items)
		{
			if (item.id != LevelController.id && item.unlockData.locationId == LevelController.id)
			{
				nextLevelId = item.id;
				break;
			}
		}
	}
	
	/// <summary>
	/// Shows the rate prompt when enabled, not yet rated and more than rateAppTimeout has passed.
	/// The first call only stamps the time, giving a difference of 0. With a timeout of 100, a last
	/// showing at 1000 and now 1150, 150 &gt; 100, so it shows and restamps.
	/// </summary>
	private void TryShowRateApp()
	{
		Debug.Log("TryShowRateApp");
		
		if (UserData.instance.lastShowRateApp == 0)
			UserData.instance.lastShowRateApp = Helpers.GetTimestamp();
		
		int sinceLastShow = Helpers.GetTimestamp() - UserData.instance.lastShowRateApp;
		
		if (Controls.instance.needShowRate && !UserData.instance.isRated && sinceLastShow > Controls.instance.rateAppTimeout)
		{
			UserData.instance.lastShowRateApp = Helpers.GetTimestamp();
			
			WindowsDelegate.instance.ShowRate(() => 
			{
				UserData.instance.Save();
			});
		}
	}
	
	private void LoadPreview()
	{
		LocationLibItem lib = LocationLibrary.instance.GetItem(nextLevelId);

		locationTitle.text = LocaleManager.instance.GetItem(lib.title);

		string url = string.Format("{0}{1}", Controls.instance.Url, lib.bundle.url);

		if(DLCManager.isCached(url, 0))
			StartCoroutine(DLCManager.DownloadAssetBundle(url, 0, System.Convert.ToUInt32(lib.bundle.crc), "preview_" + lib.id, (Object obj) => 
			{
				Texture2D texture = obj as Texture2D;
				
				preview.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
			}));
		else
			preview.sprite = Resources.Load<Sprite>("Previews/preview_download");
	}
	
	/// <summary>
	/// TryShowRateApp runs as the dismissal's callback.
	/// </summary>
	private void Close()
	{
		Dismiss(TryShowRateApp);
	}
}
