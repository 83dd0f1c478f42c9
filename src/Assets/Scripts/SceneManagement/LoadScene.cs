/*
 * Drives the loading screen by running its startup steps one after another through a CallChain
 * built in Start. Each step sets a progress target and calls ChainComplete when its callback
 * fires, which starts the next step. Steps that need the network skip their work and advance at
 * once when InternetHelper reports no connection. Update moves the bar toward the current target.
 * Once the last step has set the target to 1 and the fill reaches it, Update completes the chain,
 * and the completion callback plays the "LoadScene" animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadScene : MonoBehaviour
{
    [SerializeField] private Image progress;
    [SerializeField] private Text  progressText;
    [SerializeField] private Animator loadingAnimator;
    [SerializeField] private Text loadingTitle;

    private CallChain callChain;

    private float progressValue;

    private void Awake()
    {
        progress.fillAmount = 0;
        progressValue = progress.fillAmount;
    }

    private void Start()
    {
        progressValue = 0.9f;

        // This runs when ChainComplete is called with no steps left. That call comes from Update,
        // not from any step.
        callChain = new CallChain(() =>
        {
            Debug.Log("Chain Complete");
            loadingAnimator.Play("LoadScene");
        });
        callChain.AddChain(CreateLibrary);
        callChain.AddChain(UpdateLibrary);
        callChain.AddChain(PlatformInit);
        callChain.AddChain(TryGetFriends);
        callChain.AddChain(UserSync);

        // CallFinalChain never calls ChainComplete itself, so the chain waits on it until Update
        // sees the bar full.
        callChain.AddChain(CallFinalChain);

        callChain.Start();
    }

    private void CreateLibrary()
    {
        Debug.Log("START LOAD: start library create");

        progressValue = 0.15f;

        LibraryManager.instance.CreateLibrary(() =>
            {
                Debug.Log("START LOAD: finish library create");
                loadingTitle.text = LocaleManager.instance.GetItem("loadingTitle");
                callChain.ChainComplete();
            }
        );
    }

    private void UpdateLibrary()
    {
        Debug.Log("START LOAD: start library update");

        progressValue = 0.45f;

        // When offline, the update is skipped and the chain moves on with the library built in the
        // previous step.
        if (!InternetHelper.Available())
        {
            Debug.Log("START LOAD: finish library update (internet not available)");
            callChain.ChainComplete();
            return;
        }

        // Every outcome calls ChainComplete exactly once, so a failed update never stalls loading.
        // The failures are an ERROR status, a missing "response" field, an "error" field, and an
        // exception while applying the library.
        var callback = new System.Action<Garmerel.Server.Request.ResponseStatus, Newtonsoft.Json.Linq.JToken>((status, response) =>
        {
            if (status == Garmerel.Server.Request.ResponseStatus.ERROR)
            {
                Debug.Log(response);
                callChain.ChainComplete();
            }
            else
            {
                if (response == null || response["response"] == null)
                {
                    Debug.Log("OnLibGet: response == null");
                    Debug.Log(response);
                    callChain.ChainComplete();
                    return;
                }
                
                response = response["response"];
                
                if (response["error"] != null)
                {
                    Debug.Log("OnLibGet: Error != null");
                    Debug.Log(response["error"]);
                    callChain.ChainComplete();
                    return;
                }

                try
                {
                    // Reads response.lib.lib as a string. A missing "lib" object makes the
                    // indexing throw, and the catch below handles it.
                    var lib = (string)response["lib"]["lib"];

                    LibraryManager.instance.UpdateLibrary(lib, () =>
                    {
                        // Both branches advance the chain; only non-debug builds log the finish
                        // message.
                        if (Debug.isDebugBuild)
                        {
                            callChain.ChainComplete();
                        }
                        else
                        {
                            Debug.Log("START LOAD: finish library update");
                            callChain.ChainComplete();
                        }
                    });
                }
                catch (System.Exception ex)
                {
                    Debug.Log("OnLibGet: library update error!");
                    Debug.Log("<color=red>(!)Error: </color>" + ex);
                    callChain.ChainComplete();
                }
            }
        });

        Garmerel.Server.RequestLib.Default(callback);
    }

    private void PlatformInit()
    {
        Debug.Log("START LOAD: start platform init");

        progressValue = 0.5f;

        if (!InternetHelper.Available())
        {
            Debug.Log("START LOAD: finish platform init (internet not available)");
            callChain.ChainComplete();
            return;
        }

        PlatformCurrent.Init(() =>
        {
            Debug.Log("START LOAD: finish platform init");
            callChain.ChainComplete();
        });
    }

    private void TryGetFriends()
    {
        Debug.Log("START LOAD: start get friends");

        progressValue = 0.55f;
        
        // There is no connectivity check here. The chain advances only when FriendsManager invokes
        // this callback.
        FriendsManager.GetFriends(() =>
        {
            callChain.ChainComplete();
        });
    }

    private void UserSync()
    {
        Debug.Log("START LOAD: start user sync");

        progressValue = 0.9f;

        // Offline, the user data is initialised, overlaid with the local save if one exists, and
        // saved again before the chain continues.
        if (!InternetHelper.Available())
        {
            UserData.instance.Init();
            if (UserData.HasLocalCopy())
            {
                UserData.instance.LoadFromSave();
            }
            UserData.instance.Save();
            Debug.Log("START LOAD: finish user sync (internet not available)");
            callChain.ChainComplete();
            return;
        }

        UserData.instance.Init();
        if (UserData.HasLocalCopy())
        {
            UserData.instance.LoadFromSave();
        }

        // Either the success or the error callback advances the chain, so a failed sync still lets
        // loading finish.
        PlatformCurrent.Sync((bool profileChange, string platform) =>
        {
            Debug.Log("START LOAD: finish user sync");
            callChain.ChainComplete();
        },
        (bool isSyncRequestError) =>
        {
            Debug.Log("START LOAD: finish user sync");
            callChain.ChainComplete();
        });
        
        // Runs right after Sync is started, before its callbacks fire, and only on the online
        // path.
        Main.instance.newSession = false;
    }

    private void CallFinalChain()
    {
        Debug.Log("CallFinalChain");

        PFLogManager.Instance.AddUser();

        AppsFlyerHelper.Init();

        progressValue = 1;

        // Adds one day without the rate window when today's day-of-year differs from lastEnterDay.
        // lastEnterDay is not updated here.
        if (System.DateTime.Now.DayOfYear != UserData.instance.lastEnterDay)
        {
            UserData.instance.daysWithoutRateWindow++;
        }
    }

    private void Update()
    {
        if (progress.fillAmount < progressValue)
        {
            // The fill only ever increases, by 0.015 per frame. Image clamps fillAmount to 1, so
            // from 0.99 the next step gives exactly 1 rather than 1.005. This lets the equality
            // check below succeed.
            progress.fillAmount += 0.015f;
            progressText.text   =  ((int) (progress.fillAmount * 100)) + "%";
        }
        else if (progressValue == 1 && progressValue == progress.fillAmount)
        {
            callChain.ChainComplete();
        }
    }
}
