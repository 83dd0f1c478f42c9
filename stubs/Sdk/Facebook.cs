// Stands in for the Facebook SDK for Unity (FB, FBResult, InitDelegate, FacebookDelegate, Facebook.HttpMethod) as
// PlatformFacebook and ResultWindow call it: log-in succeeds for the stand-in user (StandInUser.cs), Graph API reads of
// /me and /me/friends answer from that user with the fields asked, posts and app requests succeed and are logged.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Facebook
{
	public enum HttpMethod { GET, POST }
}

public delegate void InitDelegate();
public delegate void FacebookDelegate(FBResult result);

public class FBResult
{
	public string Text;
	public string Error;
}

public static class FB
{
	static int posts, requests;

	public static bool IsLoggedIn { get; private set; }
	public static string UserId { get { return IsLoggedIn ? StandInUser.Id : ""; } }

	public static void Init(InitDelegate onInitComplete)
	{
		Debug.Log("Facebook: init");
		onInitComplete();
	}

	public static void Login(string scope, FacebookDelegate callback)
	{
		IsLoggedIn = true;
		Debug.Log("Facebook: logged in as " + StandInUser.Name + " (" + StandInUser.Id + ")");
		callback(new FBResult { Text = new JObject { { "user_id", StandInUser.Id }, { "granted_scopes", scope } }.ToString() });
	}

	public static void Logout()
	{
		IsLoggedIn = false;
		Debug.Log("Facebook: logged out");
	}

	public static void API(string query, Facebook.HttpMethod method, FacebookDelegate callback, Dictionary<string, string> formData = null)
	{
		Debug.Log("Facebook: " + method + " " + query + (formData == null ? "" : " " + JObject.FromObject(formData).ToString(Newtonsoft.Json.Formatting.None)));
		var result = new FBResult();
		string path = query.Split('?')[0].Trim('/');
		string fields = query.Contains("fields=") ? query.Substring(query.IndexOf("fields=") + 7).Split('&')[0] : "id,name";
		if (method == Facebook.HttpMethod.POST)
			result.Text = new JObject { { "id", StandInUser.Id + "_" + ++posts } }.ToString();
		else if (path == "me")
			result.Text = StandInUser.Pick(Me(), fields).ToString();
		else if (path == "me/friends")
			result.Text = new JObject { { "data", new JArray(StandInUser.Friends().Select(f => StandInUser.Pick(Person(f.Key, f.Value), fields))) } }.ToString();
		else
			result.Error = "Unknown path components: /" + path;
		callback(result);
	}

	public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null,
		int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
	{
		to = to ?? StandInUser.Friends().Select(f => f.Key).ToArray();
		Debug.Log("Facebook: app request to [" + string.Join(", ", to) + "]: " + message);
		if (callback != null)
			callback(new FBResult { Text = new JObject { { "request", (++requests).ToString() }, { "to", new JArray(to) } }.ToString() });
	}

	static JObject Person(string id, string name)
	{
		return new JObject { { "id", id }, { "name", name }, { "first_name", StandInUser.First(name) }, { "last_name", StandInUser.Last(name) },
			{ "picture", new JObject { { "data", new JObject { { "url", "" } } } } } };
	}

	static JObject Me()
	{
		var me = Person(StandInUser.Id, StandInUser.Name);
		me["gender"] = StandInUser.Gender;
		me["birthday"] = StandInUser.Birthday;
		me["location"] = new JObject { { "name", StandInUser.Location } };
		return me;
	}
}
