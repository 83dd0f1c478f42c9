/*
 * Keeps one ad controller alive, starts the Unity Ads SDK, and shows ads when the internet is
 * available. It calls a callback only when the viewer watches an ad to the end. If an ad shown
 * without a zone fails, the controller tries once more with "defaultZone". With no connection it
 * shows a localized alert and no ad.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityAdsController : MonoBehaviour
{
    private static UnityAdsController instance;
    public static UnityAdsController Instance
    {
        get
        {
            return instance;
        }
    }

    private void Start()
    {
        // The first controller to run Start becomes the instance; any later one destroys its own
        // GameObject.
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        if (!Advertisement.isInitialized)
        {
            Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", false);
        }
    }

    public void ShowAdvertisement(Action successCallback, string zone = null)
    {
        if (InternetHelper.Available())
        {
            StartCoroutine(ShowingAdvertisement(successCallback, zone));
        }
        else
        {
            WindowsDelegate.instance.ShowAlert(LocaleManager.instance.GetItem("alertInternetErrorTitle"), LocaleManager.instance.GetItem("alertInternetErrorText"));
        }
    }

    IEnumerator ShowingAdvertisement(Action successCallback, string zone = null)
    {
        // Checks once per frame until the SDK finishes initializing, so a call made early still
        // shows its ad.
        while (!Advertisement.isInitialized)
        {
            yield return null;
        }

        var options = new ShowOptions();

        if (string.IsNullOrEmpty(zone))
        {
            // Only the no-zone path retries on failure, and the retry passes a zone, so there is
            // at most one retry. Skipped results call nothing.
            options.resultCallback = (result) =>
            {
                if (successCallback != null && result == ShowResult.Finished)
                {
                    successCallback();
                }
                else if (result == ShowResult.Failed)
                {
                    // The retry goes back through ShowAdvertisement, so it checks the internet
                    // connection again.
                    ShowAdvertisement(successCallback, "defaultZone");
                }
            };
        }
        else
        {
            options.resultCallback = (result) =>
            {
                if (successCallback != null && result == ShowResult.Finished)
                {
                    successCallback();
                }
            };
        }

        if (string.IsNullOrEmpty(zone))
        {
            Advertisement.Show(null, options);
        }
        else
        {
            Advertisement.Show(zone, options);
        }
    }
}
