/*
 * Asks the server's "mobile.lib" method for library data, sending only the app's bundle version
 * plus the fields AddRequiredFieids appends; the platform is always "and".
 */
using System;
using UnityEngine;
using Utilities;
using Newtonsoft.Json.Linq;
using UnityEngine.SceneManagement;

namespace Garmerel.Server
{
	public class RequestLib : Request
	{
		protected static string method = "mobile.lib";

		public static void Default(Action<ResponseStatus, JToken> callback = null)
		{
			Query query = GetDefaultQuery();
			query.platform = "and";
			query.method = method;
			Server.instance.SendRequest(query, callback);
		}

		protected static Query GetDefaultQuery()
		{
			Query query = new Query();
			query.Add("version", DeviceInfo.bundleVersion);
			AddRequiredFieids(ref query);
			return query;
		}
	}
}
