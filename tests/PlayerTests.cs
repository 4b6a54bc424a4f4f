/*
 * Xunit tests that drive a gameplay scene through the GameTest helpers and check the player's
 * state afterwards. Each test follows the same pattern. It builds the scene with Loader and
 * Gameplay, adds objects to it, and sets up the save through TheGame.instance before calling
 * Start. It then advances time with Frames or Seconds, or calls button and animation-event
 * handlers directly. The shared state is read back from the scene, TheGame.instance, the
 * SceneLoader and the animator's bools. Every test ends by checking that EngineDriver recorded no
 * errors.
 */
using System.IO;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The player's jobs in a gameplay scene: start, shooting, reload, knife, completion and failure,
// mission markers, tester console and coming back to the map.
public class PlayerTests : GameTest
{
    /// <summary>
    /// Builds a mission marker: a trigger sphere carrying a MissionStarter that starts one scene
    /// and is unlocked by another, plus the MissionMessageShower that shows its texts. Callers
    /// change the radius or set flags such as isGangFight, isEndlessHunt or isWeaponShop on the
    /// returned starter.
    /// </summary>
    static MissionStarter Marker(string scene, string unlock, Vector3 position)
    {
        GameObject go = new GameObject("Marker");
        go.transform.position = position;
        go.AddComponent<SphereCollider>().isTrigger = true;
        MissionStarter m = go.AddComponent<MissionStarter>();
        m.sceneFileToStart = scene;
        m.sceneFileToUnlock = unlock;
        go.AddComponent<MissionMessageShower>();
        return m;
    }

    /// <summary>
    /// Replaces the current game state with a fresh TheGame whose completed scenes are exactly the
    /// ones given. Nothing is written to disk, so the scene's Start reads this instance directly.
    /// </summary>
    static void SaveWithCompleted(params string[] scenes)
    {
        TheGame.instance = new TheGame();
        foreach (string scene in scenes) TheGame.instance.addToCompletedScenes(scene);
    }

    // A target block on BulletTargetLayer whose near face is at z, in the player's gun lane.
    static Hittable Block(float z)
    {
        // The unit box is centred half a unit beyond z, so its near face sits at z. With 1000 hit
        // points it survives any shot, and the damage dealt can be read from what is left.
        GameObject go = Box("Block", "BulletTargetLayer", new Vector3(0.3f, 1.3f, z + 0.5f), Vector3.one);
        Hittable h = go.AddComponent<Hittable>();
        h.hitPoints = 1000;
        h.hitCenter = go;
        return h;
    }

