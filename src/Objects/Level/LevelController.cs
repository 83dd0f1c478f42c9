/*
 * Builds and runs an endless lane level. Awake reads the static location id and collects every
 * obstacle and boost key used by the location's segment templates. It then loads their prefabs
 * either from Resources or, one asset at a time, from downloaded asset bundles, fetching skin
 * assets first when the current skin is not the default. Once the prefabs are cached and
 * registered as startup pools, the player and its controllers are created, lane sizes are measured
 * and the first template blocks are spawned behind a zoom-and-shake countdown. Segments are then
 * used difficulty by difficulty, one 20-row block per SpawnSegment call, while SetPause and
 * ResumeGame gate the run through static events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities;
using Garmerel;
using Garmerel.Components.Animation;
using Garmerel.Constants;
using Garmerel.Utils;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class LevelController : MonoBehaviour
{
    /// <summary>
    /// Skin assets downloaded by DownloadSkinRes, keyed by the name they were requested under.
    /// CreatePlayer reads the "Player" entry, and LoadBoosts reads entries whose path is in
    /// skinRes.
    /// </summary>
    public Dictionary<string, Object> skinObjs = new Dictionary<string, Object>();

    /// <summary>
    /// Vertical offset applied only to the obstacle and boost cells of the tutorial blocks spawned
    /// in InitSegments. Background and decor rows ignore it.
    /// </summary>
    public const float firstObstacleOffsetY = 30;
    public const int cellsInLine = 3;
    /// <summary>
    /// Rows per template block. SpawnTemplateBlock loops this many times and treats row 19 as the
    /// last one.
    /// </summary>
    public const int templateHeight = 20;
    private const int dirtFrequency = 7;

    public Text prestartText;
    public Text runawayBotText;

    public Text[] coinDropTextPool;
    public Text[] moneyDropTextPool;

    [SerializeField] private GameObject defaultSkin;

    /// <summary>
    /// Obstacle key to startup pool size: 50 each from LoadCells, plus what the level behaviour's
    /// AddDecor adds. Its count sizes the startup pool array in Awake.
    /// </summary>
    private Dictionary<int, int> listObjOnLevel = new Dictionary<int, int>();
    /// <summary>
    /// Boost key to pool size, 150 per kind. Keys 0 and 6 are never added.
    /// </summary>
    private Dictionary<int, int> listBoostOnLevel = new Dictionary<int, int>();
    /// <summary>
    /// Prefab per resource path, filled while loading. Every later Spawn looks its path up here, so
    /// a path absent from it throws KeyNotFoundException at spawn time.
    /// </summary>
    private Dictionary<string, GameObject> cachedResources = new Dictionary<string, GameObject>();
    /// <summary>
    /// Key to resource path, filled by the level behaviour. Background and dirt prefixes are
    /// reached through backgroundIDs and specialBackgroundIDs.
    /// </summary>
    private Dictionary<int, string> keyPath = new Dictionary<int, string>();
    /// <summary>
    /// Bundle paths still to fetch, mapped to their pool size. Each entry is removed as its asset
    /// arrives.
    /// </summary>
    private Dictionary<string, int> objList = new Dictionary<string, int>();

    private List<LevelSegment> tutorialSegment = new List<LevelSegment>();
    private List<LevelSegment> firstSegment = new List<LevelSegment>();
    private List<LevelSegment> simpleSegment = new List<LevelSegment>();
    private List<LevelSegment> mediumSegments = new List<LevelSegment>();
    private List<LevelSegment> hardSegments = new List<LevelSegment>();

    /// <summary>
    /// Working copy of the current difficulty's segments in play order. SpawnSegment removes the
    /// head once its last template block is spawned.
    /// </summary>
    private List<LevelSegment> shuffledSegments = new List<LevelSegment>();
    /// <summary>
    /// Parallel to currentDifficulty, with index 0 as the difficulty being played. Both lists are
    /// always inserted into and removed from together.
    /// </summary>
    private List<List<LevelSegment>> segmentSequence = new List<List<LevelSegment>>();
    private List<Difficulty> currentDifficulty = new List<Difficulty>();

    private ILevel levelBehaviour;

    private readonly Vector3 startGatePos = new Vector3(-0.45f, 9f, 0f);

    private string[][] dataPairs;
    private float tempDistance;

    /// <summary>
    /// Number of dirt variants: [0] for normal rows and [1] for event rows, set by the level
    /// behaviour. Used as the exclusive upper bound in RandomCell.
    /// </summary>
    private int[] decorCounts = new int[2];

    /// <summary>
    /// Remaining tutorial hint labels per kind. Each is decremented when a hint text is switched on
    /// in SpawnTemplateBlock.
    /// </summary>
    private int eatCount = 6;
    private int ramCount = 3;
    private int dangerCount = 1;
    private int takeCount = 1;

    public Transform tileCell;
    public Transform obstaclesRoot;
    public Transform spawnTrigger;

    /// <summary>
    /// Location id, set before this scene loads. A value of 1 selects the Resources path in Awake
    /// and enables tutorial hints.
    /// </summary>
    public static int id;
    public static int[] buffsID;
    public static int[] availableBuffsID;

    public LocationLibItem locationItem;

    public float cellWidth;
    public float cellHeight;
    public float leftCell;
    public float middleCell;
    public float rightCell;

    public static int createdLines;
    /// <summary>
    /// Y of the next decor and background row. DrawDecor advances it and rounds it to two decimals;
    /// cellPosY is the separate Y for obstacle rows.
    /// </summary>
    public float currentCellY;
    public float cellPosY;
    public float staminaDelta;
    public bool isEventStarted;
    public bool isUseFreeReincornetion;

    private int[] backgroundIDs;
    private int[] specialBackgroundIDs;

    public int restartCount;
    public int restartPrice;

    private bool isSegmentShuffled;
    private bool isEndOfSegment;
    private bool canSpawnTrigger;

    private string bundleUrl;
    private uint crc;

    private SkinLibItem skinItem;
    /// <summary>
    /// Resource names of the current skin, taken at construction. LoadBoosts uses it to choose
    /// skinObjs over Resources.
    /// </summary>
    private readonly List<string> skinRes = new List<string>(CELL.FindSkinRes(UserData.instance.skins.GetCurrentSkin()));

    private List<string> skinResList;

    private uint skinCrc;
    private string skinBundleUrl;

    /// <summary>
    /// Next free slot in ObjectPool.instance.startupPools. Each loaded prefab writes there and
    /// increments it.
    /// </summary>
    private int cellsIndex = 0;

    /// <summary>
    /// Pool templates are instantiated at y -1000, away from the rows being built.
    /// </summary>
    private Vector3 outsideCameraPosition = new Vector3(0, -1000, 0);

    private Zoom zoomCom;
    private Shake shakeCom;

    public bool isPause;
    /// <summary>
    /// True from the end of loading until the countdown zoom ends. While set, SetPause and
    /// ResumeGame only pause or resume the zoom and shake.
    /// </summary>
    private bool isGateStage;
    /// <summary>
    /// Global row counter across all blocks, used as a negative sorting order.
    /// </summary>
    private int line;
    private bool isGateSpawned;

    private int currentPlayerSkin;

    private List<GTemplateLibItem> templateItems = new List<GTemplateLibItem>();
    private bool _isRemoteLocation;
    private SegmentData segmentData;
    /// <summary>
    /// Index of the next template block within the current segment. It wraps to 0 when the segment
    /// is finished.
    /// </summary>
    private int templateIterator;

    private Vector3 vecZero = Vector3.zero;
    private Vector3 vecOne = Vector3.one;

    private GameObject tileGO;

    /// <summary>
    /// Starts at -1 so the first DrawDecor call makes it 0.
    /// </summary>
    private int rows = -1;
    private int passLines;
    /// <summary>
    /// Y of the last row that received dirt, which stops a second dirt unit being placed on the
    /// same row.
    /// </summary>
    private float prevDirtPosY;

    public delegate void PlayerReady();

    /// <summary>
    /// Static, so subscribers outlive this instance. After loading it is invoked once and then
    /// cleared.
    /// </summary>
    public static event PlayerReady OnPlayerReady;

    public delegate void Pause();

    public static event Pause OnPause;

    public delegate void Resume();

    public static event Resume OnResume;

    /// <summary>
    /// Order matters here. LoadCells and AddDecor must fill listObjOnLevel and listBoostOnLevel
    /// before startupPools is sized from their counts, and keyPath must be set before any loader
    /// resolves paths. Location 1 loads from Resources and any other id from the location bundle. A
    /// non-default skin downloads its assets first and continues in DownloadSkinRes.
    /// </summary>
    void Awake()
    {
        var enumLvl = (Levels) id;

        locationItem = LocationLibrary.instance.GetItem(id);

        currentPlayerSkin = UserData.instance.skins.GetCurrentSkin();
        skinItem = SkinLibrary.instance.GetItem(currentPlayerSkin);

        crc = Convert.ToUInt32(locationItem.bundle.crc);
        bundleUrl = Controls.instance.Url + locationItem.bundle.url;

        skinCrc = Convert.ToUInt32(skinItem.bundle.crc);
        skinBundleUrl = Controls.instance.Url + skinItem.bundle.url;

        obstaclesRoot = GameObject.Find("ActiveObjects").transform;
        // Stamina restarts at zero for every level.
        Player.Data.stamina = 0;

        zoomCom = prestartText.gameObject.GetComponent<Zoom>();
        shakeCom = prestartText.gameObject.GetComponent<Shake>();


        // A player who has unlocked locations but not finished the level tutorial gets the general
        // tutorial marked complete.
        if (UserData.instance.locations.GetUnlocked() > 0 && !TutorialManager.Instance.levelTutorialIsComplete)
        {
            UserData.instance.isTutorialComplete = true;
        }

        LoadCells(locationItem.segmentsRootTutorial);
        LoadCells(locationItem.segmentsRootFirst);
        LoadCells(locationItem.segmentsRootSimple);
        LoadCells(locationItem.segmentsRootMedium);
        LoadCells(locationItem.segmentsRootHard);

        levelBehaviour = LevelBehaviourFactory.Create(enumLvl);
        levelBehaviour.SetKeyPath(ref keyPath);
        levelBehaviour.SetDecorCount(ref decorCounts);

        levelBehaviour.AddDecor(ref listObjOnLevel);

        // One slot per obstacle and boost kind. The loaders fill the slots in order through
        // cellsIndex.
        ObjectPool.instance.startupPools = new ObjectPool.StartupPool[listObjOnLevel.Count + listBoostOnLevel.Count];

        if (id == 1)
        {
            _isRemoteLocation = false;
            if (isRemoteSkin())
            {
                Debug.Log("Load remote skin");
                skinResList = new List<string>(CELL.FindSkinRes(UserData.instance.skins.GetCurrentSkin()));
                // Only the first skin resource is requested here. DownloadSkinRes chains the rest
                // and then calls LazyInitialize.
                StartCoroutine(DLCManager.DownloadAssetBundle(skinBundleUrl, 0, skinCrc, skinResList.First(), DownloadSkinRes));
            }
            else
            {
                Debug.Log("Load local skin");
                LazyInitialize(_isRemoteLocation);
            }
        }
        else
        {
            _isRemoteLocation = true;
            if (isRemoteSkin())
            {
                Debug.Log("Load remote skin");
                skinResList = new List<string>(CELL.FindSkinRes(UserData.instance.skins.GetCurrentSkin()));
                StartCoroutine(DLCManager.DownloadAssetBundle(skinBundleUrl, 0, skinCrc, skinResList.First(), DownloadSkinRes));
            }
            else
            {
                BundleResourceLoad();
            }
        }
    }

    /// <summary>
    /// Clears the statistics kept for this level when the scene is torn down.
    /// </summary>
    void OnDestroy()
    {
        LevelStatistics.Instance.Reset();
    }

    /// <summary>
    /// For a local location the player is built here and loading continues in LocalResourceLoad.
    /// Otherwise loading continues in BundleResourceLoad, which builds the player once every bundle
    /// asset has arrived.
    /// </summary>
    void LazyInitialize(bool isRemoteLocation)
    {
        if (!isRemoteLocation)
        {
            // CreatePlayer must come first. InitPlayerControllers finds the new PlayerController
            // with FindObjectOfType, and the camera subscribes to OnPlayerReady inside
            // CreatePlayer.
            CreatePlayer();
            InitPlayerControllers();
            OnPlayerReady += Player.Contollers.ui.OnPlayerReady;
            OnPlayerReady += LevelStatistics.Instance.OnPlayerReady;

            // Fraction of the stamina bar per unit; e.g. a fillBarAmount of 20 gives 0.05.
            staminaDelta = 1f / skinItem.fillBarAmount;
            Player.Contollers.character.godDuration = skinItem.buffPower;

            restartPrice = Controls.instance.firstRestartPrice.GetCount(PriceLibrary.CURRENCY[1]);

            InitPlayerData(locationItem);

            // Handlers run once, then the static event is cleared so they do not fire again in a
            // later level.
            if (OnPlayerReady != null)
            {
                OnPlayerReady.Invoke();
                OnPlayerReady = null;
            }

            LocalResourceLoad();

            Player.Contollers.ui.ReskinStaminaBar(currentPlayerSkin);
        }
        else
        {
            BundleResourceLoad();
        }
    }

    /// <summary>
    /// Instantiates one off-screen template per obstacle key, caches it and registers its pool. It
    /// then finishes setup and starts the countdown.
    /// </summary>
    void LocalResourceLoad()
    {
        foreach (var pair in listObjOnLevel)
        {
            if (pair.Key != 0)
            {
                string path;
                keyPath.TryGetValue(pair.Key, out path);
                var obj = (GameObject) Instantiate(Resources.Load(path), outsideCameraPosition, Quaternion.identity);

                if (string.IsNullOrEmpty(path))
                {
                    Debug.LogError("Obstacle with key " + pair.Key + " not found in level dictionary");
                }

                if (!cachedResources.ContainsKey(path))
                {
                    cachedResources.Add(path, obj);
                }

                // Pool size comes from listObjOnLevel.
                ObjectPool.instance.startupPools[cellsIndex] = new ObjectPool.StartupPool(pair.Value, obj);
                cellsIndex++;
            }
        }

        LoadBoosts();
        // Measures cells and lanes from the player position and spawns the opening blocks.
        InitializeCellProperties();
        ObjectPool.CreateStartupPools();
        SceneManager.instance.HideLoading();

        Player.Contollers.character.Initialize();

        // isGateStage is still false here, so unless the zoom is already running this is a real
        // pause: OnPause fires and the run sound stops while music keeps playing.
        SetPause(false);
        Player.Contollers.character.SetInputLock(true);

        // From here until the zoom ends, SetPause and ResumeGame only touch the zoom and shake.
        isGateStage = true;

        // When the countdown zoom ends: leave the gate stage, shake the text and resume without
        // restarting music but with the boost transition reset. Input is unlocked one second later
        // and the available buffs are shown.
        zoomCom.OnEnd += () =>
        {
            isGateStage = false;
            shakeCom.Execute();
            ResumeGame(false, false, true);
            this.Invoke(1f, Player.Contollers.character.SetInputLock, false);
            Player.Contollers.ui.ShowAvailableBuffs(buffsID);
        };

        shakeCom.OnEnd += () => { prestartText.gameObject.SetActive(false); };

        // The countdown zoom starts two seconds after loading.
        this.Invoke(2f, zoomCom.Execute);
    }

    /// <summary>
    /// Collects bundle paths with their pool sizes and handles a leading startGate entry from
    /// Resources. It then starts the first download, and DownloadBundle continues the chain.
    /// </summary>
    void BundleResourceLoad()
    {
        foreach (var pair in listObjOnLevel)
        {
            if (pair.Key != 0)
            {
                string path;
                keyPath.TryGetValue(pair.Key, out path);
                // Dictionary.Add throws on a repeated path. Such pairs are only logged, and the
                // first pool size is kept.
                try
                {
                    objList.Add(path, pair.Value);
                }
                catch
                {
                    Debug.Log(pair.Key + "/" + path);
                }
            }
        }
        // A startGate prefab is read from Resources instead of the bundle and is removed from the
        // queue before downloading begins.
        if (objList.Keys.First().Contains("startGate"))
        {
            var path = objList.Keys.First();
            var obj = (GameObject)Instantiate(Resources.Load(path), outsideCameraPosition, Quaternion.identity);

            if (!cachedResources.ContainsKey(path))
            {
                cachedResources.Add(path, obj);
            }

            ObjectPool.instance.startupPools[cellsIndex] = new ObjectPool.StartupPool(objList[path], obj);
            cellsIndex++;

            objList.Remove(path);
        }
        Debug.Log(objList.Keys.First());
        // Requests the asset named by the first remaining path.
        StartCoroutine(DLCManager.DownloadAssetBundle(bundleUrl, 0, crc, objList.Keys.First(), DownloadBundle));
    }

    /// <summary>
    /// Download callback. It stores the received prefab under the first queued path, which is the
    /// one just requested because nothing changes objList in between, and registers its pool. It
    /// then fetches the next asset or, when the queue is empty, runs the same player and cell setup
    /// as the local path.
    /// </summary>
    private void DownloadBundle(Object obj)
    {
        if (obj != null)
        {
            var path = objList.Keys.First();
            // Downloaded prefabs are stored directly as pool templates, with no off-screen copy.
            var prefab = obj as GameObject;

            if (!cachedResources.ContainsKey(path))
            {
                cachedResources.Add(path, prefab);
            }

            ObjectPool.instance.startupPools[cellsIndex] = new ObjectPool.StartupPool(objList[path], prefab);
            cellsIndex++;

            objList.Remove(path);

            if (objList.Count > 0)
            {
                // A startGate entry reached mid-queue is taken from Resources and is not requested
                // from the bundle.
                if (objList.Keys.First().Contains("startGate"))
                {
                    var key = objList.Keys.First();
                    var curObj = (GameObject) Resources.Load(key);

                    if (!cachedResources.ContainsKey(key))
                    {
                        cachedResources.Add(key, curObj);
                    }

                    ObjectPool.instance.startupPools[cellsIndex] = new ObjectPool.StartupPool(objList[key], curObj);
                    cellsIndex++;

                    objList.Remove(key);
                }
                Debug.Log(objList.Keys.First());
                StartCoroutine(DLCManager.DownloadAssetBundle(bundleUrl, 0, crc, objList.Keys.First(), DownloadBundle));
            }
            else
            {
                Debug.Log("Level bundle loaded");
                // init player
                CreatePlayer();
                InitPlayerControllers();

                OnPlayerReady += Player.Contollers.ui.OnPlayerReady;
                OnPlayerReady += LevelStatistics.Instance.OnPlayerReady;

                staminaDelta = 1f / skinItem.fillBarAmount;
                Player.Contollers.character.godDuration = skinItem.buffPower;

                restartPrice = Controls.instance.firstRestartPrice.GetCount(PriceLibrary.CURRENCY[1]);

                InitPlayerData(locationItem);

                if (OnPlayerReady != null)
                {
                    OnPlayerReady.Invoke();
                    OnPlayerReady = null;
                }

                //init cells
                LoadBoosts();

                InitializeCellProperties();
                ObjectPool.CreateStartupPools();
                SceneManager.instance.HideLoading();
                Player.Contollers.character.Initialize();

                SetPause(false);
                isGateStage = true;

                zoomCom.OnEnd += () =>
                {
                    isGateStage = false;
                    shakeCom.Execute();
                    ResumeGame(false, false, true);
                    Player.Contollers.ui.ShowAvailableBuffs(buffsID);
                };

                shakeCom.OnEnd += () => { prestartText.gameObject.SetActive(false); };

                this.Invoke(2f, zoomCom.Execute);

                Player.Contollers.ui.ReskinStaminaBar(currentPlayerSkin);
            }
        }
        else
        {
            // A failed download shows an alert and ends the chain, so loading does not continue.
            WindowsDelegate.instance.ShowAlert(LocaleManager.instance.GetItem("alertLoadBundleErrorTitle"), LocaleManager.instance.GetItem("alertLoadBundleErrorText"));
            Debug.LogError("Downloaded obj is null");
        }
    }

    /// <summary>
    /// Skin download callback. It files the asset in skinObjs under the first queued name, then
    /// fetches the next one. When none are left, it continues with LazyInitialize for the current
    /// location type.
    /// </summary>
    private void DownloadSkinRes(Object obj)
    {
        if (obj != null)
        {
            var path = skinResList.First();
            skinObjs.Add(path, obj);
            skinResList.Remove(path);

            if (skinResList.Count > 0)
            {
                StartCoroutine(DLCManager.DownloadAssetBundle(skinBundleUrl, 0, skinCrc, skinResList.First(), DownloadSkinRes));
            }
            else
            {
                LazyInitialize(_isRemoteLocation);

            }
        }
        else
        {
            WindowsDelegate.instance.ShowAlert(LocaleManager.instance.GetItem("alertLoadBundleErrorTitle"), LocaleManager.instance.GetItem("alertLoadBundleErrorText"));
            Debug.LogError("Skin obj is null");
        }
    }

    /// <summary>
    /// Registers a pool of 150 per boost kind. Boost key 7 is skin-specific, so its path is looked
    /// up under 7 plus the current skin id; e.g. skin 3 uses key 10. Paths listed in skinRes are
    /// copied from the downloaded skinObjs and the rest from Resources.
    /// </summary>
    void LoadBoosts()
    {
        foreach (var pair in listBoostOnLevel)
        {
            if (pair.Key != 0)
            {
                string path;
                if (pair.Key == 7)
                {
                    int curBst = pair.Key + currentPlayerSkin;
                    Debug.Log("Key : " + curBst);
                    CELL.keyPathBst.TryGetValue(curBst, out path);
                }
                else
                {
                    CELL.keyPathBst.TryGetValue(pair.Key, out path);
                }
                GameObject obj = null;

                if (skinRes.Contains(path))
                {
                    obj = (GameObject) Instantiate(skinObjs[path], outsideCameraPosition, Quaternion.identity);
                }
                else
                {
                    obj = (GameObject) Instantiate(Resources.Load(path), outsideCameraPosition, Quaternion.identity);
                }


                if (string.IsNullOrEmpty(path))
                {
                    Debug.LogError("Boost with key " + pair.Key + " not found in level dictionary");
                }

                if (!cachedResources.ContainsKey(path))
                {
                    cachedResources.Add(path, obj);
                }

                ObjectPool.instance.startupPools[cellsIndex] = new ObjectPool.StartupPool(pair.Value, obj);
                cellsIndex++;
            }
        }

        // The pepper button is initialised once boosts are registered.
        Player.Contollers.ui.InitPepperBtn();
    }

    /// <summary>
    /// Cell size comes from the tile sprite bounds. The three lanes are the player's x and one cell
    /// width on either side.
    /// </summary>
    private void InitializeCellProperties()
    {
        var tileRenderer = tileCell.GetComponent<SpriteRenderer>();
        cellWidth = tileRenderer.sprite.bounds.size.x;
        cellHeight = tileRenderer.sprite.bounds.size.y;
        leftCell = Player.Contollers.character.transform.position.x - cellWidth;
        middleCell = Player.Contollers.character.transform.position.x;
        rightCell = Player.Contollers.character.transform.position.x + cellWidth;

        // Scales the camera so three cells fill the screen width; e.g. a width of 9 with 1.5-unit
        // cells gives 9 / 4.5 = 2.
        Player.Contollers.camera.targetScaleX = Player.Contollers.camera.worldScreenWidth / (cellWidth * cellsInLine);
        Player.Contollers.camera.targetScaleY = Player.Contollers.camera.targetScaleX;

        levelBehaviour.SetBackground(out backgroundIDs, out specialBackgroundIDs);

        Debug.Log("Tut : " + tutorialSegment.Count);
        Debug.Log("First : " + firstSegment.Count);

        Debug.Log("Sim : " + simpleSegment.Count);
        Debug.Log("Med : " + mediumSegments.Count);
        Debug.Log("Har : " + hardSegments.Count);

        // Spawning needs cell sizes and background ids, so it comes last.
        InitSegments();
    }

    /// <summary>
    /// Queues the difficulties Simple, Medium, Hard. Before the level tutorial is done, every
    /// template of the first tutorial segment is spawned at once, shifted up by
    /// firstObstacleOffsetY, and no First difficulty is queued. Otherwise the First segments go to
    /// the front and two blocks are spawned.
    /// </summary>
    private void InitSegments()
    {
        segmentSequence.Add(simpleSegment);
        currentDifficulty.Add(Difficulty.Simple);

        segmentSequence.Add(mediumSegments);
        currentDifficulty.Add(Difficulty.Medium);

        segmentSequence.Add(hardSegments);
        currentDifficulty.Add(Difficulty.Hard);

        if (!TutorialManager.Instance.levelTutorialIsComplete)
        {
            Debug.Log("TUTORIAL SEGMENT");
            for (int i = 0; i < tutorialSegment[0].templateItems.Count; i++)
            {
                if (!canSpawnTrigger)
                {
                    // Count/2 is already integer division, e.g. 5 templates arm the trigger at
                    // index 2. The trigger goes into the first row of that template.
                    if (i == Mathf.FloorToInt(tutorialSegment[0].templateItems.Count/2))
                    {
                        canSpawnTrigger = true;
                    }
                }
                SpawnTemplateBlock(tutorialSegment[0].templateItems[i],
                    locationItem.GetSegmentData(Difficulty.Tutorial, tutorialSegment[0].id), firstObstacleOffsetY);
            }
        }
        else
        {
            segmentSequence.Insert(0, firstSegment);
            currentDifficulty.Insert(0, Difficulty.First);

            SpawnSegment();
            SpawnSegment();
        }
    }

    /// <summary>
    /// Speed range and speed-up steps come from the location.
    /// </summary>
    void InitPlayerData(LocationLibItem location)
    {
        Player.Data.speed = location.speed.min;
        Player.Data.startSpeed = location.speed.min;
        Player.Data.maxSpeed = location.speed.max;
        Player.Data.increaseSpeedOn = location.speed.deltaSpeed;

        Player.Contollers.character.speedUpAfter = location.speed.deltaSpeedUp;
    }

    /// <summary>
    /// Any skin other than the default counts as remote and must be downloaded before the player is
    /// created.
    /// </summary>
    bool isRemoteSkin()
    {
        return UserData.instance.skins.GetCurrentSkin() != UserData.instance.skins.GetDefaultSkin();
    }

    /// <summary>
    /// Remote skins are instantiated from the downloaded "Player" asset. The camera follows the new
    /// object and subscribes to OnPlayerReady.
    /// </summary>
    void CreatePlayer()
    {
        GameObject curSkin = null;
        if (isRemoteSkin())
        {
            curSkin = (GameObject)Instantiate(skinObjs["Player"]);
        }
        else
        {
            curSkin = (GameObject) Instantiate(defaultSkin);
        }

        Camera.main.GetComponent<FollowCamera>().target = curSkin;
        OnPlayerReady += Camera.main.GetComponent<FollowCamera>().OnPlayerReady;
    }

    /// <summary>
    /// Stores the scene controllers in the shared Player.Contollers holder. The character lookup
    /// finds the new player only after CreatePlayer has run.
    /// </summary>
    void InitPlayerControllers()
    {
        Player.Contollers.character = FindObjectOfType<PlayerController>();
        Player.Contollers.state = FindObjectOfType<PlayerStateController>();
        Player.Contollers.camera = Camera.main.GetComponent<FollowCamera>();
        Player.Contollers.level = FindObjectOfType<LevelController>();
        Player.Contollers.ui = FindObjectOfType<LevelUI>();
    }

    /// <summary>
    /// A running primary boost has its transitions stopped first. During the gate stage or an
    /// active zoom, only the zoom and shake pause, isPause is unchanged and OnPause does not fire.
    /// Otherwise the game is marked paused, OnPause fires, music stops when requested and the run
    /// sound always stops.
    /// </summary>
    public void SetPause(bool isStopMusic = true)
    {
        if (Player.Contollers.character.primaryBoost.currentState != Boosts.Types.None)
        {
            Player.Contollers.character.primaryBoost.StopCurrentTransitions();
        }

        if (isGateStage || zoomCom.isZoom)
        {
            zoomCom.Pause();
            shakeCom.Pause();
            return;
        }

        isPause = true;

        if (OnPause != null)
        {
            OnPause.Invoke();
        }

        if (isStopMusic)
        {
            AudioManager.instance.StopMusic();
        }

        AudioManager.instance.StopRun();
    }

    /// <summary>
    /// The boost's main transition is reset unless resetCounter is set without resetTransition. The
    /// run sound restarts in every case, including the gate stage, where only the zoom and shake
    /// resume. With resetCounter the countdown zoom is re-enabled and reset, and isPause stays true
    /// until the zoom handler added during loading calls ResumeGame again. Otherwise the game
    /// unpauses and OnResume fires.
    /// </summary>
    public void ResumeGame(bool isResumeMusic = true, bool resetCounter = false, bool resetTransition = false)
    {
        if (Player.Contollers.character.primaryBoost.currentState != Boosts.Types.None && (resetTransition || !resetCounter))
        {
            Player.Contollers.character.primaryBoost.ResetMainTransition();
        }

        if (isResumeMusic)
        {
            AudioManager.instance.PlayMusic();
        }

        AudioManager.instance.PlayRun();

        if (isGateStage || zoomCom.isZoom)
        {
            zoomCom.Resume();
            shakeCom.Resume();

            return;
        }

        if (resetCounter)
        {
            zoomCom.gameObject.SetActive(true);
            zoomCom.enabled = true;

            shakeCom.enabled = true;

            zoomCom.Reset();

            return;
        }

        isPause = false;

        if (OnResume != null)
        {
            OnResume.Invoke();
        }
    }

    /// <summary>
    /// Runs once per difficulty, until isSegmentShuffled is cleared. It shuffles a copy, splits it
    /// by block type and interleaves, adding a special segment before the regular one at each index
    /// that is a positive multiple of 3. E.g. regular R1..R5 and special S1, S2 give R1 R2 R3 S1 R4
    /// R5 S2.
    /// </summary>
    private void ShuffleSegments(List<LevelSegment> levelSegments)
    {
        if (!isSegmentShuffled)
        {
            shuffledSegments = new List<LevelSegment>(levelSegments);
            shuffledSegments.Shuffle();

            var specialSegments = new List<LevelSegment>();
            var regSegments = new List<LevelSegment>();
            var resultSegments = new List<LevelSegment>();

            for (var i = 0; i < shuffledSegments.Count; i++)
            {
                // Block type is read for currentDifficulty[0], so the list passed in must be
                // segmentSequence[0].
                var curData = locationItem.GetSegmentData(currentDifficulty[0], shuffledSegments[i].id);
                if (curData.blockType == BlockType.Special)
                {
                    specialSegments.Add(shuffledSegments[i]);
                }
                else
                {
                    regSegments.Add(shuffledSegments[i]);
                }
            }

            for (int i = 0; i < shuffledSegments.Count; i++)
            {
                if (i%3 == 0 && specialSegments.Count > 0 && i > 0)
                {
                    resultSegments.Add(specialSegments[0]);
                    specialSegments.RemoveAt(0);
                }
                if (regSegments.Count > 0)
                {
                    resultSegments.Add(regSegments[0]);
                    regSegments.RemoveAt(0);
                }
            }

            shuffledSegments = resultSegments;

            isSegmentShuffled = true;
        }
    }

    /// <summary>
    /// Each call spawns one template block of the head segment. When the current queue is empty the
    /// shuffle flag is cleared. If a later difficulty has segments, the head difficulty is dropped;
    /// otherwise the same difficulty is reshuffled. Either way the call then repeats.
    /// </summary>
    public void SpawnSegment()
    {
        ShuffleSegments(segmentSequence[0]);

        if (shuffledSegments.Count <= 0)
        {
            isSegmentShuffled = false;
            Debug.Log("GENERATE NEXT DIFFICULTY");
            // A result above 0 means some list after the current one is non-empty.
            if (segmentSequence.FindLastIndex(s => s.Count > 0) > 0)
            {
                segmentSequence.RemoveAt(0);
                currentDifficulty.RemoveAt(0);

                SpawnSegment();
            }
            else
            {
                Debug.Log("REPEAT LAST SEGMENT");
                SpawnSegment();
            }

            return;
        }

        if (templateItems.Count == 0)
        {
            templateItems = new List<GTemplateLibItem>(shuffledSegments[0].templateItems);
            segmentData = locationItem.GetSegmentData(currentDifficulty[0], shuffledSegments[0].id);
        }

        // Each block puts a spawn trigger on the middle cell of its first row.
        canSpawnTrigger = true;

        // Marks the last block of its segment so that its final row gets the isLast decor.
        if (templateIterator >= templateItems.Count - 1)
        {
            isEndOfSegment = true;
        }

        SpawnTemplateBlock(templateItems[templateIterator], segmentData);
        templateIterator++;

        // Segment finished: reset the iterator and drop the segment from the queue.
        if (templateIterator == templateItems.Count)
        {
            templateIterator = 0;
            templateItems.Clear();
            shuffledSegments.RemoveAt(0);
        }
    }

    /// <summary>
    /// Turns each segment's block ids into template items, records every obstacle and boost kind
    /// they use and files the segment under the root's difficulty. Unknown block ids are logged and
    /// left out. Obstacle 19 and boosts 0 and 6 are not pooled.
    /// </summary>
    private void LoadCells(SegmentRoot segmentRoot)
    {
        var templateItems = new List<GTemplateLibItem>();

        for (int j = 0; j < segmentRoot.segments.Count; j++)
        {
            for (int i = 0; i < segmentRoot.segments[j].blocks.Count; i++)
            {
                var curItem = GTemplateLibrary.instance.GetItem(segmentRoot.segments[j].blocks[i]);
                if (curItem == null)
                {
                    Debug.Log(segmentRoot.segments[j].blocks[i]);
                    continue;
                }
                for (int k = 0; k < curItem.template.obstacles.Count; k++)
                {
                    if (curItem.template.obstacles[k].val == 19)
                        continue;

                    if (!listObjOnLevel.ContainsKey(curItem.template.obstacles[k].val))
                    {
                        listObjOnLevel.Add(curItem.template.obstacles[k].val, 50);
                    }
                }

                for (int k = 0; k < curItem.template.boosts.Count; k++)
                {
                    if (curItem.template.boosts[k].val == 6)
                        continue;

                    if (curItem.template.boosts[k].val == 0)
                        continue;

                    if (!listBoostOnLevel.ContainsKey(curItem.template.boosts[k].val))
                    {
                        listBoostOnLevel.Add(curItem.template.boosts[k].val, 150);
                    }
                }

                templateItems.Add(curItem);
            }

            var segment = new LevelSegment();
            segment.id = segmentRoot.segments[j].id;
            // Copied because the working list is cleared for the next segment.
            segment.templateItems = new List<GTemplateLibItem>(templateItems);

            // Difficulties without a case here are not stored.
            switch (segmentRoot.difficulty)
            {
                case Difficulty.Tutorial:
                    tutorialSegment.Add(segment);
                    break;
                case Difficulty.First:
                    firstSegment.Add(segment);
                    break;
                case Difficulty.Simple:
                    simpleSegment.Add(segment);
                    break;
                case Difficulty.Medium:
                    mediumSegments.Add(segment);
                    break;
                case Difficulty.Hard:
                    hardSegments.Add(segment);
                    break;
            }
            templateItems.Clear();
        }
    }

    /// <summary>
    /// Builds templateHeight rows. For each row it draws decor, then three cells at x = cellWidth *
    /// (j - 1), i.e. -cellWidth, 0 and +cellWidth, each taking its obstacle and boost from the
    /// template's reversed grids indexed [column, row]. Missing obstacle paths fall back to key 19
    /// and missing boost paths to key 6, the keys LoadCells leaves out of the pool lists. offsetY
    /// shifts only these cells.
    /// </summary>
    private void SpawnTemplateBlock(GTemplateLibItem templateItem, SegmentData segment, float offsetY = 0, float targetY = 0)
    {
        var isEvent = segment.blockType == BlockType.Special;

        // One background per block, placed at currentCellY before the rows advance it.
        AddBackground(isEvent);

        for (int i = 0; i < templateHeight; i++)
        {
            if (i == 19 && isEndOfSegment)
            {
                isEndOfSegment = false;
                DrawDecor(false, true, isEvent, i, templateItem.id, segment.id);
            }
            else
            {
                DrawDecor(false, false, isEvent, i, templateItem.id, segment.id);
            }

            for (int j = 0; j < cellsInLine; j++)
            {
                string path;
                keyPath.TryGetValue(templateItem.template.obstaclesReverse[j, i], out path);

                if (string.IsNullOrEmpty(path))
                {
                    keyPath.TryGetValue(19, out path);
                }

                string bstPath;
                int bstKey = templateItem.template.boostsReverse[j, i];
                if (bstKey == 7)
                {
                    CELL.keyPathBst.TryGetValue(bstKey + currentPlayerSkin, out bstPath);
                }
                else
                {
                    CELL.keyPathBst.TryGetValue(bstKey, out bstPath);
                }

                if (string.IsNullOrEmpty(bstPath))
                {
                    CELL.keyPathBst.TryGetValue(6, out bstPath);
                }

                var cellPosition = new Vector3(cellWidth * (j - 1), cellPosY + offsetY);

                if (canSpawnTrigger && j == 1)
                {
                    Instantiate(spawnTrigger, cellPosition, Quaternion.identity);
                    canSpawnTrigger = false;
                }

                if (!string.IsNullOrEmpty(path))
                {
                    var resObj = cachedResources[path];
                    var obj = resObj.Spawn(obstaclesRoot.root, cellPosition);

                    var mSpRenderer = obj.GetComponent(typeof(SpriteRenderer)) as SpriteRenderer;
                    mSpRenderer.sortingOrder = -line;

                    var obstacle = obj.GetComponent(typeof(Obstacle)) as Obstacle;
                    obstacle.template = templateItem.id;
                    // 1-based row within the template.
                    obstacle.line = i + 1;


                    // Hints appear only on location 1 before the level tutorial is complete, and
                    // only while the quota for that hint remains.
                    if (!TutorialManager.Instance.levelTutorialIsComplete && id == 1)
                    {
                        if (path == CELL.LEVEL.FARM.keyPath[2] && ramCount > 0)
                        {
                            var txtObj = obstacle.transform.FindChild("Text").gameObject;
                            txtObj.SetActive(true);
                            txtObj.GetComponent<Text>().text = LocaleManager.instance.GetItem("TutorialRam");
                            ramCount--;
                        }
                        if (path == CELL.LEVEL.FARM.keyPath[7] && dangerCount > 0)
                        {
                            var txtObj = obstacle.transform.FindChild("Text").gameObject;
                            txtObj.SetActive(true);
                            txtObj.GetComponent<Text>().text = LocaleManager.instance.GetItem("TutorialNRam");
                            dangerCount--;
                        }
                    }
                }

                if (!string.IsNullOrEmpty(bstPath))
                {
                    var resObj = cachedResources[bstPath];
                    // Boosts sit half a unit above the cell centre.
                    var obj = resObj.Spawn(obstaclesRoot.root, cellPosition + new Vector3(0, 0.5f));
                    // Outside the tutorial, the hint checks below are skipped for this cell.
                    if (TutorialManager.Instance.levelTutorialIsComplete || id != 1) continue;
                    if (bstPath == CELL.keyPathBst[9] && eatCount > 0)
                    {
                        var txtObj = obj.transform.FindChild("Text").gameObject;
                        txtObj.SetActive(true);
                        txtObj.GetComponent<Text>().text = LocaleManager.instance.GetItem("TutorialEat");
                        eatCount--;
                    }
                    if (bstPath == CELL.keyPathBst[4] && takeCount > 0)
                    {
                        var txtObj = obj.transform.FindChild("Text").gameObject;
                        txtObj.SetActive(true);
                        txtObj.GetComponent<Text>().text = LocaleManager.instance.GetItem("TutorialTake");
                        takeCount--;
                    }
                }
            }

            // Obstacle rows advance separately from currentCellY, which DrawDecor advances.
            cellPosY += cellHeight;
            line++;
        }
    }

    /// <summary>
    /// On the first non-event block, the start gate is also spawned once at a fixed position. The
    /// background key is backgroundIDs[0] for normal blocks and specialBackgroundIDs[0] for event
    /// blocks.
    /// </summary>
    private void AddBackground(bool isEvent)
    {
        string path;


        if (!isEvent)
        {
            if (!isGateSpawned)
            {
                var curObj = cachedResources[CELL.keyPath[111]];
                curObj.Spawn(obstaclesRoot, startGatePos);
                isGateSpawned = true;
            }

            path = keyPath[backgroundIDs[0]];
        }
        else
        {
            path = keyPath[specialBackgroundIDs[0]];
        }

        var spawnPoint = new Vector3(0, currentCellY);

        var obj = cachedResources[path];
        obj.Spawn(obstaclesRoot, spawnPoint);
    }

    /// <summary>
    /// Draws decor for one row across five columns at x = cellWidth * (i - 2), wider than the three
    /// obstacle lanes. Event rows also get decor from the level behaviour. Each call advances
    /// currentCellY by one cell and passLines by one.
    /// </summary>
    private void DrawDecor(bool onlyBackground = false, bool isLast = false, bool isEvent = false, int row = 0, int templateID = 0, int segmentID = 0)
    {
        var units = new List<CellUnit>();

        var columns = 5;

        if (Debug.isDebugBuild && Main.instance.needLevelGrid)
        {
            tileGO = (GameObject)Resources.Load("Tile");

        }

        rows++;

        for (int i = 0; i < columns; i++)
        {
            var columnPosition = new Vector3(cellWidth * (i - 2), currentCellY);

            // In debug builds with needLevelGrid set, a tile marks every decor cell, and the
            // middle one is labelled with the row, template and segment ids.
            if (Debug.isDebugBuild && Main.instance.needLevelGrid)
            {
                var tile = (GameObject)Instantiate(tileGO);
                tile.transform.parent = obstaclesRoot.root;
                tile.transform.position = columnPosition;

                if (i == 2)
                {
                    tile.GetComponentInChildren<Text>().text = string.Format("row: {0}", (row + 1))
                                                               + "\n"
                                                               + string.Format("tmp: {0}", (templateID))
                                                               + "\n"
                                                               + string.Format("seg: {0}", (segmentID));
                }
            }

            if (isEvent)
            {
                levelBehaviour.CreateEventDecor(units, isLast, columnPosition, i);
            }

            // On every dirtFrequency-th line, each column draws a random column number and matches
            // with a chance of 1 in 5. The first match sets prevDirtPosY, so a row gets at most
            // one dirt unit and may get none.
            if (prevDirtPosY != columnPosition.y && passLines % dirtFrequency == 0 && !onlyBackground)
            {
                var random = UnityEngine.Random.Range(0, columns);
                if (random == i)
                {
                    var unitTransform = new []{columnPosition, vecZero, vecOne};
                    if (!isEvent)
                    {
                        // The dirt path is the background prefix plus a variant from RandomCell;
                        // e.g. a decorCounts[0] of 4 gives suffix 1, 2 or 3.
                        units.Add(new CellUnit(RandomCell(1, decorCounts[0], keyPath[backgroundIDs[1]]), unitTransform));
                    }
                    else
                    {
                        units.Add(new CellUnit(RandomCell(1, decorCounts[1], keyPath[specialBackgroundIDs[1]]), unitTransform));
                    }
                    prevDirtPosY = columnPosition.y;
                }
            }
        }


        currentCellY += cellHeight;
        // Rounding keeps accumulated float error out of the row Y values.
        currentCellY = (float) Math.Round(currentCellY, 2);

        if (isEvent && !isLast)
        {
            // isEventStarted is set only here, on event rows other than the last.
            isEventStarted = true;
        }

        SpawnDecor(units);

        passLines++;
    }

    /// <summary>
    /// Spawns each unit from the cache. Its transform array holds position, Euler angles and scale,
    /// and the scale is applied only when it differs from one. The position's y is shifted by
    /// tempDistance.
    /// </summary>
    private void SpawnDecor(List<CellUnit> cellUnits)
    {
        for (int i = 0; i < cellUnits.Count; i++)
        {
            var resObj = cachedResources[cellUnits[i].resPath];

            var cachedPosition = cellUnits[i].transform[0];
            cachedPosition.y += tempDistance;

            var obj = resObj.Spawn(obstaclesRoot, cachedPosition);

            var objTransform = obj.transform;

            if (cellUnits[i].transform[2] != vecOne)
            {
                objTransform.localScale = cellUnits[i].transform[2];
            }
            objTransform.eulerAngles = cellUnits[i].transform[1];
        }
    }

    /// <summary>
    /// Integer Random.Range excludes the upper bound, so the suffix runs from 'from' to 'to - 1'.
    /// </summary>
    private string RandomCell(int from, int to, string cellKeyPath)
    {
        return cellKeyPath + UnityEngine.Random.Range(from, to);
    }

    /// <summary>
    /// Uses the first pooled text whose parent is inactive, moves it to the screen point of pos and
    /// shows "+value". If every entry is active, nothing is shown.
    /// </summary>
    public void ShowCoinDropText(int value, Vector3 pos = default(Vector3))
    {
        foreach (var txt in coinDropTextPool)
        {
            if (!txt.transform.parent.gameObject.activeSelf)
            {
                txt.text = "+" + value;
                txt.transform.parent.gameObject.transform.position = Camera.main.camera.WorldToScreenPoint(pos);
                txt.transform.parent.gameObject.SetActive(true);
                return;
            }
        }
    }

    /// <summary>
    /// Same scheme as ShowCoinDropText, over the money text pool.
    /// </summary>
    public void ShowMoneyDropText(int value, Vector3 pos = default(Vector3))
    {
        foreach (var txt in moneyDropTextPool)
        {
            if (!txt.transform.parent.gameObject.activeSelf)
            {
                txt.text = "+" + value;
                txt.transform.parent.gameObject.transform.position = Camera.main.camera.WorldToScreenPoint(pos);
                txt.transform.parent.gameObject.SetActive(true);
                return;
            }
        }
    }

    /// <summary>
    /// One segment: its id and its template blocks in play order.
    /// </summary>
    public struct LevelSegment
    {
        public int id;
        public List<GTemplateLibItem> templateItems;
    }
}
