/*
 * Drives the start screen and the main menu offline through Play's typed commands and checks the
 * result in GameHost's screen dump and in UserData, QuestManager and SettingsManager. Most tests
 * start from Menu, which boots a fresh user to the locations panel, then add money or items to
 * UserData directly before pressing buttons. Offline, any purchase that needs a bank or a download
 * ends in a "No connection" or download alert, and several tests check that alert. Two tests quit
 * and boot again on the same data folder to check what is kept between starts.
 */
using System.Linq;
using BaRunner.Host;
using UnityEngine;
using Xunit;

namespace BaRunner.Tests
{
	/// <summary>Issue 4: the start screen and the main menu, offline, pressed with typed commands.</summary>
	public class MenuTests
	{
		/// <summary>Boots to the main menu and closes the daily quests window it opens first.</summary>
		static string Menu(Play p)
		{
			// The returned log is unused by most callers; the daily quests window must be closed
			// before any menu button is reached.
			return p.Do("wait 5", "click playBtn", "wait 3", "click closeBtn", "wait 1");
		}

		/// <summary>
		/// The tests add through Currency.Coins and read through index 0, and add through
		/// Currency.Moneys and read through index 1, so the checks rely on those pairs naming the
		/// same money.
		/// </summary>
		static int Coins { get { return UserData.instance.money.GetCount(PriceLibrary.CURRENCY[0]); } }
		static int Moneys { get { return UserData.instance.money.GetCount(PriceLibrary.CURRENCY[1]); } }

		[Fact]
		public void StartScreenOpensSettingsAndTheMenu()
		{
			using (var p = new Play())
			{
				p.Do("wait 5", "click settingsBtn", "wait 1");
				Assert.Contains("windows: SettingsWindow", GameHost.Screen());
				p.Do("click closeBtn", "wait 1", "click playBtn", "wait 3");
				Assert.Contains("== scene MainMenuScene", GameHost.Screen());
				// Entering the menu opens the daily quests window first; the locations panel is
				// checked only after it is closed.
				Assert.Contains("windows: QuestsWindow", GameHost.Screen());
				p.Do("click closeBtn", "wait 1");
				Assert.Contains("panel: LocationsPanel", GameHost.Screen());
			}
		}

		/// <summary>
		/// Each row pairs a button with text the screen dump must then contain; the shop and boosts
		/// buttons both lead to the boosts panel, and the coin bank offline shows only its alert.
		/// </summary>
		[Theory]
		[InlineData("questsBtn", "panel: QuestsPanel")]
		[InlineData("shopBtn", "panel: BoostsPanel")]
		[InlineData("boostsBtn", "panel: BoostsPanel")]
		[InlineData("appearanceBtn", "panel: AppearancesPanel")]
		[InlineData("skillsBtn", "panel: SkillsPanel")]
		[InlineData("settingsBtn", "windows: SettingsWindow")]
		[InlineData("bankCoinsBtn", "\"No connection\"")]
		public void MenuButtonsOpenTheirScreensAndBackCloses(string button, string shown)
		{
			using (var p = new Play())
			{
				Menu(p);
				p.Do("click " + button, "wait 1");
				Assert.Contains(shown, GameHost.Screen());
				// Panels are left with backBtn and windows with closeBtn, chosen by whether the
				// expected text names a panel.
				p.Do(shown.StartsWith("panel") ? "click backBtn" : "click closeBtn", "wait 1");
				Assert.Contains("panel: LocationsPanel", GameHost.Screen());
				// An empty window list prints as "windows: " followed by the line break.
				Assert.Contains("windows: \n", GameHost.Screen());
			}
		}

