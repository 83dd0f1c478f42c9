/*
 * Share dialog for winning first place: Present stores the caller's callback, starts loading the
 * user's avatar, and wires the share button. Authorized and online, sharing posts the first-place
 * action through the current platform and closes once it reports back; otherwise a ShareCommand
 * handles the button. Every close passes the stored callback to Dismiss.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Garmerel.UI;
using Utilities;

public class FirstPlaceShareWindow : Window
{
	[SerializeField]
	private Button closeBtn;
	[SerializeField]
	private Button shareBtn;
	[SerializeField]
	private Image avatar;

	private Action closeCallback;

	private void Awake()
	{
		closeBtn.onClick.AddListener(() => {
			Close();
		});
	}

	public override void Present(params object[] completion)
	{
		base.Present(completion);

		// Assigned rather than appended, so each Present replaces whatever callback an earlier
		// Present stored.
		closeCallback = (Action)completion[0];

		StartCoroutine(LoadAvatar(UserData.instance.avatar, (Sprite sprite) => {
			avatar.sprite = sprite;
		}));

		if (SettingsManager.IsAuthorized && InternetHelper.Available())
		{
			shareBtn.onClick.AddListener(() => {
				PlatformActionLibItem shareAction = PlatformActionLibrary.instance.GetItem(PlatformActionLibrary.FIRST_PLACE);
				PlatformActionWallpost wallpost = shareAction.wallpost.GetRandomElement();

				if (SettingsManager.GetPlatform() == PlatformFacebook.name)
				{
					PlatformCurrent.WallPost(new string[]{
						"location",
						"me/barunner:won_first_place",
						LocaleManager.instance.GetItem(wallpost.title),
						Controls.instance.Url + LocaleManager.instance.GetItem(wallpost.picture),
						LocaleManager.instance.GetItem(wallpost.description),
						"https://play.google.com/store/apps/details?id=com.example.game"
					}, () => { Close();	});
				}
				else if (SettingsManager.GetPlatform() == PlatformVK.name)
				{
					PlatformCurrent.Invite((bool isOK) => { Close(); });
				}

				// The log entry is written as soon as the button is pressed, for any platform,
				// without waiting for the post or invite to finish.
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
	}

	private IEnumerator LoadAvatar(string avatar, Action<Sprite> callback)
	{
		// A null or empty avatar URL ends the coroutine without calling back, so the avatar sprite
		// stays as it was.
		if (string.IsNullOrEmpty(avatar))
		{
            yield break;
		}

		WWW www = new WWW(avatar);
		yield return www;

		// Pivot (0,0) puts the sprite origin at its bottom-left corner.
		Sprite sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));	

		if (callback != null)
		{
			callback(sprite);
		}
	}

	private void Close()
	{
		Dismiss(closeCallback);
	}
}
