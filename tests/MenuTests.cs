using System.Linq;
using System.Reflection;
using BaRunner.Host;
using Xunit;

namespace BaRunner.Tests
{
	/// <summary>Issue 4: the start screen and the main menu, offline, pressed with typed commands.</summary>
	public class MenuTests
	{
		/// <summary>A new game on a fresh data folder. UserData is a static singleton that outlives a Play in this process:
		/// its fields go back to a new UserData's, as in a new process.</summary>
		static Play Fresh()
		{
			var fresh = System.Activator.CreateInstance(typeof(UserData), true);
			foreach (var f in typeof(UserData).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				f.SetValue(UserData.instance, f.GetValue(fresh));
			}
			return new Play();
		}

		/// <summary>Boots to the main menu and closes the daily quests window it opens first.</summary>
		static string Menu(Play p)
		{
			return p.Do("wait 5", "click playBtn", "wait 3", "click closeBtn", "wait 1");
		}

		static int Coins { get { return UserData.instance.money.GetCount(PriceLibrary.CURRENCY[0]); } }
		static int Moneys { get { return UserData.instance.money.GetCount(PriceLibrary.CURRENCY[1]); } }

		[Fact]
		public void StartScreenOpensSettingsAndTheMenu()
		{
			using (var p = Fresh())
			{
				p.Do("wait 5", "click settingsBtn", "wait 1");
				Assert.Contains("windows: SettingsWindow", GameHost.Screen());
				p.Do("click closeBtn", "wait 1", "click playBtn", "wait 3");
				Assert.Contains("== scene MainMenuScene", GameHost.Screen());
				Assert.Contains("windows: QuestsWindow", GameHost.Screen());
				p.Do("click closeBtn", "wait 1");
				Assert.Contains("panel: LocationsPanel", GameHost.Screen());
			}
		}

		[Theory]
		[InlineData("questsBtn", "panel: QuestsPanel")]
		[InlineData("shopBtn", "panel: BoostsPanel")]
		[InlineData("boostsBtn", "panel: BoostsPanel")]
		[InlineData("appearanceBtn", "panel: AppearancesPanel")]
		[InlineData("skillsBtn", "panel: SkillsPanel")]
		[InlineData("settingsBtn", "windows: SettingsWindow")]
		[InlineData("bankCoinsBtn", "\"No connection\"")]
		[InlineData("bankMoneysBtn", "\"No connection\"")]
		[InlineData("topListBtn", "\"No connection\"")]
		public void MenuButtonsOpenTheirScreensAndBackCloses(string button, string shown)
		{
			using (var p = Fresh())
			{
				Menu(p);
				p.Do("click " + button, "wait 1");
				Assert.Contains(shown, GameHost.Screen());
				p.Do(shown.StartsWith("panel") ? "click backBtn" : "click closeBtn", "wait 1");
				Assert.Contains("panel: LocationsPanel", GameHost.Screen());
				Assert.Contains("windows: \n", GameHost.Screen());
			}
		}
	}
}