		[Fact]
		public void BoostUpgradeSpendsCoinsUpToTheCap()
		{
			using (var p = new Play())
			{
				Menu(p);
				UserData.instance.money.AddCount(Currency.Coins, 150);
				// From 150 coins the first upgrade of boost 4 (boost2's button) costs 100, leaving
				// the 50 checked next.
				p.Do("click shopBtn", "wait 1", "click boost2/buyButton", "wait 1");
				Assert.Equal(50, Coins);
				Assert.Equal(1, UserData.instance.boosts.GetCurrentLevel(4));
				Assert.Contains("priceText \"200\"", GameHost.Screen());

				p.Do("click boost2/buyButton", "wait 1"); // 200 wanted, 50 held: the coin bank, offline its alert
				Assert.Equal(50, Coins);
				Assert.Equal(1, UserData.instance.boosts.GetCurrentLevel(4));
				Assert.Contains("\"No connection\"", GameHost.Screen());

				p.Do("click closeBtn", "wait 1", "click boostsBtn", "wait 1");
				// The level is raised directly and 1000 coins added, so one more purchase costs
				// 1000 (1050 down to 50) and reaches level 10.
				UserData.instance.boosts.Upgrade(4, 8);
				UserData.instance.money.AddCount(Currency.Coins, 1000);
				// Going back and reopening the panel rebuilds it with the new level and price.
				p.Do("click backBtn", "wait 1", "click boostsBtn", "wait 1", "click boost2/buyButton", "wait 1");
				Assert.Equal(10, UserData.instance.boosts.GetCurrentLevel(4));
				Assert.Equal(50, Coins);
				// The host prints "click: no" for a refused click: boost1 still takes clicks,
				// boost2 at its top level does not.
				Assert.DoesNotContain("click: no", p.Do("click boost1/buyButton"));
				Assert.Contains("click: no", p.Do("click boost2/buyButton"));
			}
		}

		[Fact]
		public void BuffPurchaseSpendsMoneysAndAddsOne()
		{
			using (var p = new Play())
			{
				Menu(p);
				UserData.instance.money.AddCount(Currency.Moneys, 3);
				// From 3 moneys the buff costs 2, leaving 1; the second click with 1 held changes
				// neither count.
				p.Do("click skillsBtn", "wait 1", "click buff1/buyButton", "wait 1");
				Assert.Equal(1, Moneys);
				Assert.Equal(1, UserData.instance.buffs.GetCount(1));
				p.Do("click buff1/buyButton", "wait 1");
				Assert.Equal(1, Moneys);
				Assert.Equal(1, UserData.instance.buffs.GetCount(1));
			}
		}

		[Fact]
		public void QuestsChangeCostsTheirPriceAndFinishedOnesPay()
		{
			using (var p = new Play())
			{
				Menu(p);
				int count = QuestManager.instance.currentDailyQuests.Count;
				// Prices are indexed by the number of daily quests minus one, e.g. three quests
				// use questChangePrices[2]; exactly that price is added, so a change leaves 0.
				int price = Controls.instance.questChangePrices[count - 1];
				UserData.instance.money.AddCount(Currency.Moneys, price);
				p.Do("click questsBtn", "wait 1", "click changeButton", "wait 1");
				Assert.Equal(0, Moneys);
				p.Do("click changeButton", "wait 1"); // nothing left: the money bank, offline its alert
				Assert.Contains("\"No connection\"", GameHost.Screen());

				// The award is summed before the quests are marked done; reopening the panel shows
				// them finished, and taking pays all and empties the list.
				int award = QuestManager.instance.currentDailyQuests.Sum(q => q.bQuest.drop.count);
				QuestManager.instance.currentDailyQuests.ForEach(q => q.isCompleted = true);
				p.Do("click closeBtn", "wait 1", "click questsBtn", "wait 1", "click takeButton", "wait 1");
				Assert.Equal(award, Moneys);
				Assert.Empty(QuestManager.instance.currentDailyQuests);
			}
		}

