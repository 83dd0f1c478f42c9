/*
 * Builds the game's static data from a server JSON tree: LoadLocalization fills a
 * LocalizationLibrary from a flat key-to-text map, and LoadLibrary then turns each top-level
 * section (prices, locations, cells, templates, boosts, skins, buffs, quests, bank, platform
 * actions, achievements, client controls) into typed lists on a new LibraryAsset. Display texts
 * are not kept on the items; most loaders build a key such as "skin_5_title", store the server
 * text under that key in the shared localization dictionary, and keep only the key. Because of
 * that shared state, LoadLocalization must run before LoadLibrary, or the text-writing loaders
 * dereference a null localization. Both entry points pass their result to an optional callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Garmerel;
using Garmerel.Extension;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class LibraryLoader
{
    /// <summary>
    /// Asset being filled by the current LoadLibrary call; LoadControls writes into it directly
    /// instead of returning a value, so it must be assigned before that call.
    /// </summary>
    private static LibraryAsset library;
    /// <summary>
    /// Set only by LoadLocalization and written to by most section loaders, which add generated
    /// keys and their texts to its dictionary.
    /// </summary>
    private static LocalizationLibrary localization;

    private static Dictionary<string, int> allQuestCount;
    private static Dictionary<string, int> currentQuestCount;

    /// <summary>
    /// Reads every section by its fixed key from source, so a missing key passes a null token to
    /// the matching loader. Each call replaces the static library with a fresh asset, and the
    /// callback receives it only after all sections, controls included, are filled.
    /// </summary>
    public static void LoadLibrary(JToken source, Action<LibraryAsset> callback)
    {
        Debug.Log("LoadLibary");
        // Created before the sections are read because LoadControls reaches it through the static
        // field.
        library = ScriptableObject.CreateInstance<LibraryAsset>();

        library.price = LoadPrice(source["price"]);
        library.location = LoadLocation(source["location"]);
        library.cell = LoadCell(source["cell"]);
        library.template = LoadTemplate(source["template"]);
        library.gTemplate = LoadGTemplate(source["graphic_template"]);
        library.boost = LoadBoosts(source["boost"]);
        library.skin = LoadSkin(source["skin"]);
        library.buff = LoadBuff(source["buff"]);
        library.quests = LoadQuests(source["quest"]);
        library.bank = LoadBank(source["bank"]);
        library.platformAction = LoadPlatformAction(source["platformAction"]);
        library.achievements = LoadAchievements(source["achievement"]);
        // Runs last and fills library.controls itself rather than returning a library like the
        // other loaders.
        LoadControls(source["control"]["client"]);

        // A null callback is allowed; the asset is still built and kept in the static field.
        if (callback != null)
            callback(library);
    }

    /// <summary>
    /// Copies only each entry's "id" into the item's name; no other price data is read from this
    /// section.
    /// </summary>
    private static PriceLibrary LoadPrice(JToken source)
    {
        PriceLibrary pl = new PriceLibrary();
        pl.items = new List<PriceLibItem>();

        foreach (JToken s in source)
        {
            PriceLibItem p = new PriceLibItem();
            p.name = (string)s["id"];
            pl.items.Add(p);
        }

        return pl;
    }

    /// <summary>
    /// Maps the client control block one field at a time with explicit casts, so each listed key is
    /// read as the stated number, flag or string.
    /// </summary>
    private static void LoadControls(JToken source)
    {
        library.controls = new Controls();
        library.controls.staticUrl = (string)source["staticURL"];
        library.controls.tryStaticUrl = (string)source["try_staticURL"];
        library.controls.staminaDelayTimer = (float)source["staminaDelayTimer"];
        library.controls.staminaDecreaseTimer = (float)source["staminaDecreaseTimer"];
        library.controls.maxDropUnbreakable = (int)source["maxDropUnbreakable"];
        library.controls.maxDropBreakable = (int)source["maxDropBreakable"];
        library.controls.maxDropRunawayBot = (int)source["maxDropRunawayBot"];
        library.controls.maxDropComingBot = (int)source["maxDropComingBot"];
        library.controls.maxSpeedRunawayBot = (float)source["maxSpeedRunawayBot"];
        library.controls.deltaSpeedRunawayBot = (float)source["deltaSpeedRunawayBot"];
        library.controls.transportBotAmmunitionCount = (int)source["transportBotAmmunitionCount"];
        library.controls.transportBotSpawnFrequency = (int)source["transportBotSpawnFrequency"];
        // The three fixed keys become array slots in order: "one" at index 0, "two" at 1, "three"
        // at 2.
        library.controls.questChangePrices = new int[] { (int)source["questChangePrices"]["one"],
                                                         (int)source["questChangePrices"]["two"],
                                                         (int)source["questChangePrices"]["three"] };
        library.controls.firstRestartPrice = new Price(source["firstRestartPrice"]);
        library.controls.restartDeltaPrice = (int)source["restartDeltaPrice"];
        library.controls.underConstructionLocation = (int)source["underConstruction"];
        library.controls.rateAppTimeout = (int)source["rateAppTimeout"];
        library.controls.needShowRate = (bool)source["needShowRate"];
        library.controls.questNotyfiTime = (string)source["questNotifyTime"];
        library.controls.socialAward = (int)source["socialAward"];
        // Created empty here and filled after the other fields from the happyTime array, keeping
        // the server's order.
        library.controls.happyTime = new List<string>();
        library.controls.supportPage = (string)source["supportPage"];
        library.controls.FBGroup = (string)source["FBGroup"];
        library.controls.VKGroup = (string)source["VKGroup"];
        library.controls.VKGroupID = (string)source["VKGroupID"];

        foreach (JToken happyTime in source["happyTime"])
            library.controls.happyTime.Add((string)happyTime);

        library.controls.logAvailable = (bool)source["logAvailable"];
    }

    /// <summary>
    /// Each location gets localization keys built from its id, for example id 3 gives
    /// "location_3_title" and "location_3_enemyTitle", with the server texts stored under them; the
    /// item keeps only the keys.
    /// </summary>
    private static LocationLibrary LoadLocation(JToken source)
    {
        LocationLibrary ll = new LocationLibrary();
        ll.items = new List<LocationLibItem>();

        foreach (JToken s in source)
        {
            LocationLibItem l = new LocationLibItem();
            l.speed = new Speed();
            l.id = (int)s["id"];
            l.title = "location_" + l.id + "_title";
            localization.dict.Set(l.title, (string)s["title"]);
            l.enemyTitle = "location_" + l.id + "_enemyTitle";
            localization.dict.Set(l.enemyTitle, (string)s["enemyTitle"]);
            l.enemyTitleVP = "location_" + l.id + "_enemyTitleVP";
            localization.dict.Set(l.enemyTitleVP, (string)s["enemyTitleVP"]);
            l.throwObjectRP = "location_" + l.id + "_throwObjectRP";
            localization.dict.Set(l.throwObjectRP, (string)s["throwObjectRP"]);
            l.speed.min = (float)s["speed"]["min"];
            l.speed.max = (float)s["speed"]["max"];
            l.speed.deltaSpeed = (float)s["speed"]["deltaSpeed"];
            l.speed.deltaSpeedUp = (float)s["speed"]["deltaSpeedUp"];
            l.unlockData = new UnlockData(s["unlockPoints"]);
            l.bundle = new BundleData(s["bundle"]);
            // Defaults for a location with no unlock cost: an empty Price and skin 0. These stay
            // when the unlock type is empty or is neither "currency" nor "skin".
            l.unlockPrice = new Price(null);
            l.unlockSkin = 0;
            if ((string)s["unlockPrice"]["type"] != string.Empty)
            {
                // A "currency" unlock writes the currency id and count into the price, while a
                // "skin" unlock stores only the skin id and leaves the price empty.
                if ((string)s["unlockPrice"]["type"] == "currency")
                    l.unlockPrice.SetManual((int)s["unlockPrice"]["details"]["id"], (int)s["unlockPrice"]["details"]["count"]);
                else if ((string)s["unlockPrice"]["type"] == "skin")
                    l.unlockSkin = (int)s["unlockPrice"]["details"]["id"];
            }

            // Each segment group becomes one SegmentRoot, and its difficulty text decides which
            // location field receives it.
            foreach (JToken r in s["segment"])
            {
                SegmentRoot segmentsRoot = new SegmentRoot();
                segmentsRoot.segments = new List<SegmentData>();
                Difficulty difficulty = Difficulty.Undefined;

                // Texts other than the five listed leave the difficulty Undefined.
                switch ((string)r["difficulty"])
                {
                    case "first":
                        difficulty = Difficulty.First;
                        break;
                    case "simple":
                        difficulty = Difficulty.Simple;
                        break;
                    case "medium":
                        difficulty = Difficulty.Medium;
                        break;
                    case "hard":
                        difficulty = Difficulty.Hard;
                        break;
                    case "tutor":
                        difficulty = Difficulty.Tutorial;
                        break;
                }

                segmentsRoot.difficulty = difficulty;

                foreach (JToken t in r["block"])
                {
                    SegmentData segment = new SegmentData();
                    segment.id = (int)t["id"];

                    // Block types outside the four listed texts stay Undefined but the segment is
                    // still added.
                    BlockType blockType = BlockType.Undefined;

                    switch ((string)t["type"])
                    {
                        case "first":
                            blockType = BlockType.First;
                            break;
                        case "common":
                            blockType = BlockType.Common;
                            break;
                        case "special":
                            blockType = BlockType.Special;
                            break;
                        case "transport":
                            blockType = BlockType.Transport;
                            break;
                    }

                    segment.blockType = blockType;

                    foreach (JToken templ in t["template"])
                    {
                        // Assumes the new SegmentData already holds a blocks list; the template
                        // ids are appended in server order.
                        segment.blocks.Add((int)templ);
                    }

                    segmentsRoot.segments.Add(segment);
                }

                // An Undefined group is built but stored nowhere. Two groups with the same
                // difficulty leave only the later one on the location.
                if (difficulty == Difficulty.Simple)
                {
                    l.segmentsRootSimple = segmentsRoot;
                }
                else if (difficulty == Difficulty.Medium)
                {
                    l.segmentsRootMedium = segmentsRoot;
                }
                else if (difficulty == Difficulty.Hard)
                {
                    l.segmentsRootHard = segmentsRoot;
                }
                else if (difficulty == Difficulty.Tutorial)
                {
                    l.segmentsRootTutorial = segmentsRoot;
                }
                else if (difficulty == Difficulty.First)
                {
                    l.segmentsRootFirst = segmentsRoot;
                }
            }

            ll.items.Add(l);
        }

        return ll;
    }

    /// <summary>
    /// Bank products keep the server title as plain text rather than a localization key.
    /// </summary>
    private static BankLibrary LoadBank(JToken source)
    {
        BankLibrary bl = new BankLibrary();
        bl.items = new List<BankLibItem>();

        foreach (JToken s in source)
        {
            BankLibItem b = new BankLibItem();
            b.id = (int)s["id"];
			b.title = (string)s["title"];
            b.identifier = (string)s["productId"];
            b.currency = (int)s["currency"];

            // Amount and price are optional; when absent they keep whatever value a new
            // BankLibItem starts with.
            if (s["amount"] != null)
                b.amount = (int)s["amount"];

            if (s["price"] != null)
                b.price = (float)s["price"];

            bl.items.Add(b);
        }
        return bl;
    }

    /// <summary>
    /// Only the first entry of the condition array is read; any further conditions are ignored, and
    /// an empty array leaves the fresh condition object unfilled.
    /// </summary>
    private static AchievementsLibrary LoadAchievements(JToken source)
    {
        AchievementsLibrary al = new AchievementsLibrary();
        al.items = new List<AchievementLibItem>();

        foreach (JToken s in source)
        {
            AchievementLibItem a = new AchievementLibItem();
            a.achievementCondition = new AchievementCondition();
            a.id = (int)s["id"];
            a.title = "achievement_" + a.id + "_title";
            localization.dict.Set(a.title, (string)s["title"]);
            a.googleAchievemetID = (string)s["type"];

            if (((JArray)s["condition"]).Count > 0)
            {
                a.achievementCondition.type = (string)s["condition"][0]["data"]["Type"];
                a.achievementCondition.mainModifier = (string)s["condition"][0]["data"]["ModifierType"];
                a.achievementCondition.optionalModifier = (string)s["condition"][0]["data"]["ModifierParam"];
                a.achievementCondition.needCount = (int)s["condition"][0]["data"]["value"];
                a.achievementCondition.targetInfo = (string)s["condition"][0]["data"]["targetInfo"];
                // The condition signature is the plain concatenation of four strings, for example
                // type "Run" and main modifier "Distance" with empty optional modifier and target
                // give "RunDistance".
                a.achievementCondition.toString = a.achievementCondition.type +
                                                  a.achievementCondition.mainModifier +
                                                  a.achievementCondition.optionalModifier +
                                                  a.achievementCondition.targetInfo;
            }

            al.items.Add(a);
        }

        return al;
    }

	private static BoostLibrary LoadBoosts(JToken source)
	{
		BoostLibrary bl = new BoostLibrary();
		bl.items = new List<BoostLibItem>();

		foreach (JToken s in source)
		{
			BoostLibItem b = new BoostLibItem();
			b.id = (int)s["id"];
			b.title = "boost_" + b.id + "_title";
			localization.dict.Set(b.title, (string)s["title"]);
			b.price = new Price(s["price"]);

			// Efficiency levels are optional; without them the item's efficiencies stay as a new
			// BoostLibItem has them. When present, array slot i holds the i-th server entry, so
			// levels keep the server order.
			if (s["efficiency"] != null)
			{
				JArray efficiences = (JArray)s["efficiency"];
				BoostEfficiency[] be = new BoostEfficiency[efficiences.Count];

				for (int i = 0; i < efficiences.Count; i++)
				{
					BoostEfficiency ef = new BoostEfficiency();
					ef.level = (int)efficiences[i]["level"];
					ef.efficiency = (float)efficiences[i]["efficiency"];
					ef.price = (int)efficiences[i]["price"];

					be[i] = ef;
				}

				b.efficiencies = be;
			}


			b.description = "boost_" + b.id + "_description";
			localization.dict.Set(b.description, (string)s["description"]);
			b.fakePrice = (int)s["fakePrice"];
			b.pictureUrl = (string)s["picture"];
			bl.items.Add(b);
		}
		return bl;
	}

    private static SkinLibrary LoadSkin(JToken source)
    {
        SkinLibrary sl = new SkinLibrary();
        sl.items = new List<SkinLibItem>();

        foreach (JToken s in source)
        {
            SkinLibItem sk = new SkinLibItem();
            sk.id = (int)s["id"];
            sk.title = "skin_" + sk.id + "_title";
            localization.dict.Set(sk.title, (string)s["title"]);
            sk.description = "skin_" + sk.id + "_description";
            localization.dict.Set(sk.description, (string)s["description"]);
            sk.efficiency = (string)s["efficiency"];
            sk.buffPower = (int)s["buffPower"];
            sk.fillBarAmount = (int)s["barMax"];
            sk.fakePrice = (int)s["fakePrice"];
            sk.price = new Price(s["price"]);
            sk.pictureUrl = (string)s["picture"];
            sk.bundle = new BundleData(s["bundle"]);
            sl.items.Add(sk);
        }
        return sl;
    }

    /// <summary>
    /// The sale range is read from the same price token that is then passed to the Price
    /// constructor, so both come from one "price" object.
    /// </summary>
    private static BuffLibrary LoadBuff(JToken source)
    {
        BuffLibrary bl = new BuffLibrary();
        bl.items = new List<BuffLibItem>();

        foreach (JToken s in source)
        {
            BuffLibItem bu = new BuffLibItem();
            bu.id = (int)s["id"];
            bu.title = "buff_" + bu.id + "_title";
            localization.dict.Set(bu.title, (string)s["title"]);
            bu.discountFrom = (int)s["price"]["sale"]["from"];
            bu.discountTo = (int)s["price"]["sale"]["to"];
            bu.fakePrice = (int)s["fakePrice"];
            bu.price = new Price(s["price"]);
            bu.pictureUrl = (string)s["picture"];
            bu.efficiency = "buff_" + bu.id + "_efficiency";
            localization.dict.Set(bu.efficiency, (string)s["efficiency"]);
            bu.description = "buff_" + bu.id + "_description";
            localization.dict.Set(bu.description, (string)s["description"]);
            bl.items.Add(bu);
        }
        return bl;
    }

    private static CellLibrary LoadCell(JToken source)
    {
        CellLibrary cl = new CellLibrary();
        cl.items = new List<CellLibItem>();

        foreach (JToken s in source)
        {
            CellLibItem c = new CellLibItem();
            c.id = (int)s["id"];
            c.title = (string)s["title"];
            c.points = (int)s["points"];

            // The server flag names map as overJump to isJumpable, breakable to isBreakable and
            // moving to isMovable.
            ObstacleProperty op = new ObstacleProperty();
            op.isJumpable = (bool)s["flags"]["overJump"];
            op.isBreakable = (bool)s["flags"]["breakable"];
            op.isMovable = (bool)s["flags"]["moving"];

            c.obstacleProperty = op;

            cl.items.Add(c);
        }
        return cl;
    }
        
    /// <summary>
    /// Reads a fixed grid of 6 rows by 3 columns whose keys are the digits as strings, so a
    /// template must contain all 18 cells.
    /// </summary>
    private static TemplateLibrary LoadTemplate(JToken source)
    {
        TemplateLibrary tl = new TemplateLibrary();
        tl.items = new List<TemplateLibItem>();

        foreach (JToken s in source)
        {
            TemplateLibItem t = new TemplateLibItem();
            t.id = (int)s["id"];
            t.title = (string)s["title"];

            Template template = new Template();

                template.obstacles = new List<SArray>();
                template.boosts = new List<SArray>();

            SArray co = new SArray();

                SArray bo = new SArray();

                // Rows are the outer loop, so both lists are in row-major order: the cell at row
                // 2, column 1 lands at index 2 * 3 + 1 = 7, and each list ends with 18 entries.
                for (int h = 0; h < 6; h++)
                {
                    for (int w = 0; w < 3; w++)
                    {
                        co.height = h;
                        co.width = w;
                        // Each grid cell carries both values: "cell" goes to the obstacle list and
                        // "boost" to the boost list with the same coordinates.
                        co.val = (int)s["block"][h.ToString()][w.ToString()]["cell"];

                        bo.height = h;
                        bo.width = w;
                        bo.val = (int)s["block"][h.ToString()][w.ToString()]["boost"];

                        template.obstacles.Add(co);
                        template.boosts.Add(bo);
                    }
                }

            t.template = template;
            tl.items.Add(t);
        }
        return tl;
    }

    /// <summary>
    /// Unlike LoadTemplate, the grid size comes from the data and only the listed cells are stored,
    /// so the lists are sparse.
    /// </summary>
    private static GTemplateLibrary LoadGTemplate(JToken source)
    {
        GTemplateLibrary gtl = new GTemplateLibrary();
        gtl.items = new List<GTemplateLibItem>();

        foreach (JToken s in source)
        {
            GTemplateLibItem t = new GTemplateLibItem();
            t.id = (int)s["id"];
            t.title = (string)s["title"];

            Template template = new Template();

            template.obstacles = new List<SArray>();
            template.boosts = new List<SArray>();

            SArray co = new SArray();

            SArray bo = new SArray();

            // The size is kept on the item itself, not on the template lists.
            t.width = (int)s["block"]["size"]["width"];
            t.height = (int)s["block"]["size"]["height"];

            JArray boosts = (JArray)s["block"]["boost"];
            JArray obstacles = (JArray)s["block"]["cell"];

            foreach (JToken j in obstacles)
            {
                // Each cell entry is an array of x, y and an object whose "id" is the value; note
                // width takes index 0 and height index 1.
                co.width = (int)j[0];
                co.height = (int)j[1];
                co.val = (int)j[2]["id"];
                template.obstacles.Add(co);
            }

            foreach(JToken j in boosts)
            {
                bo.width = (int)j[0];
                bo.height = (int)j[1];
                bo.val = (int)j[2]["id"];
                template.boosts.Add(bo);
            }

            t.template = template;
            gtl.items.Add(t);
        }
        return gtl;
    }

    /// <summary>
    /// Each server quest may hold several conditions, and every condition with a known type id
    /// becomes its own quest object sharing that quest's id, title key, picture, daily flag and
    /// drop.
    /// </summary>
    public static QuestLibrary LoadQuests(JToken source)
    {
        QuestLibrary ql = new QuestLibrary();

        // Counts the position of s in source so that source[i] below reads the same entry; it
        // advances once per server quest, not per condition.
        int i = 0;

        foreach (JToken s in source)
        {
            JArray conditions = (JArray)s["condition"];
            JToken drops = null;
            // Only the first drop is used; with no drop the quest keeps an empty QuestDrop.
            if (((JArray)s["drop"]).Count > 0)
            {
                drops = ((JArray)s["drop"])[0];
            }

            foreach (JToken c in conditions)
            {
                int type = (int)c["id"];
                JToken data = c["data"];

                QuestLibItem qi = new QuestLibItem();
                QuestDrop qd = new QuestDrop();

                // Each modifier is read only when present, so absent ones keep the new item's
                // values.
                if (data["value"] != null)
                    qi.value = (int)data["value"];
                if (data["oneMileage"] != null)
                    qi.oneMileage = (bool)data["oneMileage"];
                if (data["withoutFail"] != null)
                    qi.withoutFail = (bool)data["withoutFail"];
                if (data["cabbage"] != null)
                    qi.cabbage = (bool)data["cabbage"];
                if (data["coins"] != null)
                    qi.coins = (bool)data["coins"];
                // A boost id is set only when withBoost exists and its value flag is true.
                if (data["withBoost"] != null && (bool)data["withBoost"]["value"])
                    qi.boostID = (int)data["withBoost"]["id"];
                
                if (drops != null)
                {
                    if(drops["count"] != null)
                        qd.count = (int)drops["count"];

                    if (drops["id"] != null)
                    {
                        // A drop id of 1 means coins; every other id, not only 2, is treated as
                        // the other currency.
                        if ((int)drops["id"] == 1)
                            qd.currency = Currency.Coins;
                        else
                            qd.currency = Currency.Moneys;
                    }
                }

                qi.id = (int)source[i]["id"];
                qi.title = "quest_" + qi.id + "_title";
                localization.dict.Set(qi.title, (string)source[i]["title"]);
                qi.pictureUrl = (string)source[i]["picture"];
                // Only the exact type text "daily" marks a daily quest.
                qi.isDailyQuest = ((string)source[i]["type"]) == "daily" ? true : false;
                qi.drop = qd;

                // Condition types without a case here, for example 2 or 5, create no quest and the
                // condition is dropped.
                switch (type)
                {
                    case 1:
                        DistanceQuest dq = new DistanceQuest();

                        dq.Init(qi);
                        dq.coins = (bool)data["coins"];

                        ql.distanceQuests.Add(dq);
                        break;
                    // Type 3 builds the same distance quest as type 1 but flags it as a special
                    // event.
                    case 3:
                        DistanceQuest sdq = new DistanceQuest();

                        sdq.Init(qi);
                        sdq.coins = (bool)data["coins"];
                        sdq.isSpecialEvent = true;

                        ql.distanceQuests.Add(sdq);
                        break;
                    case 4:
                        ObstacleQuest oq = new ObstacleQuest();
                        
                        oq.Init(qi);
                        oq.obstacleType = (string)data["obstacleType"]["type"];
                        oq.action = (string)data["action"];
                        oq.locationID = (int)data["obstacleType"]["data"]["location"];
                        oq.obstacleID = (int)data["obstacleType"]["data"]["cell"];
                        // The lookup key is the lowercased join of type, action and cell id, for
                        // example "Cell", "Break" and 7 give "cellbreak7".
                        oq.key = (oq.obstacleType + oq.action + oq.obstacleID).ToLower();

                        ql.obstacleQuests.Add(oq);
                        break;
                    case 8:
                        CollectQuest cq = new CollectQuest();
                        
                        cq.Init(qi);
                        cq.item = (string)data["type"];
                        if (cq.item == "boost")
                            cq.boostID = (int)data["boost"]["id"];

                        ql.collectQuests.Add(cq);
                        break;
                    case 9:
                        AccumulateQuest aq = new AccumulateQuest();

                        aq.Init(qi);
                        // True only when the value reads as the exact text "true".
                        aq.accumulate = ((string)data["accumulate"]) == "true";

                        ql.accumulateQuests.Add(aq);
                        break;
                    case 10:
                        FailQuest fq = new FailQuest();

                        fq.Init(qi);
                        fq.obstacleType = (string)data["obstacleType"]["type"];

                        ql.failQuests.Add(fq);
                        break;
                    case 11:
                        RessurectQuest resq = new RessurectQuest();

                        resq.Init(qi);

                        ql.ressurectQuests.Add(resq);
                        break;
                    case 12:
                        FriendQuest friendq = new FriendQuest();

                        friendq.Init(qi);
                        // The friend action and, below, the shop action and item type are parsed
                        // from text into the quest classes' enums through ParseHelper.
                        friendq.action = ParseHelper.EnumParse<FriendQuest.FriendAction>((string)data["type"], true);

                        ql.friendQuests.Add(friendq);
                        break;
                    case 13:
                        LocationQuest locationq = new LocationQuest();

                        locationq.Init(qi);
                        locationq.locationID = (int)data["zone"];

                        ql.locationQuests.Add(locationq);
                        break;
                    case 14:
                        ShopQuest shopq = new ShopQuest();

                        shopq.Init(qi);
                        shopq.action = ParseHelper.EnumParse<ShopQuest.ShopActionType>((string)data["action"], true);
                        shopq.item = ParseHelper.EnumParse<ShopQuest.ItemType>((string)data["type"]["type"], true);

                        ql.shopQuests.Add(shopq);
                        break;
                }
            }
            i++;
        }

        return ql;
    }

    /// <summary>
    /// Localization keys carry both the action id and the index of the param entry, for example the
    /// second request message of action 4 is "platformAction_4_message_1".
    /// </summary>
    private static PlatformActionLibrary LoadPlatformAction(JToken source)
    {
        PlatformActionLibrary pl = new PlatformActionLibrary();
        pl.items = new List<PlatformActionLibItem>();

        foreach (JToken s in source)
        {
            PlatformActionLibItem p = new PlatformActionLibItem();
            p.id = (int)s["id"];

            p.message = new List<string>();
            p.wallpost = new List<PlatformActionWallpost>();

            int i = 0;

            foreach (JToken l in s["action"]["param"])
            {
                // The action type is read per param; "request" fills messages, "wallpost" fills
                // wallposts, and any other type leaves both lists empty while still counting the
                // index.
                if ((string)s["action"]["type"] == "request")
                {
                    p.message.Add("platformAction_" + p.id + "_message_" + i);
                    localization.dict.Set("platformAction_" + p.id + "_message_" + i, (string)l["message"]);
                }
                else if ((string)s["action"]["type"] == "wallpost")
                {
                    PlatformActionWallpost pw = new PlatformActionWallpost();

                    pw.title = "platformAction_" + p.id + "_wallpost_title_" + i;
                    localization.dict.Set(pw.title, (string)l["title"]);

                    pw.description = "platformAction_" + p.id + "_wallpost_description_" + i;
                    localization.dict.Set(pw.description, (string)l["description"]);

                    // The picture name is stored through the localization dictionary like the
                    // texts, while pictureUrl stays a plain field on the wallpost.
                    pw.picture = "platformAction_" + p.id + "_wallpost_picture_" + i;
                    localization.dict.Set(pw.picture, (string)l["picture"]);

                    pw.pictureUrl = (string)l["pictureUrl"];

                    p.wallpost.Add(pw);
                }

                i++;
            }

            pl.items.Add(p);
        }

        return pl;
    }

    /// <summary>
    /// Creates a new localization asset on each call, so keys written by an earlier LoadLibrary
    /// stay on the previous instance; call this first, then LoadLibrary.
    /// </summary>
    public static void LoadLocalization(JToken source, Action<LocalizationLibrary> callback)
    {
        localization = ScriptableObject.CreateInstance<LocalizationLibrary>();

        // Re-serializes the token and reads it back as a flat string-to-string map, so source is
        // expected to be a single object of key and text pairs.
        Dictionary<string, string> libraryDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(source.ToString());

        foreach (KeyValuePair<string, string> keyValue in libraryDictionary)
        {
            localization.dict.Set(keyValue.Key, keyValue.Value);
        }

        // The callback may be null; the dictionary is still kept in the static field for
        // LoadLibrary.
        if (callback != null)
            callback(localization);
    }
}
