/*
 * Checks world behaviour through the GameTest harness: each test builds a gameplay scene, adds the
 * objects it needs with small helpers, calls Start, advances the engine with Frames or Seconds,
 * and then asserts on positions, stats, game state and the active scene. The helpers make
 * civilians, trigger zones, enemy spawn points, console input and a query for the music source
 * that is playing. GangScene also resets TheGame and builds three two-enemy gangs for the
 * gang-mission tests. Every test ends by asserting that the engine logged no errors.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using Xunit;

// Jobs 18, 20-25, 27, 31 and 34: pickups, the controller's tick, civilians, music, the mission scenes,
// relics, the console's enemy and civilian commands, StrictFollower and Billboard.
public class WorldTests : GameTest
{
    /// <summary>
    /// Adds the Animator and NavMeshAgent before the Civilian, so both already exist on the object
    /// when the Civilian component is added.
    /// </summary>
    static Civilian Civ(Vector3 position)
    {
        GameObject go = new GameObject("Civilian");
        go.transform.position = position;
        go.AddComponent<Animator>();
        go.AddComponent<NavMeshAgent>();
        return go.AddComponent<Civilian>();
    }

    /// <summary>
    /// Makes a trigger sphere of the given radius, which the pickup, finish-line and relic tests
    /// use as their touch area.
    /// </summary>
    static GameObject Zone(string name, Vector3 position, float radius)
    {
        GameObject go = new GameObject(name);
        go.transform.position = position;
        SphereCollider sc = go.AddComponent<SphereCollider>();
        sc.isTrigger = true;
        sc.radius = radius;
        return go;
    }

    static void Spawner(Vector3 position)
    {
        // The spawn point is positioned after AddComponent returns; its transform is the one on
        // the new GameObject.
        new GameObject("SpawnPoint").AddComponent<EnemySpawnPoint>().transform.position = position;
    }

    static void Console(GameScene s, string command)
    {
        // Fills the on-screen text and also passes the same string to the handler, so a command
        // sees matching text either way.
        s.controller.consoleText.text = command;
        s.controller.ConsoleStringEntered(command);
    }

    static AudioSource Playing(DoubleAudioSource das, AudioClip clip)
    {
        // Single throws unless exactly one source holds the clip and is playing, so a missing or
        // doubled music source fails the test.
        return das.GetComponents<AudioSource>().Single(a => a.clip == clip && a.isPlaying);
    }

    [Fact]
    public void TouchedBoxGivesBulletsKnivesAndHealthAndGoes()
    {
        GameScene s = Gameplay();
        Collectable box = Zone("Box", new Vector3(0, 0.5f, 5), 0.5f).AddComponent<Collectable>();
        box.bulletCount = 10;
        box.knifeCount = 2;
        box.healRate = 0.25f;
        // The player's counts are set after Start, so the values set here are the ones the pickup
        // adds to.
        s.Start();
        s.playerGunner.extraBulletCount = 5;
        s.playerHittable.hitPoints = 50;
        s.player.knifeCount = 1;

        // Moving the player onto the box, whose trigger sphere is centred at height 0.5 above this
        // spot, is enough for a single frame to collect it.
        s.playerObject.transform.position = new Vector3(0, 0, 5);
        Frames(1);

        Assert.Equal(12, s.playerGunner.extraBulletCount);
        Assert.Equal(3, s.player.knifeCount);
        Assert.Equal(75f, s.playerHittable.hitPoints);
        // A destroyed Unity object compares as false, so this checks the box was removed after
        // pickup.
        Assert.False(box);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void EnemiesAreProducedAwayFromThePlayerHarderByScore()
    {
        GameScene s = Gameplay();
        s.controller.enemiesRandomlyProduced = true;
        s.controller.producedEnemyPrefabs = new[] { EnemyPrefab() };
        // There are two spawn points, at 50 and 90 along z. The loop below expects every produced
        // enemy at the 90 one.
        Spawner(new Vector3(0, 0, 50));
        Spawner(new Vector3(0, 0, 90));
        s.Start();
        // The score is raised after Start, and the stats expected below are the ones tied to a
        // score of 10.
        s.player.score = 10;
        Seconds(6);

        Assert.NotEmpty(s.controller.enemies);
        foreach (Enemy e in s.controller.enemies)
        {
            Assert.Equal(new Vector3(0, 0, 90), e.transform.position);
            Assert.Equal(12.5f, e.meGunner.gunDamage);
            Assert.Equal(30f, e.meGunner.gunRange);
            Assert.Equal(40f, e.meHittable.hitPoints);
            Assert.Equal(35f, e.visualRange);
        }
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void ProducedEnemiesAreCappedInNumberAndDifficulty()
    {
        GameScene s = Gameplay();
        s.controller.enemiesRandomlyProduced = true;
        // With a score of 1000 the test expects exactly two enemies, matching maxEnemyCount, and
        // the top values for every stat.
        s.controller.maxEnemyCount = 2;
        s.controller.producedEnemyPrefabs = new[] { EnemyPrefab() };
        Spawner(new Vector3(0, 0, 90));
        s.Start();
        s.player.score = 1000;
        Seconds(6);

        Assert.Equal(2, s.controller.enemies.Count);
        foreach (Enemy e in s.controller.enemies)
        {
            Assert.Equal(50f, e.meGunner.gunDamage);
            Assert.Equal(50f, e.meGunner.gunRange);
            Assert.Equal(0.01f, e.meGunner.missPerMeter);
            Assert.Equal(150f, e.meHittable.hitPoints);
            Assert.Equal(50f, e.visualRange);
        }
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void HealthRegeneratesOnlyBelowTheBase()
    {
        GameScene s = Gameplay();
        s.Start();
        // The value 17 is put in after Start, and after 3.5 seconds the test expects 21, to three
        // decimal places.
        s.playerHittable.hitPoints = 17;
        Seconds(3.5f);
        Assert.Equal(21f, s.playerHittable.hitPoints, 3);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void SlowMotionEasesInAndOutAndTheSlowButtonCountsDown()
    {
        GameScene s = Gameplay();
        s.Start();
        s.player.slowButtonLockSeconds = 3;
        // The one-frame check looks for a scale strictly between normal and slow, so the change
        // must ease in over several frames.
        s.player.SlowButtonClicked();
        Frames(1);
        Assert.InRange(Time.timeScale, 0.31f, 0.99f);
        Seconds(2);
        Assert.Equal(0.3f, Time.timeScale);
        Assert.False(s.player.slowButton.interactable);

        while (s.controller.mustReturnToNormalMotion) Frames(1);
        Assert.InRange(Time.timeScale, 0.3f, 0.99f);
        Seconds(1);
        Assert.Equal(1f, Time.timeScale);
        // Besides the time scale, the fixed step must also be back at 0.02 once normal speed
        // returns.
        Assert.Equal(0.02f, Time.fixedDeltaTime);
        Assert.True(s.player.slowButton.interactable);
        Assert.False(s.player.slowTimeText.gameObject.activeSelf);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void OnlyFarUnseenBodiesAreDisposedAfterTenSeconds()
    {
        GameScene s = Gameplay();
        GameObject prefab = EnemyPrefab();
        // The three bodies stand 20 behind, 60 ahead and 60 behind along z. Only the third, far
        // behind, is expected to go.
        Enemy[] bodies = { SpawnEnemy(prefab, new Vector3(0, 0, -20), Vector3.zero), SpawnEnemy(prefab, new Vector3(0, 0, 60), Vector3.zero), SpawnEnemy(prefab, new Vector3(0, 0, -60), Vector3.zero) };
        GameObject[] objects = bodies.Select(e => e.gameObject).ToArray();
        s.Start();
        foreach (Enemy e in bodies) e.meHittable.ReceiveDamage(100);
        // At nine seconds even the body meant for disposal must still exist, so removal waits at
        // least that long after death.
        Seconds(9);
        Assert.True(objects[2]);

        Seconds(3);
        Assert.True(objects[0]);
        Assert.True(objects[1]);
        Assert.False(objects[2]);
        // The two bodies that are kept stay listed in the controller's disposables.
        Assert.Equal(2, s.controller.disposables.Count);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void CiviliansShowByDistanceAndWalkRandomly()
    {
        GameScene s = Gameplay();
        Civilian walker = Civ(new Vector3(5, 0, 5));
        walker.isRandomWalker = true;
        // This civilian stands 150 away, and the test expects it hidden until the player moves to
        // z 100, 50 from it.
        Civilian far = Civ(new Vector3(0, 0, 150));
        s.Start();
        Seconds(1.5f);
        Assert.False(far.gameObject.activeSelf);
        Assert.True(walker.myAgent.hasPath);
        Vector3 off = walker.myAgent.destination - walker.startingPosition;
        // The walker's target must lie within 10 of its start on both x and z, measured from
        // startingPosition rather than from where it is now.
        Assert.InRange(Mathf.Max(Mathf.Abs(off.x), Mathf.Abs(off.z)), 0f, 10f);
        Assert.True(walker.anim.GetBool("isRunning"));

        s.playerObject.transform.position = new Vector3(0, 0, 100);
        Seconds(1);
        Assert.True(far.gameObject.activeSelf);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void CivilianFearsGunfireThenWalksBackToItsStart()
    {
        GameScene s = Gameplay();
        Civilian c = Civ(new Vector3(5, 0, 5));
        Enemy target = SpawnEnemy(EnemyPrefab(), new Vector3(0, 0, 10), Vector3.zero);
        s.Start();
        Seconds(1);
        s.playerGunner.targetHittable = target.meHittable;
        s.playerGunner.BulletFired();
        // Moving the civilian right after the shot means the later check on its position really
        // tests the walk back. The fear flag must already be set at once, by BulletFired itself.
        c.transform.position = new Vector3(8, 0, 5);
        Assert.True(c.anim.GetBool("isAfraid"));
        Seconds(8);
        Assert.True(c.anim.GetBool("isAfraid"));
        // Eight seconds on, it is still afraid and has no path, so it stays put before heading
        // home.
        Assert.False(c.myAgent.hasPath);

        Seconds(6);
        Assert.False(c.anim.GetBool("isAfraid"));
        // After a further six seconds it must stand exactly at its recorded start position and
        // rotation, with the fear flag cleared.
        Assert.Equal(c.startingPosition, c.transform.position);
        Assert.Equal(c.startingRotation, c.transform.rotation);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void CalmMusicAtStartActionMusicWhenThreeEnemiesHearGunfire()
    {
        GameScene s = Gameplay();
        DoubleAudioSource das = new GameObject("Music").AddComponent<DoubleAudioSource>();
        // Both clips are one minute of mono audio at 44100 Hz, long enough that neither ends
        // during the test.
        AudioClip calm = AudioClip.Create("calm", 44100 * 60, 1, 44100, false), action = AudioClip.Create("action", 44100 * 60, 1, 44100, false);
        s.controller.das = das;
        s.controller.calmMusicClip = calm;
        s.controller.actionMusicClips = new[] { action };
        GameObject prefab = EnemyPrefab();
        Enemy target = SpawnEnemy(prefab, new Vector3(0, 0, 10), Vector3.zero);
        SpawnEnemy(prefab, new Vector3(0, 0, -40), new Vector3(0, 0, -50));
        Enemy third = SpawnEnemy(prefab, new Vector3(0, 0, -90), new Vector3(0, 0, -100));
        s.Start();
        // The volume is set after Start, and the calm track is expected to play at this volume
        // four seconds later.
        TheGame.instance.musicVolume = 0.6f;
        Seconds(4);
        Assert.Equal(0.6f, Playing(das, calm).volume, 3);

        s.playerGunner.targetHittable = target.meHittable;
        s.playerGunner.BulletFired();
        Seconds(2);
        // After the first shot, with the third enemy still at -90, the game must not have switched
        // to action music.
        Assert.False(s.controller.isLastPlayedMusicAction);
        // Moving the third enemy to -45, beside the second at -40, is what brings the count of
        // enemies reacting up to three for the next shot.
        third.transform.position = new Vector3(0, 0, -45);
        s.playerGunner.targetHittable = target.meHittable;
        s.playerGunner.BulletFired();
        Seconds(2);

        Assert.Equal(0.6f, Playing(das, action).volume, 3);
        // The calm clip must have stopped, not just been turned down, once the action clip is
        // playing.
        Assert.DoesNotContain(das.GetComponents<AudioSource>(), a => a.clip == calm && a.isPlaying);
        Assert.Empty(EngineDriver.Errors);
    }

    static GameScene GangScene(int cleared)
    {
        // Loader runs and TheGame is replaced before the scene is built, so the gang count set
        // next is the one the scene reads.
        Loader();
        TheGame.instance = new TheGame();
        TheGame.instance.chapterGangsCleared[0] = cleared;
        GameScene s = Gameplay();
        GameObject prefab = EnemyPrefab();
        for (int i = 0; i < 3; i++)
        {
            GameObject gang = new GameObject("Gang" + i);
            gang.AddComponent<GangControl>().gangIndex = i;
            // Each gang gets two members, at (-5,0,40) and (5,0,50), and they are parented under
            // the gang object.
            SpawnEnemy(prefab, new Vector3(-5, 0, 40), Vector3.zero).transform.SetParent(gang.transform);
            SpawnEnemy(prefab, new Vector3(5, 0, 50), Vector3.zero).transform.SetParent(gang.transform);
        }
        // The controller is built on an inactive object and only activated after its mark prefab
        // is set, so Unity's Awake runs once the field holds its value.
        GameObject go = Inactive("GangSceneController");
        go.AddComponent<GangSceneController>().gangMarkPrefab = Prefab("GangMark");
        go.SetActive(true);
        s.Start();
        Frames(1);
        return s;
    }

    [Fact]
    public void GangOfTheRoundFightsHarderIsMarkedAndClearedOnItsDeath()
    {
        GameScene s = GangScene(4);
        // Of the three gangs built, only one may be left, and its index depends on the cleared
        // count passed in.
        GangControl gang = Assert.Single(Object.FindObjectsOfType<GangControl>());
        Assert.Equal(1, gang.gangIndex);
        Assert.Equal(2, s.controller.enemies.Count);
        Assert.All(s.controller.enemies, e => Assert.Equal(12f, e.meGunner.gunDamage, 3));
        Assert.Equal(0.2f, s.controller.enemyHealthBoxDropProb);
        Seconds(3);
        GameObject mark = GangSceneController.instance.gangMark;
        // The expected mark position (0,0,45) is the midpoint of the gang's two members at
        // (-5,0,40) and (5,0,50).
        Assert.Equal(new Vector3(0, 0, 45), mark.transform.position);

        // Loops over a copy, because killing enemies can change the controller's list while the
        // loop runs.
        foreach (Enemy e in s.controller.enemies.ToArray()) e.meHittable.ReceiveDamage(100);
        Seconds(8);

        // Clearing the gang raises the cleared count from 4 to 5 and intel from 0 to 1, then
        // returns to the main menu scene.
        Assert.Equal(5, TheGame.instance.chapterGangsCleared[0]);
        Assert.Equal(1, TheGame.instance.intel);
        Assert.Equal("Scenes/MainMenuScene", SceneManager.GetActiveScene().path);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void FirstRoundGangKeepsItsDamageAndDropChance()
    {
        GameScene s = GangScene(2);
        Assert.Equal(2, Assert.Single(Object.FindObjectsOfType<GangControl>()).gangIndex);
        // With two gangs cleared, the remaining gang keeps a gun damage of 10 and a drop chance of
        // 0.99, against 12 and 0.2 in the four-cleared case.
        Assert.All(s.controller.enemies, e => Assert.Equal(10f, e.meGunner.gunDamage));
        Assert.Equal(0.99f, s.controller.enemyHealthBoxDropProb);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void HostageIsPlacedGuardedAndRescuedWhenTakenAway()
    {
        GameScene s = Gameplay();
        GameObject hostage = AiTests.AllyPrefab(), enemy = EnemyPrefab(), control = Prefab("HostageControl");
        // A high agent speed lets the hostage's ally keep up with the player as the player is
        // moved back below.
        hostage.GetComponent<NavMeshAgent>().speed = 20;
        SphereCollider zone = control.AddComponent<SphereCollider>();
        zone.isTrigger = true;
        zone.radius = 6;
        control.AddComponent<SymmetricTrigger>();
        control.AddComponent<Triggerer>();
        // The spawn points are at 100, 180 and 145 along z. The hostage is expected at 180, the
        // farthest one.
        Spawner(new Vector3(0, 0, 100));
        Spawner(new Vector3(0, 0, 180));
        Spawner(new Vector3(0, 0, 145));
        GameObject go = Inactive("HostageScene");
        HostageSavingSceneController h = go.AddComponent<HostageSavingSceneController>();
        h.hostagePrefabs = new[] { hostage };
        h.takerPrefabs = h.loserPrefabs = new[] { enemy };
        h.hostageControlObjectPrefab = control;
        go.SetActive(true);
        s.Start();
        Seconds(0.5f);

        Assert.Equal(new Vector3(0, 0, 180), h.hostageOfThisMission.transform.position);
        // Takers are told apart from the other enemies by having no NavMeshAgent. Four are
        // expected, each aiming at the ally when damaged, besides two enemies that move.
        Enemy[] takers = s.controller.enemies.Where(e => !e.myAgent).ToArray();
        Assert.Equal(4, takers.Length);
        Assert.All(takers, t => Assert.Same(h.allyOfHostage.meHittable, t.meHittable.targetWhenDamaged));
        Assert.Equal(2, s.controller.enemies.Count(e => e.myAgent));

        s.playerObject.transform.position = new Vector3(0, 0, 175);
        Seconds(1.5f);
        Assert.Same(s.playerObject, h.allyOfHostage.followedObject);
        // Moves the player back 0.2 per frame for 430 frames, from z 175 to 175 - 429 × 0.2 =
        // 89.2, leading the following ally away from the guarded spot.
        for (int i = 0; i < 430; i++)
        {
            s.playerObject.transform.position = new Vector3(0, 0, 175 - i * 0.2f);
            Frames(1);
        }
        Seconds(5);
        Assert.Equal(1, TheGame.instance.intel);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void NoHostageIsPlacedWhenEverySpawnPointIsNearThePlayer()
    {
        GameScene s = Gameplay();
        // The only spawn point is at 100, and the test expects no hostage, so that point counts as
        // near the player.
        Spawner(new Vector3(0, 0, 100));
        GameObject go = Inactive("HostageScene");
        HostageSavingSceneController h = go.AddComponent<HostageSavingSceneController>();
        h.hostagePrefabs = new[] { AiTests.AllyPrefab() };
        go.SetActive(true);
        s.Start();
        Seconds(0.5f);
        Assert.Null(h.hostageOfThisMission);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void HostageMissionEndsWhenAllEnemiesDie()
    {
        GameScene s = Gameplay();
        Enemy e = SpawnEnemy(EnemyPrefab(), new Vector3(0, 0, 50), Vector3.zero);
        // The controller has no prefabs set, so the single enemy spawned here is the only one
        // whose death can end the mission.
        new GameObject("HostageScene").AddComponent<HostageSavingSceneController>();
        s.Start();
        Seconds(2);
        Assert.Equal(0, TheGame.instance.intel);
        e.meHittable.ReceiveDamage(100);
        Seconds(5);
        Assert.Equal(1, TheGame.instance.intel);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void CompletionCountsTheParkourAndRaisesIntel()
    {
        Loader();
        TheGame.instance = new TheGame();
        // Intel starts at 2, so reaching the finish should leave it at 3.
        TheGame.instance.intel = 2;
        GameScene s = Gameplay();
        new GameObject("Parkour").AddComponent<ParkourSceneController>();
        GameObject finish = Zone("Finish", new Vector3(0, 0, 20), 2);
        finish.AddComponent<SymmetricTrigger>();
        finish.AddComponent<Triggerer>().willCompleteTheScene = true;
        s.Start();
        // Placing the player at the finish zone, which has radius 2, triggers completion of the
        // scene.
        s.playerObject.transform.position = new Vector3(0, 0, 20);
        Seconds(3);

        Assert.Equal(1, TheGame.instance.chapterParkoursDone[0]);
        Assert.Equal(3, TheGame.instance.intel);
        Assert.Equal("Scenes/MainMenuScene", SceneManager.GetActiveScene().path);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void OnlyTheNextRelicShowsAndFindingItPaysAndIsSaved()
    {
        Loader();
        TheGame.instance = new TheGame();
        // One relic is already recorded as found, so the one with id 1 should be the only one
        // shown.
        TheGame.instance.chapterRelicsFound[0] = 1;
        GameScene s = Gameplay();
        // The relics sit at x = 10, 20 and 30, so moving the player to (20,0,10) touches only
        // relic 1.
        GameObject[] relics = Enumerable.Range(0, 3).Select(i => Zone("Relic", new Vector3(10 * i + 10, 0, 10), 1)).ToArray();
        for (int i = 0; i < 3; i++) relics[i].AddComponent<SecretRelic>().id = i;
        s.Start();
        Assert.Equal(new[] { false, true, false }, relics.Select(r => r.activeSelf));

        s.playerObject.transform.position = new Vector3(20, 0, 10);
        Frames(1);

        Assert.False(relics[1].activeSelf);
        Assert.Equal(50, TheGame.instance.akce);
        Assert.Equal(1, TheGame.instance.experience);
        // A fresh TheGame loaded from storage must show two relics found, so finding one is saved
        // at once, not at the end of the scene.
        TheGame saved = new TheGame();
        Assert.True(saved.LoadTheGame());
        Assert.Equal(2, saved.chapterRelicsFound[0]);
        Assert.EndsWith(": 1", s.player.notificationText.text);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void ConsoleRemovesAndProducesEnemies()
    {
        GameScene s = Gameplay();
        s.controller.producedEnemyPrefabs = new[] { EnemyPrefab() };
        SpawnEnemy(s.controller.producedEnemyPrefabs[0], new Vector3(0, 0, 20), Vector3.zero);
        s.Start();
        // Each command goes through Console, and the effect is checked one frame later.
        Console(s, "rmvenes");
        Frames(1);
        Assert.Empty(Object.FindObjectsOfType<Enemy>());

        Console(s, "rndenes");
        Frames(1);
        Enemy[] made = Object.FindObjectsOfType<Enemy>();
        // rndenes must make 20 enemies, each at ground height and between 100 and 200 along z.
        Assert.Equal(20, made.Length);
        Assert.All(made, e => Assert.InRange(e.transform.position.z, 100f, 200f));
        Assert.All(made, e => Assert.Equal(0f, e.transform.position.y, 3));
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void ConsoleHidesSetsDistanceOfAndRemovesCivilians()
    {
        GameScene s = Gameplay();
        Civilian c = Civ(new Vector3(10, 0, 10));
        s.Start();
        Console(s, "dsblcivs");
        Seconds(1.1f);
        Assert.False(c.gameObject.activeSelf);

        // civdist takes a distance and stores its square, so 100 gives 10000.
        Console(s, "civdist 100");
        // After the distance is raised to 100, the civilian at (10,0,10) is expected to show
        // again.
        Assert.Equal(10000f, s.controller.civilianDistanceSquared);
        Seconds(1.1f);
        Assert.True(c.gameObject.activeSelf);

        Console(s, "rmvcivs");
        Seconds(1.1f);
        // rmvcivs destroys the civilian rather than only hiding it.
        Assert.False(c);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void StrictFollowerKeepsItsFirstOffsetAndBillboardFacesTheCamera()
    {
        // The camera gets the MainCamera tag, which the Billboard check below depends on.
        GameObject cam = new GameObject("MainCamera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.transform.rotation = Quaternion.Euler(20, 30, 0);
        GameObject target = new GameObject("Target");
        // The label's components are added while it is inactive, and it is activated while the
        // target is still at the origin, so its starting offset is (0,2,0).
        GameObject label = Inactive("Label");
        label.transform.position = new Vector3(0, 2, 0);
        label.AddComponent<StrictFollower>().followedObject = target;
        label.AddComponent<Billboard>();
        label.SetActive(true);
        target.transform.position = new Vector3(5, 0, 5);
        Frames(1);

        // After the target moves to (5,0,5), the label keeps that offset and ends at (5,2,5). Its
        // rotation must equal the camera's.
        Assert.Equal(new Vector3(5, 2, 5), label.transform.position);
        Assert.Equal(cam.transform.rotation, label.transform.rotation);
        Object.Destroy(target);
        // Two frames after the target is destroyed, the label must be destroyed too.
        Frames(2);
        Assert.False(label);
        Assert.Empty(EngineDriver.Errors);
    }
}