		[Fact]
		public void DailyQuestsWindowShowsOnceAndPaysFinishedQuests()
		{
			int award;
			string data;
			using (var p = new Play())
			{
				Menu(p);
				award = QuestManager.instance.currentDailyQuests.Sum(q => q.bQuest.drop.count);
				QuestManager.instance.currentDailyQuests.ForEach(q => q.isCompleted = true);
				// Applying a language reloads the menu on the same day, which must not open the
				// daily quests window again.
				p.Do("click settingsBtn", "wait 1", "click nextLangBtn", "click langApplyBtn", "wait 3"); // the menu again, the same day
				Assert.DoesNotContain("QuestsWindow", GameHost.Screen());
				// The quit saves the user, so the next start on this data folder still has the
				// completed quests and pays their award from the window it opens.
				p.Do("quit");
				data = p.Data;
			}
			using (var p = new Play(data))
			{
				p.Do("wait 5", "click playBtn", "wait 3", "click takeButton", "wait 1");
				// The fresh user starts with no moneys, so the balance equals the award.
				Assert.Equal(award, Moneys);
				Assert.Contains("panel: LocationsPanel", GameHost.Screen());
			}
		}

		[Fact]
		public void LocationButtonsOpenInfoOrAlerts()
		{
			using (var p = new Play())
			{
				Menu(p);
				p.Do("click location1", "wait 1");
				Assert.Contains("windows: LocationInfoWindow", GameHost.Screen());
				Assert.Contains("title \"Farm\"", GameHost.Screen());
				// Location 4 answers with an alert instead of an info window.
				p.Do("click closeBtn", "wait 1", "click location4", "wait 1");
				Assert.Contains("\"This location is not ready yet.\"", GameHost.Screen());
				p.Do("click closeBtn", "wait 1");
				// Offline the download fails: the cache warning is printed and an alert window
				// opens.
				var log = p.Do("click location2", "wait 3"); // not cached: its bundle first; offline the download fails
				Assert.Contains("LOAD CACHE WARNING", log);
				Assert.Contains("windows: AlertWindow", GameHost.Screen());
			}
		}

		[Fact]
		public void LocationInfoPicksOwnedBuffsAndPlays()
		{
			using (var p = new Play())
			{
				Menu(p);
				p.Do("click location1", "wait 1", "toggle coin", "wait 1"); // none owned: the buff shop
				Assert.Contains("panel: SkillsPanel", GameHost.Screen());
				UserData.instance.buffs.AddCount(1, 1);
				UserData.instance.buffs.AddCount(3, 1);
				// The heart is toggled on and off again, so only the coin's buff is passed to the
				// level.
				p.Do("click backBtn", "wait 1", "click location1", "wait 1", "toggle coin", "toggle heart", "toggle heart", "click playBtn", "wait 3");
				Assert.Contains("== scene LevelScene", GameHost.Screen());
				Assert.Equal(1, LevelController.id);
				Assert.Equal(new[] { 1 }, LevelController.buffsID);
			}
		}

		[Fact]
		public void LockedLocationBuysWithMoneysOrGoesToTheOneBefore()
		{
			using (var p = new Play())
			{
				Menu(p);
				WindowsDelegate.instance.ShowLocationLockInfo(2, null); // what a locked location's button opens once its bundle is cached
				p.Do("wait 1", "click buyBtn", "wait 1");
				Assert.Contains("\"No connection\"", GameHost.Screen()); // 30 moneys wanted: the money bank, offline its alert
				Assert.False(UserData.instance.locations.CheckUnlock(2));
				// The lock window's go-to button opens the location before it, Farm.
				p.Do("click closeBtn", "wait 1", "click gotoBtn", "wait 1");
				Assert.Contains("title \"Farm\"", GameHost.Screen());

				// 35 moneys against the price of 30 leave the 5 checked below.
				UserData.instance.money.AddCount(Currency.Moneys, 35);
				p.Do("click closeBtn", "wait 1");
				WindowsDelegate.instance.ShowLocationLockInfo(2, null);
				p.Do("wait 1", "click buyBtn", "wait 1");
				Assert.Equal(5, Moneys);
				Assert.True(UserData.instance.locations.CheckUnlock(2));
				// After buying, the unlocked location's own info window is shown.
				Assert.Contains("title \"Mesozoic\"", GameHost.Screen());
			}
		}

