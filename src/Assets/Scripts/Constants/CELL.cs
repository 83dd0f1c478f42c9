// Cell ids -> resource paths (Resources for the Farm and the start gate, the location's bundle for Mesozoic and Paris).
// Template "cell" values (keyPath; <L> = Farm, Mesozoic, Paris; the cell library holds the flags of every obstacle id):
//   19             nothing (empty cell; 0 is skipped too)
//   1              obstacle, jumpable            Obstacle      Cells/<L>/obstacle_1
//   2              obstacle, breakable           Obstacle      Cells/<L>/obstacle_2   (Farm tutorial "Text" child)
//   3              bot, runs away                RunawayBot    Cells/<L>/obstacle_3
//   4              bot, throws ammunition        TransportBot  Cells/<L>/obstacle_4
//   5              ammunition (TransportBot.ammunitionPrefab, never in a template)   Ammunition
//   7              obstacle, unbreakable         Obstacle      Cells/<L>/obstacle_7   (Farm tutorial "Text" child)
//   111            start gate                    StartGate     Cells/startGate
// Decor (added by the location's ILevel, never in a template):
//   1040           background                                  Cells/<L>/background
//   1041           decor path prefix                           Cells/<L>/decor_
//   1042..1045     decor                                       Cells/<L>/decor_1..4
//   1047           event background (Mesozoic, Paris)          Cells/<L>/event_background
//   1048           event entry                                 enterM, enterP
//   1049           event door                                  doorM, doorP_sp
//   1056           event decor path prefix                     Cells/<L>/event_decor_
//   1057..         event decor (Mesozoic 4, Paris 2)           Cells/<L>/event_decor_1..
// Template "boost" values (keyPathBst; Boost.id = the value):
//   0, 6           nothing / empty
//   1              coin                          Coint         Boosts/coin
//   3              special boost (rocket/giant)  Rocket        Boosts/rocket
//   4              magnet                        Magnet        Boosts/magnet          (Farm tutorial "Text" child)
//   5              bubble                        Bubble        Boosts/bubble
//   7              the skin's food: 7 + skin id (skin 2 -> 9, skin 3 -> 10)
//   9              cabbage                       Cabage        Boosts/cabbage         (Farm tutorial "Text" child)
//   10             skin 3's food (skin bundle)   Cabage        Boosts/cabbage_3
using System.Collections.Generic;

namespace Garmerel.Constants {
	public static class CELL {
		public static Dictionary<int, string> keyPath = new Dictionary<int, string> {
			{ 111, "Cells/startGate" }
		};

		public static Dictionary<int, string> keyPathBst = new Dictionary<int, string> {
			{ 1, "Boosts/coin" },
			{ 3, "Boosts/rocket" },
			{ 4, "Boosts/magnet" },
			{ 5, "Boosts/bubble" },
			{ 9, "Boosts/cabbage" },
			{ 10, "Boosts/cabbage_3" }
		};

		// Assets of a skin's bundle; the default skin (2) has none.
		private static Dictionary<int, List<string>> skinRes = new Dictionary<int, List<string>> {
			{ 3, new List<string> { "Player", "bar_buttom", "bar_top", "Boosts/cabbage_3" } }
		};

		public static List<string> FindSkinRes(int skin) {
			List<string> res;
			return skinRes.TryGetValue(skin, out res) ? res : new List<string>();
		}

		public static Dictionary<int, string> FindKV(int level) {
			switch (level) {
				case 2:
					return LEVEL.MESOZOIC.keyPath;
				case 3:
					return LEVEL.PARIS.keyPath;
			}
			return LEVEL.FARM.keyPath;
		}

		public static class LEVEL {
			public static class FARM {
				public static Dictionary<int, string> keyPath = Location("Farm", null, null, 0);
			}

			public static class MESOZOIC {
				public static Dictionary<int, string> keyPath = Location("Mesozoic", "enterM", "doorM", 4);
			}

			public static class PARIS {
				public static Dictionary<int, string> keyPath = Location("Paris", "enterP", "doorP_sp", 2);
			}
		}

		private static Dictionary<int, string> Location(string name, string enter, string door, int eventDecors) {
			var path = "Cells/" + name + "/";
			var keys = new Dictionary<int, string>();

			foreach (var id in new int[] { 1, 2, 3, 4, 7 }) {
				keys.Add(id, path + "obstacle_" + id);
			}

			keys.Add(1040, path + "background");
			keys.Add(1041, path + "decor_");
			for (int i = 1; i <= 4; i++) {
				keys.Add(1041 + i, path + "decor_" + i);
			}

			if (enter == null) return keys;

			keys.Add(1047, path + "event_background");
			keys.Add(1048, enter);
			keys.Add(1049, door);
			keys.Add(1056, path + "event_decor_");
			for (int i = 1; i <= eventDecors; i++) {
				keys.Add(1056 + i, path + "event_decor_" + i);
			}
			return keys;
		}
	}
}
