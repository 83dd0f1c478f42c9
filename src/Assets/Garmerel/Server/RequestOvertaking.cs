/*
 * Sends a level number and a distance to "mobile.overtaking" as decimal strings, with the stored
 * platform and the required fields, and hands the server's status and JSON to the callback.
 */
using System;
using UnityEngine;
using Utilities;
using Newtonsoft.Json.Linq;
using UnityEngine.SceneManagement;

namespace Garmerel.Server
{
	public class RequestOvertaking : Request
	{
		protected static string method = "mobile.overtaking";

		public static void Default(int level, int distance, Action<ResponseStatus, JToken> callback = null)		
		{
			Query query = GetDefaultQuery(level, distance);
			string platform = SettingsManager.GetPlatform();
			// A stored "local" platform goes out as "and", as in the other request classes.
			if (platform == "local")
			{
				platform = "and";
			}
			query.platform = platform;
			query.method = method;
			Server.instance.SendRequest(query, callback);
		}

		protected static Query GetDefaultQuery(int level, int distance)
		{
			Query query = new Query();
			query.Add("level", level.ToString());
			query.Add("distance", distance.ToString());
			AddRequiredFieids(ref query);
			return query;
		}
	}
}
