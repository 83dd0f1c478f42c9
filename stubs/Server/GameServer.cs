// Stand-in for the game's servers, which are not here: the game server (game-host.example: mobile.* and billing.callback,
// POST forms to /barunner-<platform>/[<pid>/]<method>/, Server.cs), the ping host (status.example/ping.php,
// InternetHelper) and the static host of the library's staticURL (the library bundle Library_and_<version>.unity3d,
// the location and skin bundles). It is the HTTP proxy the game's clients are pointed at (http_proxy / https_proxy) and
// answers each request by its path. An https request comes as a CONNECT: it is answered inside TLS with a certificate
// for the host asked, signed by the stand-in's authority (trusted through SSL_CERT_DIR, or the user's root store).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace BaRunner.Server
{
	public sealed class GameServer : IDisposable
	{
		static readonly X509Certificate2 authority = MakeAuthority();
		static readonly Dictionary<string, X509Certificate2> certificates = new Dictionary<string, X509Certificate2>();

		readonly TcpListener listener;
		readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
		readonly string libraryUrl;
		readonly JObject offers;

		/// <summary>Each user synced: platform/platformId -> id, platform_id, sessionCount, records (location -> best), given,
		/// friends (their platform ids, as its last sync sent them).</summary>
		public readonly Dictionary<string, JObject> Users = new Dictionary<string, JObject>();
		/// <summary>The mobile.log rows received, and the billing.callback purchases.</summary>
		public readonly JArray Log = new JArray(), Purchases = new JArray();
		/// <summary>Where a game-server request that reaches "host/pid" is sent instead: { "host/pid": { host, pid } }.</summary>
		public JObject Redirects;

		/// <summary>Port 0 takes a free one. library: a folder with library.json and locale_ru.json, served as version
		/// libraryVersion; offers: { news: [...], gifts: [...], tasks: {...}, redirects: {...} }, each optional.</summary>
		public GameServer(int port, string library, int libraryVersion, JObject offers)
		{
			this.offers = offers ?? new JObject();
			Redirects = (JObject)this.offers["redirects"];
			var json = JObject.Parse(File.ReadAllText(Path.Combine(library, "library.json")));
			var root = new Uri((string)json["control"]["client"]["staticURL"]);
			libraryUrl = root.Host + root.AbsolutePath + "Library_and_" + libraryVersion + ".unity3d";
			files[root.AbsolutePath + "Library_and_" + libraryVersion + ".unity3d"] =
				Encoding.UTF8.GetBytes(Host.Bundle.Build(json, JObject.Parse(File.ReadAllText(Path.Combine(library, "locale_ru.json")))));
			// A location's bundle holds the objects LocationButton and LevelController load from it (CELL) and its preview
			// ("preview_<id>", a texture the game holds as Previews/preview_<id>), a skin's those of CELL.FindSkinRes; each
			// names the Resources path of its object, as the engine stand-in's bundles do.
			foreach (var item in json["location"].Where(i => i["bundle"]["file"] != null))
				Bundle(root.AbsolutePath + item["bundle"]["file"], Garmerel.Constants.CELL.FindKV((int)item["id"]).Values, "preview_" + item["id"], "Previews/preview_" + item["id"]);
			foreach (var item in json["skin"].Where(i => i["bundle"]["file"] != null))
				Bundle(root.AbsolutePath + item["bundle"]["file"], Garmerel.Constants.CELL.FindSkinRes((int)item["id"]));
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			Task.Run(Accept);
		}

		public int Port { get; private set; }
		public string Address { get { return "http://127.0.0.1:" + Port; } }

		/// <summary>The authority's certificate (no key), for a client to trust.</summary>
		public static X509Certificate2 Authority { get { return X509CertificateLoader.LoadCertificate(authority.RawData); } }

		/// <summary>Writes the authority's certificate into a folder, for SSL_CERT_DIR.</summary>
		public static void WriteAuthority(string folder)
		{
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "barunner-stand-in.pem"), authority.ExportCertificatePem());
		}

		public void Dispose() { listener.Stop(); }

		// Each object under its path as name, and the pairs of name and path that follow.
		void Bundle(string path, IEnumerable<string> names, params string[] more)
		{
			var assets = names.Distinct().ToDictionary(n => n, n => (object)n);
			for (int i = 0; i < more.Length; i += 2) assets[more[i]] = more[i + 1];
			files[path] = Encoding.UTF8.GetBytes(UnityEngine.AssetBundle.Serialize(assets));
		}

		async Task Accept()
		{
			while (true)
			{
				TcpClient client;
				try { client = await listener.AcceptTcpClientAsync(); }
				catch (ObjectDisposedException) { return; }
				catch (SocketException) { return; }
				_ = Task.Run(() => Serve(client));
			}
		}

		async Task Serve(TcpClient client)
		{
			using (client)
			{
				Stream stream = client.GetStream();
				string[] head;
				byte[] body;
				if ((head = Read(stream, out body)) == null) return;
				string[] line = head[0].Split(' ');
				string host = null;
				if (line[0] == "CONNECT")
				{
					host = line[1].Split(':')[0];
					stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n"));
					var tls = new SslStream(stream);
					await tls.AuthenticateAsServerAsync(Certificate(host));
					stream = tls;
					if ((head = Read(stream, out body)) == null) return;
					line = head[0].Split(' ');
				}
				var url = line[1].StartsWith("/") ? new Uri("http://" + (host ?? Header(head, "Host")) + line[1]) : new Uri(line[1]);
				Console.WriteLine("[server] " + line[0] + " " + url.Host + url.AbsolutePath);
				string type = "application/json";
				int status = 200;
				byte[] answer;
				lock (Users)
				{
					answer = Answer(url, Encoding.UTF8.GetString(body), ref status, ref type);
				}
				stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 " + status + (status == 200 ? " OK" : " Not Found") + "\r\nContent-Type: " + type +
					"\r\nContent-Length: " + answer.Length + "\r\nConnection: close\r\n\r\n"));
				stream.Write(answer);
				stream.Flush();
			}
		}

		// The request line and headers, and the body of Content-Length bytes; null when the client went away.
		static string[] Read(Stream stream, out byte[] body)
		{
			var head = new List<byte>();
			body = null;
			while (head.Count < 4 || head[head.Count - 1] != '\n' || head[head.Count - 3] != '\n')
			{
				int b = stream.ReadByte();
				if (b < 0) return null;
				head.Add((byte)b);
			}
			var lines = Encoding.ASCII.GetString(head.ToArray()).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
			body = new byte[int.Parse(Header(lines, "Content-Length") ?? "0")];
			for (int read = 0; read < body.Length; )
			{
				int n = stream.Read(body, read, body.Length - read);
				if (n <= 0) return null;
				read += n;
			}
			return lines;
		}

		static string Header(string[] lines, string name)
		{
			var line = lines.Skip(1).FirstOrDefault(l => l.StartsWith(name + ":", StringComparison.OrdinalIgnoreCase));
			return line == null ? null : line.Substring(name.Length + 1).Trim();
		}

		byte[] Answer(Uri url, string body, ref int status, ref string type)
		{
			var path = url.AbsolutePath;
			if (path == "/ping.php")
			{
				type = "text/plain";
				return Encoding.ASCII.GetBytes("OK");
			}
			byte[] file;
			if (files.TryGetValue(path, out file))
			{
				type = "application/octet-stream";
				return file;
			}
			var parts = path.Trim('/').Split('/');
			if (!parts[0].StartsWith("barunner-") || parts.Length < 2)
			{
				status = 404;
				type = "text/plain";
				return Encoding.ASCII.GetBytes("Not found: " + path);
			}
			var form = body.Split('&').Select(p => p.Split(new[] { '=' }, 2)).Where(p => p.Length == 2)
				.ToDictionary(p => WebUtility.UrlDecode(p[0]), p => WebUtility.UrlDecode(p[1]));
			string pid = parts.Length > 2 ? parts[1] : string.Empty;
			if (Redirects != null && Redirects[url.Host + "/" + pid] != null)
			{
				return Encoding.UTF8.GetBytes(new JObject { { "redirect", Redirects[url.Host + "/" + pid] } }.ToString());
			}
			var response = Method(parts[parts.Length - 1], parts[0].Substring("barunner-".Length), form);
			if (response == null)
			{
				// The game server's script for a method it has not: a line of text, not JSON.
				type = "text/plain";
				return Encoding.UTF8.GetBytes("No method " + parts[parts.Length - 1]);
			}
			var result = new JObject { { "system", new JObject { { "time", DateTimeOffset.UtcNow.ToUnixTimeSeconds() } } }, { "response", response } };
			return Encoding.UTF8.GetBytes(result.ToString());
		}

		JToken Method(string method, string platform, Dictionary<string, string> form)
		{
			string authvars;
			var platformId = form.TryGetValue("authvars", out authvars) ? (string)JObject.Parse(authvars)["platformId"] : string.Empty;
			var user = User(platform, platformId);
			switch (method)
			{
				case "mobile.lib":
					return new JObject { { "lib", new JObject { { "lib", libraryUrl } } } };
				case "mobile.sync":
					if (form.ContainsKey("newSession") && form["newSession"] == "1") user["sessionCount"] = (int)user["sessionCount"] + 1;
					if (form.ContainsKey("friends")) user["friends"] = new JArray(form["friends"].Trim('[', ']').Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
					if (!string.IsNullOrEmpty(form["location"]))
					{
						foreach (var record in JArray.Parse(form["location"]))
						{
							var id = (string)record["id"];
							if (user["records"][id] == null || (int)user["records"][id] < (int)record["score"]) user["records"][id] = (int)record["score"];
						}
					}
					var answer = new JObject { { "user", new JObject { { "id", user["id"] }, { "sessionCount", user["sessionCount"] } } } };
					if (offers["news"] != null) answer["news"] = offers["news"];
					if (!(bool)user["given"])
					{
						// gifts and tasks are given once to each user
						if (offers["gifts"] != null) answer["gifts"] = offers["gifts"];
						if (offers["tasks"] != null) answer["tasks"] = offers["tasks"];
						user["given"] = true;
					}
					return answer;
				case "mobile.top":
					return new JArray(Top(user, u => Record(u, form["level"])).Take(int.Parse(form["limit"])));
				case "mobile.topAll":
					return Top(user, u => u["records"].Values().Sum(v => (int)v));
				case "mobile.overtaking":
					// the players whose record on the level the sent distance passes, nearest first
					return new JArray(Top(user, u => u == user ? 0 : Record(u, form["level"])).Where(r => (int)r["distance"] < int.Parse(form["distance"])));
				case "mobile.log":
					var rows = JArray.Parse(form["log"]);
					foreach (var row in rows) Log.Add(row);
					return new JObject { { "count", rows.Count } };
				case "billing.callback":
					var purchase = new JObject { { "packageName", form["packageName"] }, { "sku", form["sku"] }, { "purchaseToken", form["purchaseToken"] } };
					Purchases.Add(purchase);
					return new JObject { { "purchase", purchase } };
			}
			return null;
		}

		JObject User(string platform, string platformId)
		{
			JObject user;
			if (!Users.TryGetValue(platform + "/" + platformId, out user))
			{
				user = new JObject { { "id", (Users.Count + 1).ToString() }, { "platform", platform }, { "platform_id", platformId }, { "sessionCount", 0 }, { "records", new JObject() }, { "given", false }, { "friends", new JArray() } };
				Users[platform + "/" + platformId] = user;
			}
			return user;
		}

		static int Record(JObject user, string level)
		{
			return user["records"][level] == null ? 0 : (int)user["records"][level];
		}

		// The user and its friends on its platform with a score above 0, best first, as { platform_id, distance }.
		JArray Top(JObject user, Func<JObject, int> score)
		{
			var friends = user["friends"].Values<string>().ToList();
			return new JArray(Users.Values.Where(u => (string)u["platform"] == (string)user["platform"] && (u == user || friends.Contains((string)u["platform_id"]))).Select(u => new { u, s = score(u) }).Where(x => x.s > 0)
				.OrderByDescending(x => x.s).Select(x => new JObject { { "platform_id", x.u["platform_id"] }, { "distance", x.s } }));
		}

		static X509Certificate2 MakeAuthority()
		{
			var request = new CertificateRequest("CN=BaRunner stand-in authority", RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
			request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
			request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign, true));
			return request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
		}

		// A certificate for the host a CONNECT asks for, signed by the authority.
		static X509Certificate2 Certificate(string host)
		{
			lock (certificates)
			{
				X509Certificate2 certificate;
				if (!certificates.TryGetValue(host, out certificate))
				{
					var key = RSA.Create(2048);
					var request = new CertificateRequest("CN=" + host, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
					var names = new SubjectAlternativeNameBuilder();
					names.AddDnsName(host);
					request.CertificateExtensions.Add(names.Build());
					using (var signed = request.Create(authority, DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddMonths(11), RandomNumberGenerator.GetBytes(8)))
					{
						certificate = X509CertificateLoader.LoadPkcs12(signed.CopyWithPrivateKey(key).Export(X509ContentType.Pkcs12), null);
					}
					certificates[host] = certificate;
				}
				return certificate;
			}
		}
	}
}
