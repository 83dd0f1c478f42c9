// Stands in for the account a player signs in with on Facebook, VK and Google Play Games: one stand-in user and its
// friends, described by settings (environment variables) and read by the sign-in stand-ins of this folder.
//   STANDIN_USER_ID (1001), STANDIN_USER_NAME ("Test Player"), STANDIN_USER_GENDER ("male"),
//   STANDIN_USER_BIRTHDAY ("01/01/1990", MM/DD/YYYY), STANDIN_USER_LOCATION ("Moscow, Russia", "City, Country"),
//   STANDIN_FRIENDS ("id:First Last,id:First Last", none by default). The user has no picture (an empty URL).
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

internal static class StandInUser
{
	static string Env(string name, string value) { return Environment.GetEnvironmentVariable(name) ?? value; }

	public static string Id { get { return Env("STANDIN_USER_ID", "1001"); } }
	public static string Name { get { return Env("STANDIN_USER_NAME", "Test Player"); } }
	public static string Gender { get { return Env("STANDIN_USER_GENDER", "male"); } }
	public static string Birthday { get { return Env("STANDIN_USER_BIRTHDAY", "01/01/1990"); } }
	public static string Location { get { return Env("STANDIN_USER_LOCATION", "Moscow, Russia"); } }

	// id -> name of each friend
	public static List<KeyValuePair<string, string>> Friends()
	{
		var list = new List<KeyValuePair<string, string>>();
		foreach (var f in Env("STANDIN_FRIENDS", "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
		{
			var p = f.Split(new[] { ':' }, 2);
			list.Add(new KeyValuePair<string, string>(p[0].Trim(), p.Length > 1 ? p[1].Trim() : p[0].Trim()));
		}
		return list;
	}

	public static string First(string name) { int i = name.IndexOf(' '); return i < 0 ? name : name.Substring(0, i); }
	public static string Last(string name) { int i = name.IndexOf(' '); return i < 0 ? "" : name.Substring(i + 1); }

	// The fields of `all` that a comma separated field list asks for ("picture.height(250)" asks for "picture").
	public static JObject Pick(JObject all, string fields)
	{
		var o = new JObject();
		foreach (var f in fields.Split(','))
		{
			var key = f.Trim().Split('.', '(')[0];
			if (all[key] != null) o[key] = all[key];
		}
		return o;
	}
}
