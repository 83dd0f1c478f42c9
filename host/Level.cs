using Garmerel.Components.Animation;
using Garmerel.Inputs.Mobile;
using UnityEngine;
using UnityEngine.UI;

namespace BaRunner.Host
{
	/// <summary>LevelScene's objects (GAPS.md section 4); its prefabs are in LevelPrefabs.</summary>
	public static class Level
	{
		public static void Build()
		{
			LevelPrefabs.Register();
			// Created in this order so that each wakes after what its Awake looks up: ObjectPool.instance,
			// "ActiveObjects", Camera.main, the canvas and LevelUI, then LevelController.
			Wiring.Object("ObjectPool", null, typeof(ObjectPool));
			Wiring.Make("ActiveObjects");

			var camera = Wiring.Make("Main Camera");
			camera.tag = "MainCamera";
			camera.transform.position = new Vector3(0, 0, -10);
			// FollowCamera's TARGET_ORTHO_SIZE: it zooms out from there to the screen's size.
			camera.AddComponent<Camera>().orthographicSize = 8.25f;
			// The camera centres 5 units ahead of the player, so the lanes ahead are in view.
			Wiring.Add<FollowCamera>(camera).offset = new Vector3(0, 5, 0);

			var canvas = Scenes.Canvas();
			var ui = Wiring.Object("LevelUI", canvas, typeof(LevelUI)).GetComponent<LevelUI>();
			var activator = (GameObject)Wiring.Get(ui, "staminaActivator");
			activator.AddComponent<Animator>();
			activator.AddComponent<Image>();
			var bar = (Image)Wiring.Get(ui, "staminaBar");
			var barColor = bar.gameObject.AddComponent<Garmerel.Components.Animation.Color>();
			Wiring.Set(barColor, "image", bar);
			Wiring.Set(barColor, "curve", Curve(0, 0, 0.5f, 1));
			var icons = new GameObject[3];
			for (int i = 0; i < icons.Length; i++)
			{
				icons[i] = Wiring.Make("buffIcon" + i, ui.transform);
				icons[i].SetActive(false);
			}
			Wiring.Set(ui, "buffsIcons", icons);
			// Settings shows only while paused (LevelUI.SetSettingsBtnState).
			((Button)Wiring.Get(ui, "settingsBtn")).gameObject.SetActive(false);

			Wiring.Object("SwipeGestureRecognizer", null, typeof(SwipeGestureRecognizer));
			Wiring.Object("PlayerStateController", null, typeof(PlayerStateController));
			var tutorial = Wiring.Object("TutorialController", null, typeof(TutorialController)).GetComponent<TutorialController>();
			tutorial.Hand.AddComponent<Animator>();
			tutorial.Hand.SetActive(false);

			var level = Wiring.Make("LevelController").AddComponent<LevelController>();
			var prestart = Wiring.Make("prestartText", canvas).AddComponent<Text>();
			prestart.text = "3";
			var zoom = prestart.gameObject.AddComponent<Zoom>();
			Wiring.Set(zoom, "label", prestart);
			// The countdown's curve: three dips below 0.55 (3, 2, 1, then GO), one a second.
			Wiring.Set(zoom, "animCurve", Curve(0, 1, 0.75f, 0.5f, 1, 1, 1.75f, 0.5f, 2, 1, 2.75f, 0.5f));
			prestart.gameObject.AddComponent<Shake>();
			level.prestartText = prestart;
			level.runawayBotText = Wiring.Object("runawayBotText", canvas, typeof(Text), typeof(RunawayBotText)).GetComponent<Text>();
			level.runawayBotText.gameObject.SetActive(false);
			level.coinDropTextPool = DropTexts("coinDrop", canvas);
			level.moneyDropTextPool = DropTexts("moneyDrop", canvas);
			Wiring.Set(level, "defaultSkin", Engine.Prefab("Player"));
			level.tileCell = Wiring.Make("tileCell", level.transform).transform;
			// A cell is 2 x 2 units (a 200 px tile at 100 px a unit): lanes at x = -2, 0, 2.
			level.tileCell.gameObject.AddComponent<SpriteRenderer>().sprite = Sprite.Create(null, new Rect(0, 0, 200, 200), new Vector2(0.5f, 0.5f));
			level.spawnTrigger = Engine.Prefab("SpawnTrigger").transform;
		}

		/// <summary>The "+N" texts shown where a coin or money drops: each in a parent that hides itself after a second.</summary>
		static Text[] DropTexts(string name, Transform canvas)
		{
			var texts = new Text[3];
			for (int i = 0; i < texts.Length; i++)
			{
				var holder = Wiring.Object(name + i, canvas, typeof(Animator), typeof(Garmerel.Utils.Deactivator));
				holder.AddComponent<DefaultState>().state = "DropText";
				texts[i] = Wiring.Object("Text", holder.transform, typeof(Text)).GetComponent<Text>();
				holder.SetActive(false);
			}
			return texts;
		}

		/// <summary>An animation curve through (time, value) pairs.</summary>
		public static AnimationCurve Curve(params float[] points)
		{
			var curve = new AnimationCurve();
			for (int i = 0; i < points.Length; i += 2)
			{
				curve.AddKey(new Keyframe(points[i], points[i + 1]));
			}
			return curve;
		}
	}
}
