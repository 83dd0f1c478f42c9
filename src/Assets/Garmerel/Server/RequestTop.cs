/*
 * Fetches leaderboards from the server. Level asks "mobile.top" for one level with a row limit,
 * while All asks "mobile.topAll" with only the required fields. Both send the stored platform,
 * with "local" replaced by "and".
 */
using System;
using UnityEngine;
using Utilities;
using Newtonsoft.Json.Linq;
using UnityEngine.SceneManagement;

namespace Garmerel.Server
{
	public class RequestTop : Request
	{
		protected static string methodLevel = "mobile.top";
		protected static string methodAll = "mobile.topAll";
	
		/// <summary>
		/// limit defaults to 5 and is sent as a decimal string, so Level(3) requests level "3" with
		/// limit "5".
		/// </summary>
		public static void Level(int level, int limit = 5, Action<ResponseStatus, JToken> callback = null)
		{
			Query query = GetLevelQuery(level, limit);
			string platform = SettingsManager.GetPlatform();
			if (platform == "local")
			{
				platform = "and";
			}
			query.platform = platform;
			query.method = methodLevel;
			Server.instance.SendRequest(query, callback);
		}

		public static void All(Action<ResponseStatus, JToken> callback = null)
		{
			Query query = GetAllQuery();
			string platform = SettingsManager.GetPlatform();
			if (platform == "local")
			{
				platform = "and";
			}
			query.platform = platform;
			query.method = methodAll;
			Server.instance.SendRequest(query, callback);
		}

		protected static Query GetLevelQuery(int level, int limit = 5)
		{
			Query query = new Query();
			query.Add("level", level.ToString());
			query.Add("limit", limit.ToString());
			AddRequiredFieids(ref query);
			return query;
		}

		/// <summary>
		/// Has no parameters of its own; the query carries only what AddRequiredFieids adds.
		/// </summary>
		protected static Query GetAllQuery()
		{
			Query query = new Query();
			AddRequiredFieids(ref query);
			return query;
		}
	}
}
