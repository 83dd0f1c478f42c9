using System;
using Garmerel.Components.Animation;
using Garmerel.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace BaRunner.Host
{
	/// <summary>
	/// The level's prefab files: the player, the Resources paths of Garmerel.Constants.CELL (Farm's cells, the start gate,
	/// the boosts), the FX, the spawn trigger, and the save window's timer. Art is blank; sizes and layers are set:
	/// a cell is 2 x 2 units (Level), a cell's trigger box 1.5 x 1.5 so that neighbouring lanes do not touch, the player's
	/// box 1 x 1. Layers as the code compares them: Coin 8 (the magnet), Obstacle 9 and ammunition 10 (the bots' rays).
	/// </summary>
	public static class LevelPrefabs
	{
		const int CoinLayer = 8, ObstacleLayer = 9, AmmunitionLayer = 10;

		/// <summary>Registers once after each engine reset (the first LevelScene of a run of the host).</summary>
		public static void Register()
		{
			if (Engine.Prefab("SpawnTrigger") != null)
			{
				return;
			}
			Engine.RegisterPrefab("SpawnTrigger", () =>
			{
				// Named as PlayerController compares it ("SpawnTrigger(Clone)"); as wide as the three lanes.
				var go = Cell("SpawnTrigger", new Vector2(6, 0.5f), 0);
				go.AddComponent<DestroyAfter>().enabled = false;
				return go;
			});
			Engine.RegisterPrefab("Player", Player);
			Engine.RegisterPrefab("FX/smoke", () => Wiring.Object("smoke", null, typeof(SpriteRenderer), typeof(DestroyAfter)));
			Engine.RegisterPrefab("FX/fx_playerKick", () => Wiring.Object("fx_playerKick", null, typeof(SpriteRenderer), typeof(DestroyAfter)));
			Engine.RegisterPrefab("Tile", () =>
			{
				var go = Wiring.Make("Tile");
				Wiring.Object("Text", go.transform, typeof(Text));
				return go;
			});

			foreach (var location in new[] { 1, 2, 3 })
			{
				Location(Garmerel.Constants.CELL.FindKV(location));
			}
			Engine.RegisterPrefab("Cells/ammunition", () =>
			{
				var go = Obstacle<Ammunition>("ammunition", 5, false);
				go.layer = AmmunitionLayer;
				return go;
			});
			Engine.RegisterPrefab(Garmerel.Constants.CELL.keyPath[111], () =>
			{
				// The start gate spans the three lanes.
				var go = Cell("startGate", new Vector2(6, 1), ObstacleLayer);
				go.AddComponent<StartGate>().id = 111;
				go.AddComponent<ObstacleVisibility>();
				return go;
			});

			var boosts = Garmerel.Constants.CELL.keyPathBst;
			Engine.RegisterPrefab(boosts[1], () =>
			{
				var go = Boost<Coint>("coin", 1, false);
				go.GetComponent<Coint>().cost = 1;
				// Collected whatever boost runs (the magnet pulls coins in).
				go.GetComponent<Coint>().isCollectable = true;
				go.layer = CoinLayer;
				return go;
			});
			Engine.RegisterPrefab(boosts[3], () => Boost<Rocket>("rocket", 3, false));
			Engine.RegisterPrefab(boosts[4], () => Boost<Magnet>("magnet", 4, true));
			Engine.RegisterPrefab(boosts[5], () => Boost<Bubble>("bubble", 5, false));
			foreach (var id in new[] { 9, 10 })
			{
				// The default skin's cabbage, and skin 3's food (named by its bundle).
				var cellId = id;
				Engine.RegisterPrefab(boosts[id], () =>
				{
					var go = Boost<Cabage>(boosts[cellId].Substring(boosts[cellId].LastIndexOf('/') + 1), cellId, cellId == 9);
					Wiring.Set(go.GetComponent<Cabage>(), "sr", go.GetComponent<SpriteRenderer>());
					return go;
				});
			}

			// The drop texts hide a second after they show.
			Engine.AddAnimationEvent("DropText", 1, "Perform");
		}

		/// <summary>A location's cells (Farm's in Resources, the others' named by their bundle): obstacles, bots, the
		/// background and decor, and where it has events their background, entry, door and decor.</summary>
		static void Location(System.Collections.Generic.Dictionary<int, string> keyPath)
		{
			foreach (var id in new[] { 1, 2, 7 })
			{
				var cellId = id;
				Engine.RegisterPrefab(keyPath[id], () => Obstacle<Obstacle>(keyPath[cellId], cellId, cellId != 1));
			}
			Engine.RegisterPrefab(keyPath[3], () =>
			{
				var go = Bot<RunawayBot>(keyPath[3], 3);
				go.GetComponent<RunawayBot>().lastDropEffectPrefab = Engine.Prefab("FX/smoke");
				// Inspector value (not in the repo, a guess): the shift each physics step of the leap a hit sets off until the bot
				// is 6 cells ahead; at zero it only runs on, slower, and the player passes it while it cannot be hit.
				go.GetComponent<RunawayBot>().hitVelocity = new Vector2(0, 0.2f);
				return go;
			});
			Engine.RegisterPrefab(keyPath[4], () =>
			{
				var go = Bot<TransportBot>(keyPath[4], 4);
				var bot = go.GetComponent<TransportBot>();
				bot.ammunitionPrefab = Engine.Prefab("Cells/ammunition");
				bot.cabagePrefab = Engine.Prefab("Boosts/cabbage");
				bot.spawnPoint = Wiring.Make("spawnPoint", go.transform).transform;
				return go;
			});
			foreach (var pair in keyPath)
			{
				// 1040 and 1047 backgrounds; 1042.. decor, 1048 entry, 1049 door, 1057.. event decor (1041, 1056 are prefixes).
				var path = pair.Value;
				if (pair.Key == 1040 || pair.Key == 1047)
				{
					Engine.RegisterPrefab(path, () => Decor(path.Substring(path.LastIndexOf('/') + 1), typeof(BackgroundVisibility)));
				}
				else if (pair.Key > 1041 && pair.Key != 1056)
				{
					Engine.RegisterPrefab(path, () => Decor(path.Substring(path.LastIndexOf('/') + 1), typeof(DecoreVisibility)));
				}
			}
		}

		/// <summary>A cell's root: a blank sprite and a trigger box on a layer.</summary>
		static GameObject Cell(string name, Vector2 size, int layer)
		{
			var go = Wiring.Make(name);
			go.layer = layer;
			go.AddComponent<SpriteRenderer>();
			var box = go.AddComponent<BoxCollider2D>();
			box.isTrigger = true;
			box.size = size;
			return go;
		}

		static GameObject Obstacle<T>(string path, int id, bool text) where T : Obstacle
		{
			var go = Cell(path.Substring(path.LastIndexOf('/') + 1), new Vector2(1.5f, 1.5f), ObstacleLayer);
			var cell = go.AddComponent<T>();
			cell.id = id;
			cell.width = cell.height = 1;
			go.AddComponent<ObstacleVisibility>();
			if (text)
			{
				// The Farm tutorial's hint ("TutorialRam", "TutorialNRam").
				Wiring.Object("Text", go.transform, typeof(Text)).SetActive(false);
			}
			return go;
		}

		static GameObject Bot<T>(string path, int id) where T : Obstacle
		{
			var go = Cell(path.Substring(path.LastIndexOf('/') + 1), new Vector2(1.5f, 1.5f), ObstacleLayer);
			go.AddComponent<Rigidbody2D>().isKinematic = true;
			go.AddComponent<Animator>();
			var bot = go.AddComponent<T>();
			bot.id = id;
			bot.width = bot.height = 1;
			// Blank effects: the smoke that removes itself.
			bot.dropEffectPrefab = Engine.Prefab("FX/smoke");
			bot.shadow = Wiring.Make("shadow", go.transform);
			// The bots' own Awake hides Obstacle's, which reads the cell library: the prefab held the properties.
			bot.properties = CellLibrary.instance.GetItem(id).obstacleProperty;
			go.AddComponent<BotVisibility>();
			return go;
		}

		static GameObject Boost<T>(string name, int id, bool text) where T : Boost
		{
			var go = Cell(name, new Vector2(1.5f, 1.5f), 0);
			// A body, so that the magnet can pull it by its velocity.
			go.AddComponent<Rigidbody2D>();
			go.AddComponent<T>().id = id;
			go.AddComponent<ObstacleVisibility>();
			if (text)
			{
				// The Farm tutorial's hint ("TutorialEat", "TutorialTake").
				Wiring.Object("Text", go.transform, typeof(Text)).SetActive(false);
			}
			return go;
		}

		static GameObject Decor(string name, Type visibility)
		{
			return Wiring.Object(name, null, typeof(SpriteRenderer), visibility);
		}

		/// <summary>
		/// The skin's "Player": tag "Player", a body and a box, PlayerController, PlayerMovement's body, two
		/// BoostStateControllers; a child "sprite" (Animator, SpriteRenderer, Alpha) that the controller animates, the
		/// shadow, and the boost animators "magnet", "godMode", "rocket", hidden until a boost shows them.
		/// </summary>
		static GameObject Player()
		{
			var go = Wiring.Make("Player");
			go.tag = "Player";
			go.AddComponent<Rigidbody2D>();
			go.AddComponent<BoxCollider2D>();
			var sprite = Animated("sprite", go.transform);
			var primary = go.AddComponent<BoostStateController>();
			var additional = go.AddComponent<BoostStateController>();
			var boosts = new Animator[3];
			var names = new[] { "magnet", "godMode", "rocket" };
			for (int i = 0; i < boosts.Length; i++)
			{
				boosts[i] = Animated(names[i], go.transform);
				boosts[i].gameObject.SetActive(false);
			}
			var player = go.AddComponent<PlayerController>();
			player.animator = sprite;
			player.primaryBoost = primary;
			player.additionalBoost = additional;
			player.boosts = boosts;
			Wiring.Wire(player);
			return go;
		}

		static Animator Animated(string name, Transform parent)
		{
			var go = Wiring.Make(name, parent);
			var animator = go.AddComponent<Animator>();
			var alpha = go.AddComponent<Alpha>();
			Wiring.Set(alpha, "spriteRenderer", go.AddComponent<SpriteRenderer>());
			// A fade out from opaque: the blinking before a boost ends fades it out again and again.
			Wiring.Set(alpha, "fadeOutCurve", Level.Curve(0, 1, 0.5f, 0));
			return animator;
		}
	}

	/// <summary>The save window's timer clip: the Image empties over its ten seconds (TimerFilled shows what is left).</summary>
	public class TimerClip : MonoBehaviour
	{
		float elapsed;

		void Update()
		{
			elapsed += Time.deltaTime;
			GetComponent<Image>().fillAmount = 1 - elapsed / 10;
		}
	}
}
