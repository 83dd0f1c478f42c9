using System.IO;
using Xunit;

namespace BaRunner.Tests
{
	/// <summary>A run on Farm (LevelScene) through the host.</summary>
	public class RunTests
	{
		/// <summary>
		/// Boots, then plays Farm as LocationInfoWindow's play does (the menu's path to it is not there yet): the level
		/// quest MenuUI generates, then SceneManager.ShowLevel.
		/// </summary>
		static Play Farm(out string log, params int[] buffs)
		{
			var p = new Play();
			p.Do("wait 5");
			UserData.instance.buffs.AddCount(3, 1);
			QuestManager.instance.GenerateNewLevelQuest();
			SceneManager.instance.ShowLevel(1, buffs);
			log = p.Do("wait 2");
			return p;
		}

		static string Where()
		{
			var c = Player.Contollers.character;
			return "@ " + c.transform.position + " " + Player.Contollers.state.currentState + " d=" + (int)c.passDistance + " pause=" + Player.Contollers.level.isPause + "\n";
		}

		[Fact]
		public void Scratch()
		{
			string log;
			using (var p = Farm(out log, 3))
			{
				log += p.Do("wait 10.6") + Where() + p.Do("swipe left", "wait 1") + Where();
				log += p.Do("wait 7") + Where() + "tut " + TutorialManager.Instance.levelTutorialIsComplete + "\n";
				log += p.Do("key Escape", "wait 1", "screen") + Where();
				log += p.Do("key Escape", "wait 1", "screen") + Where();
				log += p.Do("click exitBtn", "wait 1", "screen") + Where();
				File.WriteAllText("/tmp/run-scratch.txt", log);
			}
		}
	}
}
