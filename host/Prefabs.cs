using System;
using System.Collections.Generic;
using System.Reflection;
using Garmerel.UI;
using UnityEngine;
using UnityEngine.UI;

namespace BaRunner.Host
{
	/// <summary>
	/// The prefab files: the windows, panels and popups of the prefab tables, the Resources the screens load, and the
	/// animation events the code waits for. Art is a blank placeholder (the engine's Resources gives one for any other path).
	/// </summary>
	public static class Prefabs
	{
		static readonly Dictionary<string, Type> views = new Dictionary<string, Type>
		{
			{ "Windows/settings", typeof(SettingsWindow) }, { "Windows/alert", typeof(AlertWindow) },
			{ "Windows/confirm", typeof(ConfirmWindow) }, { "Windows/confirmTextBtn", typeof(ConfirmTextBtnWindow) },
			{ "Windows/update", typeof(UpdateWindow) }, { "Windows/rate", typeof(RateWindow) }, { "Windows/guide", typeof(GuideWindow) },
			{ "Windows/locationInfo", typeof(LocationInfoWindow) }, { "Windows/locationLockInfo", typeof(LocationLockInfoWindow) },
			{ "Windows/result", typeof(ResultWindow) }, { "Windows/savePanel", typeof(SaveWindow) }, { "Windows/pausePanel", typeof(PausePanel) },
			{ "Windows/news", typeof(NewsWindow) }, { "Windows/questsWindow", typeof(QuestsWindow) },
			{ "Windows/locationUnlocked", typeof(LocationUnlockedWindow) }, { "Windows/socialWindow", typeof(SocialWindow) },
			{ "Windows/authorizeWindow", typeof(AuthorizeWindow) }, { "Windows/achievementShareWindow", typeof(AchievementsWindowShare) },
			{ "Windows/distanceShareWindow", typeof(DistanceShareWindow) }, { "Windows/firstPlaceShareWindow", typeof(FirstPlaceShareWindow) },
			{ "Panels/locations", typeof(LocationsPanel) }, { "Panels/bankCoins", typeof(BankCoinsPanel) },
			{ "Panels/bankMoneys", typeof(BankMoneysPanel) }, { "Panels/topFriends", typeof(TopListPanel) },
			{ "Panels/quests", typeof(QuestsPanel) }, { "Panels/authPanel", typeof(AuthorizePanel) },
			{ "Panels/boostsPanel", typeof(BoostsPanel) }, { "Panels/appearancesPanel", typeof(AppearancesPanel) },
			{ "Panels/skillsPanel", typeof(SkillsPanel) },
			{ "Popups/newRecord", typeof(RecordPopup) }, { "Popups/beaInfo", typeof(Popup) },
			{ "Popups/questComplete", typeof(QuestPopup) }, { "Popups/achievement", typeof(AchievementPopup) },
			{ "Popups/tutorial", typeof(TutorialPopup) },
		};

		public static void Register()
		{
			foreach (var view in views)
			{
				var path = view.Key;
				var type = view.Value;
				Engine.RegisterPrefab(path, () => View(path, type));
			}
			Engine.RegisterPrefab("UI/LoaderWait", () => Wiring.Object("LoaderWait", null, typeof(Loader)));
			Engine.RegisterPrefab("UI/Loading", () =>
			{
				var root = Wiring.Object("Loading", null, typeof(Garmerel.Utils.DontDestroyOnLoad));
				Wiring.Object("Loader", root.transform, typeof(Animator), typeof(Garmerel.Utils.Deactivator));
				return root;
			});
			Engine.RegisterPrefab("UI/TutorialHighlight", () => Wiring.Object("TutorialHighlight", null, typeof(RectTransform), typeof(TutorialHighlight)));
			Engine.RegisterPrefab("Audio/AudioObject", () => Wiring.Object("AudioObject", null, typeof(AudioSource)));

			// The animation clips' events: the loading screen, the loader, a view's show and a panel's hide.
			Engine.AddAnimationEvent("LoadScene", 0.5f, "LoadStartScene");
			Engine.AddAnimationEvent("LoadingDone", 0.5f, "Perform");
			Engine.AddAnimationEvent("Show", 0.3f, "NotifyOnShowAnimationComplete");
			Engine.AddAnimationEvent("HidePanel", 0.3f, "DestroyPanel");
			Engine.AddAnimationEvent("HidePanel", 0.3f, "DestroyIt");
		}

		/// <summary>A window, panel or popup: the view's component on a root with an Animator whose default state shows it.</summary>
		static GameObject View(string path, Type type)
		{
			var go = Wiring.Make(path.Substring(path.IndexOf('/') + 1));
			go.AddComponent<RectTransform>();
			go.AddComponent<Animator>();
			go.AddComponent<DefaultState>().state = "Show";
			Wiring.Add(go, type);
			return go;
		}

		/// <summary>A prefab table (WindowPrefabs, PanelPrefabs, PopupPrefabs): each field points at the prefab of that name.</summary>
		public static T Table<T>(string folder) where T : new()
		{
			var table = new T();
			foreach (var f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				f.SetValue(table, Engine.Prefab(folder + "/" + f.Name).transform);
			}
			return table;
		}
	}

	/// <summary>An animator controller's default state: entered each time the object is enabled.</summary>
	public class DefaultState : MonoBehaviour
	{
		public string state;

		void OnEnable()
		{
			GetComponent<Animator>().Play(state);
		}
	}
}
