using System.Linq;
using System.Text.RegularExpressions;
using BaRunner.Host;
using Garmerel.Utils;
using UnityEngine;
using Xunit;

namespace BaRunner.Tests
{
	/// <summary>Location and skin bundles downloaded from the stand-in server before they are used (issues 4 and 7).</summary>
	public class BundleTests
	{
		/// <summary>Boots online to the main menu, past the daily quests window, Farm's tutorial not done: a location's run
		/// starts with its tutorial segment.</summary>
		static void Menu(Play p)
		{
			p.Do("wait 8", "click playBtn", "wait 3", "click closeBtn", "wait 1");
		}

		/// <summary>The names of the run's spawned objects.</summary>
		static string[] Spawned()
		{
			var root = GameObject.Find("ActiveObjects").transform;
			return Enumerable.Range(0, root.childCount).Select(i => root.GetChild(i)).Where(t => t.gameObject.activeSelf).Select(t => t.name).Distinct().ToArray();
		}

		/// <summary>Mesozoic (and Paris): the button downloads the bundle, then opens the locked location; bought, it opens and
		/// its run builds through the location's ILevel: its cells from the bundle, its event background, entries and door.</summary>
		[Theory]
		[InlineData(2, "enterM", "doorM")]
		[InlineData(3, "enterP", "doorP_sp")]
		public void A_location_downloads_from_its_button_is_bought_and_runs_with_its_events(int location, string enter, string door)
		{
			using (new Online())
			using (var p = new Play())
			{
				Menu(p);
				Assert.Contains("bundleText \"Download\"", GameHost.Screen());
				Assert.Matches("bundleText \"[1-9][0-9]?%\"", p.Do("click location" + location, "wait 0.1", "screen"));
				p.Do("wait 3");
				Assert.True(DLCManager.isCached("http://static.example/barunner/bundles/location_" + location + ".unity3d", 0));
				Assert.Contains("windows: LocationLockInfoWindow", GameHost.Screen());

				UserData.instance.money.AddCount(Currency.Moneys, 50);
				p.Do("click buyBtn", "wait 1");
				Assert.True(UserData.instance.locations.CheckUnlock(location));
				Assert.Contains("windows: LocationInfoWindow", GameHost.Screen());
				var log = p.Do("click playBtn", "wait 8");
				Assert.Contains("Level bundle loaded", log);
				// The rocket (key H) carries the player past the common segments to the special one, the event.
				for (int i = 0; i < 15 && !Spawned().Contains("event_background(Clone)"); i++)
				{
					log += p.Do("key H", "wait 1");
				}
				var spawned = Spawned();
				Assert.Subset(spawned.ToHashSet(), new[] { "background(Clone)", "obstacle_1(Clone)", "event_background(Clone)", enter + "(Clone)", door + "(Clone)" }.ToHashSet());
				Assert.Contains(spawned, name => name.StartsWith("event_decor_"));
				Assert.DoesNotContain("Exception", log);
			}
		}

		/// <summary>Big Barry (skin 3): buy downloads its bundle, buy again spends its price, adds and sets it; a run with it
		/// takes its player, food and stamina bar from the bundle and grows into a giant (GiantAbility).</summary>
		[Fact]
		public void A_skin_downloads_before_it_is_bought_and_its_run_grows_a_giant()
		{
			using (new Online())
			using (var p = new Play())
			{
				Menu(p);
				UserData.instance.money.AddCount(Currency.Coins, 5000);
				p.Do("click appearanceBtn", "wait 1", "click skin2/buyButton", "wait 2");
				Assert.True(DLCManager.isCached("http://static.example/barunner/bundles/skin_3.unity3d", 0));
				Assert.Equal(5000, UserData.instance.money.GetCount(PriceLibrary.CURRENCY[0]));
				Assert.Contains("Skin purchased", p.Do("click skin2/buyButton", "wait 1"));
				Assert.Equal(0, UserData.instance.money.GetCount(PriceLibrary.CURRENCY[0]));
				Assert.Equal(3, UserData.instance.skins.GetCurrentSkin());

				SceneManager.instance.ShowLevel(1, new int[0]);
				var log = p.Do("wait 8");
				Assert.Contains("Load remote skin", log);
				Assert.IsType<GiantAbility>(Player.Contollers.character.specialAbility);
				var size = Player.Contollers.character.GetComponent<BoxCollider2D>().size;
				log += p.Do("key H", "wait 0.5");
				Assert.True(Player.Contollers.character.GetComponent<BoxCollider2D>().size.x > size.x);
				Assert.DoesNotContain("Exception", log);
			}
		}

		/// <summary>A skin's download that failed offline, tried again online, loads each of its assets once.</summary>
		[Fact]
		public void A_failed_skin_download_tried_again_loads_its_assets_once()
		{
			using (var p = new Play())
			{
				p.Do("wait 5", "click playBtn", "wait 3", "click closeBtn", "wait 1");
				Assert.Contains("\"Download error\"", p.Do("click appearanceBtn", "wait 1", "click skin2/buyButton", "wait 2", "screen"));
				using (new Online())
				{
					var log = p.Do("click closeBtn", "wait 1", "click skin2/buyButton", "wait 2");
					Assert.Contains("Cache Loaded", log);
					Assert.Single(Regex.Matches(log, "Load bar_top"));
				}
			}
		}
	}
}