		[Fact]
		public void AppearancesChooseAnOwnedSkinAndDownloadBeforeBuying()
		{
			using (var p = new Play())
			{
				Menu(p);
				UserData.instance.money.AddCount(Currency.Coins, 5000);
				var log = p.Do("click appearanceBtn", "wait 1", "click skin2/buyButton", "wait 3"); // an unowned skin downloads first: offline it fails
				Assert.Contains("LOAD CACHE WARNING", log);
				Assert.Equal(5000, Coins);

				// Granting skin 3 directly skips its download; reopening the panel lets its
				// checkbox select it.
				UserData.instance.skins.AddNewSkin(3);
				p.Do("click closeBtn", "wait 1", "click backBtn", "wait 1", "click appearanceBtn", "wait 1", "toggle skin2/checkbox", "wait 1");
				Assert.Equal(3, UserData.instance.skins.GetCurrentSkin());
				Assert.Contains("checkbox [toggle off]", GameHost.Screen()); // skin1's
			}
		}

		[Fact]
		public void SettingsSwitchSoundHelpLanguageReportAndJump()
		{
			using (var p = new Play())
			{
				Menu(p);
				// Both switches start on for a new user, so one click each turns them off.
				p.Do("click settingsBtn", "wait 1", "click musicBtn", "click soundBtn");
				Assert.False(SettingsManager.IsMusicEnable());
				Assert.False(SettingsManager.IsSoundEnable());
				p.Do("click helpBtn", "wait 1");
				// The guide stacks over settings and hides the settings window's object.
				Assert.Contains("windows: SettingsWindow, GuideWindow", GameHost.Screen());
				Assert.DoesNotContain("settings(Clone)", GameHost.Screen());
				// Three pages forward reach the fourth, where the next button is gone; back
				// returns to the third.
				p.Do("click nextPageBtn", "click nextPageBtn", "click nextPageBtn", "wait 1");
				Assert.Contains(LocaleManager.instance.GetItem("helpWindowText4"), GameHost.Screen());
				Assert.DoesNotContain("nextPageBtn", GameHost.Screen());
				p.Do("click prevPageBtn", "wait 1");
				Assert.Contains(LocaleManager.instance.GetItem("helpWindowText3"), GameHost.Screen());
				p.Do("click closeBtn", "wait 1");
				Assert.Contains("settings(Clone)", GameHost.Screen());

				Assert.Contains("OpenURL: http://support.example/barunner1", p.Do("click reportErrorBtn"));
				bool tap = UserData.instance.jumpOnTap;
				// Closing settings after flipping the control choice writes the user to
				// PlayerPrefs under the platform and id key; spaces are removed so the JSON match
				// does not depend on formatting.
				p.Do("click leftControlBtn", "click closeBtn", "wait 1");
				Assert.NotEqual(tap, UserData.instance.jumpOnTap);
				Assert.Contains("\"jumpOnTap\":" + (!tap).ToString().ToLower(), PlayerPrefs.GetString(SettingsManager.GetPlatform() + "_" + SettingsManager.GetId()).Replace(" ", ""));

				p.Do("click settingsBtn", "wait 1", "click nextLangBtn", "click langApplyBtn", "wait 3");
				Assert.Equal("ru", SettingsManager.GetLanguage());
				// The translated name may appear in the dump before or after the window closes, so
				// both dumps are searched together.
				Assert.Contains("Мезозой", GameHost.Screen() + p.Do("click closeBtn", "wait 1", "screen"));
				// Stepping back one language and applying restores English.
				p.Do("click settingsBtn", "wait 1", "click prevLangBtn", "click langApplyBtn", "wait 3", "click closeBtn", "wait 1");
				Assert.Contains("\"Mesozoic\"", GameHost.Screen());
			}
		}

		[Fact]
		public void SettingsLogoutConfirmsAndReturnsToTheStartScreen()
		{
			using (var p = new Play())
			{
				Menu(p);
				SettingsManager.SetAuthorized(true); // as a sign-in leaves it
				p.Do("click settingsBtn", "wait 1", "click logoutBtn", "wait 1");
				Assert.Contains("windows: SettingsWindow, ConfirmWindow", GameHost.Screen());
				// Confirming the logout returns to the start screen and clears the authorized
				// flag.
				p.Do("click confirmBtn", "wait 3");
				Assert.Contains("== scene StartScene", GameHost.Screen());
				Assert.False(SettingsManager.IsAuthorized);
			}
		}

