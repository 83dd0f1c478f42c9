/*
 * Boots the game with Play and checks the offline start through the printed log and the game's
 * singletons. It covers a first start that copies the library and creates a user, the Escape
 * confirmation that quits, saves and schedules a notification, a second start on the same data
 * folder that loads the saved user, and a corrupt library file that is copied again. Each test
 * keeps its Play in a using block; a later Play given an earlier one's Data reuses its folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace BaRunner.Tests
{
	/// <summary>The start: LoadScene's chain offline, the library and the user it loads, the quit confirmation.</summary>
	public class BootTests
	{
		[Fact]
		public void Boot_reaches_the_start_screen_with_the_library_and_a_new_user()
		{
			using (var p = new Play())
			{
				// Five seconds of game time let the offline load chain finish; "screen" adds the
				// screen dump to the same returned log.
				var log = p.Do("wait 5", "screen");
				Assert.Contains("CopyFromStreamingAssets", log);
				Assert.Contains("START LOAD: finish user sync (internet not available)", log);
				Assert.Contains("Chain Complete", log);
				Assert.Contains("== scene StartScene", log);
				Assert.Contains("playBtn [button]", log);
				Assert.Equal(3, LocationLibrary.instance.items.Count);
				// The location's title is a locale key, so the expected name is read through
				// LocaleManager.
				Assert.Equal("Mesozoic", LocaleManager.instance.GetItem(LocationLibrary.instance.GetItem(2).title));
				Assert.Equal("0", SettingsManager.GetLibraryVersion());
				Assert.True(UserData.HasLocalCopy());
				Assert.Equal(0, UserData.instance.money.GetCount("currency1"));
			}
		}

		[Fact]
		public void Back_key_on_the_start_screen_asks_to_quit_and_ok_quits_and_saves()
		{
			using (var p = new Play())
			{
				var log = p.Do("wait 5", "key Escape", "wait 1", "screen");
				Assert.Contains("windows: ConfirmWindow", log);
				Assert.Contains("\"Quit the game?\"", log);
				// Happy time on yesterday's weekday at midnight: next week's.
				Controls.instance.happyTime = new List<string> { "0 0 0 * * " + ((int)DateTime.Now.DayOfWeek + 6) % 7 };
				log = p.Do("click confirmBtn", "wait 1");
				Assert.True(Engine.QuitRequested);
				Assert.Contains("User save", log);
				// The captured group is the call's last argument, in seconds: at 86400 per day the
				// range accepts four to seven days.
				Assert.InRange(int.Parse(Regex.Match(log, @"LocalNotify\(43363, .*, (\d+)\)").Groups[1].Value), 4 * 86400, 7 * 86400);
			}
		}

		[Fact]
		public void A_second_start_loads_the_saved_user()
		{
			string data;
			using (var p = new Play())
			{
				p.Do("wait 5");
				UserData.instance.money.AddCount("currency1", 150);
				UserData.instance.boosts.Upgrade(4);
				UserData.instance.locations.SetRecord(1, 420);
				// The changes are saved before the first Play ends, so the second start can load
				// them.
				UserData.instance.Save();
				data = p.Data;
			}
			using (var p = new Play(data))
			{
				var log = p.Do("wait 5");
				Assert.Contains("LoadFromSave", log);
				Assert.DoesNotContain("CopyFromStreamingAssets", log);
				Assert.Equal(150, UserData.instance.money.GetCount("currency1"));
				Assert.Equal(1, UserData.instance.boosts.GetCurrentLevel(4));
				Assert.Equal(420, UserData.instance.locations.GetRecord(1));
			}
		}

		[Fact]
		public void A_broken_library_in_the_data_folder_is_copied_again_from_streaming_assets()
		{
			var data = Path.Combine(Path.GetTempPath(), "barunner-" + System.Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(data, "Library"));
			// Plain text in place of the bundle makes its load fail on boot.
			File.WriteAllText(Path.Combine(data, "Library", "Library.unity3d"), "not a bundle");
			using (var p = new Play(data))
			{
				var log = p.Do("wait 5", "screen");
				Assert.Contains("ReloadFromStreamingAssets", log);
				Assert.Contains("== scene StartScene", log);
				Assert.NotNull(LocationLibrary.instance.GetItem(1));
			}
		}
	}
}
