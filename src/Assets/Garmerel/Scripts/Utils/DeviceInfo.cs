using UnityEngine;

/// <summary>
/// Device info. CSTM.
/// </summary>
public class DeviceInfo : MonoBehaviour
{
    /// <summary>
    /// Available network types.
    /// </summary>
    public enum NETWORK_TYPE
    {
        GPRS    = 1,
        EDGE    = 2,
        UMTS    = 3,
        HSDPA   = 8,
        HSUPA   = 9,
        HSPA    = 10,
    };

    /// <summary>
    /// Helper class for Android.
    /// </summary>
    public class Android
    {
        /// <summary>
        /// Gets the android unity player.
        /// </summary>
        /// <returns>The android unity player.</returns>
        public static AndroidJavaClass GetUnityPlayer()
        {
            return new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        }

        /// <summary>
        /// Gets the unity context.
        /// </summary>
        /// <returns>The unity context.</returns>
        public static AndroidJavaObject GetUnityActivity()
        {
            return GetUnityPlayer().GetStatic<AndroidJavaObject>("currentActivity");
        }
    }

    private static AndroidJavaClass javaClass;

    void Awake()
    {
        Init();
    }

    /// <summary>
    /// Initialize the java class instance if not exists.
    /// </summary>
    public static void Init()
    {
        if (javaClass != null)
        {
            return;
        }

        javaClass = new AndroidJavaClass("com.GarmeRel.deviceinfo.Main");
    }
    
    /// <summary>
    /// Gets the used ram memory.
    /// </summary>
    public static string usedRamMemory
    {
        get { return javaClass.CallStatic<string>("UsedRamMemory"); }
    }
    
    /// <summary>
    /// Gets the Android SDK version.
    /// </summary>
    public static int SDKVersion
    {
        get { return javaClass.CallStatic<int>("APIVersion"); }
    }
    
    /// <summary>
    /// Gets the bundle version.
    /// </summary>
    public static string bundleVersion 
    {
        get 
        {
            return javaClass.CallStatic<string>("GetBundleVersion", DeviceInfo.Android.GetUnityActivity());
        }
        private set {}
    }
    
    /// <summary>
    /// Gets the system version.
    /// </summary>
    public static string systemVersion 
    {
        get { return ""; }
    }
    
    /// <summary>
    /// Gets the platform.
    /// </summary>
    public static string platform
    {
        get 
        {
            string platform = "";
            #if UNITY_IOS
                platform = "i";
            #elif UNITY_ANDROID
                platform = "and";
            #endif

            return platform;
        }
    }
    
    /// <summary>
    /// Gets the type of the connected network.
    /// </summary>
    public static int NetworkType
    {
        get { return javaClass.CallStatic<int>("NetworkType", DeviceInfo.Android.GetUnityActivity()); }
    }
    
    /// <summary>
    /// Gets a value indicating whether this device is connected to WiFi network.
    /// </summary>
    /// <value><c>true</c> if this instance is connected to wi fi; otherwise, <c>false</c>.</value>
    public static bool isWiFiConnected
    {
        get { return javaClass.CallStatic<bool>("isWifiConnected", DeviceInfo.Android.GetUnityActivity()); }
    }
}
