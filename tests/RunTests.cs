/*
 * Drives whole runs on location 1 through Play, whose Do runs commands such as wait, click, swipe,
 * key and screen and returns what they logged or the screen dump. Farm boots the game, makes the
 * level quest and calls ShowLevel, so each test starts inside the level. Between commands the
 * tests read the live singletons, Player.Contollers and UserData.instance. The save test then
 * reopens the session from p.Data to check that the record and the money persisted.
 */
using UnityEngine;
using Xunit;

namespace BaRunner.Tests
{
	/// <summary>A run on Farm (LevelScene) through the host: Farm's tutorial segment first, its unbreakable obstacle in the middle lane at y = 56.</summary>
	public class RunTests
	{
		/// <summary>
		/// Boots, then plays Farm as LocationInfoWindow's play does (the menu's path to it is not there yet): the level
		/// quest MenuUI generates, then SceneManager.ShowLevel with the picked buffs.
		/// </summary>
		static Play Farm(params int[] buffs)
		{
			var p = new Play();
			// Waiting 5 seconds lets boot finish before the managers are called. The 2 seconds
			// after ShowLevel let the level load before the caller acts.
			p.Do("wait 5");
			QuestManager.instance.GenerateNewLevelQuest();
			SceneManager.instance.ShowLevel(1, buffs);
			p.Do("wait 2");
			return p;
		}

		/// <summary>
		/// x is the lane (-2, 0 or 2 in the lane test), and y is the height used by the jump check.
		/// </summary>
		static Vector3 At
		{
			get { return Player.Contollers.character.transform.position; }
		}

		[Fact]
		public void A_run_collects_coins_crashes_and_saves_the_record_and_money()
		{
			string data;
			int coins, record;
			using (var p = Farm())
			{
				// 14 seconds bring the run into the unbreakable obstacle, so the character has
				// crashed and the revive window, SaveWindow, is open.
				var screen = p.Do("wait 14", "screen");
				Assert.Contains("windows: SaveWindow", screen);
				Assert.Equal(PlayerState.Crash, Player.Contollers.state.currentState);
				coins = UserData.instance.money.GetCount(PriceLibrary.CURRENCY[0]);
				Assert.True(coins >= 6, "4 coins, the start gate's and the broken obstacle's drops: " + coins);
				// The exact count read from UserData must match the on-screen label.
				Assert.Contains("cointsLabel \"" + coins + "\"", screen);
				// The record is passDistance truncated to an int, and the score label shows that
				// same integer.
				record = (int)Player.Contollers.character.passDistance;
				Assert.Contains("scoreLabel \"" + record + "\"", screen);

				// Closing SaveWindow declines the revive and opens ResultWindow. Closing that
				// window returns to the main menu.
				screen = p.Do("click closeBtn", "wait 1", "screen");
				Assert.Contains("windows: ResultWindow", screen);
				Assert.Contains("recordText \"" + record + "\"", screen);
				Assert.Contains("== scene MainMenuScene", p.Do("click closeBtn", "wait 2", "screen"));
				// p.Data is the session's save folder, taken only after the menu is reached.
				data = p.Data;
			}
			// A new Play on the same folder boots the game again, and it must restore what the
			// first session ended with.
			using (var p = new Play(data))
			{
				p.Do("wait 5");
				Assert.Equal(record, UserData.instance.locations.GetRecord(1));
				Assert.Equal(coins, UserData.instance.money.GetCount(PriceLibrary.CURRENCY[0]));
			}
		}

		[Fact]
		public void Swipes_and_arrows_change_lane_within_the_three_and_a_jump_lands_back_running()
		{
			using (var p = Farm())
			{
				p.Do("swipe left", "wait 0.5");
				Assert.Equal(0, At.x);   // locked during the countdown
				// After the countdown, each swipe or arrow key moves one lane.
				p.Do("wait 3");
				p.Do("swipe left", "wait 0.5");
				Assert.Equal(-2, At.x);
				// The character is already in the leftmost lane, so LeftArrow leaves x at -2.
				p.Do("key LeftArrow", "wait 0.5");
				Assert.Equal(-2, At.x);
				// Two moves to the right go -2 → 0 → 2.
				p.Do("key RightArrow", "wait 0.5", "swipe right", "wait 0.5");
				Assert.Equal(2, At.x);

				float y = At.y;
				p.Do("key Space");
				Assert.Equal(PlayerState.Jump, Player.Contollers.state.currentState);
				p.Do("wait 1");
				Assert.Equal(PlayerState.Run, Player.Contollers.state.currentState);
				Assert.True(At.y > y + 2 * Player.Contollers.level.cellHeight);
				// A swipe up starts a jump from Run, just as Space does.
				p.Do("swipe up");
				Assert.Equal(PlayerState.Jump, Player.Contollers.state.currentState);
			}
		}

		[Fact]
		public void Reviving_spends_the_life_buff_then_money_at_a_rising_price()
		{
			using (var p = Farm(3))
			{
				// Buff 3 is picked in Farm(3), and the user owns one of it plus 5 of the second
				// currency before the crash.
				UserData.instance.buffs.AddCount(3, 1);
				UserData.instance.money.AddCount(PriceLibrary.CURRENCY[1], 5);
				var screen = p.Do("wait 14", "screen");
				Assert.Contains("buffWideBtn [button]", screen);
				// The buff revive uses up the single buff (count 0) and resumes the run.
				p.Do("click buffWideBtn", "wait 4");
				Assert.Equal(0, UserData.instance.buffs.GetCount(3));
				Assert.Equal(PlayerState.Run, Player.Contollers.state.currentState);

				// 8 more seconds bring a second crash. With no buff left, the money revive is
				// offered at 1.
				screen = p.Do("wait 8", "screen");
				Assert.Contains("forMoneyWideText \"1\"", screen);
				p.Do("click forMoneyWideBtn", "wait 4");
				// 5 - 1 = 4 remain, and restartPrice rises to 2 for the next revive.
				Assert.Equal(4, UserData.instance.money.GetCount(PriceLibrary.CURRENCY[1]));
				Assert.Equal(2, Player.Contollers.level.restartPrice);
				Assert.Equal(PlayerState.Run, Player.Contollers.state.currentState);
				Assert.False(Player.Contollers.level.isPause);
			}
		}
	}
}
