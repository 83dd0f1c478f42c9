/*
 * Checks connectivity synchronously by requesting a fixed status address and counting the network
 * as available only when the reply's status is 200 to 298 and its first characters contain "OK".
 * Each failing path logs the same message and returns false.
 */
using UnityEngine;
using System.Net;
using System.Runtime.InteropServices;


public class InternetHelper : MonoBehaviour
{
    [DllImport ("__Internal", EntryPoint="_Available")]
    static extern bool _Available(string url);

    static readonly string url = "http://status.example/ping.php";
    public static bool Available()
    {
        // When DeviceInfo reports network type 1 and no WiFi, it returns false without sending any
        // request.
        if (DeviceInfo.NetworkType == 1 && DeviceInfo.isWiFiConnected == false)
        {
            Debug.Log("Internet not available!");
            return false;
        }

        string answer = string.Empty;
        var request = (HttpWebRequest)WebRequest.Create(url);
        // The timeout is in milliseconds, so the calling thread can block for up to five seconds
        // in GetResponse.
        request.Timeout = 5000;
        try
        {
            using (var response = (HttpWebResponse)request.GetResponse())
            {
                bool isSuccess = ((int)response.StatusCode < 299) && ((int)response.StatusCode >= 200);
                if (isSuccess)
                {
                    using (System.IO.StreamReader reader = new System.IO.StreamReader(response.GetResponseStream()))
                    {
                        char[] buffer = new char[80];
                        // A single Read may return fewer than 80 characters; unused slots stay as
                        // null characters and are appended too, which does not affect the Contains
                        // test.
                        reader.Read(buffer, 0, buffer.Length);
                        foreach (var el in buffer)
                        {
                            answer += el;
                        }
                        if (answer.Contains("OK"))
                        {
                            return true;
                        }
                        else
                        {
                            Debug.Log("Internet not available!");
                            return false;
                        }
                    }
                }
                else
                {
                    Debug.Log("Internet not available!");
                    return false;
                }
            }
        }
        catch
        {
            Debug.Log("Internet not available!");
            return false;
        }
    }
}
