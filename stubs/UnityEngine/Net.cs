// Stand-in for UnityEngine (Unity 4/5 engine API): WWW, WWWForm (files and HttpClient), AssetBundle as JSON of the assets' serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value ?? "")))); } }
	}

	// file:// or a plain path is read at once; http(s) goes through an HttpClient of its own, so the proxy setting of the
	// moment reaches it (http_proxy / https_proxy, or HttpClient.DefaultProxy set in-process).
	// The request runs in the background; isDone waits for its answer, so a run does not depend on the wall clock.
	public sealed class WWW : IDisposable
	{
		/// <summary>
		/// Requests give up after 15 seconds here, whereas Unity's WWW has no timeout.
		/// </summary>
		readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		Task task;
		byte[] m_Bytes = new byte[0];
		string m_Error;
		AssetBundle m_Bundle;

		public WWW(string url) : this(url, (WWWForm)null) { }
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			if (url.StartsWith("http://") || url.StartsWith("https://"))
			{
				task = Fetch(form);
				return;
			}
			try { m_Bytes = File.ReadAllBytes(url.StartsWith("file://") ? url.Substring(7) : url); }
			catch (Exception e) { m_Error = e.Message; }
		}

		async Task Fetch(WWWForm form)
		{
			try
			{
				HttpResponseMessage r;
				if (form == null) r = await client.GetAsync(url, cancel.Token);
				else
				{
					var content = new ByteArrayContent(form.data);
					content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
					r = await client.PostAsync(url, content, cancel.Token);
				}
				m_Bytes = await r.Content.ReadAsByteArrayAsync();
				if (!r.IsSuccessStatusCode) m_Error = (int)r.StatusCode + " " + r.ReasonPhrase;
			}
			catch (Exception e) { m_Error = e.InnerException != null ? e.InnerException.Message : e.Message; }
		}

		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc)
		{
			// The crc argument is ignored here, while Unity rejects a bundle whose nonzero crc
			// does not match; reading error waits for the download, so this call blocks until it
			// ends, and a failed download is not cached.
			var path = Caching.FilePath(url, version);
			if (File.Exists(path)) return new WWW(path);
			var www = new WWW(url);
			if (www.error == null)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllBytes(path, www.bytes);
			}
			return www;
		}

		public string url { get; private set; }
		public bool isDone { get { if (task != null) task.Wait(); return true; } }
		public string error { get { return isDone ? m_Error : null; } }
		public byte[] bytes { get { return isDone ? m_Bytes : null; } }
		public string text { get { return isDone ? Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF') : null; } }
		public Texture2D texture { get { return isDone ? Texture2D.FromBytes(m_Bytes) : null; } }
		public AssetBundle assetBundle
		{
			get
			{
				if (m_Bundle == null && isDone && m_Error == null)
					try { m_Bundle = new AssetBundle { json = JObject.Parse(text) }; } catch (JsonException) { }
				return m_Bundle;
			}
		}

		public void Dispose() { cancel.Cancel(); }
	}

	public sealed class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	// A bundle file is JSON: { assetName: { field: value, ... } } with each asset's serialized fields.
	// An entry that is a string names a Resources path (a prefab or asset the host registered).
	public sealed class AssetBundle : Object
	{
		internal JObject json;

		public Object Load(string name, Type type)
		{
			JToken token = json == null ? null : json[name];
			if (token == null) return null;
			if (token.Type == JTokenType.String) return Resources.Load((string)token, type);
			var o = (typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : Serialization.New(type)) as Object;
			if (o == null) return null;
			Populate(o, (JObject)token);
			o.name = name;
			return o;
		}

		/// <summary>
		/// Finished at once here, with isDone already true, where Unity's request may complete over
		/// later frames.
		/// </summary>
		public AssetBundleRequest LoadAsync(string name, Type type) { return new AssetBundleRequest { asset = Load(name, type), isDone = true }; }

		/// <summary>
		/// The argument is ignored, so objects already loaded stay usable, whereas Unity destroys
		/// them when it is true.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) { json = null; }

		// The reverse, for the host's build step: live objects to the same JSON.
		public static string Serialize(IDictionary<string, object> assets)
		{
			var root = new JObject();
			foreach (var pair in assets) root[pair.Key] = ToToken(pair.Value);
			return root.ToString(Formatting.None);
		}

		static JToken ToToken(object v)
		{
			if (v == null || (v is Object && !(v is ScriptableObject))) return JValue.CreateNull();
			var t = v.GetType();
			if (t.IsEnum) return new JValue(Convert.ToInt64(v));
			if (t.IsPrimitive || v is string) return new JValue(v);
			if (v is IEnumerable) return new JArray(((IEnumerable)v).Cast<object>().Select(ToToken));
			var o = new JObject();
			foreach (var f in Serialization.Fields(t)) o[f.Name] = ToToken(f.GetValue(v));
			return o;
		}

		static void Populate(object target, JObject json)
		{
			foreach (var f in Serialization.Fields(target.GetType()))
			{
				JToken token = json[f.Name];
				if (token != null && token.Type != JTokenType.Null) f.SetValue(target, FromToken(token, f.FieldType));
			}
		}

		static object FromToken(JToken token, Type type)
		{
			// Fields holding engine objects other than ScriptableObjects come back null, whereas
			// Unity bundles restore those references.
			if (token.Type == JTokenType.Null || typeof(Object).IsAssignableFrom(type) && !typeof(ScriptableObject).IsAssignableFrom(type)) return null;
			if (type.IsEnum) return Enum.ToObject(type, (long)token);
			if (type.IsPrimitive || type == typeof(string)) return token.ToObject(type);
			if (type.IsArray)
			{
				var items = token.Select(e => FromToken(e, type.GetElementType())).ToArray();
				var a = Array.CreateInstance(type.GetElementType(), items.Length);
				for (int i = 0; i < items.Length; i++) a.SetValue(items[i], i);
				return a;
			}
			if (typeof(IList).IsAssignableFrom(type))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (var e in token) list.Add(FromToken(e, type.GetGenericArguments()[0]));
				return list;
			}
			var o = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : Serialization.New(type);
			Populate(o, (JObject)token);
			return o;
		}
	}
}
