using System;
using System.Collections;
using System.Linq;
using Garmerel.UI;
using UnityEngine;
using UnityEngine.UI;

namespace BaRunner.Host
{
	/// <summary>
	/// The four scenes as the objects and components each held, and the prefabs they point at (GAPS.md section 4).
	/// </summary>
	public static class Scenes
	{
		public static void Register()
		{
			Prefabs.Register();
			Engine.RegisterScene("LoadScene", BuildLoadScene);
			Engine.RegisterScene("StartScene", BuildStartScene);
			Engine.RegisterScene("MainMenuScene", BuildMainMenuScene);
			Engine.RegisterScene("LevelScene", Level.Build);
		}

		static void BuildLoadScene()
		{
			var main = Wiring.Object("Main", null, typeof(Garmerel.Utils.DontDestroyOnLoad), typeof(Main), typeof(SceneManager),
				typeof(LibraryManager), typeof(PFLogManager), typeof(TutorialManager), typeof(TutorialData), typeof(QuestManager),
				typeof(AchievementsManager), typeof(DeviceInfo), typeof(AudioSource), typeof(AudioManager), typeof(BankManager),
				typeof(UnityAdsController), typeof(NotificationDelegate));
			Wiring.Set(main.GetComponent<SceneManager>(), "loaderPrefab", Engine.Prefab("UI/Loading"));
			Wiring.Set(main.GetComponent<TutorialManager>(), "highlightPrefab", Engine.Prefab("UI/TutorialHighlight"));
			main.GetComponent<TutorialData>().circleSizes = new[] { new Vector2(200, 200), new Vector2(300, 300) };
			Wiring.Set(main.GetComponent<AudioManager>(), "audioObject", Engine.Prefab("Audio/AudioObject"));
			Wiring.Set(main.GetComponent<AudioManager>(), "clips", Clips());
			main.GetComponent<QuestManager>().icons = typeof(QuestLibItem).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(QuestLibItem)))
				.Select(t => new QuestIcon { questType = t.ToString(), sprite = Resources.Load<Sprite>("Icons/Quests/" + t.Name) }).ToList();
			main.GetComponent<BankManager>().icons = new[] { Resources.Load<Sprite>("Icons/coins"), Resources.Load<Sprite>("Icons/moneys") };

			var canvas = Canvas();
			var load = Wiring.Add<LoadScene>(Wiring.Make("LoadScene", canvas));
			((Animator)Wiring.Get(load, "loadingAnimator")).gameObject.AddComponent<LoadingBar>();
		}

		static void BuildStartScene()
		{
			Camera();
			Wiring.Add<StartUI>(Wiring.Make("StartUI", Canvas()));
		}

		static void BuildMainMenuScene()
		{
			Camera();
			var canvas = Canvas();
			var menu = Wiring.Add<MenuUI>(Wiring.Make("MenuUI", canvas));
			foreach (var name in new[] { "questsBtn", "shopBtn", "topListBtn", "boostsBtn", "appearanceBtn", "skillsBtn" })
			{
				var button = ((Button)Wiring.Get(menu, name)).gameObject; // the bottom panel's grass buttons
				button.AddComponent<Animator>();
				button.AddComponent<MenuButton>();
			}
		}

		/// <summary>The "Canvas" of every scene that opens UI, with the window, panel and popup delegates and their prefab tables.</summary>
		public static Transform Canvas()
		{
			var canvas = Wiring.Object("Canvas", null, typeof(Canvas));
			var data = Wiring.Add<WindowsData>(canvas);
			data.prefabs = Prefabs.Table<WindowPrefabs>("Windows");
			Wiring.Add<WindowsDelegate>(canvas);
			Wiring.Add<PanelsData>(canvas).prefabs = Prefabs.Table<PanelPrefabs>("Panels");
			Wiring.Add<PanelsDelegate>(canvas);
			Wiring.Add<PopupData>(canvas).prefabs = Prefabs.Table<PopupPrefabs>("Popups");
			Wiring.Add<PopupDelegate>(canvas);
			Wiring.Make("ScrollablePanelParent", canvas.transform);
			return canvas.transform;
		}

		/// <summary>The menu scene's camera (AudioManager places its sounds at Camera.main).</summary>
		static void Camera()
		{
			Wiring.Object("Main Camera", null, typeof(Camera)).tag = "MainCamera";
		}

		/// <summary>AudioManager's clip table: a blank clip named after each AudioClips value.</summary>
		static object Clips()
		{
			var type = typeof(AudioManager).Assembly.GetType("AudioManagerClip");
			var list = (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(type));
			foreach (AudioClips name in Enum.GetValues(typeof(AudioClips)))
			{
				var clip = Activator.CreateInstance(type);
				Wiring.Set(clip, "clipName", name);
				Wiring.Set(clip, "audioClip", new[] { new AudioClip { name = name.ToString() } });
				list.Add(clip);
			}
			return list;
		}
	}
}
