/*
 * Sends signed HTTP form requests to the game server and hands back parsed JSON. A caller fills a
 * Query and sets its method and platform. Request.AddRequiredFieids appends the common fields and
 * an MD5 signature over them. Server.SendRequest builds the URL, posts the form and runs
 * WWWCoroutine on Main.instance. The coroutine applies a timeout, parses the reply, follows up to
 * three redirects by re-posting the same form, and calls the callback with READY and the JSON or
 * with ERROR.
 */
using System;
using System.Net;
using System.Text;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;
using UnityEngine;


namespace Garmerel.Server
{
    /// <summary>
    /// Keeps each field in three forms that stay in step: a WWWForm to post, a dictionary the
    /// signature is built from, and a query string that appears here only in log lines.
    /// </summary>
    public class Query
    {
        private WWWForm form = new WWWForm();
        private Dictionary<string, string> dict = new Dictionary<string, string>();
        private string query = string.Empty;

        /// <summary>
        /// These two are not sent as fields; Server puts them in the URL path.
        /// </summary>
        public string method;
        public string platform;
    
        /// <summary>
        /// Cleans the value before storing it: null becomes empty, &amp; becomes %26, and spaces,
        /// \n and \r are dropped, so "a b&amp;c" is stored as "ab%26c". Adding a name twice makes
        /// Dictionary.Add throw after the form already took the field.
        /// </summary>
        public void Add(string name, string value)
        {
            if (value == null)
                value = string.Empty;

            value = value.Replace ("&", "%26");
            value = value.Replace (" ", string.Empty);
            value = value.Replace ("\n", string.Empty);
            value = value.Replace ("\r", string.Empty);

            form.AddField (name, value);
            dict.Add (name, value);
            query += name + "=" + value + "&";
        }
    
        public WWWForm GetForm()
        {
            return this.form;
        }
    
        public Dictionary<string, string> GetDict()
        {
            return this.dict;
        }
    
        /// <summary>
        /// Drops the trailing &amp; that Add leaves after each pair, giving "?a=1&amp;b=2". With no
        /// fields added, Remove gets index -1 and throws.
        /// </summary>
        public string GetString()
        {
            return "?" + query.Remove(query.Length - 1, 1);
        }
    }

    public class Request
    {   
        private static string SERVER_SIGNATURE = "YOUR_SERVER_SIGNATURE";
        
        /// <summary>
        /// Completed and Success are aliases of READY, so all three compare equal; ERROR is the
        /// only other value.
        /// </summary>
        public enum ResponseStatus
        {
            READY,
            ERROR,
            Completed = READY,
            Success = READY
        }
        
        /// <summary>
        /// Order matters: the signature covers the dictionary as it stands, so authvars must be
        /// added last. Fields added after it would not be signed, and authvars is hashed only
        /// through its own authvars={...} string. session is left out while it is 0, and libver is
        /// "try" only in debug builds.
        /// </summary>
        protected static void AddRequiredFieids(ref Query query)
        {
            query.Add("format", "json");
            if (UserData.instance.session != 0)
            {
                query.Add("session", UserData.instance.session.ToString());
            }
            query.Add("platform_id", SystemInfo.deviceUniqueIdentifier);
            Debug.Log("Platform id: " + SystemInfo.deviceUniqueIdentifier);
            query.Add ("v", "4");
            query.Add("time", Utilities.Helpers.GetTimestamp().ToString());

            string platform = "\"platformId\":\"" + SettingsManager.GetId() + "\"";
			string libver = "\"libver\":" + (Debug.isDebugBuild ? "\"try\"" : "\"\"");
            string appsig = "\"appsig\":\"" + GetSignature("authvars={" + platform + "," + libver + "}", query.GetDict()) + "\"";
            query.Add("authvars", "{" + platform + "," + libver + "," + appsig + "}");
        }

