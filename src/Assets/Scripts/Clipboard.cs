/*
 * Copies a string to the Android system clipboard by scheduling, on the Unity activity's UI
 * thread, a plain-text ClipData set as the primary clip.
 */
using UnityEngine;

public class Clipboard : MonoBehaviour
{
    public static void Push(string message) {
        AndroidJavaObject unityActivity = DeviceInfo.Android.GetUnityActivity();

        // The clipboard work is posted to the activity's UI thread, so Push returns before the
        // copy happens.
        unityActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
        {
            AndroidJavaObject clipboard = unityActivity.Call<AndroidJavaObject>("getSystemService", "clipboard");
            AndroidJavaClass clipData = new AndroidJavaClass("android.content.ClipData");
            // "text" is the clip's label; message becomes its only text item.
            AndroidJavaObject paste = clipData.CallStatic<AndroidJavaObject>("newPlainText", "text", message);
            clipboard.Call("setPrimaryClip", paste);
        }));
    }
}
