/*
 * Lets the user sign in through one of the social platforms wired to its buttons and passes the
 * outcome back to whoever presented the window. Present must first receive the success and failure
 * callbacks. Each Facebook or VK attempt checks connectivity, shows loading, saves user data and
 * then starts the platform sign-in. The platform replies through OnSignInSuccess or OnSignInFail,
 * which forward to those callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Garmerel.UI;

public class AuthorizeWindow : Window
{
	[SerializeField]
	private Text title;
	[SerializeField]
	private Text text;
	[SerializeField]
	private Button closeBtn;
	[SerializeField]
	private Button fbBtn;
	[SerializeField]
	private Button vkBtn;
	[SerializeField]
	private Button okBtn;

	private Action<bool, string> successCallback;
	private Action<bool> failCallback;

	protected override void Initialize()
	{
		base.Initialize();

		closeBtn.onClick.AddListener(() => 
		{
			Dismiss();
		});

		fbBtn.onClick.AddListener(() => 
		{
			FBAuthorize();
		});

		vkBtn.onClick.AddListener(() => 
		{
			VKAuthorize();
		});

		okBtn.onClick.AddListener(() => 
		{
			OKAuthorize();
		});
	}

	public override void Present(params object[] completion)
	{
		base.Present(completion);

		// completion[0] must be an Action<bool, string> or null, and completion[1] an Action<bool>
		// or null; any other type throws InvalidCastException, and fewer than two arguments throws
		// IndexOutOfRangeException.
		successCallback = (Action<bool, string>)completion[0];
		failCallback = (Action<bool>)completion[1];
	}

	private void FBAuthorize()
	{
		// Without connectivity, no loading indicator is shown and only the localized alert
		// appears.
		if (InternetHelper.Available())
		{
			SceneManager.instance.ShowLoading();
			UserData.instance.Save();

			PlatformFacebook.instance.SignIn(OnSignInSuccess, OnSignInFail);
		}
		else
		{
			WindowsDelegate.instance.ShowAlert(LocaleManager.instance.GetItem("alertInternetErrorTitle"), LocaleManager.instance.GetItem("alertInternetErrorText"), null);
		}
	}

	private void VKAuthorize()
	{
		if (InternetHelper.Available())
		{
			SceneManager.instance.ShowLoading();
			UserData.instance.Save();

			PlatformVK.instance.SignIn(OnSignInSuccess, OnSignInFail);
		}
		else
		{
			WindowsDelegate.instance.ShowAlert(LocaleManager.instance.GetItem("alertInternetErrorTitle"), LocaleManager.instance.GetItem("alertInternetErrorText"), null);
		}
	}

	private void OKAuthorize()
	{
	}

	/// <summary>
	/// Passes the platform's flags on unchanged; the null check allows Present to have received no
	/// success handler.
	/// </summary>
	private void OnSignInSuccess(bool profileChange, string platform)
	{
		Debug.Log(platform + " success");

		if (successCallback != null)
		{
			successCallback(profileChange, platform);
		}
	}

	private void OnSignInFail(bool isSyncRequestError)
	{
		// The flag is used here only for logging; the caller gets the same value to tell a server
		// failure from a platform failure.
		if (isSyncRequestError)
		{
			Debug.Log("server error");
		}
		else
		{
			Debug.Log("platform error");
		}
		
		if (failCallback != null)
		{
			failCallback(isSyncRequestError);
		}
	}
}
