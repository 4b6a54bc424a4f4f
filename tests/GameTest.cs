using System;
using System.IO;
using Ads;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Base of every test: a fresh engine, stand-ins and game statics, and saves in a temporary folder.
// The builders make the objects a scene file would hold; prefabs sit under an inactive root, like assets.
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// A Guid makes each test's folder name unique, so saves written by one test never show up in
    /// another.
    /// </summary>
    protected readonly string saveFolder;
    /// <summary>
    /// The shared inactive root for prefabs is created on first use and nulled in Clear, so each
    /// test starts with a new one.
    /// </summary>
    static GameObject assets;

    protected GameTest()
    {
        // Clearing before the test as well as in Dispose means a test starts from reset state even
        // if statics were set outside any test.
        Clear();
        saveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(saveFolder);
        Application.persistentDataPath = saveFolder;
    }

    public void Dispose()
    {
        Clear();
        // The recursive delete removes whatever files the game saved during the test.
        Directory.Delete(saveFolder, true);
    }

    /// <summary>
    /// Every singleton the scripts keep is nulled here, so nothing from a previous test stays
    /// reachable through them.
    /// </summary>
    static void Clear()
    {
        EngineDriver.Reset();
        PlayGamesPlatform.Reset();
        Interstitial.Reset();
        TheGame.instance = null;
        SceneLoader.instance = null;
        LocalizationManager.instance = null;
        GPGController.instance = null;
        TPSGameController.instance = null;
        TPSGameController.thePlayer = null;
        MainMenuController.instance = null;
        GangSceneController.instance = null;
        HostageSavingSceneController.instance = null;
        ParkourSceneController.instance = null;
        MultiplayerCharacter.instance = null;
        StartupManager.isFirstOpening = false;
        StartupManager.isTester = false;
        assets = null;
    }

    /// <summary>
    /// Each call steps the engine by dt, so with the default step 50 frames make one simulated
    /// second.
    /// </summary>
    protected static void Frames(int count, float dt = 0.02f)
    {
        for (int i = 0; i < count; i++) EngineDriver.Step(dt);
    }

    protected static void Seconds(float seconds)
    {
        // The step count is rounded up, so Seconds(1) runs 50 frames and Seconds(0.03f) runs 2.
        Frames((int)Math.Ceiling(seconds / 0.02f));
    }

    // An object that wakes when activated, after its fields are set, as a loaded scene's objects do.
    protected static GameObject Inactive(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        // The object is deactivated before any components are added, so the caller can set their
        // fields before SetActive(true) wakes them.
        go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    protected static GameObject Child(string name, Transform parent, Vector3 localPosition)
    {
        GameObject go = new GameObject(name);
        // SetParent with false keeps the local pose, so the local position set next is relative to
        // the parent.
        go.transform.SetParent(parent, false);
        go.transform.localPosition = localPosition;
        return go;
    }

    protected static T Widget<T>(string name, Transform parent = null) where T : Component
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    protected static GameObject Prefab(string name)
    {
        if (!assets) assets = Inactive("Assets");
        GameObject go = new GameObject(name);
        // Children of the inactive root are inactive in the hierarchy, so prefab components stay
        // asleep and only active copies made with Instantiate run.
        go.transform.SetParent(assets.transform, false);
        return go;
    }

    protected static AudioClip Clip(string name)
    {
        // This makes 44100 mono samples at 44100 Hz, one second of audio, and the clip is not
        // streamed.
        return AudioClip.Create(name, 44100, 1, 44100, false);
    }

    protected static Mission Mission(string scene, int gangs = 0, int parkours = 0, int akce = 0, int exper = 0)
    {
        // Every mission uses the same localization keys; the parameters set only the scene, the
        // gang and parkour requirements and the akce and exper rewards.
        return new Mission { nameKey = "ch1_m1_name", descriptionKey = "ch1_m1_desc", sceneFile = scene, requiredGangsCleared = gangs, requiredParkoursDone = parkours, rewardAkce = akce, rewardExper = exper };
    }

    protected static Chapter Chapter(string scene, params Mission[] missions)
    {
        return new Chapter { nameKey = "ch1_name", descriptionKey = "ch1_desc", sceneFileName = scene, missions = missions, parkoursInThisChapter = 2 };
    }

    // The startup scene's SceneLoader with two chapters and three gun items, and an English LocalizationManager.
    protected static SceneLoader Loader()
    {
        // The loader stays inactive until chapters and gun items are set, and SetActive(true)
        // below then wakes it with them in place.
        GameObject go = Inactive("SceneLoader");
        SceneLoader loader = go.AddComponent<SceneLoader>();
        loader.chapters = new Chapter[]
        {
            Chapter("Scenes/CiftlikScene", Mission("Scenes/RamiTekkeScene", 0, 0, 100, 5), Mission("Scenes/WatchtowerScene", 1, 0, 150, 8)),
            Chapter("Scenes/SamatyaScene", Mission("Scenes/MarketScene", 0, 0, 200, 10), Mission("Scenes/BuildingScene", 1, 1, 250, 12))
        };
        // Both chapters get "ch1_name" from the Chapter helper, so the second one is renamed here
        // to give it a distinct key.
        loader.chapters[1].nameKey = "ch2_name";
        loader.gunItems = new GunItem[]
        {
            new GunItem { id = "Pistol", akceToPurchase = 0, damage = 10, range = 25, soundRange = 60, clipSize = 6 },
            new GunItem { id = "Revolver", akceToPurchase = 300, damage = 20, range = 30, soundRange = 80, clipSize = 6 },
            new GunItem { id = "Rifle", akceToPurchase = 900, damage = 40, range = 60, soundRange = 120, clipSize = 10 }
        };
        // The LocalizationManager below is created active and loads the English text straight
        // away.
        go.SetActive(true);
        GameObject loc = new GameObject("LocalizationManager");
        loc.AddComponent<LocalizationManager>().LoadLocalizedText("localizedText_en.json");
        return loader;
    }

    protected static GameObject Box(string name, string layer, Vector3 center, Vector3 size)
    {
        GameObject go = new GameObject(name);
        go.layer = LayerMask.NameToLayer(layer);
        go.transform.position = center;
        go.AddComponent<BoxCollider>().size = size;
        return go;
    }

    // A character's body on a layer, standing at the origin of its object: capsule, health, gun and eyes.
    static void Character(GameObject go, string layer, float hitPoints)
    {
        go.layer = LayerMask.NameToLayer(layer);
        CapsuleCollider capsule = go.AddComponent<CapsuleCollider>();
        // With center 0.9 and height 1.8 the capsule runs from y = 0 to 1.8, so the body stands on
        // its object's origin.
        capsule.center = new Vector3(0, 0.9f, 0);
        capsule.radius = 0.4f;
        capsule.height = 1.8f;
        go.AddComponent<Animator>();
        Hittable h = go.AddComponent<Hittable>();
        h.hitPoints = hitPoints;
        h.hitCenter = Child("HitCenter", go.transform, new Vector3(0, 1f, 0));
        Gunner g = go.AddComponent<Gunner>();
        g.myGunAH = Child("Gun", go.transform, new Vector3(0.3f, 1.3f, 0.3f)).AddComponent<Firearm>();
        // Fire rate 0.5 and gun range 25 are shared by the player, enemies and allies, and tests
        // rely on the 25 m range.
        g.fireRate = 0.5f;
        g.gunRange = 25;
    }

    // An enemy prefab on BulletTargetLayer with an agent; enemies are made from it with Instantiate.
    protected static GameObject EnemyPrefab(float hitPoints = 30)
    {
        GameObject go = Prefab("Enemy");
        Character(go, "BulletTargetLayer", hitPoints);
        go.AddComponent<NavMeshAgent>();
        Enemy e = go.AddComponent<Enemy>();
        e.eyeCenter = Child("Eyes", go.transform, new Vector3(0, 1.6f, 0));
        go.AddComponent<Disposable>();
        return go;
    }

    protected static Enemy SpawnEnemy(GameObject prefab, Vector3 position, Vector3 lookAt)
    {
        // The rotation faces lookAt. For example, a spawn at (0,0,10) looking at the origin faces
        // -z.
        GameObject go = UnityEngine.Object.Instantiate(prefab, position, Quaternion.LookRotation(lookAt - position));
        return go.GetComponent<Enemy>();
    }

    // A gameplay scene: floor, main camera, TPSGameController and the player with its HUD. Call Start() after
    // adding the scene's other objects.
    protected class GameScene
    {
        public TPSGameController controller;
        public ThirPersonCharacter player;
        public Hittable playerHittable;
        public Gunner playerGunner;
        public Mover playerMover;
        public Camera camera;
        public GameObject controllerObject, playerObject;

        public void Start()
        {
            // The controller is activated before the player, then one frame is stepped so the
            // objects wake and start.
            controllerObject.SetActive(true);
            playerObject.SetActive(true);
            Frames(1);
        }
    }

    protected static GameScene Gameplay()
    {
        GameScene s = new GameScene();
        // The floor's top face is at y = 0, the height at which all the characters stand.
        Box("Floor", "FloorLayer", new Vector3(0, -0.5f, 0), new Vector3(400, 1, 400));
        GameObject cam = new GameObject("MainCamera");
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 8, -12);
        // The camera is 8 m up and 12 m behind the origin, pitched 30 degrees down toward the
        // player.
        cam.transform.rotation = Quaternion.Euler(30, 0, 0);
        s.camera = cam.AddComponent<Camera>();

        s.controllerObject = Inactive("GameController");
        s.controller = s.controllerObject.AddComponent<TPSGameController>();
        // Random spawning is switched off, so the only enemies are those the test places.
        s.controller.enemiesRandomlyProduced = false;
        s.controller.consoleText = Widget<Text>("Console", s.controllerObject.transform);

        s.playerObject = Inactive("Player");
        GameObject p = s.playerObject;
        // The player stays at the origin with 100 hit points on PlayerLayer.
        Character(p, "PlayerLayer", 100);
        p.AddComponent<Rigidbody>();
        s.playerMover = p.AddComponent<Mover>();
        s.player = p.AddComponent<ThirPersonCharacter>();
        s.player.eyeCenter = Child("Eyes", p.transform, new Vector3(0, 1.6f, 0));
        s.player.mainCamera = s.camera;
        Transform hud = Child("HUD", p.transform, Vector3.zero).transform;
        s.player.hurtImage = Widget<Image>("Hurt", hud);
        // The hurt overlay starts red but fully transparent.
        s.player.hurtImage.color = new Color(1, 0, 0, 0);
        s.player.noSightImage = Widget<Image>("NoSight", hud);
        s.player.reloadWarnerImage = Widget<Image>("ReloadWarner", hud);
        s.player.notificationText = Widget<Text>("Notification", hud);
        s.player.notificationText2 = Widget<Text>("Notification2", hud);
        s.player.akceText = Widget<Text>("Akce", hud);
        s.player.experText = Widget<Text>("Exper", hud);
        s.player.slowButton = Widget<Button>("SlowButton", hud);
        s.player.slowTimeText = Widget<Text>("SlowTime", hud);
        s.player.goToMissionButton = Widget<Button>("GoToMission", hud);
        // The go-to-mission button starts hidden.
        s.player.goToMissionButton.gameObject.SetActive(false);
        s.playerHittable = p.GetComponent<Hittable>();
        s.playerGunner = p.GetComponent<Gunner>();
        return s;
    }
}
