using System;
using System.Collections.Generic;
using System.Linq;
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
			// The textures of the server's bundles, which name them by these paths: the locations' previews, skin 3's stamina bar.
			foreach (var texture in new[] { "Previews/preview_2", "Previews/preview_3", "bar_buttom", "bar_top" })
			{
				Engine.RegisterAsset(texture, new Texture2D(256, 256) { name = texture.Substring(texture.LastIndexOf('/') + 1) });
			}

			// The animation clips' events: the loading screen, the loader, a view's show and a panel's hide.
			Engine.AddAnimationEvent("LoadScene", 0.5f, "LoadStartScene");
			Engine.AddAnimationEvent("LoadingDone", 0.5f, "Perform");
			Engine.AddAnimationEvent("Show", 0.3f, "NotifyOnShowAnimationComplete");
			Engine.AddAnimationEvent("HidePanel", 0.3f, "DestroyPanel"); // every panel's hide clip calls its DestroyPanel (which calls DestroyIt)
			Engine.AddAnimationEvent("Timer", 10f, "DismissOnTimer"); // SaveWindow's 10-second countdown (TimerFilled shows fill * 10)
		}

		/// <summary>A window, panel or popup: the view's component on a root with an Animator whose default state shows it.</summary>
		static GameObject View(string path, Type type)
		{
			var go = Wiring.Make(path.Substring(path.IndexOf('/') + 1));
			go.AddComponent<RectTransform>();
			go.AddComponent<Animator>();
			go.AddComponent<DefaultState>().state = "Show";
			var view = go.AddComponent(type);
			Func<GameObject> item;
			if (items.TryGetValue(path, out item))
			{
				var prefab = item();
				Wiring.Set(view, "itemPrefab", prefab);
				if (view is LocationsPanel)
				{
					Wiring.Set(view, "buttonObject", prefab);
				}
			}
			Wiring.Wire(view);
			if (view is Popup && !(view is TutorialPopup))
			{
				go.AddComponent<Garmerel.Utils.DestroyAfter>(); // its show clip ended it (the tutorial's TutorialManager hides)
			}
			Action<Component> dress;
			if (dresses.TryGetValue(path, out dress))
			{
				dress(view);
			}
			Rects(go);
			return go;
		}

		/// <summary>The list item prefab each panel or window instantiates into its grid (its CreateItem callers).</summary>
		static readonly Dictionary<string, Func<GameObject>> items = new Dictionary<string, Func<GameObject>>
		{
			{ "Windows/questsWindow", QuestItem }, { "Panels/quests", QuestItem },
			{ "Panels/locations", () =>
				{
					var location = Item("location", typeof(Button), typeof(LocationButton));
					var c = location.GetComponent<LocationButton>();
					Under(c, Field(c, "countObject"), "countToPass");
					Field(c, "bundlePanel").AddComponent<Animator>();
					Under(c, Field(c, "bundlePanel"), "bundleText").SetActive(false); // shown while the location's bundle is to download
					return location;
				} },
			{ "Panels/boostsPanel", () =>
				{
					var boost = Item("boost", typeof(Button), typeof(Animator), typeof(BoostShopItem));
					Field(boost.GetComponent<BoostShopItem>(), "completeIcon").SetActive(false); // shown at the last level
					return boost;
				} },
			{ "Panels/skillsPanel", () => Item("buff", typeof(Button), typeof(Animator), typeof(BuffShopItem)) },
			{ "Panels/appearancesPanel", () =>
				{
					var skin = Item("skin", typeof(Button), typeof(Animator), typeof(SkinShopItem));
					var c = skin.GetComponent<SkinShopItem>();
					Field(c, "bundlePanel").AddComponent<Animator>();
					Field(c, "bundlePanel").SetActive(false); // shown while the skin's bundle is to download
					Wiring.Object("PriceIcon", Field(c, "buyButton").transform).SetActive(false);
					Field(c, "checkbox").SetActive(false); // shown once the skin is owned
					return skin;
				} },
			{ "Panels/bankCoins", () => Bank(typeof(BankCoinItem)) }, { "Panels/bankMoneys", () => Bank(typeof(BankBucksItem)) },
			{ "Panels/topFriends", () =>
				{
					var top = Item("top", typeof(TopListItem));
					var c = top.GetComponent<TopListItem>();
					Wiring.Set(c, "placeSprites", new List<Sprite>(Sprites("Icons/place", 3)));
					Wiring.Set(c, "frameSprites", new List<Sprite>(Sprites("Icons/frame", 4)));
					Field(c, "youLabel").SetActive(false);
					return top;
				} },
		};

		/// <summary>What a view's prefab held beyond its wired references: groups the code reaches through a field's parent,
		/// arrays, objects that start hidden until the code shows them.</summary>
		static readonly Dictionary<string, Action<Component>> dresses = new Dictionary<string, Action<Component>>
		{
			{ "Windows/settings", c =>
				{
					Wiring.Object("Image", Field(c, "musicBtn").transform, typeof(Image));
					Wiring.Object("Image", Field(c, "soundBtn").transform, typeof(Image));
					Wiring.Set(c, "flagSprites", Sprites("Flags/flag", LocalizationLibrary.AVAILABLE_LANGUAGES.Count));
					Group(c, "profile", "name", "avatar", "logoutBtn");
				} },
			{ "Windows/guide", c => Wiring.Set(c, "sprites", new List<Sprite>(Sprites("Help/page", 4))) }, // helpWindowText1..4
			{ "Windows/rate", c =>
				{
					var stars = new RateStarButton[5];
					var full = new GameObject[5];
					for (int i = 0; i < 5; i++)
					{
						stars[i] = (RateStarButton)Wiring.Object("star" + (i + 1), c.transform, typeof(Button), typeof(RateStarButton)).GetComponent(typeof(RateStarButton));
						Wiring.Set(stars[i], "starsNumber", i + 1); // the star's count, its inspector number
						full[i] = Wiring.Object("fullStar" + (i + 1), c.transform);
					}
					Wiring.Set(c, "starButtons", stars);
					Wiring.Set(c, "fullStars", full);
				} },
			{ "Windows/locationInfo", c =>
				{
					var buffs = new[] { "coin", "pepper", "heart", "goldHorseshoe" };
					foreach (var name in buffs)
					{
						var toggle = Field(c, name).transform;
						toggle.SetParent(Field(c, "buffsPanel").transform, false);
						Wiring.Object("Text", Wiring.Object("Description", toggle).transform, typeof(Text));
						Wiring.Object("Text", toggle, typeof(Text));
						Wiring.Object("PlusBtn", toggle);
						Wiring.Object("Background", toggle);
					}
					Wiring.Set(c, "hintGOs", buffs.Select(b => Field(c, b)).ToArray()); // the buff toggles answer through the hint list
					Places(Field(c, "topFriendsPanel"));
					foreach (var hidden in new[] { "socialBtn", "topBtn", "buffsBtn", "topFriendsPanel" })
					{
						Field(c, hidden).SetActive(false);
					}
				} },
			{ "Windows/questsWindow", c =>
				{
					Group(c, "takeText", "awardText").AddComponent<Text>();
					Field(c, "takeButton").SetActive(false); // shown when every daily quest is done
				} },
			{ "Panels/quests", c => Group(c, "award", "awardCount") },
			{ "Windows/socialWindow", c =>
				{
					var conditions = new List<SocialConditionItem>();
					foreach (var button in new[] { "inviteBtn", "groupBtn", "rateBtn" })
					{
						var item = Group(c, button.Replace("Btn", ""), button);
						item.transform.SetParent(Field(c, "conditionsGrid").transform, false);
						var condition = Wiring.Add<SocialConditionItem>(item);
						Wiring.Set(condition, "conditionBtn", Field(c, button));
						conditions.Add(condition);
					}
					Wiring.Set(c, "condtitons", conditions.ToArray());
					Group(c, "award", "awardCountText");
					Group(c, "take", "takeBtn").SetActive(false);
					Group(c, "auth", "authBtn").SetActive(false);
				} },
			{ "Windows/savePanel", c =>
				{
					foreach (var button in new[] { "forMoneyBtn", "forMoneyWideBtn", "freeBtn", "freeWideBtn", "buffBtn", "buffWideBtn" })
					{
						Field(c, button).SetActive(false); // CheckButtons shows the right choices
					}
					var timer = Field(c, "timerAnimator");
					timer.AddComponent<Image>();
					timer.AddComponent<TimerClip>();
					Wiring.Object("Text", timer.transform, typeof(Text));
					var filled = Wiring.Add<Garmerel.Components.Animation.TimerFilled>(timer);
					filled.saveWindow = (SaveWindow)c;
					timer.AddComponent<DefaultState>().state = "Timer";
				} },
			{ "Panels/skillsPanel", c =>
				{
					c.gameObject.AddComponent<Image>().enabled = false; // its background, shown in LevelScene
					Field(c, "backBtn").SetActive(false);
				} },
			{ "Windows/result", c =>
				{
					Places(Field(c, "topPanel"));
					Under(c, Field(c, "overtakenFriendImage"), "overtakenMyImage"); // shown with the friend it overtook
					Field(c, "overtakenFriendImage").SetActive(false); // shown when the top says so
					Field(c, "leaderImage").SetActive(false);
				} },
			{ "Windows/pausePanel", c => Group(c, "progress", "currentCountQuest") },
			{ "Windows/achievementShareWindow", Share }, { "Windows/locationUnlocked", Share },
			{ "Windows/distanceShareWindow", Share }, { "Windows/firstPlaceShareWindow", Share },
			{ "Panels/bankCoins", Bank }, { "Panels/bankMoneys", Bank },
			{ "Panels/topFriends", c =>
				{
					Field(c, "scroll").SetActive(false);
					Under(c, Field(c, "auth"), "authBtn").SetActive(false);
				} },
		};

		/// <summary>A share button's text and image, which ShareCommand turns into an OK button.</summary>
		static void Share(Component c)
		{
			Wiring.Object("share_text", Field(c, "shareBtn").transform, typeof(Text));
			Wiring.Object("Image", Field(c, "shareBtn").transform, typeof(Image));
		}

		/// <summary>A top of four: each place (hidden until filled) with the player's name, record and photo.</summary>
		static void Places(GameObject top)
		{
			foreach (var place in new[] { "1stPlace", "2ndPlace", "3rdPlace", "4rdPlace" })
			{
				var go = Wiring.Object(place, top.transform);
				Wiring.Object("Text", Wiring.Object("Description", go.transform).transform, typeof(Text));
				Wiring.Object("Scores", go.transform, typeof(Text));
				Wiring.Object("Photo", go.transform, typeof(Image));
				go.SetActive(false);
			}
		}

		static GameObject QuestItem()
		{
			var quest = Item("quest", typeof(QuestItem));
			Group(quest.GetComponent<QuestItem>(), "need", "needCount");
			return quest;
		}

		static GameObject Bank(Type type)
		{
			var bank = Item("bank", type);
			Wiring.Set(bank.GetComponent(type), "images", Sprites("Bank/item", 5));
			return bank;
		}

		static void Bank(Component c)
		{
			Field(c, "backBtn").AddComponent<Button>();
			Field(c, "backBtn").SetActive(false);
			Field(c, "fade").SetActive(false);
			if (c is BankCoinsPanel)
			{
				Group(c, "social", "socialFreeBtn", "socialAwardCount");
			}
		}

		/// <summary>A list item prefab; ItemName numbers each copy so a typed click can pick one (boost2/buyButton).</summary>
		static GameObject Item(string name, params Type[] components)
		{
			var go = Wiring.Object(name, null, components);
			go.AddComponent<ItemName>();
			Rects(go);
			return go;
		}

		/// <summary>Every object under a canvas has a RectTransform (grids and texts are sized and placed through it).</summary>
		static void Rects(GameObject go)
		{
			go.AddComponent<RectTransform>();
			foreach (Transform child in go.transform)
			{
				Rects(child.gameObject);
			}
		}

		static GameObject Field(Component c, string field)
		{
			var value = Wiring.Get(c, field);
			return value as GameObject ?? ((Component)value).gameObject;
		}

		/// <summary>Puts the objects of those fields under a new child: the code reaches the group through a field's parent.</summary>
		static GameObject Group(Component c, string name, params string[] fields)
		{
			return Under(c, Wiring.Make(name, c.transform), fields);
		}

		static GameObject Under(Component c, GameObject group, params string[] fields)
		{
			foreach (var f in fields)
			{
				Field(c, f).transform.SetParent(group.transform, false);
			}
			return group;
		}

		static Sprite[] Sprites(string path, int count)
		{
			return Enumerable.Range(1, count).Select(i => Resources.Load<Sprite>(path + i)).ToArray();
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

	/// <summary>A list item's copy named after its place in the list (boost1, boost2, ...), as the art told them apart.</summary>
	public class ItemName : MonoBehaviour
	{
		void Start()
		{
			int place = 1;
			while (transform.parent.GetChild(place - 1) != transform)
			{
				place++;
			}
			name = name.Replace("(Clone)", "") + place;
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
