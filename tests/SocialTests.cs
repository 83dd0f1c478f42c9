/*
 * Checks sign-in on two platforms, invites, achievement sharing, logout, in-app purchases, ad
 * revives and the friends' top, all through Online's server. xUnit builds and disposes one
 * instance per test. The constructor sets STANDIN_FRIENDS so every sign-in gets the same two
 * friend IDs. Dispose clears that variable, STANDIN_USER_LOCATION and GoogleIAB.TestPays so they
 * do not carry into the next test. Most tests start from SignIn, then click through menus with
 * Play and read SettingsManager, UserData, FriendsManager, the screen dump, the log or the
 * server's Purchases.
 */
using System;
using BaRunner.Host;
using Newtonsoft.Json.Linq;
using Xunit;

namespace BaRunner.Tests
{
	/// <summary>Issue 8: sign-in, invites, the bank and ads through their stand-ins, against the stand-in game server.</summary>
	public class SocialTests : IDisposable
	{
		public SocialTests()
		{
			// The friends are given as id:name pairs, and their IDs 2002 and 2003 are what
			// FriendsManager must return after sign-in.
			Environment.SetEnvironmentVariable("STANDIN_FRIENDS", "2002:Ann Lee,2003:Bob Ray");
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("STANDIN_FRIENDS", null);
			Environment.SetEnvironmentVariable("STANDIN_USER_LOCATION", null);
			GoogleIAB.TestPays = false;
		}

		/// <summary>Boots online, signs in from the start screen with that platform's button, closes the daily quests.</summary>
		static string SignIn(Play p, string button)
		{
			// Returns everything logged during these steps, so callers can find the sync request
			// in it.
			return p.Do("wait 8", "click socialBtn", "wait 2", "click " + button, "wait 5", "click closeBtn", "wait 1");
		}

		/// <summary>
		/// Gender is expected exactly as each platform supplies it: male for fb and 2 for vk.
		/// </summary>
		[Theory]
		[InlineData("fbBtn", "fb", "male")]
		[InlineData("vkBtn", "vk", "2")]
		public void Sign_in_brings_the_profile_friends_and_platform_and_syncs_with_them(string button, string platform, string gender)
		{
			using (new Online())
			using (var p = new Play())
			{
				var log = SignIn(p, button);
				Assert.Equal(platform, SettingsManager.GetPlatform());
				Assert.Equal("1001", SettingsManager.GetId());
				Assert.True(SettingsManager.IsAuthorized);
				Assert.Equal("Test Player", UserData.instance.firstName + " " + UserData.instance.lastName);
				Assert.Equal(gender, UserData.instance.gender);
				Assert.Equal(new[] { "2002", "2003" }, FriendsManager.GetFriedsIDs());
				Assert.Contains("barunner-" + platform + "/mobile.sync/", log);
				// The sync's authvars carry the signed-in player's platform id, 1001.
				Assert.Contains("\"platformId\":\"1001\"", log);
				Assert.Contains("== scene MainMenuScene", GameHost.Screen());
			}
		}

		[Fact]
		public void A_profile_location_without_a_country_keeps_the_city_and_brings_the_friends()
		{
			// The location is a bare city with no country part, so the city is kept whole and the
			// country stays an empty string.
			Environment.SetEnvironmentVariable("STANDIN_USER_LOCATION", "Berlin");
			using (new Online())
			using (var p = new Play())
			{
				SignIn(p, "fbBtn");
				Assert.Equal("Berlin", UserData.instance.city);
				Assert.Equal("", UserData.instance.country);
				Assert.Equal(new[] { "2002", "2003" }, FriendsManager.GetFriedsIDs());
			}
		}

		[Fact]
		public void An_invite_goes_to_the_friends_is_logged_and_completes_its_achievement()
		{
			using (new Online())
			using (var p = new Play())
			{
				SignIn(p, "fbBtn");
				var log = p.Do("click settingsBtn", "wait 1", "click socialInviteBtn", "wait 1");
				// The invite request names both friend IDs from the environment variable and
				// carries the invite text.
				Assert.Contains("Facebook: app request to [2002, 2003]: Run with me in BaRunner!", log);
				Assert.Contains("LOG: platform_action", log);
				// A single invite is enough to bring ach_invite to 100%.
				Assert.Contains("achievement ach_invite at 100%", log);
			}
		}

		[Theory]
		[InlineData("fbBtn", "Facebook: POST me/barunner:get {\"fb:explicitly_shared\":\"true\",\"achievement\"")]
		[InlineData("vkBtn", "VK: wall.post (1001) I got an achievement in BaRunner.")]
		public void Sharing_an_achievement_posts_the_platform_actions_text_on_the_wall(string button, string post)
		{
			using (new Online())
			using (var p = new Play())
			{
				SignIn(p, button);
				WindowsDelegate.instance.ShowAchievementsShareWindow(1); // ResultWindow opens it after a run that completed one
				// Each platform shares through its own call, a graph POST or a wall post. A
				// platform_action row is logged and the window closes.
				var log = p.Do("wait 1", "click shareBtn", "wait 1");
				Assert.Contains(post, log);
				Assert.Contains("LOG: platform_action", log);
				Assert.DoesNotContain("AchievementsWindowShare", GameHost.Screen());
			}
		}

