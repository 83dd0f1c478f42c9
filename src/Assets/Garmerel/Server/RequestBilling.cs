/*
 * Reports a store purchase to the server's "billing.callback" method. The package name, SKU and
 * purchase token go into a Query along with the fields from AddRequiredFieids, and the platform is
 * fixed to "and".
 */
using System;
using UnityEngine;
using Utilities;
using Newtonsoft.Json.Linq;
using UnityEngine.SceneManagement;
using System.Security.Cryptography;

namespace Garmerel.Server
{
	public class RequestBilling : Request
	{
		protected static string method = "billing.callback";

		public static void Default(string packageName, string sku, string token, Action<ResponseStatus, JToken> callback = null)
		{
			Query query = GetDefaultQuery(packageName, sku, token);
			query.platform = "and";
			query.method = method;
			Server.instance.SendRequest(query, callback);
		}

		protected static Query GetDefaultQuery(string packageName, string sku, string token)
		{
			Query query = new Query();
			string platform = string.Empty;
			platform = "and";
			query.Add("packageName", packageName);
			query.Add("sku", sku);
			query.Add("purchaseToken", token);
			query.Add("platform", platform);
			// Debug builds mark the purchase with test=1; release builds send an empty value.
			query.Add("test", Debug.isDebugBuild ? "1" : string.Empty);
			AddRequiredFieids(ref query);
			return query;
		}
	}
}
