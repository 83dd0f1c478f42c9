/*
 * Sends a log string to the server's "mobile.log" method, tagged with the stored platform, and
 * passes the server's status and JSON to the callback.
 */
using System;
using UnityEngine;
using Utilities;
using Newtonsoft.Json.Linq;
using UnityEngine.SceneManagement;

namespace Garmerel.Server
{
	public class RequestLog : Request
	{
		protected static string method = "mobile.log";

		public static void Default(string log, Action<ResponseStatus, JToken> callback = null)		
		{
			Query query = GetDefaultQuery(log);
			string platform = SettingsManager.GetPlatform();
			// A stored "local" platform is sent as "and"; any other value passes through
			// unchanged.
			if (platform == "local")
			{
				platform = "and";
			}
			query.platform = platform;
			query.method = method;
			Server.instance.SendRequest(query, callback);
		}

		protected static Query GetDefaultQuery(string log)
		{
			Query query = new Query();
			query.Add("log", log);
			AddRequiredFieids(ref query);
			return query;
		}
	}
}
