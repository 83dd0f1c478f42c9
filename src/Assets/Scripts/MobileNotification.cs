/*
 * Wraps a Java notification class, reached through AndroidJavaClass, in static calls that schedule
 * and cancel local notifications. Init must run first, because Create, Cancel and CancelAll all
 * call through the handle that Init stores.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class MobileNotification
{
    private static AndroidJavaClass notificationSDK;

    [DllImport ("__Internal")]
    private static extern void _Init();

    [DllImport ("__Internal")]
    private static extern void _Create(string message, int seconds);

    [DllImport ("__Internal")]
    private static extern void _CancelAll();

    public static void Init()
    {
        // Repeated Init calls keep the first handle.
        if (notificationSDK == null)
        {
            notificationSDK = new AndroidJavaClass("unity.pfplugins.com.notification.LocalDelegate");
        }
    }

    /// <summary>
    /// id lets Cancel remove this notification later; secondInterval is passed to LocalNotify
    /// unchanged.
    /// </summary>
    public static void Create(int id, string notifyBar, string title, string description, int secondInterval)
    {
        notificationSDK.CallStatic("LocalNotify", id, notifyBar, title, description, secondInterval);
    }

    public static void Cancel(int notificationID)
    {
        notificationSDK.CallStatic("Cancel", notificationID);
    }

    public static void CancelAll()
    {
        notificationSDK.CallStatic("CancelAll");
    }
}