		[Fact]
		public void Share_turns_into_an_OK_that_closes_when_not_signed_in()
		{
			using (new Online())
			using (var p = new Play())
			{
				p.Do("wait 8", "click playBtn", "wait 3", "click closeBtn", "wait 1");
				WindowsDelegate.instance.ShowAchievementsShareWindow(1);
				p.Do("wait 1");
				// While signed out, the share button reads OK, and clicking it only closes the
				// window, with no POST.
				Assert.Contains("share_text \"OK\"", GameHost.Screen());
				var log = p.Do("click shareBtn", "wait 1");
				Assert.DoesNotContain("POST", log);
				Assert.DoesNotContain("AchievementsWindowShare", GameHost.Screen());
			}
		}

		[Fact]
		public void Logout_after_a_sign_in_returns_to_the_start_screen_signed_out()
		{
			using (new Online())
			using (var p = new Play())
			{
				SignIn(p, "fbBtn");
				// confirmBtn confirms the logout. Both the game's authorization flag and the
				// platform session must then be cleared.
				var log = p.Do("click settingsBtn", "wait 1", "click logoutBtn", "wait 1", "click confirmBtn", "wait 3");
				Assert.Contains("Facebook: logged out", log);
				Assert.False(SettingsManager.IsAuthorized);
				Assert.False(FB.IsLoggedIn);
				Assert.Contains("== scene StartScene", GameHost.Screen());
				Assert.Contains("socialBtn [button]", GameHost.Screen());
			}
		}

		[Fact]
		public void An_unpaid_purchase_adds_nothing()
		{
			using (var online = new Online())
			using (var p = new Play())
			{
				p.Do("wait 8", "click playBtn", "wait 3", "click closeBtn", "wait 1", "click bankCoinsBtn", "wait 3");
				// The coin bank's first item is priced $0.99.
				Assert.Contains("buttonText \"$0.99\"", GameHost.Screen());
				var log = p.Do("click bank1/button", "wait 2");
				// With TestPays false the purchase is canceled: no coins are added and the server
				// records no purchase.
				Assert.Contains("purchase canceled.", log);
				Assert.Equal(0, UserData.instance.money.GetCount(PriceLibrary.CURRENCY[0]));
				Assert.Empty(online.Server.Purchases);
			}
		}

		[Theory]
		[InlineData("bankCoinsBtn", 0)]
		[InlineData("bankMoneysBtn", 1)]
		public void A_paid_purchase_is_sent_to_the_server_adds_the_items_amount_saves_and_consumes(string bank, int currency)
		{
			using (var online = new Online())
			using (var p = new Play())
			{
				GoogleIAB.TestPays = true; // after Play's fresh start, which resets the stand-ins' statics
				p.Do("wait 8", "click playBtn", "wait 3", "click closeBtn", "wait 1", "click " + bank, "wait 3", "click bank1/button", "wait 3");
				// Takes the first bank item of the chosen currency (coins for 0, bucks for 1). Its
				// amount must land in that currency, and its identifier must be the sku the server
				// got.
				var item = (currency == 0 ? BankLibrary.instance.GetCurrancyCoins() : BankLibrary.instance.GetCurrancyBucks())[0];
				Assert.Equal(item.amount, UserData.instance.money.GetCount(PriceLibrary.CURRENCY[currency]));
				Assert.Equal(item.identifier, (string)online.Server.Purchases[0]["sku"]);
				Assert.Contains("_consumePurchaseSucceededEvent", p.Log);
				// The save is stored in PlayerPrefs under the platform and id joined by an
				// underscore, and its money field must contain the bought amount.
				var saved = JObject.Parse(UnityEngine.PlayerPrefs.GetString(SettingsManager.GetPlatform() + "_" + SettingsManager.GetId()));
				Assert.Contains(item.amount.ToString(), saved["money"].ToString());
			}
		}

		[Fact]
		public void A_watched_ad_revives_the_run()
		{
			using (new Online())
			using (var p = new Play())
			{
				// Opens location 1 and plays it. 16 seconds reach the crash, so the revive window
				// is open.
				p.Do("wait 8", "click playBtn", "wait 3", "click closeBtn", "wait 1", "click location1", "wait 1", "click playBtn", "wait 16");
				Assert.Contains("windows: SaveWindow", GameHost.Screen());
				// freeBtn shows an ad. After it, the free revive is marked used, no window remains
				// open and the pause button shows the run has resumed.
				Assert.Contains("Unity Ads: ad shown", p.Do("click freeBtn", "wait 5"));
				Assert.True(Player.Contollers.level.isUseFreeReincornetion);
				Assert.Contains("windows: \n", GameHost.Screen());
				Assert.Contains("pauseBtn [button]", GameHost.Screen());
			}
		}

		[Fact]
		public void Location_info_shows_the_servers_top_of_friends()
		{
			using (var online = new Online())
			using (var p = new Play())
			{
				// Friend 2002 has 500 on location 1, while the signed-in player has no score
				// there, so the player ranks second with 0.
				online.Send("fb", "mobile.sync", "authvars={\"platformId\":\"2002\"}&location=[{\"id\":\"1\",\"score\":\"500\"}]");
				SignIn(p, "fbBtn");
				p.Do("click location1", "wait 1", "click topBtn", "wait 2");
				// Only the dump from topFriendsPanel onward is searched, so scores elsewhere on
				// screen cannot match.
				var top = GameHost.Screen().Substring(GameHost.Screen().IndexOf("topFriendsPanel"));
				Assert.Matches("1stPlace\\s+Description\\s+Text \"Ann Lee\"\\s+Scores \"500\"", top);
				Assert.Matches("2ndPlace\\s+Description\\s+Text \"Test Player\"\\s+Scores \"0\"", top);
			}
		}
	}
}