		[Fact]
		public void SocialWindowRatesAndPaysItsAwardOnce()
		{
			using (var p = new Play())
			{
				Menu(p);
				SettingsManager.SetAuthorized(true);
				WindowsDelegate.instance.ShowSocialWindow(); // BankCoinsPanel's free coins button opens it (online)
				// Inviting offline shows the connection alert.
				p.Do("wait 1", "click inviteBtn", "wait 1");
				Assert.Contains("\"No connection\"", GameHost.Screen());
				p.Do("click closeBtn", "wait 1", "click rateBtn", "wait 1");
				Assert.Contains("windows: SocialWindow, RateWindow", GameHost.Screen());
				// Rating from the social window opens the store page and sets socialRated; with
				// only rating done, no take button is shown.
				Assert.Contains("OpenURL: market://details?id=com.garmerel.barunner", p.Do("click rateBtn", "wait 1"));
				Assert.True(UserData.instance.socialRated);
				Assert.DoesNotContain("takeBtn", GameHost.Screen());

				UserData.instance.socialInvited = true; // as an invite and a group join leave them (online)
				UserData.instance.socialGroup = true;
				p.Do("click closeBtn", "wait 1");
				WindowsDelegate.instance.ShowSocialWindow();
				p.Do("wait 1", "click takeBtn", "wait 1");
				// The fresh user had no coins, so the balance equals the social award, and the
				// taken flag is set.
				Assert.Equal(Controls.instance.socialAward, Coins);
				Assert.True(UserData.instance.socialAwardTaken);
			}
		}

		[Fact]
		public void RateWindowRatesLatersOrCancels()
		{
			using (var p = new Play())
			{
				Menu(p);
				WindowsDelegate.instance.ShowRate(null); // as ResultWindow opens it after a run
				// "Later" closes the window without marking the game rated.
				p.Do("wait 1", "click laterBtn", "wait 1");
				Assert.False(UserData.instance.isRated);
				WindowsDelegate.instance.ShowRate(null);
				// Three stars lead to the support page rather than the store, and still mark the
				// game rated.
				Assert.Contains("OpenURL: " + Controls.instance.supportPage, p.Do("wait 1", "click star3", "click rateBtn", "wait 1"));
				Assert.True(UserData.instance.isRated);
				UserData.instance.isRated = false;
				WindowsDelegate.instance.ShowRate(null);
				// Cancel also marks it rated and leaves no window open.
				p.Do("wait 1", "click cancelBtn", "wait 1");
				Assert.True(UserData.instance.isRated);
				Assert.Contains("windows: \n", GameHost.Screen());
			}
		}

		[Fact]
		public void WindowStackHidesTheOneBelowAndEscapeGoesBackToQuit()
		{
			using (var p = new Play())
			{
				Menu(p);
				// Quests panel, settings window and guide are opened in that order; only the top
				// window's object stays visible.
				p.Do("click questsBtn", "wait 1", "click settingsBtn", "wait 1", "click helpBtn", "wait 1");
				Assert.Contains("windows: SettingsWindow, GuideWindow", GameHost.Screen());
				Assert.DoesNotContain("settings(Clone)", GameHost.Screen());
				Assert.DoesNotContain("quests(Clone)", GameHost.Screen());
				p.Do("key Escape", "wait 1"); // the panel and the top window go
				Assert.Contains("windows: SettingsWindow\n", GameHost.Screen());
				Assert.Contains("settings(Clone)", GameHost.Screen());
				// The second Escape closes settings and returns to the locations panel; the third
				// asks to quit.
				p.Do("key Escape", "wait 1");
				Assert.Contains("windows: \npanel: LocationsPanel", GameHost.Screen());
				p.Do("key Escape", "wait 1");
				Assert.Contains("\"Quit the game?\"", GameHost.Screen());
				p.Do("click confirmBtn", "wait 1");
				Assert.True(Engine.QuitRequested);
			}
		}
	}
}
