/*
 * Runs boot, sync, library download, top list, log upload and request failures against GameServer,
 * an HTTP server started inside the test process. Online starts it, points HttpClient and
 * WebRequest at it as their default proxy and adds its authority to the current user's root store;
 * Dispose undoes all three. Tests seed the server with offers (news, gifts, tasks), a library
 * folder and version, or forms sent as other players. They then drive the game through Play and
 * check both the game's state and what the server recorded in Log and Redirects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using BaRunner.Server;
using Garmerel.Server;
using Newtonsoft.Json.Linq;
using Xunit;

namespace BaRunner.Tests
{
	/// <summary>
	/// The stand-in game server on a free port, the game's HTTP clients pointed at it (as http_proxy and https_proxy do for
	/// a host run) and its authority trusted in the user's root store (as SSL_CERT_DIR does), until disposed.
	/// </summary>
	public sealed class Online : IDisposable
	{
		public readonly GameServer Server;
		/// <summary>
		/// These are the default proxies at construction time, put back by Dispose so later tests
		/// see the process's own settings.
		/// </summary>
		readonly IWebProxy http = HttpClient.DefaultProxy, web = WebRequest.DefaultWebProxy;

		public Online(JObject offers = null, int libraryVersion = 1, string library = null)
		{
			// When no folder is given, the StreamingAssets folder beside the test binary is
			// served.
			Server = new GameServer(0, library ?? Path.Combine(AppContext.BaseDirectory, "StreamingAssets"), libraryVersion, offers);
			// Both defaults are replaced, so requests made with either API go to Server.Address
			// while keeping their own host in the URL.
			HttpClient.DefaultProxy = WebRequest.DefaultWebProxy = new WebProxy(Server.Address);
			// Trusting the authority lets HTTPS requests through the proxy validate the
			// certificates the server presents.
			Trust(store => store.Add(GameServer.Authority));
		}

		/// <summary>A form sent to the game server as another player's device sends it.</summary>
		public void Send(string platform, string method, string form)
		{
			using (var client = new HttpClient())
			{
				// Platform and method form the path; for example fb and mobile.sync give
				// barunner-fb/mobile.sync/. Result blocks until the answer arrives, and
				// EnsureSuccessStatusCode throws on a non-success status, failing the test.
				client.PostAsync("http://game-host.example/barunner-" + platform + "/" + method + "/",
					new StringContent(form, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded")).Result.EnsureSuccessStatusCode();
			}
		}

		/// <summary>
		/// Add and Remove both go through here, so the same store is opened read-write and closed
		/// by the using.
		/// </summary>
		static void Trust(Action<X509Store> change)
		{
			using (var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
			{
				store.Open(OpenFlags.ReadWrite);
				change(store);
			}
		}

		public void Dispose()
		{
			Server.Dispose();
			HttpClient.DefaultProxy = http;
			WebRequest.DefaultWebProxy = web;
			// Removing the authority stops it from staying trusted once the test ends.
			Trust(store => store.Remove(GameServer.Authority));
		}
	}

	/// <summary>The jobs that talk to the game server, against the stand-in.</summary>
	public class ServerTests
	{
		/// <summary>
		/// The sign-in commands are joined by newlines, and callers split them into separate Do
		/// arguments.
		/// </summary>
		const string SignIn = "click socialBtn\nwait 2\nclick fbBtn\nwait 5";

		[Fact]
		public void Online_boot_syncs_the_user_gives_gifts_and_tasks_and_shows_the_news()
		{
			// One news item, two gifts (5 of the hard currency and skin 3) and a task granting 150
			// on location 2; each is checked in UserData below.
			var offers = JObject.Parse(@"{ news: [ { id: 7, title: 'Paris is open', text: 'Run under the Eiffel tower.', buttonTitle: 'Go', target: 'link', url: 'https://news.example/paris', preview: 'news/7.png' } ],
				gifts: [ { type: 'hard', count: 5, value: 0 }, { type: 'skin', count: 1, value: 3 } ], tasks: { addLocation: [ { id: 2, score: 150 } ] } }");
			using (var online = new Online(offers))
			using (var p = new Play())
			{
				// These 8 seconds cover the online boot, and their log must hold the library
				// update line.
				var log = p.Do("wait 8");
				Assert.Contains("Library update. New version: 1", log);
				Assert.Equal("1", SettingsManager.GetLibraryVersion());
				Assert.Equal(1, UserData.instance.session);
				Assert.Equal("1", UserData.instance.uid);
				// The gift of type hard with count 5 lands in currency2.
				Assert.Equal(5, UserData.instance.money.GetCount("currency2"));
				Assert.Contains(3, UserData.instance.skins.GetAvailableSkins());
				Assert.Equal(150, UserData.instance.locations.GetRecord(2));
				// The news window opens after playBtn. Its preview image is requested from the
				// static host, which shows in the log as a GET.
				log = p.Do("click playBtn", "wait 3", "screen");
				Assert.Contains("windows: NewsWindow", log);
				Assert.Contains("title \"Paris is open\"", log);
				Assert.Contains("text \"Run under the Eiffel tower.\"", log);
				Assert.Contains("GET static.example/barunner/news/7.png", log);
			}
		}

		[Fact]
		public void A_newer_library_on_the_server_is_downloaded_kept_and_its_version_saved()
		{
			var folder = Directory.CreateTempSubdirectory("barunner-library").FullName;
			var streaming = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
			// The copy differs from the bundled library only by its loading title and by quest
			// 139, so each can be traced to the downloaded version.
			var library = JObject.Parse(File.ReadAllText(Path.Combine(streaming, "library.json")).Replace("\"Loading...\"", "\"Loading v2...\""));
			// A special event's distance quest (condition 3).
			((JArray)library["quest"]).Add(JObject.Parse(@"{ id: 139, type: 'daily', title: 'Run 200 m in the event', picture: 'icons/quest_1.png',
				condition: [ { id: 3, data: { value: 200, coins: true, cabbage: true } } ], drop: [ { id: 2, count: 1 } ] }"));
			File.WriteAllText(Path.Combine(folder, "library.json"), library.ToString());
			File.Copy(Path.Combine(streaming, "locale_ru.json"), Path.Combine(folder, "locale_ru.json"));
			// The folder is served as library version 2 instead of the default 1.
			using (var online = new Online(null, 2, folder))
			using (var p = new Play())
			{
				var log = p.Do("wait 8");
				// The bundle name carries the platform and the version number.
				Assert.Contains("Library url: https://static.example/barunner/Library_and_2.unity3d", log);
				Assert.Equal("2", SettingsManager.GetLibraryVersion());
				Assert.Equal("Loading v2...", LocaleManager.instance.GetItem("loadingTitle"));
				// The downloaded bundle is kept under the save folder's Library directory and
				// holds the edited title.
				Assert.Contains("Loading v2...", File.ReadAllText(Path.Combine(p.Data, "Library", "Library.unity3d")));
				// Quest 139, built from the downloaded library, must be a DistanceQuest with
				// isSpecialEvent set.
				Assert.True(((DistanceQuest)QuestLibrary.instance.GetItem(139)).isSpecialEvent);
			}
		}

		[Fact]
		public void The_top_list_shows_the_friends_records_with_the_players_row_best_first()
		{
			// The task gives the player 200 on location 1, and the environment variable makes 2002
			// and 2003 the friends.
			var offers = JObject.Parse("{ tasks: { addLocation: [ { id: 1, score: 200 } ] } }");
			Environment.SetEnvironmentVariable("STANDIN_FRIENDS", "2002:Ann Lee,2003:Bob Ray");
			using (var online = new Online(offers))
			using (var p = new Play())
			{
				// Three other players sync scores on location 1: 500, 90 and 300. Player 2004 is
				// not a friend, so its 300 must not appear.
				online.Send("fb", "mobile.sync", "authvars={\"platformId\":\"2002\"}&location=[{\"id\":\"1\",\"score\":\"500\"}]");
				online.Send("fb", "mobile.sync", "authvars={\"platformId\":\"2003\"}&location=[{\"id\":\"1\",\"score\":\"90\"}]");
				online.Send("fb", "mobile.sync", "authvars={\"platformId\":\"2004\"}&location=[{\"id\":\"1\",\"score\":\"300\"}]");
				p.Do("wait 8");
				p.Do(SignIn.Split('\n'));
				var log = p.Do("click topListBtn", "wait 3", "screen");
				// Cleared before the asserts, so the friend list ends here even when an assert
				// fails.
				Environment.SetEnvironmentVariable("STANDIN_FRIENDS", null);
				Assert.Contains("POST game-host.example/barunner-fb/mobile.topAll/", log);
				var rows = log.Substring(log.IndexOf("<TopListPanel>"));
				// The expected order is 500, then 200 (the player), then 90. Since IndexOf gives
				// -1 for a missing score, a missing row fails the ordering check.
				int first = rows.IndexOf("\"500\""), mine = rows.IndexOf("\"200\""), last = rows.IndexOf("\"90\"");
				Assert.True(first > 0 && first < mine && mine < last, rows);
				Assert.DoesNotContain("\"300\"", rows);
			}
		}

		[Fact]
		public void Online_boots_load_the_saved_user_once_its_unlocks_stay_single()
		{
			// Both boots hit the same server with the same addLocation task, so a second grant
			// would raise GetUnlocked.
			var offers = JObject.Parse("{ tasks: { addLocation: [ { id: 2, score: 150 } ] } }");
			using (var online = new Online(offers))
			{
				string data;
				using (var p = new Play())
				{
					// quit ends the session so its save is on disk before the folder is reused.
					p.Do("wait 8", "quit");
					data = p.Data;
				}
				using (var p = new Play(data))
				{
					// LoadFromSave in the second boot's log shows that it read the saved user
					// instead of starting a new one.
					Assert.Contains("LoadFromSave", p.Do("wait 8", "quit"));
					Assert.Equal(1, UserData.instance.locations.GetUnlocked());
				}
			}
		}

		[Fact]
		public void Log_rows_kept_offline_are_sent_on_a_later_online_start()
		{
			string data;
			// No Online is created here, so the boot's log rows cannot be sent and remain in
			// LogTable.bin.
			using (var p = new Play())
			{
				p.Do("wait 8", "quit");
				data = p.Data;
			}
			Assert.Contains("\"table\": \"user\"", File.ReadAllText(Path.Combine(data, "LogTable.bin")));
			using (var online = new Online())
			using (var p = new Play(data))
			{
				p.Do("wait 8", "quit");
				// With the server up, the kept rows reach Server.Log, at least two of them, and
				// the file is rewritten as an empty JSON array.
				Assert.True(online.Server.Log.Count >= 2, online.Server.Log.ToString());
				Assert.Equal("[]", File.ReadAllText(Path.Combine(data, "LogTable.bin")));
			}
		}

		[Fact]
		public void A_request_ends_in_error_on_a_redirect_loop_a_body_that_is_not_json_and_no_answer()
		{
			using (var online = new Online())
			using (var p = new Play())
			{
				p.Do("wait 8");
				var answers = new List<Request.ResponseStatus>();
				// The two entries send requests back and forth between each other, so the client
				// follows redirects until it stops at count 3 and reports ERROR.
				online.Server.Redirects = JObject.Parse("{ 'game-host.example/': { host: 'game-host.example', pid: '2' }, 'game-host.example/2': { host: 'game-host.example', pid: '' } }");
				RequestTop.All((status, response) => answers.Add(status));
				Assert.Contains("Redirect count 3", p.Do("wait 1"));
				// With Redirects cleared, the request reaches the method handler, which answers an
				// unknown method with a body the client cannot parse as JSON.
				online.Server.Redirects = null;
				var query = new Query { method = "mobile.none", platform = "and" };
				query.Add("level", "1");
				Garmerel.Server.Server.instance.SendRequest(query, (status, response) => answers.Add(status));
				Assert.Contains("No method mobile.none", p.Do("wait 1"));
				// With the server stopped, the proxy still points at its address, so the third
				// request gets no answer.
				online.Server.Dispose();
				RequestTop.All((status, response) => answers.Add(status));
				p.Do("wait 1");
				// Each of the three failed requests calls back once, with ERROR, in the order they
				// were sent.
				Assert.Equal(new[] { Request.ResponseStatus.ERROR, Request.ResponseStatus.ERROR, Request.ResponseStatus.ERROR }, answers);
			}
		}
	}
}