        /// <summary>
        /// Turns each entry into "name=value" and adds the authvars string as one more entry. It
        /// sorts the entries ordinally, follows each with &amp;, appends SERVER_SIGNATURE and
        /// returns the MD5 of the UTF-8 bytes as 32 lowercase hex digits. For example, format, v
        /// and authvars sort as "authvars=...&amp;format=json&amp;v=4&amp;" followed by the
        /// constant.
        /// </summary>
        private static string GetSignature(string authvars, Dictionary<string, string> queryDict)
        {
            string signature = string.Empty;
            string[] paramsArray = new string[queryDict.Count + 1];
            // Only the authvars entry gets %22 turned back into a quote; other values are hashed
            // as Add stored them, with & already as %26.
            authvars = authvars.Replace("%22", "\"");
            paramsArray[0] = authvars;
            //Добавление строки параметра и нового параметра для создания сигнатуры
            int index  = 1;
            foreach (KeyValuePair<string, string> item in queryDict)
            {
                string param = item.Key + "=" + item.Value;
                paramsArray[index] = param;
                index++;
            }
            //сортировка строк по алфавиту
            Array.Sort(paramsArray, StringComparer.Ordinal);
            foreach (string param in paramsArray)
            {
                signature += param + "&";
            }

            signature += SERVER_SIGNATURE;

            using (MD5 md5Hash = MD5.Create())
            {
                // Convert the input string to a byte array and compute the hash.
                byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(signature));

                // Create a new Stringbuilder to collect the bytes
                // and create a string.
                StringBuilder sBuilder = new StringBuilder();

                // Loop through each byte of the hashed data 
                // and format each one as a hexadecimal string.
                for (int i = 0; i < data.Length; i++)
                {
                    sBuilder.Append(data[i].ToString("x2"));
                }

                // Return the hexadecimal string.
                signature = sBuilder.ToString();
            }

