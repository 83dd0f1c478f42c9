/*
 * Puts the Android activity into full-screen mode. EnableFullScreen fetches the Unity player's
 * current activity, its window and that window's decor view, and stores the view in a static
 * field. It then asks the activity to run Process on its UI thread, where the fixed visibility
 * flags are applied to that stored view.
 */
using UnityEngine;

public class AndroidUI : MonoBehaviour {
    private delegate void ProcessPtr();

    private const int SYSTEM_UI_FLAG_HIDE_NAVIGATION = 2;
    private const int SYSTEM_UI_FLAG_LAYOUT_STABLE = 256;
    private const int SYSTEM_UI_FLAG_LAYOUT_HIDE_NAVIGATION = 512;
    private const int SYSTEM_UI_FLAG_LAYOUT_FULLSCREEN = 1024;
    private const int SYSTEM_UI_FLAG_IMMERSIVE = 2048;
    private const int SYSTEM_UI_FLAG_IMMERSIVE_STICKY = 4096;
    private const int SYSTEM_UI_FLAG_FULLSCREEN = 4;
    private const int SYSTEM_UI_FLAG_LOW_PROFILE = 1;

    private static AndroidJavaObject viewInstance;

    private static void Process()
    {
        if (viewInstance != null)
        {
            viewInstance.Call("setSystemUiVisibility", 5894);                    
        }
        else
        {
            Debug.Log("Android view instance is null");
        }           
    }

    public static void EnableFullScreen()
    {
        // Below API level 19 nothing happens and viewInstance keeps its previous value.
        if (DeviceInfo.SDKVersion >= 19)
        {
            using (AndroidJavaClass unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                AndroidJavaObject unityActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");
                AndroidJavaObject unityWindow = unityActivity.Call<AndroidJavaObject>("getWindow");
                viewInstance = unityWindow.Call<AndroidJavaObject>("getDecorView");
                AndroidJavaRunnable processCallback = new AndroidJavaRunnable(Process);
                // The view change is posted to the activity's UI thread rather than made here,
                // because Android views may only be changed on the thread that owns them. Process
                // reads the view from viewInstance, which is set just above.
                unityActivity.Call("runOnUiThread", processCallback);
            }                
        }
    }   
}
