/*
 * Runs one third-person mission scene through a single controller that the static instance exposes
 * to other scripts. Start applies the chosen gun and the quality-dependent distances. After that,
 * two clocks drive the work: Update calls SecondlyUpdate once per game second, and InvokeRepeating
 * calls UpdateEnemies every 0.1 s. Each second the controller switches enemies, allies and
 * civilians on or off by their distance to the player, may spawn one score-scaled enemy, heals the
 * player, resizes finger targets, disposes of far objects and counts down UI timers, while Update
 * eases Time.timeScale toward a target. The static FireBullet resolves a shot by raycast, applies
 * distance-scaled damage and push, then frightens civilians and turns idle enemies, reading
 * effects and lists through instance. CompleteTheScene pays rewards, updates intel, saves TheGame
 * and asks SceneLoader for the next scene, and a tester console edits the same shared state.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.AI;
using UnityEngine.EventSystems;

/// <summary>
/// The static instance is set in Awake and cleared in OnDestroy. A second controller's Awake would
/// overwrite it, so FireBullet and any other reader would see only the newest one.
/// </summary>
public class TPSGameController : MonoBehaviour
{
    /// <summary>
    /// Awake runs before the Start methods of objects in the same load, so instance is already set
    /// when they start. TheGame is created only when no earlier scene made one. The load result is
    /// only logged, so a failed load still leaves a fresh TheGame in place.
    /// </summary>
    private void Awake()
    {
        Debug.Log("TPSGC awake");
        TPSGameController.instance = this;

        if (TheGame.instance == null)
        {
            Debug.Log("Creating new TheGame Instance");
            TheGame.instance = new TheGame();
            if (TheGame.instance.LoadTheGame())
            {
                Debug.Log("Loaded The Game");
            }
            else
            {
                Debug.Log("Load Failed");
            }
            
        }
    }
    

    /// <summary>
    /// Sound alarm type codes passed to RaiseSoundAlarm. EnemyBodyDroppedHere passes the footstep
    /// code for a falling body.
    /// </summary>
    public static int SOUNDALARM_TYPE_GUNFIRE = 1, SOUNDALARM_TYPE_FOOTSTEP=2, SOUNDALARM_TYPE_SHOUT=3, SOUNDALARM_TYPE_EXPLOSION=4, SOUNDALARM_TYPE_BODYDROP=5;
    /// <summary>
    /// Zero means no alarm. The dead-body code is the one EnemyBodyDroppedHere passes to
    /// RaiseVisualAlarm.
    /// </summary>
    public static int SOUNDALARM_TYPE_NONE = 0, VISUALALARM_TYPE_NONE = 0, VISUALALARM_TYPE_DEADBODY = 1;

    /// <summary>
    /// At second 10 this starter's target scene is announced as gathered intel. At second 2 it is
    /// checked together with the next field, and when both are unset the intel panel is hidden.
    /// </summary>
    public MissionStarter missionStarterWhichHasIntel;
    public MissionStarter missionStarterWithNotEnoughIntel;

    /// <summary>
    /// Share of the completion rewards withheld when GPGController reports an ad failure. With
    /// 0.75, a reward of 100 pays Ceil(100 * 0.25) = 25.
    /// </summary>
    public float adFailureAkceReductionRate = 0.75f;
    public int akcePerSecretRelic = 50,experPerSecretRelic = 1;

    public Text consoleText;

    public GameObject endingFadeIn,startingFadeOut;
    public bool exitsToMainMenuDirectly = false;

    /// <summary>
    /// Squared so that UpdateCivilians can compare it with sqrMagnitude and skip a square root.
    /// Start overwrites it for quality levels 0 to 6, so the inspector value only holds for other
    /// levels.
    /// </summary>
    public float civilianDistanceSquared = 2500.0f; // = 50 meters squared , calculation is essier

    public GameObject hostageMissionStarterPrefab;

    // results
    public int akcePerKilledEnemy, experPerKilledEnemy;
    /// <summary>
    /// Base mission rewards. Start replaces them with SceneLoader's values when those are positive,
    /// and CompleteTheScene pays them and then zeroes them.
    /// </summary>
    public int akceToEarnOnCompletion, experToEarnOnCompletion;

    /// <summary>
    /// willShowAdOnCompletion requests the player's interstitial after the next load starts.
    /// willGoToSceneAfterCompletion picks sceneAfterCompletion over the main menu.
    /// willRecordPosition makes CompleteTheScene call RecordPosition.
    /// </summary>
    public bool willShowAdOnCompletion,willGoToSceneAfterCompletion;
    public bool willRecordPosition;

    public string sceneAfterCompletion = string.Empty;

    // sound
    
    public AudioClip[] bulletJumpClips;

    /// <summary>
    /// Music player for both the calm clip and the rotating action clips, always switched through
    /// CrossFade.
    /// </summary>
    public DoubleAudioSource das;
    public AudioClip calmMusicClip;
    public AudioClip[] actionMusicClips;
    /// <summary>
    /// Set to true when an action clip starts and to false when the calm clip starts.
    /// RaiseSoundAlarm starts a new action clip only when this is false, when nothing is playing,
    /// or when no action clip has played yet.
    /// </summary>
    public bool isLastPlayedMusicAction = false;
    /// <summary>
    /// When set, SecondlyUpdate restarts the calm clip in every second that the music source is
    /// silent.
    /// </summary>
    public bool calmClipStartsWhenNoMusic = false;
    bool anyActionMusicPlayedYet = false;

    public AudioSource intelGatheredAudioSource, akceEarnAudioSource;
    public bool isIntelNoticed = false;
        
    /// <summary>
    /// FireBullet spawns these at wall or floor hits and at Hittable hits and destroys each after
    /// 0.5 s. Neither is spawned at quality level 0.
    /// </summary>
    public GameObject bulletConcreteHitExplosion,bloodHit;

    public bool isChaosForCivilians = false;
    /// <summary>
    /// When isIndependantFromCurrentGunItem is set, the player keeps the gun values from the prefab
    /// instead of SceneLoader's current gun item.
    /// </summary>
    public bool isIndependantFromCurrentGunItem = false, isEndlessHunt = false;

    /// <summary>
    /// Limits FireBullet's sweep that turns enemies toward the player to once per game second.
    /// SecondlyUpdate clears it.
    /// </summary>
    public bool enemiesTurnedToPlayerInThisSecond;

    /// <summary>
    /// Objects that DoSomeDisposal may destroy once they are ready, past their time, far from the
    /// player and off screen.
    /// </summary>
    public List<Disposable> disposables = new List<Disposable>();

    /// <summary>
    /// UpdateEnemies and FireBullet iterate these lists. This class only reads them and never adds
    /// to them, including for the enemies it spawns.
    /// </summary>
    public List<Enemy> enemies = new List<Enemy>();
    public List<Ally> allies = new List<Ally>();
    public List<SecretRelic> secretRelics = new List<SecretRelic>();

    /// <summary>
    /// Game seconds elapsed in this scene, counted by SecondlyUpdate. It times the scripted events
    /// and is added to totalSecondsPlayed in OnDestroy.
    /// </summary>
    int seconds = 0;
    /// <summary>
    /// Running count used with modulo to cycle through actionMusicClips in order.
    /// </summary>
    int actionMusicClipsPlayed = 0;

    // enemy health
    public GameObject enemyDropHealthBoxPrefab, enemyDeathDropBox;
    public int enemiesDropBulletsMax = 2,enemiesDropBulletsMin = 1;
    public float enemyHealthBoxDropProb = 0.99f, enemyHealthBoxHealings = 0.25f;

    // Producing more enemies
    public bool enemiesRandomlyProduced = true;
    /// <summary>
    /// Spawning stops while the enemies list holds this many entries.
    /// </summary>
    public int maxEnemyCount = 50;
    /// <summary>
    /// Each spawned enemy's stat grows by the player's score times the increase and is then capped.
    /// For example, score 40 with an increase of 0.25 adds 10 damage, and damage never exceeds
    /// producedEnemyMaxDamage.
    /// </summary>
    public float producedEnemyDamageIncrease = 0.25f;
    public float producedEnemyMaxDamage = 50.0f;
    public float producedEnemyRangeIncrease = 0.5f;
    public float producedEnemyMaxRange = 50.0f;
    public float producedEnemyHealthIncrease = 1.0f;
    public float producedEnemyMaxHealth = 150.0f;
    /// <summary>
    /// Miss per meter falls as the score rises. Score 40 lowers it by 0.04, and it never drops
    /// below producedEnemyMinMissPM.
    /// </summary>
    public float producedEnemyMissPMDecrease = 0.001f;
    public float producedEnemyMinMissPM = 0.01f;
    /// <summary>
    /// DoPlayerCenteredOperations switches off enemies and allies farther than this from the
    /// player. UpdateDeactivationDistanceForGunRanges only ever raises it.
    /// </summary>
    public float deactivationDistance = 100.0f;
    public float billboardRemovalDistance = 200.0f;
    /// <summary>
    /// A randomly picked spawn point closer to the player than this is skipped for that second, and
    /// no other point is tried.
    /// </summary>
    public float minProduceDistance = 70.0f;
    public GameObject[] producedEnemyPrefabs;
    /// <summary>
    /// Both are cached from thePlayer in Start. DoPlayerCenteredOperations returns early without
    /// the Hittable, and the Gunner's fields feed the ranges, the reload warning and the console
    /// stats.
    /// </summary>
    private Hittable playerHittable;
    private Gunner playerGunner;

    /// <summary>
    /// Regeneration only lifts the player back up to playerBaseHealthRatio of starting hit points,
    /// at playerHealRatePerSecond of starting hit points per second. With 100 starting points,
    /// healing runs below 20 and adds 2 each second.
    /// </summary>
    public bool playerHealsSelf = true;
    public float playerBaseHealthRatio = 0.2f, playerHealRatePerSecond = 0.02f;

    public bool randomlyRotateEnemies = false;

    /// <summary>
    /// Game-time moment of the next SecondlyUpdate. Time.time is scaled, so these seconds stretch
    /// in real time during slow motion.
    /// </summary>
    float nextSecondlyUpdateTime = 1.0f;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy. The static FireBullet reaches effects, the quality
    /// level and the enemy list through it.
    /// </summary>
    public static TPSGameController instance;

    /// <summary>
    /// Game time at which Update resets targetedTimeScale to 1. It is only consulted while
    /// mustReturnToNormalMotion is true.
    /// </summary>
    public float returnToNormalMotionTime;
    public bool mustReturnToNormalMotion = false;
    /// <summary>
    /// Static and not assigned anywhere in this class.
    /// </summary>
    public static ThirPersonCharacter thePlayer;
    /// <summary>
    /// Update moves Time.timeScale toward this value at timeScaleAcceleration per scaled second.
    /// </summary>
    public float targetedTimeScale = 1.0f;
    private float timeScaleAcceleration = 2.0f;
	public GameObject deadPusher;
	public GameObject bulletMarkPrefab;

    /// <summary>
    /// Every EnemySpawnPoint in the scene, gathered once in Start, so spawn points added later are
    /// never picked.
    /// </summary>
    public EnemySpawnPoint[] pointas;
    Billboardable[] billboardables;

    /// <summary>
    /// Reset to zero at the end of each SecondlyUpdate.
    /// </summary>
    public int shotsFiredInThisSecond;
    public float playerScanRange = 100;
    /// <summary>
    /// Closest visible, on-screen enemy within gun range, found by DoPlayerCenteredOperations while
    /// the player's closest-enemy display is on. The distance field starts huge so that any
    /// candidate in range beats it.
    /// </summary>
    public Enemy closestEnemyForBarnah;
	private float closestEnemyDistanceForBarnah = 10000000.0f;

    private Vector3 lastDistanceOperationPos;

    //handling fingertarget scaling
    public float fingerColliderScalePerMeter = 0.01f;
    /// <summary>
    /// Read from QualitySettings in Start. At level 0 FireBullet skips its impact and muzzle
    /// effects, and at levels 0 and 1 occlusion culling is turned off.
    /// </summary>
    public int currentQL = -1; // 0=VLOW,1=LOW,2=MED,3=HIGH,4=VHIGH

     /// <summary>
     /// Global time settings are reset first because Time.timeScale is global and survives scene
     /// loads.
     /// </summary>
     void Start()
    {
        Time.timeScale = 1.0f;
        Time.fixedDeltaTime = 0.02f * Time.timeScale;

        // Only activated here; this class never deactivates it.
        if (startingFadeOut)
        {
            startingFadeOut.SetActive(true);
        }
        //readying isPC vars
        if (!StartupManager.isPC)
        {
            if (Application.platform == RuntimePlatform.OSXEditor ||
                Application.platform == RuntimePlatform.OSXPlayer ||
                Application.platform == RuntimePlatform.OSXDashboardPlayer ||
                Application.platform == RuntimePlatform.WindowsEditor ||
                Application.platform == RuntimePlatform.WindowsPlayer ||
                Application.platform == RuntimePlatform.LinuxEditor ||
                Application.platform == RuntimePlatform.LinuxPlayer ||
                Application.platform == RuntimePlatform.WSAPlayerARM ||
                Application.platform == RuntimePlatform.WSAPlayerX64 ||
                Application.platform == RuntimePlatform.WSAPlayerX86)
                StartupManager.isPC = true;
            if (Application.platform == RuntimePlatform.OSXEditor ||
                Application.platform == RuntimePlatform.WindowsEditor ||
                Application.platform == RuntimePlatform.LinuxEditor)
                StartupManager.isEditor = true;
        }

        // Copies the selected gun item from SceneLoader onto the player's Gunner and refills the
        // clip to its full size. It then refreshes the ammo UI and shows only the pistol object
        // whose name equals the item id.
        if (thePlayer)
        {
            playerHittable = thePlayer.GetComponent<Hittable>();
            playerGunner = thePlayer.GetComponent<Gunner>();
            if (playerGunner)
            {
                if (SceneLoader.instance)
                {
                    if (!isIndependantFromCurrentGunItem)
                    {
                        if (SceneLoader.instance.currentGunItem != null)
                        {
                            playerGunner.clipSize = SceneLoader.instance.currentGunItem.clipSize;
                            playerGunner.bulletsInClip = SceneLoader.instance.currentGunItem.clipSize;
                            playerGunner.gunDamage = SceneLoader.instance.currentGunItem.damage;
                            playerGunner.fireSound = SceneLoader.instance.currentGunItem.fireSound;
                            if (thePlayer.gunButton && thePlayer.gunButton.image)
                            {
                                thePlayer.gunButton.image.sprite = SceneLoader.instance.currentGunItem.imageSprite;
                            }
                            playerGunner.gunRange = SceneLoader.instance.currentGunItem.range;
                            playerGunner.gunSoundRange = SceneLoader.instance.currentGunItem.soundRange;
                            playerGunner.ClipBulletCountUpdated();
                            playerGunner.ExtraBulletCountUpdated();
                            // Pistols are matched by GameObject name, so an item id with no
                            // matching pistol leaves every pistol hidden.
                            for (int i = 0; i < thePlayer.pistols.Length; i++)
                            {
                                GameObject g = thePlayer.pistols[i];
                                if (g)
                                {
                                    if (g.name.Equals(SceneLoader.instance.currentGunItem.id))
                                    {
                                        g.gameObject.SetActive(true);
                                    }
                                    else
                                    {
                                        g.gameObject.SetActive(false);
                                    }
                                }
                            }
                        }
                        else
                        {
                            Debug.Log("CurrentGunItem is Null");
                        }
                    }
                    else
                    {
                        Debug.Log("Independant gun");
                    }
                }
                else
                {
                    Debug.Log("Sceneloader not found. Can't set gunItem");
                }

                // Runs even when no gun item was applied, so the prefab's own ranges still widen
                // the deactivation distance.
                UpdateDeactivationDistanceForGunRanges();
            }
        }

        // The first SecondlyUpdate comes one game second after Start.
        nextSecondlyUpdateTime = Time.time + 1;

        pointas = Object.FindObjectsOfType<EnemySpawnPoint>();

        // load the localizedObjects
        if (LocalizationManager.instance)
        {
            // When localization is not ready, a Turkish system language loads the Turkish table
            // and any other language loads the English one. The loop then waits until GetIsReady
            // reports true before Start continues.
            if (!LocalizationManager.instance.GetIsReady())
            {
                Debug.Log("Readying Loc Man");
                if (Application.systemLanguage == SystemLanguage.Turkish)
                {
                    LocalizationManager.instance.LoadLocalizedText("localizedText_tr.json");
                }
                else
                {
                    LocalizationManager.instance.LoadLocalizedText("localizedText_en.json");
                }

                while(!LocalizationManager.instance.GetIsReady())
                {
                    
                }
            }
        }

        // civilian distance depends on the quality level
        currentQL = QualitySettings.GetQualityLevel();
        // The civilian visibility radius grows by 10 meters per quality level, from 35 at level 0
        // to 95 at level 6, and is stored squared. Level 2, for example, gives 55 * 55 = 3025.
        if (currentQL == 0) // VERY LOW
        {
            civilianDistanceSquared = 35*35;
        }
        else if (currentQL == 1) // LOW
        {
            civilianDistanceSquared = 45 * 45;
        }
        else if (currentQL == 2) // MEDIUM
        {
            civilianDistanceSquared = 55 * 55;
        }
        else if (currentQL == 3) // HIGH
        {
            civilianDistanceSquared = 65 * 65;
        }
        else if (currentQL == 4) // VERY HIGH
        {
            civilianDistanceSquared = 75 * 75;
        }
        else if (currentQL == 5) // ULTRA
        {
            civilianDistanceSquared = 85 * 85;
        }
        else if (currentQL == 6) // ULTRA
        {
            civilianDistanceSquared = 95 * 95;
        }

        // Levels 0 and 1 disable occlusion culling on the main camera.
        if (currentQL < 2)
        {
            Camera.main.useOcclusionCulling = false;
        }

        // reading the base akce and experience recompense
        if (SceneLoader.instance && SceneLoader.instance.nextMissionBaseRewardAkce>0)
        {
            // A positive base reward from SceneLoader replaces the inspector value. Zero leaves
            // the inspector value in place.
            akceToEarnOnCompletion = SceneLoader.instance.nextMissionBaseRewardAkce;
            SceneLoader.instance.nextMissionBaseRewardAkce = 0; // so that it won't be read again if reloaded
        }
        if (SceneLoader.instance && SceneLoader.instance.nextMissionBaseRewardExper > 0)
        {
            experToEarnOnCompletion = SceneLoader.instance.nextMissionBaseRewardExper;
            SceneLoader.instance.nextMissionBaseRewardExper = 0; // so that it won't be read again if reloaded
        }
        // Refreshes the player's counters, then may attach a random mission starter to one
        // civilian.
        if (thePlayer)
        {
            thePlayer.UpdateAkceText();
            thePlayer.UpdateExperText();
            thePlayer.UpdateIntelText();
            //Produce a field worker if necessary
            if (hostageMissionStarterPrefab)
            {
                if (thePlayer.civilians.Count > 0)
                {
                    // Only one random civilian is tried; if it cannot take missions, no other
                    // civilian is picked.
                    int x = UnityEngine.Random.Range(0, thePlayer.civilians.Count);
                    Civilian chosenCivil = thePlayer.civilians[x];
                    if (chosenCivil && chosenCivil.canHaveRandomMissions)
                    {
                        if (chosenCivil.myAgent)
                        {
                            // The starter is placed at the civilian and parented to it, so it
                            // moves with them. neverDeactivate keeps that civilian active in
                            // UpdateCivilians whatever the distance.
                            GameObject g = Instantiate(hostageMissionStarterPrefab);
                            chosenCivil.neverDeactivate = true;
                            Vector3 pos = chosenCivil.transform.position;
                            g.transform.position = pos;
                            g.transform.parent = chosenCivil.transform;
                            MissionStarter m = g.GetComponent<MissionStarter>();
                            if (m)
                                m.attachedCivilian = chosenCivil;
                        }
                        // Cleared even when the civilian had no agent and got no starter, so this
                        // path never picks that civilian again.
                        chosenCivil.canHaveRandomMissions = false;
                    }
                }
            }
        }

        // The first player-centered pass runs 0.2 s in, before the first SecondlyUpdate. Enemy
        // updates repeat every 0.1 s from 1 s onward, and both timers use scaled time.
        Invoke("DoPlayerCenteredOperations", 0.2f);
        InvokeRepeating("UpdateEnemies", 1.0f, 0.1f);
    }

    /// <summary>
    /// Only raises values: the deactivation distance becomes at least gun sound range + 5 and gun
    /// range + 10, and the scan range at least deactivation distance + 10. With sound range 120 and
    /// gun range 80, a distance of 100 becomes 125 (90 is lower) and the scan range becomes 135.
    /// The larger scan sphere lets OverlapSphere reach enemies just past the deactivation distance
    /// so they can be switched off.
    /// </summary>
    public void UpdateDeactivationDistanceForGunRanges()
    {
        if (!playerGunner)
            return;

        if (deactivationDistance < playerGunner.gunSoundRange+5)
        {
            deactivationDistance = playerGunner.gunSoundRange + 5;
        }
        if (deactivationDistance < playerGunner.gunRange + 10)
        {
            deactivationDistance = playerGunner.gunRange + 10;
        }

        if (playerScanRange < deactivationDistance + 10)
        {
            playerScanRange = deactivationDistance + 10;
        }
    }

    /// <summary>
    /// Restores normal time and the physics step because both are global, drops the static
    /// instance, and adds this scene's counted seconds to TheGame without saving.
    /// </summary>
    private void OnDestroy()
    {
        Debug.Log("TPSGC onDestroy");
        Time.timeScale = 1.0f;
        Time.fixedDeltaTime = 0.02f * Time.timeScale;
        TPSGameController.instance = null;
        if (TheGame.instance != null)
        {
            TheGame.instance.totalSecondsPlayed += seconds;
        }
    }

    // Update is called once per frame
    void Update()
    {

        // Fires once per game second. The next time is taken from now rather than added to the old
        // time, so a long frame delays later ticks instead of making them catch up.
        if (Time.time > nextSecondlyUpdateTime)
        {
            nextSecondlyUpdateTime = Time.time + 1;
            SecondlyUpdate();
        }
        // Ends a timed slow motion by setting the target back to 1; the scale itself eases back
        // below.
        if (mustReturnToNormalMotion)
        {
            if (Time.time >= returnToNormalMotionTime)
            {
                mustReturnToNormalMotion = false;
                targetedTimeScale = 1.0f;
            }
        }

        // slow slow motion mechanic :)
        if (Time.timeScale > 0.01f)
        {
            // Eases Time.timeScale toward the target and clamps it so it cannot overshoot.
            // Time.deltaTime is itself scaled, so the ramp slows as the scale drops; at scale 1.0
            // and 60 fps one frame moves it about 0.033. A scale at or below 0.01, such as a pause
            // at 0, is left alone. fixedDeltaTime follows as 0.02 * scale, which keeps physics at
            // 50 steps per real second.
            if (Time.timeScale > targetedTimeScale)
            {
                Time.timeScale -= timeScaleAcceleration * Time.deltaTime;
                if (Time.timeScale<targetedTimeScale)
                {
                    Time.timeScale = targetedTimeScale;
                }
                Time.fixedDeltaTime = 0.02f * Time.timeScale;
            }
            else if (Time.timeScale < targetedTimeScale)
            {
                Time.timeScale += timeScaleAcceleration * Time.deltaTime;
                if (Time.timeScale > targetedTimeScale)
                {
                    Time.timeScale = targetedTimeScale;
                }
                Time.fixedDeltaTime = 0.02f * Time.timeScale;
            }
        }

        
    }

    /// <summary>
    /// Does the once-per-game-second work in a fixed order. The shot counter and the enemy-turn
    /// flag are reset here, so anything counted per second depends on this cadence.
    /// </summary>
    private void SecondlyUpdate()
    {
        seconds++;
        enemiesTurnedToPlayerInThisSecond = false;
      

        // update player centered stuff
        DoPlayerCenteredOperations();

        if (playerGunner && thePlayer && thePlayer.reloadWarnerImage)
        {
            // Shows the reload warning when fewer than two bullets remain in the clip and reserve
            // bullets exist. This method never hides it.
            if (playerGunner.bulletsInClip < 2)
            {
                if (playerGunner.extraBulletCount > 0)
                {
                    thePlayer.reloadWarnerImage.enabled = true;
                }
            }
        }

        // The ad-failure notice needs seconds % 60 == 30 and seconds < 100, which only holds at
        // seconds 30 and 90, and only in chapters above 0.
        if (GPGController.instance && GPGController.instance.isThereAnAdFailure && SceneLoader.instance &&
            SceneLoader.instance.lastEnteredChapter > 0 &&
            LocalizationManager.instance && LocalizationManager.instance.GetIsReady() &&
            seconds % 60 == 30 && seconds < 100 &&
            SceneLoader.instance && SceneLoader.instance.lastEnteredChapter > 0 && thePlayer)
        {
            string notificationText = "\n";
            notificationText += LocalizationManager.instance.GetLocalizedValue("ad_failure_msg");

            thePlayer.ShowNotification2(null, notificationText);
        }

        // At second 2 the intel panel is hidden in scenes that reference no mission starter.
        if (seconds == 2)
        {
            if (!missionStarterWhichHasIntel && !missionStarterWithNotEnoughIntel)
            {
                if (thePlayer && thePlayer.intelUI)
                {
                    thePlayer.intelUI.SetActive(false);
                }
            }
        }
        // check if the player has seen the intel
        if (!isIntelNoticed && seconds == 10)
        {
            // At second 10, looks through every chapter for the mission whose scene file matches
            // the starter's target. The last match supplies the keys, and the defaults stay when
            // nothing matches; only the description goes into the message.
            if (missionStarterWhichHasIntel)
            {
                if (LocalizationManager.instance && LocalizationManager.instance.GetIsReady())
                {
                    if (SceneLoader.instance )
                    {
                        string notificationText = LocalizationManager.instance.GetLocalizedValue("intel_gathered") + ":\n\n";
                        // find the scene name
                        string sceneName = "msn_nm_ky";
                        string sceneDescription = "msn_dsc_ky";
                        for (int i = 0; i < SceneLoader.instance.chapters.Length; i++)
                        {
                            for (int j = 0; j < SceneLoader.instance.chapters[i].missions.Length; j++)
                            {
                                if (SceneLoader.instance.chapters[i].missions[j].sceneFile.Equals(missionStarterWhichHasIntel.sceneFileToStart))
                                {
                                    sceneName = SceneLoader.instance.chapters[i].missions[j].nameKey;
                                    sceneDescription = SceneLoader.instance.chapters[i].missions[j].descriptionKey;
                                }
                            }
                        }
                        notificationText += LocalizationManager.instance.GetLocalizedValue(sceneDescription)+".";

                        if (thePlayer)
                        {
                            thePlayer.ShowNotification(null, notificationText);
                            if (intelGatheredAudioSource)
                            {
                                intelGatheredAudioSource.Play();
                            }
                        }
                        else
                        {
                            Debug.Log("thePlayer missing");
                        }
                    }
                    else
                    {
                        Debug.Log("Sceneloader problem");
                    }
                }
            }
        }


        // random enemy producer

        if (enemiesRandomlyProduced)
        {
            // At most one enemy spawns per second: one random spawn point and one random prefab,
            // used only when the point is farther than minProduceDistance from the player.
            int currentEnemyCount = enemies.Count;
            if (currentEnemyCount < maxEnemyCount)
            {
                // pick a random spawn position
                int pointCount = pointas.Length;
                if (pointCount > 0)
                {
                    int x = Random.Range(0, pointCount);
                    EnemySpawnPoint point = pointas[x];
                    Vector3 chosenVector = point.transform.position;

                    // pick a random enemy to produce
                    GameObject chosenEnemyPrefab = null;
                    int prefabCount = producedEnemyPrefabs.Length;
                    if (prefabCount > 0)
                    {
                        chosenEnemyPrefab = producedEnemyPrefabs[Random.Range(0, prefabCount)];
                    }

                    // spawn if the prefab and chosenVector are OK, and if the player is far enough away from it.
                    if (chosenEnemyPrefab && thePlayer)
                    {
                        float mag = (thePlayer.transform.position - chosenVector).magnitude;
                        if (mag> minProduceDistance)
                        {
                            // The enemy faces a random horizontal direction. Warp then places its
                            // NavMeshAgent at the spawn point so it starts on the navmesh there.
                            GameObject chosenEnemy = Instantiate(chosenEnemyPrefab, chosenVector,Quaternion.LookRotation(new Vector3(Random.Range(-100f,100f),0,Random.Range(-100f,100f))));
                            NavMeshAgent na = chosenEnemy.GetComponent<NavMeshAgent>();
                            if (na)
                            {
                                na.Warp(chosenVector);
                            }

                            // Stats scale linearly with the player's score and are clamped. With
                            // score 100, a range increase of 0.5 and a cap of 50, gun range gains
                            // 50 and is then capped at 50.
                            float score = thePlayer.score;
                            Gunner g = chosenEnemy.GetComponent<Gunner>();
                            if (g)
                            {
                                g.gunDamage += score * producedEnemyDamageIncrease;
                                if (g.gunDamage>producedEnemyMaxDamage)
                                {
                                    g.gunDamage = producedEnemyMaxDamage;
                                }
                                g.gunRange += score * producedEnemyRangeIncrease;
                                if (g.gunRange > producedEnemyMaxRange)
                                {
                                    g.gunRange = producedEnemyMaxRange;
                                }

                                // Accuracy improves with score: miss per meter drops by score *
                                // producedEnemyMissPMDecrease and is floored at
                                // producedEnemyMinMissPM.
                                g.missPerMeter -= score * producedEnemyMissPMDecrease;
                                if (g.missPerMeter < producedEnemyMinMissPM)
                                {
                                    g.missPerMeter = producedEnemyMinMissPM;
                                }

                            }

                            Hittable h = chosenEnemy.GetComponent<Hittable>();
                            if (h)
                            {
                                h.hitPoints+= score * producedEnemyHealthIncrease;
                                if (h.hitPoints>producedEnemyMaxHealth)
                                {
                                    h.hitPoints = producedEnemyMaxHealth;
                                }
                            }

                            Enemy e = chosenEnemy.GetComponent<Enemy>();
                            if (e)
                            {
                                // Sight range uses the same increase and cap as gun range.
                                e.visualRange += score * producedEnemyRangeIncrease;
                                if (e.visualRange > producedEnemyMaxRange)
                                {
                                    e.visualRange = producedEnemyMaxRange;
                                }
                            }
                        }
                    }
                }
            }
        }

        // health regeneration
        if (playerHealsSelf && thePlayer && playerHittable && !playerHittable.isDead)
        {
            // Healing stops once hit points reach the base ratio, though one step may pass it: 19
            // + 2 = 21 with a threshold of 20.
            if (playerHittable.hitPoints < playerBaseHealthRatio * playerHittable.startingHitPoints)
            {
                playerHittable.hitPoints += playerHealRatePerSecond * playerHittable.startingHitPoints;
                playerHittable.HealthUpdated();
            }
        }
        // size reset for dynamic finger target objects
        if (thePlayer && !thePlayer.isOnMapMode)
        {
            // resize sphereFingerTarget objects
            GameObject[] dynamicFingerTargets = GameObject.FindGameObjectsWithTag("DynamicFingerTarget");
            // Each tagged finger target gets a sphere radius that grows with camera distance. At
            // 50 m and 0.01 per meter the radius is the starting radius * 1.5, and the starting
            // radius is 1 when there is no DynamicFingerTarget component.
            foreach (GameObject dft in dynamicFingerTargets)
            {
                SphereCollider sc = dft.GetComponentInChildren<SphereCollider>();
                if (sc)
                {
                    Vector3 dist = Camera.main.transform.position - dft.transform.position;
                    float mag = dist.magnitude;
                    float startingR = 1;
                    DynamicFingerTarget dft2 = dft.GetComponent<DynamicFingerTarget>();
                    if (dft2)
                    {
                        startingR = dft2.sphereColliderStartingRadius;
                    }

                    float v = 1 + mag * fingerColliderScalePerMeter;
                    sc.radius = (startingR) * v;
                }
            }
        }

        // disposal
        DoSomeDisposal();

        // Cleared after the second's work so the count covers only the shots of the next second.
        shotsFiredInThisSecond = 0;

        // Second 1 starts the calm music with a 2.5 s crossfade and applies fast-test settings
        // when SceneLoader asks for them.
        if (seconds == 1)
        {
            if (das && calmMusicClip && TheGame.instance != null)
            {
                das.CrossFade(calmMusicClip, TheGame.instance.musicVolume, 2.5f, 0);
                isLastPlayedMusicAction = false;
            }
            if (SceneLoader.instance && SceneLoader.instance.isOnFastTest)
            {
                GetToFastTestMode();
            }
        }
        // Restarts the calm clip whenever the music source is idle, including after an action clip
        // ends.
        if (calmClipStartsWhenNoMusic && das && das.isPlaying==false)
        {
            das.CrossFade(calmMusicClip, TheGame.instance.musicVolume, 2.5f, 0);
            isLastPlayedMusicAction = false;
        }
        // slowButton and AutoFire

        if (thePlayer)
        {
            // While the go-to-mission button is showing, the last activated starter's message is
            // hidden each second.
            if (thePlayer.goToMissionButton && thePlayer.goToMissionButton.IsActive() &&
                thePlayer.lastActivatedMissionStarter)
            {
                MissionMessageShower msg = thePlayer.lastActivatedMissionStarter.GetComponentInChildren<MissionMessageShower>();
                if (msg)
                {
                    msg.ShowMyMessage(false);
                }
            }
            // Counts the slow-button lock down by one each second. At zero the button becomes
            // usable and the countdown text is hidden; otherwise the text shows the seconds left.
            if (thePlayer.timeToUnlockSlowButton>0)
            {
                thePlayer.timeToUnlockSlowButton--;
                if (thePlayer.timeToUnlockSlowButton==0)
                {
                    if (thePlayer.slowButton)
                    {
                        thePlayer.slowButton.interactable = true;
                        if (thePlayer.slowTimeText)
                        {
                            thePlayer.slowTimeText.gameObject.SetActive(false);
                        }
                    }
                }
                else
                {
                    if (thePlayer.slowTimeText)
                    {
                        thePlayer.slowTimeText.text = "" + thePlayer.timeToUnlockSlowButton;
                    }
                }
            }
            // compass position update
            if (thePlayer.isOnMapMode)
            {
                // The compass mark is refreshed once per second, and only while the map is open.
                thePlayer.MarkCompassTargetOnMap();
            }
        }
    }

    /// <summary>
    /// Test settings: faster and higher healing, a target time scale of 3, the auto-fire button
    /// shown, and the gun's range times 4, its reserve set to 40 and its clip doubled. Repeated
    /// calls keep multiplying range, clip and bullets.
    /// </summary>
    public void GetToFastTestMode()
    {
        playerBaseHealthRatio = 0.75f;
        playerHealRatePerSecond = 0.1f;
        targetedTimeScale = 3.0f; // for faster combats

        if (thePlayer && thePlayer.autoFireButton)
        {
            thePlayer.autoFireButton.gameObject.SetActive(true);
            thePlayer.autoFireButton.enabled = true;
            if (thePlayer.autoFireButton.image)
            {
                thePlayer.autoFireButton.image.enabled = true;
            }
        }

        if (playerGunner)
        {
            playerGunner.gunRange *= 4;
                playerGunner.extraBulletCountMax = 40;
                playerGunner.extraBulletCount = playerGunner.extraBulletCountMax;
                playerGunner.bulletsInClip *= 2;
                playerGunner.clipSize *= 2;
        }
    }

    /// <summary>
    /// Disables running at once and completes after delay seconds of scaled time. CompleteTheScene
    /// returns early if the player is gone or the mission has failed by then.
    /// </summary>
    public void CompleteTheSceneIn(float delay)
    {
        thePlayer.runDisabled = true;
        this.Invoke("CompleteTheScene", delay);
    }

    /// <summary>
    /// Stores the player and camera positions in SceneLoader for the next load. The horse being
    /// ridden, or else the last horse ridden, is moved to the scene root before DontDestroyOnLoad,
    /// since Unity keeps only root objects across loads; recordedOnHorse tells whether the player
    /// was on it. With forgetRideableHorse the stored horse is cleared instead.
    /// </summary>
    public void RecordPosition(bool forgetRideableHorse=false)
    {
        if (SceneLoader.instance)
        {
            SceneLoader.instance.willStartAtRecordedPosition = true;
            if (thePlayer)
            {
                SceneLoader.instance.recordedPosition = thePlayer.transform.position;
                if (thePlayer.mainCamera)
                {
                    SceneLoader.instance.recordedCameraPosition = thePlayer.mainCamera.transform.position;
                }
                if (forgetRideableHorse)
                {
                    SceneLoader.instance.recordedHorse = null;
                }
                else
                {
                    if (thePlayer.ridingHorse)
                    {
                        thePlayer.ridingHorse.transform.parent = null;
                        DontDestroyOnLoad(thePlayer.ridingHorse.gameObject);
                        SceneLoader.instance.recordedHorse = thePlayer.ridingHorse;
                        SceneLoader.instance.recordedHorsePosition = thePlayer.ridingHorse.transform.position;
                        SceneLoader.instance.recordedHorseRotation = thePlayer.ridingHorse.transform.rotation;
                        SceneLoader.instance.recordedOnHorse = true;
                    }
                    else if (thePlayer.lastRidingHorse)
                    {
                        thePlayer.lastRidingHorse.transform.parent = null;
                        DontDestroyOnLoad(thePlayer.lastRidingHorse.gameObject);
                        SceneLoader.instance.recordedHorse = thePlayer.lastRidingHorse;
                        SceneLoader.instance.recordedHorsePosition = thePlayer.lastRidingHorse.transform.position;
                        SceneLoader.instance.recordedHorseRotation = thePlayer.lastRidingHorse.transform.rotation;
                        SceneLoader.instance.recordedOnHorse = false;
                    }
                }
            }
        }
    }
     /// <summary>
     /// Position is recorded before the fade and the scene load so SceneLoader already holds it
     /// when the next scene starts. Rewards are added and saved before the reward fields are
     /// zeroed, so reloading this scene does not pay twice.
     /// </summary>
     public void CompleteTheScene()
    {
        if (!thePlayer)
            return;

        if (thePlayer.isMissionFailed)
            return;

        thePlayer.runDisabled = true;
        if (willRecordPosition)
        {
            RecordPosition();
        }
        else if (SceneLoader.instance)
        {
            SceneLoader.instance.willStartAtRecordedPosition = false;
        }

        if (endingFadeIn)
        {
            endingFadeIn.SetActive(true);
        }
        if (TheGame.instance != null)
        {
            if (!GangSceneController.instance)
            {
                // if gangScene we don't add the scene, or do anything to the game really!
                TheGame.instance.addToCompletedScenes(TheGame.instance.lastEnteredSceneFileName);
            }
            if (GPGController.instance && GPGController.instance.isThereAnAdFailure)
            {
                TheGame.instance.akce+= (int)Mathf.Ceil(akceToEarnOnCompletion*(1.0f-adFailureAkceReductionRate));
                TheGame.instance.experience+=(int)Mathf.Ceil(experToEarnOnCompletion*(1.0f - adFailureAkceReductionRate));
            }
            else
            {
                TheGame.instance.akce+= akceToEarnOnCompletion;
                TheGame.instance.experience+= experToEarnOnCompletion;
            }
            // The sound plays whenever a reward was set, including when the ad-failure cut
            // applies.
            if (akceToEarnOnCompletion > 0)
            {
                PlayAkceEarnSound();
            }
            

            // Parkour scenes count a parkour for the current chapter and give one intel, hostage
            // and gang scenes give one intel, and any other scene sets intel back to 0.
            if (ParkourSceneController.instance && SceneLoader.instance)
            {
                TheGame.instance.chapterParkoursDone[SceneLoader.instance.lastEnteredChapter]++;
                TheGame.instance.intel += 1;
            }
            else if (HostageSavingSceneController.instance)
            {
                TheGame.instance.intel += 1;
            }
            else if (GangSceneController.instance)
            {
                TheGame.instance.intel += 1;
            }
            else
            {
                // a challenge scene
                TheGame.instance.intel = 0; // reset intel
            }
            // Saved before the reward fields are cleared.
            TheGame.instance.SaveTheGame(true);

            akceToEarnOnCompletion = 0;
            experToEarnOnCompletion = 0; // if we don't nullify this, we will add it everytime we reload the scene!
            if (thePlayer)
            {
                thePlayer.UpdateAkceText();
                thePlayer.UpdateExperText();
            }
        }

        // Gang scenes report currentGangIndex + 1 as a score to a leaderboard chosen by the scene
        // file name. Other scene names report nothing, and TheGame's submission flag can block
        // reporting.
        if (GangSceneController.instance)
        {
            if (TheGame.instance != null && !TheGame.instance.sumbissionDisabled)
            {
                if (TheGame.instance.lastEnteredSceneFileName.Equals("Scenes/RamiGangScene"))
                {
                    Debug.Log("POSTING " + (GangSceneController.instance.currentGangIndex + 1));
                    Social.ReportScore(GangSceneController.instance.currentGangIndex + 1, "LEADERBOARD_ID_PLACEHOLDER_1", (bool success) =>
                    {
                        if (success)
                        {
                            Debug.Log("POSTED SUCCESS");
                        }
                        else
                        {
                            Debug.Log("Post Failed !!! ");
                        }
                    });
                }
                else if (TheGame.instance.lastEnteredSceneFileName.Equals("Scenes/SamatyaGangScene"))
                {
                    Debug.Log("POSTING " + (GangSceneController.instance.currentGangIndex + 1));
                    Social.ReportScore(GangSceneController.instance.currentGangIndex + 1, "LEADERBOARD_ID_PLACEHOLDER_2", (bool success) =>
                    {
                        if (success)
                        {
                            Debug.Log("POSTED SUCCESS");
                        }
                        else
                        {
                            Debug.Log("Post Failed !!! ");
                        }
                    });
                }
            }
            else
            {
                Debug.Log("TheGame instance is null, or submission disabled");
            }

        }

        // Loading mode is set before LoadScene, and the interstitial is requested after the load
        // starts. Without SceneLoader no scene change happens at all.
        if (SceneLoader.instance)
        {
            if (thePlayer)
            {
                thePlayer.GetToLoadingMode();
            }
            if (willGoToSceneAfterCompletion)
            {
                SceneLoader.instance.LoadScene(sceneAfterCompletion);
            }
            else
            {
                SceneLoader.instance.LoadScene("Scenes/MainMenuScene");
            }
            if (willShowAdOnCompletion && thePlayer)
            {
                thePlayer.ShowTheInter();
            }
        }
    }

    public void PlayAkceEarnSound()
    {
        if (akceEarnAudioSource)
        {
            akceEarnAudioSource.Play();
        }
    }

    /// <summary>
    /// Same fade and loading steps as completion but with no rewards or saving, and the
    /// interstitial is requested whenever a player exists.
    /// </summary>
    public void SwitchScene(string sceneFileName)
    {
        if (endingFadeIn)
        {
            endingFadeIn.SetActive(true);
        }
        if (SceneLoader.instance)
        {
            if (thePlayer)
            {
                thePlayer.GetToLoadingMode();
            }
            SceneLoader.instance.LoadScene(sceneFileName);

            if (thePlayer)
            {
                thePlayer.ShowTheInter();
            }
        }
    }

    /// <summary>
    /// A later call replaces the target scale but can only extend the end time. At time 10, a call
    /// for 2 s followed by a call for 1 s still ends at 12.
    /// </summary>
    public void GetToSlowMoForSomeTime(float timeScaleToGet, float duration)
    {
        mustReturnToNormalMotion = true;
        targetedTimeScale = timeScaleToGet;
        if (returnToNormalMotionTime < Time.time + duration)
        {
            returnToNormalMotionTime = Time.time + duration;
        }
    }

    /// <summary>
    /// Walks the list backwards so RemoveAt does not shift entries not yet visited. An item is
    /// destroyed only when it is ready, past its time, farther than its own minimum distance and
    /// off screen; an item still on screen waits for a later pass.
    /// </summary>
    private void DoSomeDisposal()
    {
        for (int i = disposables.Count-1; i >= 0; i--)
        {
            Disposable d = disposables[i];
            if (d && d.isReadyToDispose && Time.time > d.disposeAfterTimeSec)
            {
                float distance = (d.transform.position - thePlayer.transform.position).magnitude;
                if (distance > d.minDisposeDistanceFromPlayer)
                {
                    if (IsOnScreen(d.transform.position))
                    {
                        continue;
                    }
                    if (d && d.gameObject)
                    {
                        Destroy(d.gameObject);
                    }
                    disposables.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// A point counts as visible when both viewport coordinates lie strictly between 0 and 1 and
    /// the depth is positive. Points behind the camera have z &lt;= 0 and are rejected, and with no
    /// main camera the result is false.
    /// </summary>
    public bool IsOnScreen(Vector3 point)
    {
        if (!Camera.main)
        {
            return false;
        }
        Vector3 v = Camera.main.WorldToViewportPoint(point);
        if (v.x > 0 && v.x < 1 && v.y > 0 && v.y < 1 && v.z > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns early without a live player. Scans BulletTargetLayer colliders within
    /// playerScanRange and switches enemies and allies on or off against deactivationDistance,
    /// except those marked neverDeactivate; dead enemies in range are left as they are. It then
    /// updates civilians and schedules two animator refreshes.
    /// </summary>
    public void DoPlayerCenteredOperations()
    {
        if (!thePlayer)
            return;

        if (!playerHittable)
            return;

        if (playerHittable.isDead)
            return;
        // The closest-enemy search restarts only while the display is on; otherwise the last
        // result is kept.
        if (thePlayer.isShowingClosestEnemyWithBarnah)
        {
            closestEnemyDistanceForBarnah = 10000000.0f;
            closestEnemyForBarnah = null;
        }

        Vector3 dist;
        Collider[] collides = Physics.OverlapSphere(thePlayer.transform.position, playerScanRange, LayerMask.GetMask("BulletTargetLayer"));
        foreach (Collider col in collides)
        {
            Enemy e = col.GetComponent<Enemy>();
            Ally a = null;
            if (e)
            {
                if (!e.neverDeactivate)
                {
                    dist = e.transform.position - thePlayer.transform.position;
                    float distMagnitude = dist.magnitude;
                    if (distMagnitude > deactivationDistance)
                    {
                        // deactivate:

                        SetActiveThisEnemy(e, false);
                    }
                    else
                    {
                        if (!e.died)
                        {
                            SetActiveThisEnemy(e, true);

                            // A candidate must be closer than the current best, inside gun range,
                            // on screen, and must pass the player's sight check.
                            if (thePlayer.isShowingClosestEnemyWithBarnah && distMagnitude < closestEnemyDistanceForBarnah
                                && playerGunner && distMagnitude < playerGunner.gunRange
                                && IsOnScreen(e.transform.position))
                            {
                                Hittable eH = e.GetComponent<Hittable>();
                                if (eH && thePlayer.DoISeeThatHittable(eH))
                                {
                                    closestEnemyDistanceForBarnah = distMagnitude;
                                    closestEnemyForBarnah = e;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Allies are looked up only on colliders that carry no Enemy.
                a = col.GetComponent<Ally>();
            }
            if (a && !a.neverDeactivate)
            {
                dist = a.transform.position - thePlayer.transform.position;
                float distMagnitude = dist.magnitude;
                if (distMagnitude > deactivationDistance)
                {
                    // deactivate:

                    SetActiveThisAlly(a, false);
                }
                else
                {
                    SetActiveThisAlly(a, true);

                }
            }
        }

        // The indicator is only switched on here; nothing in this class turns it off.
        if (thePlayer.isShowingClosestEnemyWithBarnah && closestEnemyForBarnah)
        {
            thePlayer.barnahImage.enabled = true;
        }

        UpdateCivilians();

        // The two extra animator passes at 0.33 s and 0.66 s give civilians three animation
        // updates per pass, while UpdateCivilians itself runs once.
        Invoke("UpdateCivilianAnimators", 0.33f);
        Invoke("UpdateCivilianAnimators", 0.66f);
    }

    /// <summary>
    /// Runs once per player-centered pass, normally once per game second, so willTakeAnotherWalkIn
    /// and hasFearFor count down in those passes. Visibility compares squared distance with
    /// civilianDistanceSquared times the civilian's multiplier; with 3025 and a multiplier of 2,
    /// civilians within about 77.8 m stay active.
    /// </summary>
    public void UpdateCivilians()
    {
        for (int i = 0; i < thePlayer.civilians.Count; i++)
        {
            Civilian ci = thePlayer.civilians[i];
            if (ci != null)
            {
                Vector3 distVec = ci.transform.position - thePlayer.transform.position;
                float distance = distVec.sqrMagnitude;
                // Captured before SetActive so that a civilian switched on in this pass can be
                // restarted below.
                bool wasActive = ci.isActiveAndEnabled;
                // neverDeactivate forces a civilian active. Out of range, civilians flagged
                // isNeverDisabled are left in their current state instead of being switched off.
                if (ci.neverDeactivate || distance < civilianDistanceSquared*ci.deactivationDistanceMultiplier)
                {
                    ci.gameObject.SetActive(true);
                }
                else if (!ci.isNeverDisabled)
                {
                    ci.gameObject.SetActive(false);
                }

                if (ci.isActiveAndEnabled)
                {
                    if (ci.turnsToPlayer)
                    {
                        ci.TurnToPlayer();
                    }

                    if (ci.anim && ci.myAgent)
                    {
                        // revive the civilian that was active before and just activated again
                        if (!wasActive) // just became active!
                        {
                            // A civilian that was just reactivated resumes its role: walkers pick
                            // a new target and sitters sit again.
                            if (ci.isRandomWalker)
                            {
                                ci.WalkToARandomPosition();
                            }
                            else if (ci.isSitter)
                            {
                                ci.anim.SetBool("isSitting", true);
                            }
                        }
                        

                        if (ci.isRandomWalker)
                        {
                            // willTakeAnotherWalkIn counts down by one per pass. A new walk starts
                            // at exactly 0, and negative values never trigger one.
                            if (ci.willTakeAnotherWalkIn == 0)
                            {
                                ci.WalkToARandomPosition();
                            }
                            else if (ci.willTakeAnotherWalkIn > 0)
                            {
                                ci.willTakeAnotherWalkIn--;
                            }
                        }
                        
                        // Animation follows agent speed: below 0.1 the civilian idles, below 1.5
                        // it walks, otherwise it runs. A sitter that moves stops sitting and
                        // becomes a random walker.
                        float civSpeed = ci.myAgent.velocity.magnitude;

                        if (civSpeed < 0.1f)
                        {
                            ci.anim.SetBool("isWalking", false);
                            ci.anim.SetBool("isRunning", false);
                        }
                        else if (civSpeed < 1.5f)
                        {
                            ci.anim.SetBool("isWalking", true);
                            ci.anim.SetBool("isRunning", false);
                            if (ci.isSitter)
                            {
                                ci.isSitter = false;
                                ci.anim.SetBool("isSitting", false);
                                ci.isRandomWalker = true;
                            }
                        }
                        else
                        {
                            ci.anim.SetBool("isWalking", false);
                            ci.anim.SetBool("isRunning", true);
                            if (ci.isSitter)
                            {
                                ci.isSitter = false;
                                ci.anim.SetBool("isSitting", false);
                                ci.isRandomWalker = true;
                            }
                        }

                        // chaos mechanic
                        if (isChaosForCivilians)
                        {
                            // Chaos refills the fear counter to 10 on every pass, so the decrement
                            // below never reaches 0 while chaos is on.
                            ci.hasFearFor = 10;
                            ci.anim.SetBool("isAfraid", true);
                        }

                        // hasFear part
                        if (ci.hasFearFor>0)
                        {
                            // Fear lasts as many passes as hasFearFor holds; FireBullet sets it to
                            // 10.
                            ci.hasFearFor--;
                        }
                        else
                        {
                            ci.anim.SetBool("isAfraid", false);

                            // random walk mechanic
                            if (!ci.isRandomWalker)
                            {
                                // Civilians that are not random walkers go home: within about 1.1
                                // m (squared distance 1.2) they only take back their starting
                                // rotation, and farther away they walk to their start point.
                                // Civilians that turn to the player do neither.
                                Vector3 backDist = ci.startingPosition - ci.transform.position;
                                float distance2 = backDist.sqrMagnitude;
                                if (distance2 < 1.2f)
                                {
                                    if (!ci.turnsToPlayer)
                                    {
                                        // turn back
                                        ci.transform.rotation = ci.startingRotation;
                                    }
                                }
                                else
                                {
                                    if (!ci.turnsToPlayer)
                                    {
                                        //walk back
                                        ci.myAgent.SetDestination(ci.startingPosition);
                                        // A sitter sent walking home becomes a random walker, so
                                        // later passes treat it as a walker and stop sending it
                                        // back.
                                        if (ci.isSitter)
                                        {
                                            ci.isSitter = false;
                                            ci.anim.SetBool("isSitting", false);
                                            ci.isRandomWalker = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Lighter pass between UpdateCivilians calls. It only turns civilians toward the player and
    /// sets the speed-based animation flags with the same thresholds, leaving fear, walk timers and
    /// activation untouched.
    /// </summary>
    public void UpdateCivilianAnimators()
    {
        for (int i = 0; i < thePlayer.civilians.Count; i++)
        {
            Civilian ci = thePlayer.civilians[i];
            if (ci != null)
            {
                if (ci.isActiveAndEnabled)
                {
                    if (ci.turnsToPlayer)
                    {
                        ci.TurnToPlayer();
                    }

                    if (ci.anim && ci.myAgent)
                    {
                        float civSpeed = ci.myAgent.velocity.magnitude;

                        if (civSpeed < 0.1f)
                        {
                            ci.anim.SetBool("isWalking", false);
                            ci.anim.SetBool("isRunning", false);
                        }
                        else if (civSpeed < 1.5f)
                        {
                            ci.anim.SetBool("isWalking", true);
                            ci.anim.SetBool("isRunning", false);
                            if (ci.isSitter)
                            {
                                ci.isSitter = false;
                                ci.anim.SetBool("isSitting", false);
                                ci.isRandomWalker = true;
                            }
                        }
                        else
                        {
                            ci.anim.SetBool("isWalking", false);
                            ci.anim.SetBool("isRunning", true);
                            if (ci.isSitter)
                            {
                                ci.isSitter = false;
                                ci.anim.SetBool("isSitting", false);
                                ci.isRandomWalker = true;
                            }
                        }
                        
                    }
                }
            }
        }
    }

    /// <summary>
    /// Toggles the enemy's finger target, Gunner, agent, Hittable and Enemy script together. On
    /// deactivation, an enemy with navmeshAgentStaysActive keeps its agent running and its isMoving
    /// flag; otherwise the agent stops and isMoving is cleared.
    /// </summary>
    public void SetActiveThisEnemy(Enemy e, bool willBeActive)
    {
        if (e.fingerTargetObject)
        {
            e.fingerTargetObject.SetActive(willBeActive);
        }
        if (e.meGunner)
        {
            e.meGunner.enabled = willBeActive;
        }
        if (e.myAgent)
        {
            if (willBeActive)
            {
                e.myAgent.enabled = willBeActive;
            }
            else if (!e.navmeshAgentStaysActive) {
                e.myAgent.enabled = willBeActive;
                if (e.anim)
                {
                    e.anim.SetBool("isMoving", false);
                }
            }

        }
        if (e.meHittable)
        {
            e.meHittable.enabled = willBeActive;
        }
        e.enabled = willBeActive;
    }

    /// <summary>
    /// Works like SetActiveThisEnemy but has no finger target, and isMoving is cleared on every
    /// deactivation, even when the agent stays enabled.
    /// </summary>
    public void SetActiveThisAlly(Ally e, bool willBeActive)
    {
        if (e.meGunner)
        {
            e.meGunner.enabled = willBeActive;
        }
        if (e.myAgent)
        {
            if (willBeActive||!e.navmeshAgentStaysActive)
            {
                e.myAgent.enabled = willBeActive;
            }
        }
        if (!willBeActive && e.anim)
        {
            e.anim.SetBool("isMoving", false);
        }
        if (e.meHittable)
        {
            e.meHittable.enabled = willBeActive;
        }
        e.enabled = willBeActive;
    }

    /// <summary>
    /// Uses FindObjectsOfType, so it reaches every Enemy that Unity finds in the scene, not only
    /// those in the enemies list.
    /// </summary>
    public void DeactivateAllEnemies()
    {
        Enemy[] enemies = Object.FindObjectsOfType<Enemy>();
        foreach (Enemy e in enemies)
        {
            SetActiveThisEnemy(e, false);
        }
    }

    /// <summary>
    /// A falling body alerts enemies within 10 m by sound, and enemies within 70 m that can see the
    /// spot.
    /// </summary>
    public void EnemyBodyDroppedHere(Vector3 dropLoc)
    {
        RaiseSoundAlarm(dropLoc, 10, SOUNDALARM_TYPE_FOOTSTEP);
        RaiseVisualAlarm(dropLoc, VISUALALARM_TYPE_DEADBODY);
    }

    /// <summary>
    /// Only BulletTargetLayer colliders inside the radius are checked. Live enemies with an active
    /// agent and no current target walk to a random point near the source, scattered by a fifth of
    /// their distance; at 25 m that is up to 5 m in x and in z. Live enemies with no target in mind
    /// and no gun target also turn to face the source on the horizontal plane.
    /// </summary>
    public void RaiseSoundAlarm(Vector3 source, float radius, int soundAlarmType)
    {
        Hittable soundAlarmTarget = null;
        if (thePlayer && thePlayer.meGunner && thePlayer.meGunner.targetHittable)
        {
            soundAlarmTarget = thePlayer.meGunner.targetHittable;
        }
        Collider[] collides = Physics.OverlapSphere(source, radius, LayerMask.GetMask("BulletTargetLayer"));
        int colliding = 0, colliding2 = 0;
        foreach (Collider col in collides)
        {
            Enemy e = col.GetComponent<Enemy>();
            if (e)
            {
                colliding++;
                Hittable eH = e.meHittable;
                if (eH && !eH.isDead)
                {
                    // distance 
                    Vector3 dist = source - e.transform.position;
                    float distMagnitude = dist.magnitude;
                    if (e.isActiveAndEnabled && e.myAgent && e.myAgent.isActiveAndEnabled)
                    {
                        Gunner g = e.meGunner;
                        if (g)
                        {
                            colliding2++;
                            // if free, go to the point
                            if (!g.targetHittable)
                            {
                                float range = distMagnitude / 5.0f;
                                e.myAgent.SetDestination(source + new Vector3(Random.Range(-range, range), 0, Random.Range(-range, range)));
                            }
                        }
                    }
                    dist.y = 0;
                    // some turning
                    if (!e.targetInMind && e.meGunner && !e.meGunner.targetHittable)
                    {
                        e.gameObject.transform.rotation = Quaternion.LookRotation(dist);
                    }
                }
            }
        }
        // Three or more responding gunners start the next action clip in order. This happens only
        // when nothing is playing, no action clip has played yet, or calm music was last, so a
        // running action clip is never replaced.
        if (colliding2 > 2)
        {
            if (actionMusicClips.Length>0)
            {
                AudioClip actionClip = actionMusicClips[actionMusicClipsPlayed % actionMusicClips.Length];
                if (das && actionClip && TheGame.instance != null)
                {
                    if (!das.isPlaying || !anyActionMusicPlayedYet || !isLastPlayedMusicAction)
                    {
                        anyActionMusicPlayedYet = true;
                        isLastPlayedMusicAction = true;
                        das.CrossFade(actionClip, TheGame.instance.musicVolume, 1.0f, 0.0f);
                        actionMusicClipsPlayed++;
                    }
                }
            }
            else
            {
                Debug.Log("Action music clips are empty");
            }
        }
    }

    /// <summary>
    /// Uses a fixed 70 m radius. An enemy reacts only when the source is within its visualRange
    /// from its eyes, inside fieldOfViewAngle of its facing, its agent is active and it has no
    /// target. The sight ray toward the source must first hit a dead Hittable on BulletTargetLayer;
    /// a wall, the floor or a live body in between blocks it.
    /// </summary>
    public void RaiseVisualAlarm(Vector3 source, int visualAlarmType)
    {
        float radius = 70.0f;
        Collider[] collides = Physics.OverlapSphere(source, radius, LayerMask.GetMask("BulletTargetLayer"));

        foreach (Collider col in collides)
        {
            Enemy e = col.GetComponent<Enemy>();
            if (e)
            {
                Hittable eH = e.meHittable;
                if (eH && !eH.isDead)
                {
                    Vector3 seesTo;

                    // distance 


                    if (e.eyeCenter)
                    {
                        seesTo = e.eyeCenter.transform.position;
                    }
                    else
                    {
                        seesTo = e.transform.position;
                    }
                    Vector3 direction = source - seesTo;
                    float distance = direction.magnitude;
                    if (distance <= e.visualRange)
                    {
                        float angle = Quaternion.Angle(Quaternion.LookRotation(direction), e.transform.rotation);
                        if (angle <= e.fieldOfViewAngle && e.myAgent && e.myAgent.isActiveAndEnabled)
                        {

                            // now we can see the object (if there is no wall blocking the view)
                            Gunner g = e.meGunner;
                            RaycastHit hit;
                            if (g && !g.targetHittable && Physics.Raycast(seesTo, direction, out hit, e.visualRange,
                                LayerMask.GetMask("FloorLayer")
                                | LayerMask.GetMask("WallsLayer")
                                | LayerMask.GetMask("BulletTargetLayer")
                                ))
                            {
                                int hitLayer = hit.collider.gameObject.layer;
                                if (hitLayer == LayerMask.NameToLayer("BulletTargetLayer"))
                                {
                                    Hittable hitHittable = hit.collider.gameObject.GetComponent<Hittable>();
                                    if (hitHittable && hitHittable.isDead)
                                    {
                                        // can see the corpse, lets visit it
                                        float range = distance / 5.0f;
                                        e.myAgent.SetDestination(source + new Vector3(Random.Range(-range, range), 0, Random.Range(-range, range)));
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Plays a random ricochet clip at the impact point; an empty slot in the array plays nothing.
    /// </summary>
    public void PlayABulletJumpClipAtPos(Vector3 pos)
    {
        if (bulletJumpClips.Length > 0)
        {
            int x = Random.Range(0, bulletJumpClips.Length);
            AudioClip ac = bulletJumpClips[x];
            if (ac)
            {
                AudioSource.PlayClipAtPoint(ac, pos);
            }
        }
    }

    /// <summary>
    /// Resolves a shot for any shooter. The mask decides what can stop the bullet: player shots
    /// only test BulletTargetLayer, ally shots add floors and walls, and enemy shots add
    /// PlayerLayer too. The ray is 5.5 times weaponRange long, every path ends with the civilian
    /// and enemy reactions below, and the method reads instance, so a controller must exist in the
    /// scene.
    /// </summary>
    static public void FireBullet(bool isFromPlayer, bool isFromAlly, bool isFromEnemy, Vector3 startPos, Vector3 endPos, float gunDamage,
        float weaponRange, float gunDamageReductionRateMax, GameObject gunBlow, float gunSoundRange)
    {
		RaycastHit hit;

        Vector3 direction = endPos - startPos;
        int layerMask;
        if (isFromPlayer)
        {
            layerMask = LayerMask.GetMask("BulletTargetLayer");
        }
        else if (isFromAlly)
        {
            layerMask = LayerMask.GetMask("FloorLayer") | LayerMask.GetMask("WallsLayer") | LayerMask.GetMask("BulletTargetLayer");
        }
        else
        {
            layerMask = LayerMask.GetMask("FloorLayer") | LayerMask.GetMask("WallsLayer") | LayerMask.GetMask("BulletTargetLayer") | LayerMask.GetMask("PlayerLayer");
        }
        bool showEffects = false;
        // Impact, blood and muzzle effects are skipped at quality level 0.
        if (instance.currentQL > 0)
        {
            showEffects = true;
        }

        if (Physics.Raycast(startPos, direction, out hit, weaponRange * 5.5f, layerMask))
        {
            direction = hit.point - startPos;
            int hitLayer = hit.collider.gameObject.layer;
            if (hitLayer == LayerMask.NameToLayer("WallsLayer") || hitLayer == LayerMask.NameToLayer("FloorLayer"))
            {
                if (showEffects && instance.bulletConcreteHitExplosion)
                {
                    GameObject boomObject = Instantiate(instance.bulletConcreteHitExplosion, hit.point, Quaternion.LookRotation(hit.normal));
                    Destroy(boomObject, 0.5f);
                }
                if (instance)
                {
                    instance.PlayABulletJumpClipAtPos(hit.point);
                }
            }

            // Damage falls off linearly with hit distance, scaled by gunDamageReductionRateMax and
            // capped at a full loss; push uses the same ratio without the rate. At 30 m with range
            // 60 and rate 0.5, damage keeps 75 percent and push keeps 50 percent, and push reaches
            // zero at weaponRange.
            float damageDecreasement = (direction.magnitude / weaponRange) * gunDamageReductionRateMax;
            float damageDecreasementForPush = (direction.magnitude / weaponRange);
            if (damageDecreasement > 1)
            {
                damageDecreasement = 1;
            }
            if (damageDecreasementForPush > 1)
            {
                damageDecreasementForPush = 1;
            }
            float finalGunDamage = (1 - damageDecreasement) * gunDamage;
            float finalGunDamageForPush = (1 - damageDecreasementForPush) * gunDamage;

            if (showEffects && gunBlow)
            {
                GameObject blowObject = Instantiate(gunBlow, startPos, Quaternion.LookRotation(direction));
                Destroy(blowObject, 1.5f);
            }



            Rigidbody rb = hit.rigidbody;
            bool isDeadAfterHit = false;
            // The Hittable may sit on the collider or on a parent, so hits on child colliders
            // still deal damage.
            Hittable h = hit.collider.gameObject.GetComponent<Hittable>();
            if (!h)
            {
                h = hit.collider.gameObject.GetComponentInParent<Hittable>();
            }
            if (h)
            {
                if (showEffects && instance.bloodHit)
                {
                    GameObject boomObject = Instantiate(instance.bloodHit, hit.point, Quaternion.LookRotation(hit.normal));
                    Destroy(boomObject, 0.5f);
                }
                // Ally bullets leave Hittables marked isAlly unharmed; player and enemy bullets
                // have no such exclusion.
                if (isFromAlly && h.isAlly)
                {
                    // no influence
                }
                else
                {
                    isDeadAfterHit = h.ReceiveDamage(finalGunDamage);
                }
				// A player kill spawns a pusher sphere 0.8 m below the hit, with scale 2 * push
				// damage / 200 capped at 1.5. A push damage of 100 gives 1.0.
				if (isDeadAfterHit && isFromPlayer && instance.deadPusher)
				{
                    Vector3 lowerVector = hit.point;
                    lowerVector.y -= 0.8f;
                    // killing pushes the body to an extent
                    GameObject g = Instantiate(instance.deadPusher, lowerVector, Quaternion.LookRotation(direction));
                    float scaleWill = 2.0f * finalGunDamageForPush / 200.0f;
                    if (scaleWill>1.5f)
                    {
                        scaleWill = 1.5f;
                    }
                    PusherSphere p = g.GetComponent<PusherSphere>();
                    if (p)
                    {
                        p.targetScale = scaleWill;
                    }
				}
            }
            else
            {
                // A hit object with no Hittable but with a Rigidbody on itself or a parent gets a
                // strong push of 2000 * push damage along the shot. The hit's own Rigidbody also
                // gets 100 * push damage below.
                Rigidbody targetRB = hit.collider.gameObject.GetComponent<Rigidbody>();
                if (!targetRB)
                {
                    targetRB = hit.collider.gameObject.GetComponentInParent<Rigidbody>();
                }
                if (targetRB)
                {
                    targetRB.AddForce(direction.normalized * 2000 * finalGunDamageForPush);
                }
            }
            if (rb)
            {
                rb.AddForce(direction.normalized * 100 * finalGunDamageForPush);
                
            }

            // The tracer starts 0.5 m past the muzzle when the hit is farther than that and is
            // scaled on z to half the remaining length. A 10 m hit gives a mark starting at 0.5 m
            // with z scale 4.75.
            if (instance && instance.bulletMarkPrefab)
            {
                // only mark with straight lines for now
                float dirMag = direction.magnitude;
                if (dirMag > 0.5f)
                {
                    startPos += direction.normalized * 0.5f;
                    dirMag -= 0.5f;
                }
                GameObject g = Instantiate(instance.bulletMarkPrefab, startPos, Quaternion.LookRotation(direction));
                if (g)
                {
                    g.transform.localScale = new Vector3(0.4f, 0.4f, dirMag * 0.5f);
                }
            }

        }
        else
        {
            if (showEffects && gunBlow)
            {
                GameObject blowObject = Instantiate(gunBlow, startPos, Quaternion.LookRotation(direction));
                Destroy(blowObject, 1.5f);
            }
            // A player miss whose aim point was within 0.5 m applies the player's gun damage
            // directly to the current target.
            if (isFromPlayer)
            {
				// if close and missed, let it kill something you're launching (a bug fix)
				float dirMag = direction.magnitude;
				if (dirMag < 0.5f)
				{
					if (thePlayer && thePlayer.meGunner && thePlayer.meGunner.targetHittable)
					{
						thePlayer.meGunner.targetHittable.ReceiveDamage(thePlayer.meGunner.gunDamage);
					}
				}
            }
            else
            {
				// Missed ally and enemy shots still draw a tracer, laid along five times the aim
				// vector.
				direction *= 5.0f; // for faster bullet marks
				                   // do bullet mark even if not hit, but shorter
				if (instance && instance.bulletMarkPrefab)
				{
					// only mark with straight lines for now
					float dirMag = direction.magnitude;
					if (dirMag > 0.5f)
					{
						startPos += direction.normalized * 0.5f;
						dirMag -= 0.5f;
					}
					GameObject g = Instantiate(instance.bulletMarkPrefab, startPos, Quaternion.LookRotation(direction));
					if (g)
					{
						g.transform.localScale = new Vector3(0.4f, 0.4f, dirMag * 0.5f);
					}
				}
            }
        }

        // also the civilians should heed the sound
        if (thePlayer)
        {
            // Every active civilian in the player's list reacts to any shot, whatever its
            // distance: fear is set to 10, and walkers run from the muzzle and put off their next
            // walk by 10 passes. A civilian already afraid for two or more passes keeps its
            // heading.
            for (int i = 0; i < thePlayer.civilians.Count; i++)
            {
                Civilian c = thePlayer.civilians[i];
                if (c && c.isActiveAndEnabled)
                {
                    Vector3 pos = startPos;
                    pos.y = c.transform.position.y;
                    if (c.hasFearFor < 2) // fear will be calmed, but if the fear was short, he shouldn't rotate
                    {
                        c.transform.LookAt(pos);
                    }
                    c.hasFearFor = 10;

                    if (c.anim)
                    {
                        c.anim.SetBool("isAfraid", true);
                    }

                    if (c.isRandomWalker)
                    {
                        c.willTakeAnotherWalkIn = 10;
                        c.RunAwayFromPoint(startPos);
                    }

                }
            }

            // At most once per game second, an enemy shot turns every active enemy that has an
            // animator, has never seen the player, is not moving and has no target in mind to face
            // the player horizontally.
            if (!instance.enemiesTurnedToPlayerInThisSecond)
            {
               
                if (isFromEnemy)
                {
                    instance.enemiesTurnedToPlayerInThisSecond = true;
                    for (int i = 0; i < instance.enemies.Count; i++)
                    {
                        Enemy e = instance.enemies[i];

                        if (!e.isActiveAndEnabled || e.iHaveSeenThePlayerOnce || e.anim == null || e.anim.GetBool("isMoving") == true || e.targetInMind != null)
                        {
                            continue;
                        }

                        Vector3 distVec = thePlayer.transform.position - e.transform.position;
                        distVec.y = 0;
                        e.gameObject.transform.rotation = Quaternion.LookRotation(distVec);
                    }
                }
            }

        }
    }

    /// <summary>
    /// Tester console. The text is read from consoleText, not from the command parameter, any entry
    /// marks the session as tester, and the pause handler runs afterward whatever the command was.
    /// Exact names select fixed actions, while prefixed commands parse a number from index 8, or
    /// from index 6 for the five-letter prefixes, so one separator character follows the prefix.
    /// </summary>
    public void ConsoleStringEntered(string command)
    {
        if (consoleText)
        {
            string enteredCommand = consoleText.text;
            Debug.Log("Entered: " + enteredCommand);

            StartupManager.isTester = true;

            
            if (enteredCommand.Equals("dsblcivs"))
            {
                // A squared distance of 2 keeps civilians active only within about 1.4 m times
                // their multiplier.
                instance.civilianDistanceSquared = 2;
            }
            else if (enteredCommand.Equals("rmvcivs"))
            {
                // Destroys every civilian in the player's list after 1 s.
                for (int i = 0; i < thePlayer.civilians.Count; i++)
                {
                    Destroy(thePlayer.civilians[i].gameObject, 1);
                }
            }
            else if (enteredCommand.Equals("rstprkrs"))
            {
                // This and the next two commands reset the current chapter's parkour, gang or
                // relic counter in TheGame without saving.
                TheGame.instance.chapterParkoursDone[SceneLoader.instance.lastEnteredChapter] = 0;
            }
            else if (enteredCommand.Equals("rstgngs"))
            {
                TheGame.instance.chapterGangsCleared[SceneLoader.instance.lastEnteredChapter] = 0;
            }
            else if (enteredCommand.Equals("rstrlcs"))
            {
                TheGame.instance.chapterRelicsFound[SceneLoader.instance.lastEnteredChapter] = 0;
            }
            else if (enteredCommand.Equals("rmvenes"))
            {
                Enemy[] enemies = Object.FindObjectsOfType<Enemy>();
                foreach (Enemy e in enemies)
                {
                    Destroy(e.gameObject);
                }
            }
            else if (enteredCommand.Equals("showmi"))
            {
                if (thePlayer && thePlayer.movementIndicator)
                {
                    thePlayer.movementIndicator.gameObject.SetActive(true);
                }
            }
            else if (enteredCommand.Equals("hidemi"))
            {
                if (thePlayer && thePlayer.movementIndicator)
                {
                    thePlayer.movementIndicator.gameObject.SetActive(false);
                }
            }
            else if (enteredCommand.Equals("shwrlc"))
            {
                for (int i = 0; i < secretRelics.Count;i++)
                {
                    SecretRelic sr = secretRelics[i];
                    if (sr.isActiveAndEnabled && thePlayer && thePlayer.mapTargetPrefab)
                    {
                        GameObject g = Instantiate(thePlayer.mapTargetPrefab);
                        g.transform.position = sr.transform.position;
                    }
                }
            }
            else if (enteredCommand.Equals("rndenes"))
            {
                // Spawns 20 enemies, cycling through the prefabs, scattered within 50 m of a point
                // 150 m ahead of the player. Each one is dropped onto the floor or wall found by a
                // 120 m ray cast down from 100 m above; points with no ground below are skipped.
                this.randomlyRotateEnemies = true;

                Vector3 producePosCenter = thePlayer.transform.position + thePlayer.transform.forward.normalized*150.0f;
                if (producedEnemyPrefabs.Length > 0)
                {
                    for (int i = 0; i < 20; i++)
                    {
                        GameObject chosenEnemyPrefab = producedEnemyPrefabs[i%producedEnemyPrefabs.Length];
                        if (chosenEnemyPrefab)
                        {
                            Vector3 chosenVector = producePosCenter + new Vector3(Random.Range(50f, -50f), 0, Random.Range(50f, -50f));

                            // spawn on the ground below the chosen point
                            RaycastHit hit;
                            Vector3 up = chosenVector + new Vector3(0, 100, 0);
                            if (Physics.Raycast(up, chosenVector - up, out hit, 120, LayerMask.GetMask("FloorLayer","WallsLayer")))
                            {
                                GameObject chosenEnemy = Instantiate(chosenEnemyPrefab, hit.point, thePlayer.transform.rotation);
                                NavMeshAgent na = chosenEnemy.GetComponent<NavMeshAgent>();
                                if (na)
                                {
                                    na.Warp(hit.point);
                                }
                            }
                        }
                    }
                }
            }
            else if (enteredCommand.Equals("cmpltscn"))
            {
                // Runs the normal completion path after 1 s, paying rewards as usual.
                if (thePlayer)
                {
                    thePlayer.GetToLoadingMode();
                }
                CompleteTheSceneIn(1.0f);
            }
            else if (enteredCommand.Equals("rstthgm"))
            {
                // Resets saved progress, drops the SceneLoader reference and loads the startup
                // scene directly.
                if (TheGame.instance != null)
                {
                    TheGame.instance.ResetTheGame();
                    SceneLoader.instance = null;
                    SceneManager.LoadScene("Scenes/StartupScene");
                }
            }
            else if (enteredCommand.Equals("fsttstmd"))
            {
                if (SceneLoader.instance)
                {
                    SceneLoader.instance.isOnFastTest = true;
                    GetToFastTestMode();
                }
            }
            else if (enteredCommand.Equals("gvmatfr"))
            {
                TheGame.instance.autoAim = true;
                TheGame.instance.SaveTheGame(true);
            }
            else if (enteredCommand.Equals("rvkatfr"))
            {
                TheGame.instance.autoAim = false;
                TheGame.instance.SaveTheGame(true);
            }
            else if (enteredCommand.Equals("gvmfllvrsn"))
            {
                // Clearing the ad-failure flag makes completion pay full rewards again.
                TheGame.instance.isFullVersionPurchased = true;
                TheGame.instance.SaveTheGame(true);
                GPGController.instance.isThereAnAdFailure = false;
                HandleAdSuccess();
            }
            else if (enteredCommand.Equals("rvkfllvrsn"))
            {
                TheGame.instance.isFullVersionPurchased = false;
                TheGame.instance.SaveTheGame(true);
            }
            else if (enteredCommand.Equals("cldsvs"))
            {
                if (TheGame.instance != null)
                {
                    TheGame.instance.ShowSelectUI();
                }
            }
            else if (enteredCommand.Equals("dsbloc"))
            {
                thePlayer.mainCamera.useOcclusionCulling = false;
            }
            else if (enteredCommand.Equals("enbloc"))
            {
                thePlayer.mainCamera.useOcclusionCulling = true;
            }
            else if (enteredCommand.Equals("enblsbmt"))
            {
                if (TheGame.instance!=null)
                {
                    TheGame.instance.sumbissionDisabled = false;
                    TheGame.instance.SaveTheGame(true);
                }
            }
            else if (enteredCommand.Equals("dsblsbmt"))
            {
                if (TheGame.instance != null)
                {
                    TheGame.instance.sumbissionDisabled = true;
                    TheGame.instance.SaveTheGame(true);
                }
            }
            else if (enteredCommand.Equals("tstmp"))
            {
                thePlayer.GetToLoadingMode();
                SceneLoader.instance.LoadScene("Scenes/BuildingScene");
            }
            else if (enteredCommand.Equals("dsbltrees"))
            {
                // Hidden trees and lights are kept in tmpObjectList and tmpLightList so the
                // matching command can show the same objects again, since FindGameObjectsWithTag
                // does not return inactive objects.
                GameObject[] trees = GameObject.FindGameObjectsWithTag("Tree");
                tmpObjectList = trees;
                for (int j = 0; j < trees.Length; j++)
                {
                    trees[j].SetActive(false);
                }
            }
            else if (enteredCommand.Equals("enbltrees"))
            {
                GameObject[] trees = tmpObjectList;
                for (int j = 0; j < trees.Length; j++)
                {
                    trees[j].SetActive(true);
                }
            }
            else if (enteredCommand.Equals("dsbllghts"))
            {
                GameObject[] lights = GameObject.FindGameObjectsWithTag("Light");
                tmpLightList = lights;
                for (int j = 0; j < lights.Length; j++)
                {
                    lights[j].SetActive(false);
                }
            }
            else if (enteredCommand.Equals("enbllghts"))
            {
                GameObject[] lights = tmpLightList;
                for (int j = 0; j < lights.Length; j++)
                {
                    lights[j].SetActive(true);
                }
            }
            else if (enteredCommand.Equals("stats"))
            {
                thePlayer.ShowNotification(null, "Gun: Dmg:"+playerGunner.gunDamage+", Rng:"+playerGunner.gunRange+", Noi:"+playerGunner.gunSoundRange);
            }
            else if (enteredCommand.StartsWith("civdist"))
            {
                // The number is used as a radius and then squared, so 40 sets 1600.
                int distNew = int.Parse(enteredCommand.Substring(8));
                instance.civilianDistanceSquared = distNew*distNew;
                Debug.Log("NewDist = " + distNew+" ("+instance.civilianDistanceSquared+")");
            }
            else if (enteredCommand.StartsWith("camdist"))
            {
                int distNew = int.Parse(enteredCommand.Substring(8));
                Camera.main.farClipPlane = distNew;
                Debug.Log("NewDist = " + distNew);
            }
            else if (enteredCommand.StartsWith("rlcsfnd"))
            {
                int i = int.Parse(enteredCommand.Substring(8));
                TheGame.instance.chapterRelicsFound[SceneLoader.instance.lastEnteredChapter] = i;
            }
            else if (enteredCommand.StartsWith("gngstkn"))
            {
                int i = int.Parse(enteredCommand.Substring(8));
                TheGame.instance.chapterGangsCleared[SceneLoader.instance.lastEnteredChapter] = i;
            }
            else if (enteredCommand.StartsWith("prkrsdn"))
            {
                int i = int.Parse(enteredCommand.Substring(8));
                TheGame.instance.chapterParkoursDone[SceneLoader.instance.lastEnteredChapter] = i;
            }
            else if (enteredCommand.StartsWith("camangl"))
            {
                int distNew = int.Parse(enteredCommand.Substring(8));
                Camera.main.fieldOfView = distNew;
                Debug.Log("NewFoW = " + distNew);
            }
            else if (enteredCommand.StartsWith("tmscl"))
            {
                // Sets the eased target scale and cancels any pending return to normal speed, so
                // the new scale persists.
                float c = float.Parse(enteredCommand.Substring(6));
                targetedTimeScale = c;
                mustReturnToNormalMotion = false;
            }
            else if (enteredCommand.StartsWith("gnrng"))
            {
                float c = float.Parse(enteredCommand.Substring(6));
                if (playerGunner)
                {
                    playerGunner.gunRange = c;
                    playerGunner.gunSoundRange = c;
                    // Gun range and sound range both take the value, and the distances are widened
                    // to fit it but never shrunk.
                    UpdateDeactivationDistanceForGunRanges();
                }
            }
            else if (enteredCommand.StartsWith("gmmny"))
            {
                float c = float.Parse(enteredCommand.Substring(6));
                int c2 = (int)c;
                TheGame.instance.akce += c2;
                thePlayer.UpdateAkceText();
                if (c2 > 0)
                {
                    PlayAkceEarnSound();
                }

            }
            else if (enteredCommand.StartsWith("gvmxp"))
            {
                float c = float.Parse(enteredCommand.Substring(6));
                int c2 = (int)c;
                TheGame.instance.experience += c2;
                thePlayer.UpdateExperText();
            }

            else if (enteredCommand.StartsWith("rsltn"))
            {
                // Scales the current screen resolution by the factor in full screen; 0.5 halves
                // both sides.
                float c = float.Parse(enteredCommand.Substring(6));
                Resolution r = Screen.currentResolution;
                Screen.SetResolution((int)(r.width * c), (int)(r.height * c), true);
            }
        }
        else
        {
            Debug.Log("consoleText problem");
        }
        thePlayer.PauserButtonClicked();
    }

    /// <summary>
    /// Hold the objects the console hid. They start empty, so a show command before any hide does
    /// nothing.
    /// </summary>
    private GameObject[] tmpObjectList = new GameObject[0];
    private GameObject[] tmpLightList = new GameObject[0];

    /// <summary>
    /// Both ad handlers only refresh the player's money and experience texts; CompleteTheScene
    /// applies the reward cut itself from GPGController's flag.
    /// </summary>
    public void HandleAdFailure()
    {
        Debug.Log("Handling ad failure");
        if (thePlayer)
        {
            thePlayer.UpdateAkceText();
            thePlayer.UpdateExperText();
        }
    }

    public void HandleAdSuccess()
    {
        Debug.Log("Handling ad success");
        if (thePlayer)
        {
            thePlayer.UpdateAkceText();
            thePlayer.UpdateExperText();
        }
    }

    /// <summary>
    /// Runs every 0.1 s of game time from InvokeRepeating in Start. It calls each active enemy's
    /// SecondlyUpdate and its Gunner's ZUpdate, then each active ally's ZUpdate, skipping inactive
    /// or destroyed entries.
    /// </summary>
    public void UpdateEnemies()
    {
        // update enemy swipe indicators
        for (int i = 0; i < enemies.Count; i++)
        {
            Enemy enemy = enemies[i];
            if (enemy && enemy.isActiveAndEnabled)
            {
                enemy.SecondlyUpdate();
                if (enemy.meGunner)
                {
                    enemy.meGunner.ZUpdate();
                }
            }
        }
        for (int i = 0; i < allies.Count; i++)
        {
            Ally ally = allies[i];
            if (ally && ally.isActiveAndEnabled)
            {
                ally.ZUpdate();
            }
        }
    }
}
