/*
 * Drives the local player each frame and owns its HUD. Awake registers it as
 * TPSGameController.thePlayer and finds its components. Start puts the player, camera and any
 * recorded horse back where SceneLoader recorded them, then stores the camera's offset. Update
 * reads touches, auto-aims, steps the Gunner, ages the HUD warnings and sets a ridden horse's
 * speed; LateUpdate then moves the camera. State is shared with other scripts through public
 * fields: Mover reads knifeThrowTarget and the turn-side flags, button handlers set
 * willCancelASingleTap for HandleTouches, and PlayerDied sets isRunEnded, which stops all player
 * input.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// The player: registers itself with TPSGameController, drives its Gunner, aims automatically when
/// TheGame.autoAim is on, throws knives in knife mode, and owns the HUD (notifications, counters and
/// the buttons' handlers). Touches move the player and pick targets; the camera follows it.
/// </summary>
public class ThirPersonCharacter : MonoBehaviour
{
    /// <summary>
    /// Filled in Awake when left empty: first from this object, then from its children.
    /// </summary>
    public Animator anim;
    public Gunner meGunner;
    public GameObject eyeCenter;
    public Camera mainCamera;

    /// <summary>
    /// A snapshot of the active Civilian objects present when Awake runs; civilians spawned later
    /// are not in it.
    /// </summary>
    public List<Civilian> civilians;

    public int score;
    public bool isMissionFailed;
    public bool runDisabled;
    /// <summary>
    /// Set by the weapon select buttons and cleared by the next short tap HandleTouches sees, so
    /// that one tap does nothing else.
    /// </summary>
    public bool willCancelASingleTap;
    /// <summary>
    /// Auto-aim waits until Time.time passes this; each knife throw pushes it knifeThrowInterval
    /// ahead, which spaces auto-thrown knives.
    /// </summary>
    public float nextAutoFireTime;

    public bool isOnCrouchMode;
    public bool isOnEyeMode;
    public bool isOnMapMode;
    public bool isOnKnifeMode;
    public bool isShowingClosestEnemyWithBarnah;

    /// <summary>
    /// While set, Update sets this horse's targetedSpeed every frame; ExitHorse clears it.
    /// </summary>
    public RideableHorse ridingHorse;
    public RideableHorse lastRidingHorse;
    public MissionStarter lastActivatedMissionStarter;

    // knives
    public int knifeCount;
    public GameObject knifePrefab;
    public GameObject myKnife;
    /// <summary>
    /// Non-null for pullDuration after a throw; KnifeThrowEnded, GunSelectButtonClicked and
    /// PlayerDied clear it.
    /// </summary>
    public GameObject knifeThrowTarget;
    public float knifeSpeed = 20.0f;
    public float knifeThrowInterval = 1.0f;

    public GameObject[] pistols;

    // HUD buttons
    public Button autoFireButton;
    public Button crouchButton;
    public Sprite crouchButtonSprite;
    public Sprite crouchedButtonSprite;
    public Button dipcikButton;
    public Button goToMissionButton;
    public Button gunButton;
    public Button knifeButton;
    public Button reloadButton;
    public Button slowButton;
    public Button jumpButton;
    public Button mapButton;

    // HUD images and texts
    public Image hurtImage;
    public Image noSightImage;
    public Image reloadWarnerImage;
    public Image barnahImage;
    public Image knivesImage;
    public GameObject intelUI;
    public GameObject movementIndicator;
    public GameObject mapTargetPrefab;
    public Text slowTimeText;
    public Text akceText;
    public Text experText;
    public Text intelText;
    public Text scoreText;
    public Text notificationText;
    public Text frameRateText;
    public Image notificationImage;
    public Text notificationText2;
    public GameObject pauserPanel;
    public Text pauserText;
    public Image pauserImage;
    public GameObject loadingScreen;

    /// <summary>
    /// Seconds left before the slow button works again; SlowButtonClicked refuses while it is above
    /// zero.
    /// </summary>
    public int timeToUnlockSlowButton;

    public float notificationDuration = 5.0f;
    public float singleTapMaxDuration = 0.3f;
    public float hurtFadeSpeed = 1.0f;
    public float noSightShowTime = 1.0f;
    public float enemyCloseDistance = 5.0f;
    public float slowMotionTimeScale = 0.3f;
    public float slowMotionDuration = 5.0f;
    public int slowButtonLockSeconds = 30;
    public float dipcikDuration = 1.0f;
    public float pullDuration = 0.5f;
    public float returnToMainMenuDelay = 4.0f;
    public float exitHorseSideDistance = 1.2f;

    // A hard landing from higher than safeFallHeight costs fallDamageRatePerMeter of the starting hit
    // points for every meter above it.
    public float safeFallHeight = 2.5f;
    public float fallDamageRatePerMeter = 0.1f;

    private Hittable meHittable;
    private Mover meMover;
    private GameObject compassMapTarget;
    private RideableHorse horseToRideAtStart;
    /// <summary>
    /// Zero means no hide timer is running for noSightImage.
    /// </summary>
    private float noSightHideTime;
    private bool isPaused;
    /// <summary>
    /// The time scale ShowPauserMessage stopped, restored by PauserButtonClicked; it may be a
    /// slow-motion scale.
    /// </summary>
    private float timeScaleBeforePause = 1.0f;
    /// <summary>
    /// Set once by PlayerDied; it blocks touches and auto-aim for the rest of the scene.
    /// </summary>
    private bool isRunEnded;
    /// <summary>
    /// The one finger that steers movement, or -1 when no finger does.
    /// </summary>
    private int movingFingerId = -1;
    /// <summary>
    /// The move mode a held finger applies; a short floor tap flips it when runWalkToggle is on.
    /// </summary>
    private int heldMoveMode = Mover.MOVEMODE_RUN;
    /// <summary>
    /// Start times in unscaled time, so slow motion does not stretch what counts as a tap. Entries
    /// stay and are overwritten by the next Began of the same finger id.
    /// </summary>
    private Dictionary<int, float> touchBeganTimes = new Dictionary<int, float>();
    /// <summary>
    /// The camera pose relative to the player, taken in Start; LateUpdate keeps the camera at it.
    /// </summary>
    private Vector3 cameraOffset;
    private Quaternion cameraRotation;
    private float cameraHeading;
    /// <summary>
    /// framesCounted and frameCountStartTime measure the average frame rate over windows of at
    /// least one second.
    /// </summary>
    private int framesCounted;
    private float frameCountStartTime;

    void Awake()
    {
        // Set in Awake so other objects can find the player in their own Start.
        TPSGameController.thePlayer = this;
        civilians = new List<Civilian>(FindObjectsOfType<Civilian>());

        if (!meGunner)
        {
            meGunner = GetComponent<Gunner>();
        }
        if (!anim)
        {
            anim = GetComponent<Animator>();
        }
        if (!anim)
        {
            anim = GetComponentInChildren<Animator>();
        }
        meHittable = GetComponent<Hittable>();
        meMover = GetComponent<Mover>();
    }

    void Start()
    {
        // Back on the chapter's map after a mission, a shop or a hunt: stand where the player left.
        if (SceneLoader.instance && SceneLoader.instance.willStartAtRecordedPosition && SceneLoader.instance.isOnMainMap)
        {
            transform.position = SceneLoader.instance.recordedPosition;
            if (meMover)
            {
                // Makes the destination the restored spot, so the Mover has no distance left to
                // cover.
                meMover.destinationPoint = transform.position;
            }
            if (mainCamera)
            {
                mainCamera.transform.position = SceneLoader.instance.recordedCameraPosition;
            }
            RideableHorse horse = SceneLoader.instance.recordedHorse;
            if (horse)
            {
                horse.transform.position = SceneLoader.instance.recordedHorsePosition;
                horse.transform.rotation = SceneLoader.instance.recordedHorseRotation;
                lastRidingHorse = horse;
                if (SceneLoader.instance.recordedOnHorse)
                {
                    // Mover finds its animator and body in its own Start, so the horse is mounted
                    // once every Start has run.
                    horseToRideAtStart = horse;
                    Invoke("RideTheRecordedHorse", 0.0f);
                }
            }
            // Used only once, so a later entry to the map starts at the scene's own spawn.
            SceneLoader.instance.willStartAtRecordedPosition = false;
        }
        if (mainCamera)
        {
            // Taken after any restore above, so the offset links the restored camera to the
            // restored player.
            cameraOffset = mainCamera.transform.position - transform.position;
            cameraRotation = mainCamera.transform.rotation;
            // The player's yaw at start; with cameraAutoRotate on, LateUpdate turns the offset by
            // the change from it.
            cameraHeading = transform.eulerAngles.y;
        }
    }

    public void RideTheRecordedHorse()
    {
        if (meMover && horseToRideAtStart)
        {
            meMover.AttachToRideableHorse(horseToRideAtStart);
        }
        // Cleared so a second call mounts nothing.
        horseToRideAtStart = null;
    }

    void Update()
    {
        // False once dead or after PlayerDied. Touches, auto-aim and the enemyClose flag stop, but
        // the Gunner step and the HUD fades keep running.
        bool isAlive = meHittable && !meHittable.isDead && !isRunEnded;

        if (isAlive && mainCamera && meMover)
        {
            HandleTouches();
        }

        // In knife mode AimAt throws instead of targeting, so auto-aim throws a knife at most once
        // per knifeThrowInterval.
        if (isAlive && meGunner && TheGame.instance != null && TheGame.instance.autoAim && Time.time > nextAutoFireTime)
        {
            Hittable target = FindClosestSeenEnemy(meGunner.gunRange);
            if (target)
            {
                AimAt(target);
            }
        }

        if (meGunner)
        {
            // The Gunner's per-frame step runs here, after this frame's target is chosen.
            meGunner.ZUpdate();
        }

        FadeTheHurtImage();
        HideTheWarnings();
        ShowTheFrameRate();

        if (anim && isAlive)
        {
            anim.SetBool("enemyClose", IsAnEnemyClose());
        }

        // The horse walks at the rider's walk-to-run ratio of its top speed. Example: maxSpeed 15,
        // walkSpeed 2 and speed 6 give 15 * 2 / 6 = 5.
        if (ridingHorse && meMover)
        {
            if (meMover.willExitHorse || meMover.movemode == Mover.MOVEMODE_NONE)
            {
                ridingHorse.targetedSpeed = 0;
            }
            else if (meMover.movemode == Mover.MOVEMODE_WALK || meMover.walkOnly || runDisabled)
            {
                ridingHorse.targetedSpeed = ridingHorse.maxSpeed * meMover.walkSpeed / meMover.speed;
            }
            else
            {
                ridingHorse.targetedSpeed = ridingHorse.maxSpeed;
            }
        }
    }

    /// <summary>
    /// Runs after every Update, so the camera uses the player's final position for the frame.
    /// </summary>
    void LateUpdate()
    {
        if (!mainCamera)
        {
            return;
        }
        Quaternion turn = Quaternion.identity;
        if (TheGame.instance != null && TheGame.instance.cameraAutoRotate)
        {
            // Example: heading 0 at start and the player now at yaw 90 turn offset and rotation by
            // 90 degrees, keeping the camera at the same place relative to the player's facing.
            turn = Quaternion.Euler(0, transform.eulerAngles.y - cameraHeading, 0);
        }
        mainCamera.transform.position = transform.position + turn * cameraOffset;
        mainCamera.transform.rotation = turn * cameraRotation;
    }

    /// <summary>
    /// A finger that began on the floor moves the player while it is held. A short tap on an enemy's
    /// finger target aims at it; with runWalkToggle on, a short tap on the floor switches between
    /// running and walking. A tap that a HUD button took (willCancelASingleTap) is dropped.
    /// </summary>
    void HandleTouches()
    {
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch touch = Input.GetTouch(i);
            Ray ray = mainCamera.ScreenPointToRay(touch.position);
            RaycastHit floorHit;
            // Only FloorLayer counts, up to the camera's far clip plane.
            bool onFloor = Physics.Raycast(ray.origin, ray.direction, out floorHit, mainCamera.farClipPlane, LayerMask.GetMask("FloorLayer"));
            // Checked for every touch, the moving finger included, so a short tap ending over an
            // enemy aims at it.
            Hittable target = FingerTargetUnder(ray);
            if (touch.phase == TouchPhase.Began)
            {
                touchBeganTimes[touch.fingerId] = Time.unscaledTime;
                // Only one finger moves the player; a touch that begins on an enemy's finger
                // target never moves it.
                if (movingFingerId < 0 && onFloor && !target)
                {
                    movingFingerId = touch.fingerId;
                }
            }
            bool lifted = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
            if (touch.fingerId == movingFingerId)
            {
                if (lifted)
                {
                    movingFingerId = -1;
                    meMover.movemode = Mover.MOVEMODE_NONE;
                }
                else if (onFloor)
                {
                    // Off the floor the last destination stays, and the player keeps heading
                    // there.
                    meMover.destinationPoint = floorHit.point;
                    meMover.movemode = heldMoveMode;
                }
            }
            // A short tap must end, not be canceled, and must last at most singleTapMaxDuration
            // unscaled seconds. With 0.3, a 0.25 s touch is a tap and a 0.4 s one is not. A quick
            // tap on the floor both moves the player briefly and can flip run and walk.
            if (touch.phase != TouchPhase.Ended || !touchBeganTimes.ContainsKey(touch.fingerId) || Time.unscaledTime - touchBeganTimes[touch.fingerId] > singleTapMaxDuration)
            {
                continue;
            }
            if (willCancelASingleTap)
            {
                // Drops one short tap, whichever finger made it.
                willCancelASingleTap = false;
            }
            else if (target && meGunner)
            {
                AimAt(target);
            }
            else if (onFloor && TheGame.instance != null && TheGame.instance.runWalkToggle)
            {
                heldMoveMode = heldMoveMode == Mover.MOVEMODE_RUN ? Mover.MOVEMODE_WALK : Mover.MOVEMODE_RUN;
            }
        }
    }

    /// <summary>
    /// Returns the nearest live enemy whose finger target's first child collider the ray hits;
    /// closestDistance shrinks with each hit, so a later enemy must be nearer to win.
    /// </summary>
    Hittable FingerTargetUnder(Ray ray)
    {
        if (!TPSGameController.instance)
        {
            return null;
        }
        Hittable target = null;
        float closestDistance = mainCamera.farClipPlane;
        foreach (Enemy e in TPSGameController.instance.enemies)
        {
            if (!e || e.died || !e.fingerTargetObject)
            {
                continue;
            }
            Collider c = e.fingerTargetObject.GetComponentInChildren<Collider>();
            RaycastHit hit;
            if (c && c.Raycast(ray, out hit, closestDistance))
            {
                closestDistance = hit.distance;
                target = e.meHittable;
            }
        }
        return target;
    }

    void AimAt(Hittable target)
    {
        // In knife mode a chosen target gets a knife, not the gun.
        if (isOnKnifeMode)
        {
            ThrowKnifeAt(target);
        }
        else
        {
            meGunner.targetHittable = target;
            SetTheTurnSide();
        }
    }

    void ShowTheFrameRate()
    {
        if (!frameRateText)
        {
            return;
        }
        // Counting goes on while hidden, so the number is current as soon as it is shown.
        frameRateText.gameObject.SetActive(TheGame.instance != null && TheGame.instance.showFrameRate);
        framesCounted++;
        if (Time.unscaledTime - frameCountStartTime >= 1.0f)
        {
            // Example: 58 frames over 1.02 s show 57.
            frameRateText.text = "" + Mathf.RoundToInt(framesCounted / (Time.unscaledTime - frameCountStartTime));
            framesCounted = 0;
            frameCountStartTime = Time.unscaledTime;
        }
    }

    Hittable FindClosestSeenEnemy(float range)
    {
        if (!TPSGameController.instance)
        {
            return null;
        }
        Hittable closest = null;
        // Starting at range keeps only enemies within range, the range itself included.
        float closestDistance = range;
        List<Enemy> enemies = TPSGameController.instance.enemies;
        for (int i = 0; i < enemies.Count; i++)
        {
            Enemy e = enemies[i];
            if (!e || e.died || !e.isActiveAndEnabled)
            {
                continue;
            }
            Hittable h = e.meHittable;
            if (!h || h.isDead)
            {
                continue;
            }
            float distance = (e.transform.position - transform.position).magnitude;
            // The sight raycast runs only for an enemy nearer than the best so far.
            if (distance <= closestDistance && DoISeeThatHittable(h))
            {
                closestDistance = distance;
                closest = h;
            }
        }
        return closest;
    }

    /// <summary>
    /// Uses plain distance with no sight check; the result feeds the animator's enemyClose flag.
    /// </summary>
    bool IsAnEnemyClose()
    {
        if (!TPSGameController.instance)
        {
            return false;
        }
        List<Enemy> enemies = TPSGameController.instance.enemies;
        for (int i = 0; i < enemies.Count; i++)
        {
            Enemy e = enemies[i];
            if (e && !e.died && e.isActiveAndEnabled && (e.transform.position - transform.position).magnitude < enemyCloseDistance)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True when the first floor, wall or target hit on the line from the eyes to the hittable's
    /// centre belongs to that hittable.
    /// </summary>
    public bool DoISeeThatHittable(Hittable h)
    {
        if (!h)
        {
            return false;
        }
        Vector3 from = transform.position;
        if (eyeCenter)
        {
            from = eyeCenter.transform.position;
        }
        Vector3 to = h.transform.position;
        if (h.hitCenter)
        {
            to = h.hitCenter.transform.position;
        }
        Vector3 direction = to - from;
        RaycastHit hit;
        // The ray runs one unit past the centre; whatever floor, wall or target collider it meets
        // first decides.
        if (Physics.Raycast(from, direction, out hit, direction.magnitude + 1.0f,
            LayerMask.GetMask("FloorLayer") | LayerMask.GetMask("WallsLayer") | LayerMask.GetMask("BulletTargetLayer")))
        {
            // GetComponentInParent lets a hit on a child collider count for its hittable.
            return hit.collider.GetComponentInParent<Hittable>() == h;
        }
        return false;
    }

    void ThrowKnifeAt(Hittable h)
    {
        if (knifeCount < 1 || !knifePrefab)
        {
            return;
        }
        Vector3 from = transform.position;
        if (eyeCenter)
        {
            from = eyeCenter.transform.position;
        }
        Vector3 to = h.transform.position;
        if (h.hitCenter)
        {
            to = h.hitCenter.transform.position;
        }
        Vector3 direction = to - from;

        GameObject g = Instantiate(knifePrefab, from, transform.rotation);
        Knife k = g.GetComponent<Knife>();
        if (k)
        {
            k.targetHittable = h;
            k.targetRotation = Quaternion.LookRotation(direction);
            // The knife's flight time at knifeSpeed. Example: a target 10 units away at speed 20
            // gives 0.5 s.
            k.flyTime = direction.magnitude / knifeSpeed;
        }
        Rigidbody rb = g.GetComponent<Rigidbody>();
        if (rb)
        {
            rb.velocity = direction.normalized * knifeSpeed;
        }
        // Taken only after the knife is spawned; the checks above return before this when no knife
        // can be thrown.
        knifeCount--;

        // Mover turns the player toward knifeThrowTarget and holds it still until the throw ends.
        knifeThrowTarget = h.gameObject;
        Invoke("KnifeThrowEnded", pullDuration);
        nextAutoFireTime = Time.time + knifeThrowInterval;
    }

    public void KnifeThrowEnded()
    {
        knifeThrowTarget = null;
    }

    /// <summary>
    /// A target more than 45 degrees to a side (and less than 135) is shot sideways; otherwise the
    /// player faces it.
    /// </summary>
    public void SetTheTurnSide()
    {
        if (!meMover || !meGunner || !meGunner.targetHittable)
        {
            return;
        }
        Vector3 toTarget = meGunner.targetHittable.transform.position - transform.position;
        // Heights are flattened so the angle is measured in the ground plane only.
        toTarget.y = 0;
        Vector3 forward = transform.forward;
        forward.y = 0;
        float angle = Vector3.Angle(forward, toTarget);
        // Vector3.Angle has no sign (0 to 180), so the dot product with right gives the side.
        // Example: a target at 90 degrees with a positive dot sets enemyToTheRight; at 30 or 150
        // degrees neither flag is set and the player faces it.
        bool onTheRight = Vector3.Dot(transform.right, toTarget) > 0;

        meMover.enemyToTheLeft = angle > 45 && angle < 135 && !onTheRight;
        meMover.enemyToTheRight = angle > 45 && angle < 135 && onTheRight;
        if (anim)
        {
            anim.SetBool("enemyToTheLeft", meMover.enemyToTheLeft);
            anim.SetBool("enemyToTheRight", meMover.enemyToTheRight);
        }
    }

    void FadeTheHurtImage()
    {
        if (hurtImage && hurtImage.enabled)
        {
            Color c = hurtImage.color;
            // Fades by scaled time, so the fade halts while paused. At speed 1.0, full alpha
            // clears in one second; other code makes the image show again.
            c.a -= hurtFadeSpeed * Time.deltaTime;
            if (c.a <= 0)
            {
                c.a = 0;
                hurtImage.enabled = false;
            }
            hurtImage.color = c;
        }
    }

    void HideTheWarnings()
    {
        // Gunner shows noSightImage on a blocked shot; it stays for noSightShowTime.
        if (noSightImage && noSightImage.enabled)
        {
            if (noSightHideTime == 0)
            {
                // The first frame the image is seen starts its timer.
                noSightHideTime = Time.time + noSightShowTime;
            }
            else if (Time.time >= noSightHideTime)
            {
                noSightImage.enabled = false;
                noSightHideTime = 0;
            }
        }
        if (reloadWarnerImage && reloadWarnerImage.enabled && meGunner)
        {
            // Hidden once the clip holds two or more bullets or no spare bullets are left.
            if (meGunner.bulletsInClip >= 2 || meGunner.extraBulletCount < 1)
            {
                reloadWarnerImage.enabled = false;
            }
        }
        if (barnahImage && barnahImage.enabled)
        {
            Enemy closest = null;
            if (TPSGameController.instance)
            {
                closest = TPSGameController.instance.closestEnemyForBarnah;
            }
            // Hidden when barnah showing is off or no live closest enemy remains.
            if (!isShowingClosestEnemyWithBarnah || !closest || closest.died)
            {
                barnahImage.enabled = false;
            }
        }
    }

    string Localized(string textOrKey)
    {
        // A key gets its text; finished text has no entry and comes back as it is.
        if (LocalizationManager.instance && LocalizationManager.instance.GetIsReady())
        {
            return LocalizationManager.instance.GetLocalizedValue(textOrKey);
        }
        return textOrKey;
    }

    public void ShowNotification(Sprite icon, string textOrKey)
    {
        string text = Localized(textOrKey);
        Debug.Log("Notification: " + text);
        if (notificationText)
        {
            notificationText.text = text;
            notificationText.gameObject.SetActive(true);
        }
        if (notificationImage)
        {
            notificationImage.sprite = icon;
            // With no icon the image is hidden, so text alone is shown.
            notificationImage.enabled = icon != null;
        }
        // Restarting the timer gives each new notification the full notificationDuration.
        CancelInvoke("HideNotification");
        Invoke("HideNotification", notificationDuration);
    }

    public void HideNotification()
    {
        if (notificationText)
        {
            notificationText.gameObject.SetActive(false);
        }
        if (notificationImage)
        {
            notificationImage.enabled = false;
        }
    }

    public void ShowNotification2(Sprite icon, string text)
    {
        text = Localized(text);
        Debug.Log("Notification2: " + text);
        if (notificationText2)
        {
            notificationText2.text = text;
            notificationText2.gameObject.SetActive(true);
        }
        CancelInvoke("HideNotification2");
        Invoke("HideNotification2", notificationDuration);
    }

    public void HideNotification2()
    {
        if (notificationText2)
        {
            notificationText2.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the message and stops time until PauserButtonClicked.
    /// </summary>
    public void ShowPauserMessage(Sprite icon, string key)
    {
        string text = Localized(key);
        Debug.Log("Pauser message: " + text);
        if (pauserText)
        {
            pauserText.text = text;
        }
        if (pauserImage)
        {
            pauserImage.sprite = icon;
            pauserImage.enabled = icon != null;
        }
        if (pauserPanel)
        {
            pauserPanel.SetActive(true);
        }
        // Only the first message records the scale; a second one while paused would store 0 and
        // time would never resume.
        if (!isPaused)
        {
            isPaused = true;
            timeScaleBeforePause = Time.timeScale;
            Time.timeScale = 0;
        }
    }

    public void PauserButtonClicked()
    {
        if (pauserPanel)
        {
            pauserPanel.SetActive(false);
        }
        if (isPaused)
        {
            isPaused = false;
            // Brings back the exact scale saved, slow motion included.
            Time.timeScale = timeScaleBeforePause;
        }
    }

    public void UpdateAkceText()
    {
        if (!akceText || TheGame.instance == null)
        {
            return;
        }
        string text = "" + TheGame.instance.akce;
        if (TPSGameController.instance && TPSGameController.instance.akceToEarnOnCompletion > 0)
        {
            text += " (+" + ToEarnOnCompletion(TPSGameController.instance.akceToEarnOnCompletion) + ")";
        }
        akceText.text = text;
    }

    public void UpdateExperText()
    {
        if (!experText || TheGame.instance == null)
        {
            return;
        }
        string text = "" + TheGame.instance.experience;
        if (TPSGameController.instance && TPSGameController.instance.experToEarnOnCompletion > 0)
        {
            text += " (+" + ToEarnOnCompletion(TPSGameController.instance.experToEarnOnCompletion) + ")";
        }
        experText.text = text;
    }

    int ToEarnOnCompletion(int amount)
    {
        // The same reduction CompleteTheScene applies after a failed ad.
        if (GPGController.instance && GPGController.instance.isThereAnAdFailure)
        {
            // Rounded up. Example: 15 with a rate of 0.3 gives ceil(10.5) = 11. Callers check
            // TPSGameController.instance before reaching here.
            return (int)Mathf.Ceil(amount * (1.0f - TPSGameController.instance.adFailureAkceReductionRate));
        }
        return amount;
    }

    public void UpdateIntelText()
    {
        if (intelText && TheGame.instance != null)
        {
            intelText.text = "" + TheGame.instance.intel;
        }
    }

    public void ScoreUpdated()
    {
        if (scoreText)
        {
            scoreText.text = "" + score;
        }
    }

    public void GetToLoadingMode()
    {
        if (loadingScreen)
        {
            loadingScreen.SetActive(true);
        }
    }

    public void ShowTheInter()
    {
        if (GPGController.instance)
        {
            GPGController.instance.ShowSingleInterstitial();
        }
    }

    /// <summary>
    /// Puts the map mark on the gang of a gang scene, or else on the mission marker that has intel.
    /// </summary>
    public void MarkCompassTargetOnMap()
    {
        bool found = false;
        Vector3 targetPosition = Vector3.zero;
        if (GangSceneController.instance && GangSceneController.instance.gangMark)
        {
            targetPosition = GangSceneController.instance.gangMark.transform.position;
            found = true;
        }
        else if (TPSGameController.instance && TPSGameController.instance.missionStarterWhichHasIntel)
        {
            MissionStarter ms = TPSGameController.instance.missionStarterWhichHasIntel;
            targetPosition = ms.transform.position;
            if (ms.compassShouldPointToVisualObject && ms.visualObject)
            {
                targetPosition = ms.visualObject.transform.position;
            }
            found = true;
        }

        if (!found)
        {
            if (compassMapTarget)
            {
                compassMapTarget.SetActive(false);
            }
            return;
        }
        // Made once and reused; it is hidden, not destroyed, when no target is found.
        if (!compassMapTarget && mapTargetPrefab)
        {
            compassMapTarget = Instantiate(mapTargetPrefab);
        }
        if (compassMapTarget)
        {
            compassMapTarget.SetActive(true);
            compassMapTarget.transform.position = targetPosition;
        }
    }

    public void ExitEyeMode()
    {
        isOnEyeMode = false;
    }

    /// <summary>
    /// Undoes Mover.AttachToRideableHorse and sets the rider down beside the horse.
    /// </summary>
    public void ExitHorse()
    {
        if (meMover)
        {
            // Cleared first, even with no horse, so a pending exit request does not linger.
            meMover.willExitHorse = false;
        }
        if (!ridingHorse)
        {
            return;
        }
        RideableHorse rh = ridingHorse;
        ridingHorse = null;

        if (anim)
        {
            anim.SetBool("isOnHorse", false);
        }
        // The belt collider, or else the horse's capsule, turns solid again.
        if (rh.beltCollider)
        {
            rh.beltCollider.isTrigger = false;
        }
        else
        {
            CapsuleCollider bc = rh.GetComponent<CapsuleCollider>();
            if (bc)
            {
                bc.isTrigger = false;
            }
        }
        Rigidbody myBody = GetComponent<Rigidbody>();
        if (myBody)
        {
            // The rider's body goes back to physics and gravity.
            myBody.useGravity = true;
            myBody.isKinematic = false;
        }
        if (rh.objectToActivateOnRidden)
        {
            rh.objectToActivateOnRidden.SetActive(false);
        }

        // These HUD buttons are made interactable again.
        if (reloadButton) reloadButton.interactable = true;
        if (dipcikButton) dipcikButton.interactable = true;
        if (knifeButton) knifeButton.interactable = true;
        if (gunButton) gunButton.interactable = true;
        if (crouchButton) crouchButton.interactable = true;

        rh.targetedSpeed = 0;
        rh.currentSpeed = 0;
        if (rh.anim)
        {
            rh.anim.SetFloat("currentSpeed", 0);
        }
        if (rh.myBody)
        {
            // Only the horizontal velocity is zeroed, so the horse can still fall.
            Vector3 v = rh.myBody.velocity;
            v.x = 0;
            v.z = 0;
            rh.myBody.velocity = v;
        }

        // Set down on the ground beside the horse, not on its back, so the landing check does not
        // seat the rider again.
        transform.position = rh.transform.position - rh.transform.right * exitHorseSideDistance;
        if (meMover)
        {
            meMover.destinationPoint = transform.position;
        }
    }

    public void FallDetected(float yVelocityChange, float fallStartY)
    {
        // Example: a fall from y 10 to y 5 is 5 m; 2.5 m over safeFallHeight at rate 0.1 on 100
        // starting hit points costs 25.
        float fallHeight = fallStartY - transform.position.y;
        if (meHittable && fallHeight > safeFallHeight)
        {
            meHittable.ReceiveDamage(meHittable.startingHitPoints * (fallHeight - safeFallHeight) * fallDamageRatePerMeter);
        }
    }

    /// <summary>
    /// Ends the run: death, a failed mission or the end of a hunt. Controls stop, the reason is
    /// shown and the main menu is loaded after returnToMainMenuDelay.
    /// </summary>
    public void PlayerDied()
    {
        // Later calls do nothing, so only one return to the menu is scheduled.
        if (isRunEnded)
        {
            return;
        }
        isRunEnded = true;

        Mover mv = GetComponent<Mover>();
        if (mv)
        {
            mv.movemode = Mover.MOVEMODE_NONE;
            // The Mover is stopped and disabled, so no move carries on after the end.
            mv.enabled = false;
        }
        if (meGunner)
        {
            meGunner.targetHittable = null;
        }
        knifeThrowTarget = null;

        // When neither flag is set, as at the end of a hunt, no reason is shown.
        if (isMissionFailed)
        {
            ShowNotification(null, "mission_failed");
        }
        else if (meHittable && meHittable.isDead)
        {
            ShowNotification(null, "player_died");
        }
        Invoke("ReturnToMainMenu", returnToMainMenuDelay);
    }

    public void ReturnToMainMenu()
    {
        // The loading screen shows before the scene load begins.
        GetToLoadingMode();
        if (SceneLoader.instance)
        {
            SceneLoader.instance.LoadScene("Scenes/MainMenuScene");
        }
        else
        {
            Debug.Log("SceneLoader missing, can't return to the main menu");
        }
    }

    // ---- HUD button handlers ----

    public void GunSelectButtonClicked()
    {
        // Drops the short tap that pressed this button.
        willCancelASingleTap = true;
        // The pull animation plays only when switching from knife to gun; PullingEnded clears both
        // pull flags.
        if (isOnKnifeMode && anim)
        {
            anim.SetBool("isPullingGun", true);
            Invoke("PullingEnded", pullDuration);
        }
        isOnKnifeMode = false;
        knifeThrowTarget = null;
        if (meGunner && meGunner.myGunAH)
        {
            meGunner.myGunAH.gameObject.SetActive(true);
        }
        if (myKnife)
        {
            myKnife.SetActive(false);
        }
    }

    public void KnifeSelectButtonClicked()
    {
        willCancelASingleTap = true;
        if (!isOnKnifeMode && anim)
        {
            anim.SetBool("isPullingKnife", true);
            Invoke("PullingEnded", pullDuration);
        }
        isOnKnifeMode = true;
        if (meGunner)
        {
            // Clears the gun target so it does not carry into knife mode.
            meGunner.targetHittable = null;
            if (meGunner.myGunAH)
            {
                meGunner.myGunAH.gameObject.SetActive(false);
            }
        }
        if (myKnife)
        {
            myKnife.SetActive(true);
        }
    }

    public void PullingEnded()
    {
        if (anim)
        {
            anim.SetBool("isPullingGun", false);
            anim.SetBool("isPullingKnife", false);
        }
    }

    /// <summary>
    /// Crouches, or stands up again as Mover.JumpButtonClicked does.
    /// </summary>
    public void CrouchButtonClicked()
    {
        isOnCrouchMode = !isOnCrouchMode;
        if (anim)
        {
            anim.SetBool("isOnCrouch", isOnCrouchMode);
        }
        if (crouchButton)
        {
            Sprite s = isOnCrouchMode ? crouchedButtonSprite : crouchButtonSprite;
            // The button sprite changes only when one is set for that state.
            if (s)
            {
                crouchButton.image.sprite = s;
            }
        }
    }

    /// <summary>
    /// Starts a reload when the clip is not full and spare bullets remain; Gunner.OneReloadEnded
    /// moves the bullets.
    /// </summary>
    public void ReloadButtonClicked()
    {
        // Only the animator flag is set here; a full clip or no spare bullets leaves it unchanged.
        if (anim && meGunner && meGunner.bulletsInClip < meGunner.clipSize && meGunner.extraBulletCount > 0)
        {
            anim.SetBool("isReloading", true);
        }
    }

    /// <summary>
    /// Slows time, then locks the button for slowButtonLockSeconds; TPSGameController counts the
    /// lock down each second and unlocks it.
    /// </summary>
    public void SlowButtonClicked()
    {
        if (timeToUnlockSlowButton > 0)
        {
            return;
        }
        if (TPSGameController.instance)
        {
            TPSGameController.instance.GetToSlowMoForSomeTime(slowMotionTimeScale, slowMotionDuration);
        }
        // Example: with the default 30, the text shows 30 until TPSGameController counts it down.
        timeToUnlockSlowButton = slowButtonLockSeconds;
        if (slowButton)
        {
            slowButton.interactable = false;
        }
        if (slowTimeText)
        {
            slowTimeText.gameObject.SetActive(true);
            slowTimeText.text = "" + timeToUnlockSlowButton;
        }
    }

    /// <summary>
    /// Opens or closes the map; opening it marks the compass target and names the intel mission.
    /// </summary>
    public void MapButtonClicked()
    {
        isOnMapMode = !isOnMapMode;
        // Only opening acts here; closing leaves the mark and message as they are.
        if (isOnMapMode)
        {
            MarkCompassTargetOnMap();
            if (TPSGameController.instance && TPSGameController.instance.missionStarterWhichHasIntel)
            {
                MissionMessageShower msg = TPSGameController.instance.missionStarterWhichHasIntel.GetComponentInChildren<MissionMessageShower>();
                if (msg)
                {
                    msg.ShowMyMessage(true);
                }
            }
        }
    }

    public void EyeButtonClicked()
    {
        if (isOnEyeMode)
        {
            ExitEyeMode();
        }
        else
        {
            isOnEyeMode = true;
        }
    }

    public void DipcikButtonClicked()
    {
        if (anim)
        {
            anim.SetBool("isDipciking", true);
            // The end is scheduled only when an animator exists to clear.
            Invoke("DipcikEnded", dipcikDuration);
        }
    }

    public void DipcikEnded()
    {
        if (anim)
        {
            anim.SetBool("isDipciking", false);
        }
    }

    public void GoToMissionButtonClicked()
    {
        if (lastActivatedMissionStarter)
        {
            lastActivatedMissionStarter.StartMyScene();
        }
    }

    // ---- Enable/Disable pairs used by Triggerer ----

    public void EnableJumpButton()
    {
        SetButtonActive(jumpButton, true);
    }

    public void DisableJumpButton()
    {
        SetButtonActive(jumpButton, false);
    }

    public void EnableCrouchButton()
    {
        SetButtonActive(crouchButton, true);
    }

    public void DisableCrouchButton()
    {
        SetButtonActive(crouchButton, false);
    }

    public void EnableDipcikButton()
    {
        SetButtonActive(dipcikButton, true);
    }

    public void DisableDipcikButton()
    {
        SetButtonActive(dipcikButton, false);
    }

    public void EnableMapButton()
    {
        SetButtonActive(mapButton, true);
    }

    public void DisableMapButton()
    {
        SetButtonActive(mapButton, false);
    }

    public void EnableSlowButton()
    {
        SetButtonActive(slowButton, true);
    }

    public void DisableSlowButton()
    {
        SetButtonActive(slowButton, false);
    }

    public void EnableReloadButton()
    {
        SetButtonActive(reloadButton, true);
    }

    public void DisableReloadButton()
    {
        SetButtonActive(reloadButton, false);
    }

    /// <summary>
    /// Hides the whole button object, unlike ExitHorse, which changes only interactable.
    /// </summary>
    void SetButtonActive(Button b, bool active)
    {
        if (b)
        {
            b.gameObject.SetActive(active);
        }
    }
}
