using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace BaRunner.Tests
{
	/// <summary>
	/// The rest of a Farm run past its tutorial: the segments 110 (y 0), 120 (y 40), 121 (y 80), 130 (y 120), then the
	/// hard ones; the player starts in the middle lane (x 0); a cell is 2 units.
	/// </summary>
	public class RunRulesTests
	{
		static Play Boot(string data = null)
		{
			var p = new Play(data);
			p.Do("wait 5");
			TutorialManager.Instance.levelTutorialIsComplete = true;
			QuestManager.instance.GenerateNewLevelQuest();
			return p;
		}

		/// <summary>Plays Farm with its tutorial done, as RunTests does, to the end of the countdown.</summary>
		static void Farm(Play p, params int[] buffs)
		{
			SceneManager.instance.ShowLevel(1, buffs);
			p.Do("wait 5");
		}

		/// <summary>Runs frames until the game's clock is at t.</summary>
		static void WaitTo(Play p, float t)
		{
			while (Time.time < t)
			{
				p.Do("wait 0.02");
			}
		}

		static PlayerController Character
		{
			get { return Player.Contollers.character; }
		}

		/// <summary>Runs frames until the player is at y.</summary>
		static void RunTo(Play p, float y)
		{
			while (Character.transform.position.y < y)
			{
				p.Do("wait 0.02");
			}
		}

		static int Coins
		{
			get { return UserData.instance.money.GetCount(PriceLibrary.CURRENCY[0]); }
		}

		static int Money
		{
			get { return UserData.instance.money.GetCount(PriceLibrary.CURRENCY[1]); }
		}

		/// <summary>The lowest alpha of a boost's sprite over the next half second (below 1: it blinks).</summary>
		static float Blink(Play p, string boost)
		{
			float min = 1;
			for (int i = 0; i < 30; i++)
			{
				p.Do("wait 0.02");
				min = Mathf.Min(min, Character.GetBoostAnim(boost).GetComponent<SpriteRenderer>().color.a);
			}
			return min;
		}

		/// <summary>Keeps the rocket going (H) up to y, jumping nothing: it smashes what it meets.</summary>
		static void Rocket(Play p, float y)
		{
			while (Character.transform.position.y < y)
			{
				if (Character.primaryBoost.currentState != BoostState.Special)
				{
					p.Do("key H");
				}
				p.Do("wait 0.1");
			}
		}

		[Fact]
		public void Magnet_pulls_side_lane_coins_in_blinks_before_its_end_and_a_bought_level_lengthens_it()
		{
			using (var p = Boot())
			{
				UserData.instance.boosts.Upgrade((int)BoostType.Magnet);
				Farm(p);
				RunTo(p, 40);
				int coins = Coins;
				p.Do("key G");
				float start = Time.time;
				Assert.Equal(BoostState.WithMagnet, Character.additionalBoost.currentState);
				Assert.True(Character.GetBoostAnim("magnet").gameObject.activeSelf);
				RunTo(p, 44.8f);
				p.Do("key Space");
				RunTo(p, 60);
				// Segment 120's seven coins are in the right lane (y 44-56); the player stayed in the middle.
				Assert.Equal(0, Character.transform.position.x);
				Assert.True(Coins - coins >= 7, "pulled in: " + (Coins - coins));

				WaitTo(p, start + 3.4f);
				Assert.Equal(1, Blink(p, "magnet"));
				WaitTo(p, start + 4.1f);
				Assert.True(Blink(p, "magnet") < 0.5f);
				WaitTo(p, start + 5.7f);
				Assert.Equal(BoostState.WithMagnet, Character.additionalBoost.currentState);
				WaitTo(p, start + 6.1f);
				// Level 1: 6 s (level 0: 5 s).
				Assert.Equal(BoostState.None, Character.additionalBoost.currentState);
				Assert.False(Character.GetBoostAnim("magnet").gameObject.activeSelf);
			}
		}

		[Fact]
		public void A_rocket_paused_keeps_its_time_through_a_continue_and_a_second_pause()
		{
			using (var p = Boot())
			{
				Farm(p);
				while (Character.primaryBoost.currentState != BoostState.Special)
				{
					p.Do("key H", "wait 0.1");
				}
				// 5 s of rocket: 1 s, a pause, 1 s, a 6 s pause, then the 3 s left.
				p.Do("wait 1", "click pauseBtn", "wait 1", "click continueBtn", "wait 1", "click pauseBtn", "wait 6");
				Assert.Equal(BoostState.Special, Character.primaryBoost.currentState);
				p.Do("click continueBtn", "wait 2.5");
				Assert.Equal(BoostState.Special, Character.primaryBoost.currentState);
				p.Do("wait 0.8");
				Assert.Equal(BoostState.None, Character.primaryBoost.currentState);
			}
		}

		[Fact]
		public void Bubble_passes_one_obstacle_and_breaks_on_it()
		{
			using (var p = Boot())
			{
				Farm(p);
				RunTo(p, 40);
				int money = Money;
				p.Do("key F");
				Assert.Equal(BoostState.InBubble, Character.primaryBoost.currentState);
				Assert.True(Character.GetBoostAnim("godMode").gameObject.activeSelf);
				// Segment 120's jumpable obstacle in the middle lane at y 48: the bubble takes the hit and the obstacle drops money.
				RunTo(p, 52);
				Assert.Equal(PlayerState.Run, Player.Contollers.state.currentState);
				Assert.Equal(BoostState.None, Character.primaryBoost.currentState);
				Assert.True(Money > money);
			}
		}

		[Fact]
		public void Cabbage_and_the_pepper_fill_stamina_and_full_it_starts_the_rocket_that_smashes_obstacles_for_its_time()
		{
			using (var p = Boot())
			{
				UserData.instance.buffs.AddCount(2, 1);
				Farm(p);
				// Segment 110's cabbage in the middle lane at y 28: a fifth of the skin's bar (barMax 5).
				RunTo(p, 30);
				Assert.Equal(0.2f, Player.Data.stamina, 3);
				Assert.Contains("pepperBtnText \"1\"", p.Do("screen"));

				float start = Time.time;
				var log = p.Do("click pepperBtn", "wait 0.1");
				Assert.Contains("START SPECIAL MODE", log);
				Assert.Equal(0, UserData.instance.buffs.GetCount(2));
				Assert.Equal(BoostState.Special, Character.primaryBoost.currentState);
				Assert.True(Character.GetBoostAnim("rocket").gameObject.activeSelf);
				Assert.InRange(Character.verticalSpeed, Player.Data.maxSpeed + 2.5f, Player.Data.maxSpeed + 3);
				int money = Money;
				RunTo(p, 52);
				Assert.Equal(PlayerState.Run, Player.Contollers.state.currentState);
				Assert.True(Money > money, "the smashed jumpable obstacle drops money");

				WaitTo(p, start + 4.9f);
				Assert.Equal(BoostState.Special, Character.primaryBoost.currentState);
				WaitTo(p, start + 5.1f);
				Assert.Equal(BoostState.None, Character.primaryBoost.currentState);
				Assert.Equal(Player.Data.startSpeed, Character.verticalSpeed);
				Assert.False(Character.GetBoostAnim("rocket").gameObject.activeSelf);
			}
		}

		[Fact]
		public void Picked_buffs_are_spent_the_coin_doubles_coins_and_the_horseshoe_lengthens_boosts()
		{
			using (var p = Boot())
			{
				UserData.instance.buffs.AddCount(1, 1);
				UserData.instance.buffs.AddCount(5, 1);
				Farm(p, 1, 5);
				Assert.Equal(0, UserData.instance.buffs.GetCount(1));
				Assert.Equal(0, UserData.instance.buffs.GetCount(5));
				// Segment 110's middle lane coins at y 10.5 to 18.5, past the start gate (y 9) and its drop.
				RunTo(p, 9);
				int coins = Coins;
				RunTo(p, 18);
				Assert.Equal(10, Coins - coins);

				p.Do("key G");
				float start = Time.time;
				RunTo(p, 44.8f);
				p.Do("key Space");
				WaitTo(p, start + 9.8f);
				Assert.Equal(BoostState.WithMagnet, Character.additionalBoost.currentState);
				WaitTo(p, start + 10.2f);
				Assert.Equal(BoostState.None, Character.additionalBoost.currentState);
			}
		}

		[Fact]
		public void Obstacles_a_side_hit_returns_to_the_lane_a_breakable_breaks_and_drops_coins_a_jumpable_is_jumped()
		{
			using (var p = Boot())
			{
				Farm(p);
				// Segment 110's jumpable obstacle in the left lane at y 20: moving into it from beside it returns the player.
				RunTo(p, 19.6f);
				p.Do("swipe left", "wait 0.6");
				Assert.Equal(0, Character.transform.position.x);
				Assert.Equal(PlayerState.Run, Player.Contollers.state.currentState);

				// Its breakable obstacle in the right lane at y 32.
				RunTo(p, 24);
				p.Do("swipe right");
				int coins = Coins;
				RunTo(p, 33);
				Assert.Equal(2, Character.transform.position.x);
				Assert.Equal(PlayerState.Run, Player.Contollers.state.currentState);
				Assert.InRange(Coins - coins, 1, Controls.instance.maxDropBreakable);
				Assert.NotEqual(0, Camera.main.transform.position.x); // the break shakes the camera
				Assert.Contains("Text \"+" + (Coins - coins) + "\"", p.Do("screen"));

				// Segment 120's jumpable obstacle in the middle lane at y 48.
				p.Do("swipe left");
				RunTo(p, 44.8f);
				p.Do("key Space");
				RunTo(p, 52);
				Assert.Equal(0, Character.transform.position.x);
				Assert.Equal(PlayerState.Run, Player.Contollers.state.currentState);
			}
		}

		[Fact]
		public void Bots_run_ahead_once_seen_a_runaway_pays_money_on_its_last_hit_a_transport_bot_throws_and_clears_its_lane()
		{
			using (var p = Boot())
			{
				Farm(p);
				// Segment 130's runaway bot in the middle lane at y 126.
				Rocket(p, 114);
				var runaway = Object.FindObjectsOfType<RunawayBot>().Single(b => b.transform.position.y > 0);
				float y = runaway.transform.position.y;
				Rocket(p, 125);
				Assert.True(runaway.transform.position.y > y, "it runs ahead");
				int money = Money;
				Rocket(p, 150);
				Assert.True(Money > money);
				Assert.Contains("YOU CAUGHT", p.Do("screen"));

				// Segment 140's transport bot in the right lane at y 204, an unbreakable obstacle ahead of it at y 214.
				Rocket(p, 185);
				var transport = Object.FindObjectsOfType<TransportBot>().Single(b => b.transform.position.y > 0);
				var ahead = Object.FindObjectsOfType<Obstacle>().Single(o => o.id == 7 && o.transform.position == new Vector3(2, 214, 0));
				Rocket(p, 200);
				Assert.Contains("DODGE THE", p.Do("screen"));
				// Its first move (to the middle lane) makes up what it fell behind since it was seen, and no more.
				float lead = transport.transform.position.y - Character.transform.position.y;
				while (transport.transform.position.x != 0 && Character.transform.position.y < 280)
				{
					Rocket(p, Character.transform.position.y + 0.1f);
				}
				Assert.True(transport.transform.position.y - Character.transform.position.y < lead + 1, "ahead by " + lead);
				Rocket(p, 220);
				Assert.False(ahead.gameObject.activeSelf);
				y = transport.transform.position.y;
				Rocket(p, 280);
				Assert.True(Object.FindObjectsOfType<Ammunition>().Any(a => a.transform.position.y > y)
					|| Object.FindObjectsOfType<Cabage>().Any(c => c.name == "cabbage(Clone)" && c.transform.position.y > y), "it threw");
			}
		}

		[Fact]
		public void A_plain_hit_on_the_runaway_drops_coins_and_it_leaps_ahead()
		{
			using (var p = Boot())
			{
				Farm(p);
				// One rocket over segments 110 and 120, then the player runs at Farm's top speed (12; the bot runs 9.9).
				Rocket(p, 50);
				while (Character.primaryBoost.currentState == BoostState.Special)
				{
					p.Do("wait 0.1");
				}
				Character.verticalSpeed = Player.Data.maxSpeed;
				// A bubble (key F) breaks on segment 130's wall in the middle lane at y 136 (in it a hit would be the last); the
				// bot runs on in the middle lane.
				RunTo(p, 120);
				p.Do("key F");
				var runaway = Object.FindObjectsOfType<RunawayBot>().Single(b => b.transform.position.y > 0);
				var text = Player.Contollers.level.runawayBotText;
				int coins = Coins;
				while (text.text != "Hit! Again!" && Character.transform.position.y < 200)
				{
					coins = Coins;
					p.Do("wait 0.02");
				}
				Assert.Equal(PlayerState.Run, Player.Contollers.state.currentState);
				Assert.InRange(Coins - coins, 1, Controls.instance.maxDropRunawayBot);
				var screen = p.Do("screen");
				Assert.Contains("Hit! Again!", screen);
				Assert.Contains("Text \"+" + (Coins - coins) + "\"", screen);
				p.Do("wait 0.5");
				Assert.True(runaway.transform.position.y > Character.transform.position.y + 3, "it leaps ahead");
			}
		}

		[Fact]
		public void Broken_obstacles_and_distance_advance_the_quests_a_finished_level_quest_shows_its_popup_and_pays()
		{
			using (var p = Boot())
			{
				var fences = QuestData.CreateQuestData(QuestLibrary.instance.GetItem(3));
				var run = QuestData.CreateQuestData(QuestLibrary.instance.GetItem(136));
				var coins1 = QuestData.CreateQuestData(QuestLibrary.instance.GetItem(137));
				var coins2 = QuestData.CreateQuestData(QuestLibrary.instance.GetItem(137));
				QuestManager.instance.currentLevelQuest = fences;
				QuestManager.instance.currentDailyQuests.Add(run);
				QuestManager.instance.currentDailyQuests.Add(coins1);
				QuestManager.instance.currentDailyQuests.Add(coins2);
				Farm(p);
				// The fences in the middle lane: segment 121 at y 104 and 184, segment 140 at y 222.
				Rocket(p, 150);
				Assert.Equal(1, fences.value);
				Assert.True(run.value > 50 && !run.isCompleted);
				// Two daily collect quests each count every coin.
				Assert.True(coins1.value > 0);
				Assert.Equal(coins1.value, coins2.value);
				int coins = 0;
				string log = "";
				while (!fences.isCompleted)
				{
					coins = Coins;
					log = p.Do("wait 0.02");
					Rocket(p, Character.transform.position.y);
				}
				Assert.Contains("LOG: quest", log);
				Assert.True(Coins - coins >= fences.bQuest.drop.count, "paid " + (Coins - coins));
				Assert.Contains("<QuestPopup>", p.Do("screen"));
				Assert.True(run.isCompleted);
				// Paused with the level quest done, the panel keeps its buttons (its count's group is hidden); continue runs on.
				Assert.Contains("continueBtn [button]", p.Do("wait 1", "click pauseBtn", "wait 1", "screen"));
				float y = Character.transform.position.y;
				p.Do("click continueBtn", "wait 4");
				Assert.True(Character.transform.position.y > y);
			}
		}

		[Fact]
		public void A_location_without_hard_segments_repeats_its_medium_ones()
		{
			using (var p = Boot())
			{
				LocationLibrary.instance.GetItem(1).segmentsRootHard.segments.Clear();
				Farm(p);
				Rocket(p, 300);
				Assert.Contains(Object.FindObjectsOfType<Obstacle>(), o => o.transform.position.y > 300);
			}
		}

		[Fact]
		public void Escape_in_the_run_pauses_it_and_back_in_the_menu_asks_to_quit()
		{
			using (var p = Boot())
			{
				Farm(p);
				Assert.Contains("windows: PausePanel", p.Do("wait 2", "key Escape", "wait 1", "screen"));
				p.Do("click exitBtn", "wait 1", "click closeBtn", "wait 3", "click questsWindow(Clone)/closeBtn", "wait 1");
				Assert.Contains("\"Quit the game?\"", p.Do("key Escape", "wait 1", "screen"));
			}
		}

		[Fact]
		public void A_second_run_in_the_session_counts_its_level_quest_from_zero()
		{
			using (var p = Boot())
			{
				Farm(p);
				p.Do("wait 4");
				var run = QuestData.CreateQuestData(QuestLibrary.instance.GetItem(1));
				QuestManager.instance.currentLevelQuest = run;
				Farm(p);
				p.Do("wait 2");
				Assert.True(run.value > 0 && run.value <= Character.passDistance, run.value + " at " + Character.passDistance);
			}
		}

		[Fact]
		public void A_new_record_completes_its_achievement_reported_and_offered_for_sharing_by_ResultWindow()
		{
			string data;
			using (var p = new Play())
			{
				p.Do("wait 5");
				data = p.Data;
			}
			using (var p = Boot(data))
			{
				Farm(p);
				// Segment 120's jumpable obstacle in the middle lane at y 48 ends the run.
				var screen = p.Do("wait 12", "click closeBtn", "wait 0.5", "screen");
				Assert.Contains("Google Play Games: achievement ach_record at 100%", p.Log);
				Assert.Contains("Singlerecordnone", AchievementsManager.instance.ToJson()["completed"].ToString());
				Assert.Contains("<RecordPopup>", screen);
				Assert.Contains("AchievementsWindowShare", screen);
			}
		}

		[Fact]
		public void A_save_from_before_an_achievement_existed_still_completes_it()
		{
			using (var p = Boot())
			{
				AchievementsManager.instance.LoadFromSave(JObject.Parse("{ progress: { Singleinstallnone: 1 }, completed: [ 'Singleinstallnone' ] }"));
				Farm(p);
				p.Do("wait 12", "click closeBtn", "wait 0.5");
				Assert.Contains("Singlerecordnone", AchievementsManager.instance.ToJson()["completed"].ToString());
			}
		}

		[Fact]
		public void A_record_past_the_next_location_unlock_points_unlocks_it_and_shows_LocationUnlockedWindow()
		{
			using (var p = Boot())
			{
				Farm(p);
				Assert.False(UserData.instance.locations.CheckUnlock(2));
				// Mesozoic unlocks at 200 m on Farm.
				Rocket(p, 410);
				var screen = p.Do("wait 10", "click closeBtn", "wait 2", "screen");
				Assert.True(UserData.instance.locations.GetRecord(1) >= 200);
				Assert.True(UserData.instance.locations.CheckUnlock(2));
				Assert.Contains("LocationUnlockedWindow", screen);
			}
		}
	}
}
