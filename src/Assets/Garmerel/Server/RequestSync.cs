/*
 * Sends the player's progress and context to the server's "mobile.sync" method. GetDefaultQuery
 * gathers location, stars, buffs, boosts, skin, currency, friend IDs, version, languages, device
 * details and profile fields into one Query. Server.instance then delivers the reply to the
 * callback.
 */
using System;
using UnityEngine;
using Utilities;
using Newtonsoft.Json.Linq;
using UnityEngine.SceneManagement;
using System.Linq;

namespace Garmerel.Server
{
	public class RequestSync : Request
	{
		protected static string method = "mobile.sync";

		public static void Default(Action<ResponseStatus, JToken> callback, bool noResponse = false)
		{
			Query query = GetDefaultQuery(noResponse);
			string platform = SettingsManager.GetPlatform();
			// Only the transmitted platform is remapped; GetDefaultQuery still reads the raw
			// stored platform for UserData.GetSave.
			if (platform == "local")
			{
				platform = "and";
			}
			query.platform = platform;
			query.method = method;
			Server.instance.SendRequest(query, callback);
		}

		protected static Query GetDefaultQuery(bool noResponse)
		{
			string platform = SettingsManager.GetPlatform();
			string userId = SettingsManager.GetId();
			// Runs before every UserData ...ForSync read below, using the platform and id
			// currently stored in SettingsManager.
			UserData.GetSave(platform, userId);
			Query query = new Query();
			query.Add("location", UserData.LocationForSync());
			query.Add("lastLocation", UserData.LastLocationForSync());
			query.Add("dotID", UserData.LastDotIdForSync());
			query.Add("template", UserData.LastTemplateForSync());
			query.Add("starsCount", UserData.StarsCountForSync());
			query.Add("buff", UserData.BuffForSync());
			query.Add("boost", UserData.BoostForSync());
			query.Add("skin", UserData.SkinForSync());
			query.Add("currency", UserData.MoneyForSync());
			// Friend IDs are sent as a JSON-style array: IDs 12 and 34 become "[12,34]", and an
			// empty list gives "[]".
			query.Add("friends", "[" + string.Join(",", FriendsManager.GetFriedsIDs().ToArray()) + "]");
			query.Add("version", DeviceInfo.bundleVersion);

			query.Add("gameLanguage", SettingsManager.GetLanguage());
			query.Add("deviceLanguage", Application.systemLanguage.ToString());
			// Flags here use "1" for true and an empty string for false.
			query.Add("newSession", Main.instance.newSession ? "1" : string.Empty);

			query.Add("deviceId", SystemInfo.deviceUniqueIdentifier);
			query.Add("deviceName", SystemInfo.deviceName);
			query.Add("deviceModel", SystemInfo.deviceModel.ToString());
			query.Add("deviceOs", SystemInfo.operatingSystem);
			query.Add("deviceType", SystemInfo.deviceType.ToString());

			query.Add("platformSex", UserData.instance.gender);
			query.Add("platformBirthdate", UserData.instance.birthday);
			query.Add("platformCountry", UserData.instance.country);
			query.Add("platformCity", UserData.instance.city);

			AddRequiredFieids(ref query);
			return query;
		}
	}
}
