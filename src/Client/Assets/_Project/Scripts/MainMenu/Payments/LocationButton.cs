/*
 * Drives one location tile in the main menu. After a level id has been set, Start checks whether
 * the location is unlocked and stores the matching click action. It then checks whether the
 * location's asset bundle is cached. If it is not, a click starts downloading the level's objects
 * one request at a time, with each request chained from DownloadBundle. Meanwhile
 * CheckBundleStatus polls every two seconds and aborts if the same object stays at the head of the
 * queue past the timeout. When every object has loaded, the tile marks itself cached and runs the
 * stored callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using Garmerel;
using Garmerel.Utils;

public class LocationButton : MonoBehaviour {
   [SerializeField]
	private GameObject countObject;
	[SerializeField]
	private Text countToPass;
    [SerializeField]
    private Text levelName;
	[SerializeField]
	private Text description;
	[SerializeField]
	private Image image;
	[SerializeField]
	private Image tint;
	[SerializeField]
	private Image lockIcon;
	[SerializeField]
	private GameObject bundlePanel;
	[SerializeField]
	private Text bundleText;
	[SerializeField]
	private Sprite[] bunldeIcoStatus;

	private Button button;

	private int levelID;
	private Action callback;
	//cache bundle
	private string bundleUrl;
	private uint crc;
	private bool isCacheLoaded;
	/// <summary>
	/// Kept so the watchdog can stop the request that is currently in flight when it times out.
	/// </summary>
	private IEnumerator lastBundleRequest;
	private IEnumerator bundleStatusChecker;

	/// <summary>
	/// This limit is reached in 2-second polls, so 30 means fifteen polls in a row with the same
	/// head object.
	/// </summary>
	private float timeout = 30f;
	private string lastLoadingObj = string.Empty;
	private float passTime;

	private float percent;
	private float currentProgress;
	/// <summary>
	/// Names of the objects still to download; the head (index 0) is the one in flight.
	/// </summary>
	private List<string> objList = new List<string>();

	void Awake()
	{
		button = GetComponent<Button>();
	}

	void Start () {
		button.onClick.AddListener(LoadLevel);

		// A levelID of 0 means no id was set, so both checks are skipped and the tile keeps only
		// the LoadLevel listener.
		if (levelID != 0)
		{
			CheckUnlock();
			// This runs after CheckUnlock, so the callback is already stored when CheckCacheStatus
			// reroutes the click to PreloadLevel.
			CheckCacheStatus();
		}
	}

	public void CheckCacheStatus()
	{
		LocationLibItem lib = LocationLibrary.instance.GetItem(levelID);
		// Only locations below underConstructionLocation that have a bundle url take the bundle
		// path; the rest get a local preview sprite.
		if (!string.IsNullOrEmpty(lib.bundle.url) && levelID < Controls.instance.underConstructionLocation)
		{
			crc = Convert.ToUInt32(lib.bundle.crc);
			bundleUrl = string.Format("{0}{1}", Controls.instance.Url, lib.bundle.url);

			if (!DLCManager.isCached(bundleUrl, 0))
			{
				SetImage(Resources.Load<Sprite>("Previews/preview_download"));
				bundleText.text = LocaleManager.instance.GetItem("locationButtonDownload");

				bundlePanel.gameObject.SetActive(true);

				// The previous listeners are replaced, so the click downloads first; LoadLevel
				// still runs the stored callback once the download finishes.
				button.onClick.RemoveAllListeners();
				button.onClick.AddListener(PreloadLevel);

				DisableCount(true);

				return;
			}

			// For a cached bundle, the texture named preview_<id> is loaded and wrapped in a
			// sprite with a centred pivot.
			StartCoroutine(DLCManager.DownloadAssetBundle(bundleUrl, 0, crc, string.Format("preview_{0}", levelID), 
				(obj) => {
					Texture2D texture = obj as Texture2D;
					SetImage(Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)));
				}));

			bundlePanel.gameObject.SetActive(false);
			Debug.Log("Load level from cache");
		}else
		{
			if (levelID == 1)
				SetImage(Resources.Load<Sprite>("Previews/preview_1"));
			else
				SetImage(Resources.Load<Sprite>("Previews/preview_lock"));
		}
	}
	
	public void CheckUnlock()
	{
		int needPassCount = UserData.instance.locations.GetRecord(levelID);
		LocationLibItem lib = LocationLibrary.instance.GetItem(levelID);
		int currentPassCount = UserData.instance.locations.GetRecord(lib.unlockData.locationId);

		SetName(LocaleManager.instance.GetItem(lib.title));

		this.description.gameObject.SetActive(false);
		// Unlocked when below the limit and either explicitly unlocked or the required location's
		// record reaches unlockData.count; for example, count 3 with a record of 3 unlocks it.
		if ((levelID < Controls.instance.underConstructionLocation && (UserData.instance.locations.CheckUnlock(levelID) ||currentPassCount >= lib.unlockData.count)))
		{
			SetLocked(false);
			SetPassCount(needPassCount);
			SetCallback(() =>
			{
				WindowsDelegate.instance.ShowLocationInfo(levelID, new int[] {(int)BuffLibrary.Buffs.Coin, (int)BuffLibrary.Buffs.Gold_Horseshoe, (int)BuffLibrary.Buffs.Heart, (int)BuffLibrary.Buffs.Pepper});
			});
		}else
		{
			SetLocked(true);
			if (levelID < Controls.instance.underConstructionLocation)
			{
				SetCallback(() =>
				{
					WindowsDelegate.instance.ShowLocationLockInfo(levelID, image.sprite);
				});
			} else
			{
				description.gameObject.SetActive(true);
				SetCallback(() => {
					WindowsDelegate.instance.ShowAlert(LocaleManager.instance.GetItem("alertLocationUnderConstructionTitle"), LocaleManager.instance.GetItem("alertLocationUnderConstructionText"));
				});
			}
		}
	}

	private void PreloadLevel()
	{
		if (!isCacheLoaded)
		{
			bundleText.text = string.Format("{0}%", 0);

			var targets = Garmerel.Constants.CELL.FindKV(levelID);
			foreach(var entry in targets)
			{
				// Entries whose value ends in '_' are left out of the download queue.
				if (entry.Value[entry.Value.Length - 1] != '_')
					objList.Add(entry.Value);
			}

			// Each object adds an equal share; with 4 objects percent is 25, so the label reads
			// 25, 50, 75, 100.
			percent = 100f / objList.Count;

			Debug.Log("Start load from " + bundleUrl);
			button.interactable = false;

			lastLoadingObj = objList[0];
			bundleStatusChecker = CheckBundleStatus();
			lastBundleRequest = DLCManager.DownloadAssetBundle(bundleUrl, 0, crc, objList[0], DownloadBundle);
			StartCoroutine(bundleStatusChecker);
			StartCoroutine(lastBundleRequest);

			bundlePanel.GetComponent<Animator>().Play("BundleLoad");
		} else
		{
			LoadLevel();
		}
	}

	private void LoadLevel()
	{
		AudioManager.instance.PlaySound(AudioClips.OpenLocation);

		if (this.callback != null)
			this.callback();
	}

	public void SetCallback(Action callback)
	{
		this.callback = callback;
	}

	public void SetLevelID(int id)
	{
		this.levelID = id;
	}

	public void SetImage(Sprite sp)
	{
		this.image.sprite = sp;
	}

	public void SetName(string name)
	{
		this.levelName.text = name;
	}

	public void SetPassCount(int count)
	{
		this.countToPass.text = count.ToString();
	}

	public int GetPassCount()
	{
		return int.Parse(this.countToPass.text);
	}

	public string GetName()
	{
		return this.levelName.text;
	}

	public void DisableCount(bool needDisable)
	{
		this.countObject.SetActive(!needDisable);
	}

	public void SetLocked(bool needLock)
	{
		this.tint.gameObject.SetActive(needLock);
		this.lockIcon.gameObject.SetActive(needLock);
		DisableCount(needLock);
	}

	void DownloadBundle(UnityEngine.Object obj)
	{
		if (obj != null)
		{
			// On success the head is removed and the next request starts from this callback, so
			// objects download strictly one after another.
			objList.RemoveAt(0);
			currentProgress += percent;
			bundleText.text = string.Format("{0}%", ((int)(currentProgress)).ToString());

				if (objList.Count > 0)
				{
					Debug.Log("Load " + objList[0]);
					lastBundleRequest = DLCManager.DownloadAssetBundle(bundleUrl, 0, crc, objList[0], DownloadBundle);
					StartCoroutine(lastBundleRequest);
				}else
				{
					StopCoroutine(bundleStatusChecker);
					button.interactable = true;
					// Once this flag is set, later clicks go through PreloadLevel straight to
					// LoadLevel.
					isCacheLoaded = true;
					LoadLevel();
				}
		}else
		{
			// On a null result the head stays in the queue and the button is re-enabled so the
			// user can retry.
			button.interactable = true;
			WindowsDelegate.instance.ShowAlert(LocaleManager.instance.GetItem("alertLoadBundleErrorTitle"), LocaleManager.instance.GetItem("alertLoadBundleErrorText"));
			Debug.LogError("Downloaded obj is null. " + objList[0]);
		}
	}

	IEnumerator CheckBundleStatus()
	{
		while(true)
		{
			// The head is recorded before each wait; if it is unchanged afterwards, passTime grows
			// by 2, and any change resets it.
			lastLoadingObj = objList[0];
			yield return new WaitForSeconds(2f);
			if (lastLoadingObj == objList[0])
			{
				passTime += 2f;
				if (passTime >= timeout)
				{
					// A timeout stops only the current request and resets the progress and label
					// before alerting.
					StopCoroutine(lastBundleRequest);
					currentProgress = 0f;
					passTime = 0f;
					bundleText.text = string.Format("{0}%", 0);
					button.interactable = true;
					WindowsDelegate.instance.ShowAlert(LocaleManager.instance.GetItem("alertLoadBundleErrorTitle"), LocaleManager.instance.GetItem("alertLoadBundleErrorText"));
					yield break;
				}
			} else
			{
				passTime = 0f;
			}
		}
	}
}