    [Fact]
    public void SceneStartAppliesGunItemRewardsCivilianDistanceAndHostageMarker()
    {
        SceneLoader loader = Loader();
        // gunItems[2] must supply the stats asserted below: a clip of 10, damage 40 and range 60.
        loader.currentGunItem = loader.gunItems[2];
        loader.nextMissionBaseRewardAkce = 100;
        loader.nextMissionBaseRewardExper = 5;
        // The asserted civilian distance of 45, stored squared as 2025, is what Start is expected
        // to choose at quality level 1.
        QualitySettings.SetQualityLevel(1);
        GameScene s = Gameplay();
        GameObject markerPrefab = Prefab("HostageMarker");
        markerPrefab.AddComponent<MissionStarter>();
        s.controller.hostageMissionStarterPrefab = markerPrefab;
        GameObject civObject = new GameObject("Civilian");
        civObject.AddComponent<NavMeshAgent>();
        Civilian civ = civObject.AddComponent<Civilian>();
        civ.canHaveRandomMissions = true;
        // Start moves the loader's pending rewards into the controller and zeroes the loader's
        // akce. The HUD then shows current akce with the pending amount in brackets, as in "0
        // (+100)". A civilian allowed random missions gets a hostage marker as a child, is kept
        // active, and loses the flag so it is not picked again.
        s.Start();

        Assert.Equal(10, s.playerGunner.clipSize);
        Assert.Equal(10, s.playerGunner.bulletsInClip);
        Assert.Equal(40f, s.playerGunner.gunDamage);
        Assert.Equal(60f, s.playerGunner.gunRange);
        Assert.Equal(100, s.controller.akceToEarnOnCompletion);
        Assert.Equal(5, s.controller.experToEarnOnCompletion);
        Assert.Equal(0, loader.nextMissionBaseRewardAkce);
        Assert.Equal("0 (+100)", s.player.akceText.text);
        Assert.Equal(45f * 45f, s.controller.civilianDistanceSquared);
        Assert.Same(civ, civObject.GetComponentInChildren<MissionStarter>().attachedCivilian);
        Assert.True(civ.neverDeactivate);
        Assert.False(civ.canHaveRandomMissions);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void PlayerShotKillsEnemyWithRewardsScoreNotificationDropsAndDisposable()
    {
        // On the main map, kill rewards go straight into TheGame instead of being held for
        // completion, which is the contrast with the next test.
        Loader().isOnMainMap = true;
        GameScene s = Gameplay();
        s.controller.akcePerKilledEnemy = 10;
        s.controller.experPerKilledEnemy = 2;
        s.controller.enemyDeathDropBox = Prefab("AmmoBox");
        s.controller.enemyDropHealthBoxPrefab = Prefab("HealthBox");
        s.controller.enemyDeathDropBox.AddComponent<Collectable>();
        s.controller.enemyDropHealthBoxPrefab.AddComponent<Collectable>();
        Enemy e = SpawnEnemy(EnemyPrefab(5), new Vector3(0, 0, 10), new Vector3(0, 0, 20));
        s.Start();
        // Knives stuck in the enemy are expected to come back in its drop box: 2 stuck knives give
        // knifeCount 2 below.
        e.meHittable.stabbedKnives = 2;
        // The wait lets the scene settle before a target is assigned. The single frame after it
        // lets the gunner's update switch the animator to shooting.
        Seconds(1);
        s.playerGunner.targetHittable = e.meHittable;
        Frames(1);
        Assert.True(s.player.anim.GetBool("isShooting"));

        // One fired bullet kills the enemy. The kill pays 10 akce and 2 experience, adds 1 to the
        // score, shows the notification, drops an ammo box and a health box, and registers one
        // Disposable that expires 10 seconds from now.
        s.playerGunner.BulletFired();

        Assert.True(e.died);
        Assert.Equal(5, s.playerGunner.bulletsInClip);
        Assert.Equal(10, TheGame.instance.akce);
        Assert.Equal(2, TheGame.instance.experience);
        Assert.Equal(1, s.player.score);
        Assert.Equal("Assassin killed\n\n+10 akce\n+2 experience", s.player.notificationText.text);
        Collectable ammo = GameObject.Find("AmmoBox(Clone)").GetComponent<Collectable>();
        Assert.InRange(ammo.bulletCount, 1, 2);
        Assert.Equal(2, ammo.knifeCount);
        Assert.Equal(0.25f, GameObject.Find("HealthBox(Clone)").GetComponent<Collectable>().healRate);
        Disposable d = Assert.Single(s.controller.disposables);
        Assert.Equal(Time.time + 10, d.disposeAfterTimeSec, 3);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void KillOffTheMainMapBanksAkceForCompletionAndNoExperience()
    {
        Loader();
        GameScene s = Gameplay();
        s.controller.akcePerKilledEnemy = 10;
        s.controller.experPerKilledEnemy = 2;
        Enemy e = SpawnEnemy(EnemyPrefab(), new Vector3(0, 0, 10), new Vector3(0, 0, 20));
        s.Start();

        // Off the main map, the 10 akce is added to akceToEarnOnCompletion and shown as "0 (+10)".
        // TheGame's akce and experience stay at 0.
        e.meHittable.ReceiveDamage(100);

        Assert.Equal(0, TheGame.instance.akce);
        Assert.Equal(0, TheGame.instance.experience);
        Assert.Equal(10, s.controller.akceToEarnOnCompletion);
        Assert.Equal("0 (+10)", s.player.akceText.text);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void DamageFallsWithDistanceAndNeverHealsBeyondRange()
    {
        GameScene s = Gameplay();
        s.playerGunner.gunDamage = 100;
        Hittable near = Block(10.3f);
        s.Start();
        Seconds(1);
        s.playerGunner.targetHittable = near;
        // Damage falls with distance. At a range of about 10, 100 base damage costs the block 70
        // points, leaving 930 of its 1000.
        s.playerGunner.BulletFired();
        Assert.Equal(930.0, near.hitPoints, 1);

        // The near block is hidden so that it cannot stop the second shot.
        near.gameObject.SetActive(false);
        Hittable far = Block(34.3f);
        Seconds(1);
        s.playerGunner.targetHittable = far;
        // At 34.3 the block takes no damage at all. Reduced damage is never allowed to turn
        // negative and heal the target, yet the shot still uses a bullet.
        s.playerGunner.BulletFired();
        Assert.Equal(4, s.playerGunner.bulletsInClip);
        Assert.Equal(1000f, far.hitPoints);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void EmptyClipAsksForReloadAndDryFireUsesNoBullet()
    {
        GameScene s = Gameplay();
        Enemy e = SpawnEnemy(EnemyPrefab(), new Vector3(0, 0, 10), new Vector3(0, 0, 20));
        s.playerGunner.dryFireSound = Clip("dry");
        s.Start();
        // An empty clip with spare bullets makes the player reload instead of shoot once a target
        // is assigned.
        s.playerGunner.bulletsInClip = 0;
        s.playerGunner.extraBulletCount = 3;
        Seconds(1);
        s.playerGunner.targetHittable = e.meHittable;
        Frames(1);
        Assert.True(s.player.anim.GetBool("isReloading"));
        Assert.False(s.player.anim.GetBool("isShooting"));

        // A dry fire plays the dry sound at a point and uses no bullet. The enemy keeps the 30 hit
        // points it started with.
        s.playerGunner.BulletFired();

        Assert.Equal(30f, e.meHittable.hitPoints);
        Assert.Equal(0, s.playerGunner.bulletsInClip);
        Assert.Contains(s.playerGunner.dryFireSound, AudioSource.clipsPlayedAtPoint);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void ReloadButtonThenReloadEventsFillTheClipFromSpares()
    {
        GameScene s = Gameplay();
        Gunner g = s.playerGunner;
        g.clipBulletIndicator = Widget<Text>("ClipText").gameObject;
        s.Start();
        g.bulletsInClip = 2;
        g.extraBulletCount = 10;

        // The button only sets isReloading. The bullets move when the animation's OneReloadEnded
        // event fires, which the loop calls by hand once per frame.
        s.player.ReloadButtonClicked();
        Assert.True(s.player.anim.GetBool("isReloading"));
        for (int i = 0; i < 4; i++)
        {
            Frames(1);
            g.OneReloadEnded();
        }

        // Four steps move one bullet each, taking the clip from 2 to 6 and the spares from 10 to
        // 6. A full clip clears isReloading, and it is also why the second click below does not
        // start a reload.
        Assert.Equal(6, g.bulletsInClip);
        Assert.Equal(6, g.extraBulletCount);
        Assert.Equal("6", g.clipBulletIndicator.GetComponent<Text>().text);
        Assert.False(s.player.anim.GetBool("isReloading"));
        s.player.ReloadButtonClicked();
        Assert.False(s.player.anim.GetBool("isReloading"));
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void ReloadStepIsBoundedByClipAndSparesAndFillsAtOnceInSlowMotion()
    {
        GameScene s = Gameplay();
        Gunner g = s.playerGunner;
        s.Start();
        g.bulletAddInAReload = 3;
        g.bulletsInClip = 5;
        g.extraBulletCount = 10;
        // With room for only one more bullet (5 → 6), a step of 3 adds just 1 and the spares drop
        // from 10 to 9.
        g.OneReloadEnded();
        Assert.Equal(6, g.bulletsInClip);
        Assert.Equal(9, g.extraBulletCount);

        g.bulletsInClip = 0;
        g.extraBulletCount = 2;
        s.player.anim.SetBool("isReloading", true);
        // When the spares run out, the step is cut to what is left (2). Reloading stops even
        // though the clip is not full.
        g.OneReloadEnded();
        Assert.Equal(2, g.bulletsInClip);
        Assert.Equal(0, g.extraBulletCount);
        Assert.False(s.player.anim.GetBool("isReloading"));

        // After ten frames of slow motion, timeScale is below 0.9. In that state one step moves
        // all 3 spares at once despite a step size of 1, so the clip goes from 2 to 5.
        s.player.SlowButtonClicked();
        Frames(10);
        Assert.True(Time.timeScale < 0.9f);
        g.bulletAddInAReload = 1;
        g.extraBulletCount = 3;
        g.OneReloadEnded();
        Assert.Equal(5, g.bulletsInClip);
        Assert.Equal(0, g.extraBulletCount);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void KnifeThrownInKnifeModeHitsAfterItsFlightAndDropsWithTheBody()
    {
        GameScene s = Gameplay();
        GameObject knife = Prefab("Knife");
        knife.AddComponent<Rigidbody>();
        knife.AddComponent<Knife>();
        s.player.knifePrefab = knife;
        s.player.knifeCount = 2;
        GameObject box = Prefab("DropBox");
        box.AddComponent<Collectable>();
        s.controller.enemyDeathDropBox = box;
        Enemy e = SpawnEnemy(EnemyPrefab(), new Vector3(0, 0, 10), new Vector3(0, 0, 20));
        SaveWithCompleted();
        // Auto-aim lets selecting the knife throw it at the enemy without a target being set by
        // hand.
        TheGame.instance.autoAim = true;
        s.Start();

        // The throw uses a knife at once and hides the gun. The enemy is still unhurt after ten
        // frames because the knife is still in flight.
        s.player.KnifeSelectButtonClicked();
        Frames(10);
        Assert.Equal(1, s.player.knifeCount);
        Assert.False(s.playerGunner.myGunAH.gameObject.activeSelf);
        Assert.Equal(30f, e.meHittable.hitPoints);

        // Half a second later the knife has hit and killed the enemy. The player's count stays at
        // 1, and the thrown knife is in the enemy's drop box instead.
        Seconds(0.5f);
        Assert.True(e.died);
        Assert.Equal(1, s.player.knifeCount);
        Assert.Equal(1, Object.FindObjectOfType<Collectable>().knifeCount);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void ExitZoneCompletesTheSceneWithRewardsIntelSaveAndMainMenu()
    {
        SceneLoader loader = Loader();
        loader.nextMissionBaseRewardAkce = 100;
        loader.nextMissionBaseRewardExper = 5;
        GameScene s = Gameplay();
        GameObject zone = Box("ExitZone", "Default", new Vector3(0, 1, 20), new Vector3(4, 2, 4));
        zone.GetComponent<BoxCollider>().isTrigger = true;
        // The zone is set not to show its message, so entering it goes straight to scene
        // completion.
        zone.AddComponent<TriggeredPauserMessage>().willShowAMessage = false;
        zone.AddComponent<Triggerer>().willCompleteTheScene = true;
        SaveWithCompleted();
        TheGame.instance.lastEnteredSceneFileName = "Scenes/RamiTekkeScene";
        TheGame.instance.intel = 3;
        s.Start();

        // Moving the player into the trigger zone shows "Mission completed" within a frame. After
        // 2.1 seconds, the last entered scene is recorded as completed, the pending 100 akce and 5
        // experience are paid, intel is reset to 0, the save on disk holds the new akce, and the
        // main menu is loaded.
        s.playerObject.transform.position = new Vector3(0, 0, 20);
        Frames(1);
        Assert.Equal("Mission completed", s.player.notificationText.text);
        Seconds(2.1f);

        Assert.Contains("Scenes/RamiTekkeScene", TheGame.instance.completedScenes);
        Assert.Equal(100, TheGame.instance.akce);
        Assert.Equal(5, TheGame.instance.experience);
        Assert.Equal(0, TheGame.instance.intel);
        TheGame saved = new TheGame();
        Assert.True(saved.LoadTheGame());
        Assert.Equal(100, saved.akce);
        Assert.Equal("Scenes/MainMenuScene", SceneManager.GetActiveScene().path);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void HostageDeathFailsTheMissionNoCompletionThenMainMenu()
    {
        Loader();
        GameScene s = Gameplay();
        GameObject hostage = Box("Hostage", "BulletTargetLayer", new Vector3(5, 1, 5), Vector3.one);
        Hittable h = hostage.AddComponent<Hittable>();
        hostage.AddComponent<Triggerer>().willFailTheMission = true;
        SaveWithCompleted();
        TheGame.instance.lastEnteredSceneFileName = "Scenes/RamiTekkeScene";
        s.Start();

        // Damage to a Triggerer marked willFailTheMission fails the mission: movement is disabled
        // and "Mission failed" is shown.
        h.ReceiveDamage(20);
        Assert.True(s.player.isMissionFailed);
        Assert.False(s.playerMover.enabled);
        Assert.Equal("Mission failed", s.player.notificationText.text);
        // Completing after a failure must record nothing. The main menu follows after about 4
        // seconds.
        s.controller.CompleteTheScene();
        Assert.Empty(TheGame.instance.completedScenes);

        Seconds(4.1f);
        Assert.Equal("Scenes/MainMenuScene", SceneManager.GetActiveScene().path);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void PlayerDeathShowsItAndReturnsToMainMenu()
    {
        Loader();
        GameScene s = Gameplay();
        s.Start();

        // 150 damage kills the player, which disables movement and returns to the main menu after
        // about 4 seconds, the same as a failed mission.
        s.playerHittable.ReceiveDamage(150);
        Assert.Equal("You died", s.player.notificationText.text);
        Assert.False(s.playerMover.enabled);
        Seconds(4.1f);
        Assert.Equal("Scenes/MainMenuScene", SceneManager.GetActiveScene().path);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void EnteringMarkerShowsMissionAndRewardAndGoButtonStartsTheScene()
    {
        SceneLoader loader = Loader();
        GameScene s = Gameplay();
        // A radius-2 marker at z 15 does not reach the player at the origin, so its message
        // appears only once the player is moved onto it.
        Marker("Scenes/RamiTekkeScene", "Scenes/TutorialScene", new Vector3(0, 0, 15)).GetComponent<SphereCollider>().radius = 2;
        SaveWithCompleted("Scenes/TutorialScene");
        s.Start();

        s.playerObject.transform.position = new Vector3(0, 0, 15);
        Frames(1);
        Assert.True(s.player.goToMissionButton.gameObject.activeSelf);
        Assert.Equal("Reward: 100 akce\n+5 experience", s.player.notificationText2.text);
        Assert.Equal("Next mission: Clear the road.\n\nDrive the raiders away from the road to the village.", s.player.notificationText.text);

        // Going to the mission loads its scene, records it as the last entered scene, and hands
        // the marker's reward of 100 akce and 5 experience to the loader for that scene's Start.
        s.player.GoToMissionButtonClicked();
        Frames(1);
        Assert.Equal("Scenes/RamiTekkeScene", SceneManager.GetActiveScene().path);
        Assert.Equal("Scenes/RamiTekkeScene", TheGame.instance.lastEnteredSceneFileName);
        Assert.Equal(100, loader.nextMissionBaseRewardAkce);
        Assert.Equal(5, loader.nextMissionBaseRewardExper);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void MarkersAreRemovedOrKeptByTheSaveAndShowUnmetRequirements()
    {
        Loader();
        GameScene s = Gameplay();
        // Markers placed 60 units away on both axes keep the player out of their triggers while
        // Start decides which markers to keep.
        Vector3 away = new Vector3(60, 0, 60);
        MissionStarter done = Marker("Scenes/RamiTekkeScene", "Scenes/TutorialScene", away);
        MissionStarter gang = Marker("Scenes/RamiTekkeScene", "Scenes/TutorialScene", away);
        gang.isGangFight = true;
        MissionStarter locked = Marker("Scenes/WatchtowerScene", "Scenes/BuildingScene", away);
        MissionStarter open = Marker("Scenes/WatchtowerScene", "Scenes/TutorialScene", new Vector3(0, 0, 30));
        SaveWithCompleted("Scenes/TutorialScene", "Scenes/RamiTekkeScene");
        s.Start();
        // Unity destroys objects at the end of the frame, so a frame must pass before the
        // destroyed markers compare as false.
        Frames(1);

        // Start removes a marker whose scene is already completed, unless it is a gang fight, and
        // removes any marker whose unlocking scene is not completed. The open marker stays but
        // shows its gang requirement instead of the go button.
        Assert.False(done);
        Assert.True(gang);
        Assert.False(locked);
        Assert.True(open);
        s.playerObject.transform.position = open.transform.position;
        Frames(1);
        Assert.False(s.player.goToMissionButton.gameObject.activeSelf);
        Assert.Equal("To enter this mission, at least 1 gangs must be defeated.", s.player.notificationText2.text);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void HuntMarkerBanksTheEarningsAndEndsTheRun()
    {
        SceneLoader loader = Loader();
        GameScene s = Gameplay();
        s.controller.isEndlessHunt = true;
        // The hunt marker sits at the player's start, so clicking go needs no movement first.
        Marker("Scenes/HuntScene", "Scenes/TutorialScene", Vector3.zero).isEndlessHunt = true;
        SaveWithCompleted("Scenes/TutorialScene");
        s.Start();
        s.controller.akceToEarnOnCompletion = 40;
        s.controller.experToEarnOnCompletion = 3;

        // On an endless hunt, going to the marker pays the pending 40 akce and 3 experience into
        // TheGame right away, zeroes the pending amount, and asks the loader to start at the
        // recorded position. The 4-second wait checks that the return to the main menu does not
        // pay a second time.
        s.player.GoToMissionButtonClicked();

        Assert.Equal(40, TheGame.instance.akce);
        Assert.Equal(3, TheGame.instance.experience);
        Assert.Equal(0, s.controller.akceToEarnOnCompletion);
        Assert.Equal("40", s.player.akceText.text);
        Assert.True(loader.willStartAtRecordedPosition);
        Seconds(4.1f);
        Assert.Equal("Scenes/MainMenuScene", SceneManager.GetActiveScene().path);
        Assert.Equal(40, TheGame.instance.akce);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void HudButtonsSetTheModesTheGameReads()
    {
        Loader();
        SaveWithCompleted("Scenes/RamiTekkeScene");
        GameScene s = Gameplay();
        s.player.mapTargetPrefab = Prefab("MapTarget");
        MissionStarter shop = Marker("Scenes/GunShopScene", "Scenes/RamiTekkeScene", new Vector3(30, 0, 0));
        shop.isWeaponShop = true;
        s.Start();
        // The map button places a map target on the marker that holds intel and shows that
        // marker's localized name.
        s.controller.missionStarterWhichHasIntel = shop;
        s.player.MapButtonClicked();
        Assert.True(s.player.isOnMapMode);
        Assert.Equal(new Vector3(30, 0, 0), GameObject.Find("MapTarget(Clone)").transform.position);
        Assert.Equal(LocalizationManager.instance.GetLocalizedValue("weapon_shop"), s.player.notificationText.text);

        s.player.EyeButtonClicked();
        // A running footstep at speed 5 leaves eye mode.
        s.playerMover.motionSpeed = 5;
        s.playerMover.RunningFootHit();
        Assert.False(s.player.isOnEyeMode);

        Animator anim = s.player.anim;
        // The dipcik button holds back shooting: a target assigned right after is not shot at
        // within half a second, but is within a further second.
        s.player.DipcikButtonClicked();
        s.playerGunner.targetHittable = Block(10);
        Seconds(0.5f);
        Assert.False(anim.GetBool("isShooting"));
        Seconds(1);
        Assert.True(anim.GetBool("isShooting"));

        s.player.KnifeSelectButtonClicked();
        Assert.False(s.playerGunner.myGunAH.gameObject.activeSelf);
        // Going back to the gun shows it and plays the pull animation, which clears within a
        // second.
        s.player.GunSelectButtonClicked();
        Assert.True(s.playerGunner.myGunAH.gameObject.activeSelf && anim.GetBool("isPullingGun") && !s.player.isOnKnifeMode);
        Seconds(1);
        Assert.False(anim.GetBool("isPullingGun"));
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void ConsoleCommandsChangeThePlayersAkceAndGun()
    {
        Loader();
        GameScene s = Gameplay();
        s.Start();

        // ConsoleStringEntered reads its command from consoleText rather than from its argument.
        // "gmmny" sets akce and "gnrng" sets gun range. The asserted deactivation distance of 130
        // is 10 past the new range of 120. "stats" writes the gun's damage, range and noise to the
        // notification.
        s.controller.consoleText.text = "gmmny 500";
        s.controller.ConsoleStringEntered("");
        s.controller.consoleText.text = "gnrng 120";
        s.controller.ConsoleStringEntered("");
        s.controller.consoleText.text = "stats";
        s.controller.ConsoleStringEntered("");

        Assert.Equal(500, TheGame.instance.akce);
        Assert.Equal("500", s.player.akceText.text);
        Assert.Equal(120f, s.playerGunner.gunRange);
        Assert.Equal(130f, s.controller.deactivationDistance);
        Assert.Equal("Gun: Dmg:10, Rng:120, Noi:120", s.player.notificationText.text);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void CompletionRecordsThePlaceAndTheChapterMapPutsPlayerBackOnTheHorse()
    {
        SceneLoader loader = Loader();
        GameScene s = Gameplay();
        RideableHorse horse = MovementTests.Horse(new Vector3(30, 0, 40));
        // Recording the position means the place where the scene ends, here the seat on the horse,
        // becomes the start position in the next scene.
        s.controller.willRecordPosition = true;
        s.controller.willGoToSceneAfterCompletion = true;
        s.controller.sceneAfterCompletion = "Scenes/CiftlikScene";
        s.Start();
        s.playerMover.AttachToRideableHorse(horse);
        Frames(5);
        Vector3 seat = horse.manPoint.transform.position;

        // Completion loads sceneAfterCompletion. The second Gameplay stands in for that scene's
        // own player, whose Start places the player at the recorded seat, seats them on the same
        // horse at a height of 0.75, and clears the loader's one-time willStartAtRecordedPosition
        // flag.
        s.controller.CompleteTheScene();
        Frames(1);
        Assert.Equal("Scenes/CiftlikScene", SceneManager.GetActiveScene().path);
        GameScene map = Gameplay();
        map.Start();

        Assert.Equal(seat, map.playerObject.transform.position);
        Assert.Equal(new Vector3(30, 0.75f, 40), horse.transform.position);
        Assert.Same(horse, map.player.ridingHorse);
        Assert.False(loader.willStartAtRecordedPosition);
        Assert.Empty(EngineDriver.Errors);
    }
}