            return signature;
        }
    }

    public interface IServer
    {
        void SendRequest(Query query, Action<Request.ResponseStatus, JToken> callback);
    }

    public class RequestState
    {
        public Query query;
        public Action<Request.ResponseStatus, JToken> callback;
        public int counter;
    }

    public class Server : Garmerel.Server.IServer
    {
        private static readonly Server _instance = new Server();
        /// <summary>
        /// Milliseconds; WWWCoroutine compares the GetTimestamp difference against this divided by
        /// 1000, that is 10.
        /// </summary>
        protected int responseTimeout = 10 * 1000;

        /// <summary>
        /// requestCounter only numbers log lines. redirectCounter is shared by all requests and is
        /// reset on every reply outcome but not on timeout.
        /// </summary>
        private static int requestCounter = 0;
        private static int redirectCounter = 0;
		
		public static Server instance
		{
			get
			{
                return _instance;
			}
		}

        /// <summary>
        /// Returns at once; the result reaches the callback later from WWWCoroutine. Exceptions
        /// during setup go to the callback as ERROR, with the message converted to a JToken string.
        /// </summary>
        public void SendRequest(Query query, Action<Request.ResponseStatus, JToken> callback)
        {
            requestCounter++;

            try
            {
                var serverAddress = GetServerAddress(query.platform, "game-host.example", string.Empty, false) + query.method + "/";

                var requestState = new RequestState();
                requestState.query = query;
                requestState.callback = callback;
                requestState.counter = requestCounter;

                Debug.Log("<color=#569CD6>" + ">>>>>> [#" + requestState.counter + "] " + serverAddress + query.GetString() + "</color>");

                var www = new WWW (serverAddress, query.GetForm ());
                Main.instance.StartCoroutine(WWWCoroutine(www, requestState));
            }
            catch (WebException e)
            {
                if (callback != null) callback(Request.ResponseStatus.ERROR, e.Message + "\n" + e.Status);
            }
            catch (Exception e)
            {
                if (callback != null) callback(Request.ResponseStatus.ERROR, e.Message);
            }
        }

        private IEnumerator WWWCoroutine(WWW www, RequestState requestState)
        {
            int timestamp = Utilities.Helpers.GetTimestamp();

            while (!www.isDone)
            {
                int time = Utilities.Helpers.GetTimestamp() - timestamp;
                // Strictly greater: 10 elapsed still waits, 11 times out. The WWW is disposed and
                // the callback gets ERROR with null.
                if (time > responseTimeout / 1000)
                {
                    www.Dispose();
                    Debug.Log("<color=red>" + "<<<<< [#" + requestState.counter + "] " + "Request timeout! Response longer then " + time + " s." + "</color>");

                    if (requestState.callback != null)
                    {
                        requestState.callback(Request.ResponseStatus.ERROR, null);
                    }

                    yield break;
                }

                yield return null;
            }

            yield return www;

            if (www.error == null)
            {
                JToken responseToken = null;

                try
                {
                    // Any parse failure becomes a null token, which the next branch reports as
                    // ERROR.
                    responseToken = JToken.Parse(www.text);
                }
                catch
                {
                    responseToken = null;
                }

                if (responseToken == null)
                {
                    Debug.Log("<color=red>" + "<<<<< [#" + requestState.counter + "] " + www.text + "</color>");

                    redirectCounter = 0;

                    if (requestState.callback != null)
                    {
                        requestState.callback(Request.ResponseStatus.ERROR, null);
                    }
                }
                else if (responseToken["redirect"] != null)
                {
                    Debug.Log("<color=#FFFF66>" + "<<<<< [#" + requestState.counter + "] " + www.text + "</color>");

                    // Allows three redirects in a row. The counter goes 0→1→2→3 as each is
                    // followed, and a fourth redirect reply finds it at 3 and fails. Being static,
                    // this budget is shared by requests that overlap in time.
                    if (redirectCounter > 2)
                    {
                        Debug.Log("<color=red>" + "<<<<< [#" + requestState.counter + "] " + "Redirect count " + redirectCounter + "</color>");

                        redirectCounter = 0;

                        if (requestState.callback != null)
                        {
                            requestState.callback(Request.ResponseStatus.ERROR, null);
                        }

                        yield break;
                    }

                    redirectCounter++;

                    requestCounter++;
                    requestState.counter = requestCounter;
                    
                    // The reply's redirect.host replaces the default host and redirect.pid adds a
                    // path segment. For example, pid 7 gives barunner-platform/7/method/. The same
                    // form is posted again without re-signing, so its time and authvars stay as
                    // first sent.
                    var serverAddress = GetServerAddress(requestState.query.platform, (string)responseToken["redirect"]["host"], (string)responseToken["redirect"]["pid"], false) + requestState.query.method + "/";
                    
                    Debug.Log("<color=#569CD6>" + ">>>>>> [#" + requestState.counter + "] " + serverAddress + requestState.query.GetString() + "</color>");

                    var wwwRedirect = new WWW (serverAddress, requestState.query.GetForm ());
                    Main.instance.StartCoroutine(WWWCoroutine(wwwRedirect, requestState));
                }
                else
                {
                    Debug.Log("<color=#32CD32>" + "<<<<< [#" + requestState.counter + "] " + www.text + "</color>");
                    
                    redirectCounter = 0;

                    if (requestState.callback != null)
                    {
                        // Any JSON that parses and has no redirect key counts as success, whatever
                        // it contains.
                        requestState.callback(Request.ResponseStatus.READY, responseToken);
                    }
                }
            }
            else
            {
                Debug.Log("<color=red>" + "<<<<< [#" + requestState.counter + "] " + www.error + "</color>");

                redirectCounter = 0;

                if (requestState.callback != null)
                {
                    requestState.callback(Request.ResponseStatus.ERROR, null);
                }
            }
        }
        
        /// <summary>
        /// Joins the scheme, host, "barunner-" plus platform, and pid only when it is not empty.
        /// For example, platform ios with an empty pid gives host/barunner-ios/.
        /// </summary>
        protected static string GetServerAddress(string platform, string host = "game-host.example", string pid = "", bool test = false)
        {
            var resultAddress = "http://" + host + "/";
            
            resultAddress += "barunner-";
            resultAddress += platform + "/";
            resultAddress += (pid != string.Empty) ? pid + "/" : string.Empty;
            
            return resultAddress;
        }
    }
}
