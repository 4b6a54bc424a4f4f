/*
 * Tests the player controller in a gameplay scene from GameTest.Gameplay. Touches go through
 * EngineDriver.Finger, time passes through Frames and Seconds, and the results are read from Mover
 * fields, animator bools, the rigidbody and hit points. Tap, Horse and Land build taps, a rideable
 * horse and a fall. Settings tests assign TheGame.instance before Gameplay so the player reads
 * them. Scene props are placed before s.Start() so Start sees them.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The player's touches, movement, camera, falls, horse riding and the player effects of triggers.
public class MovementTests : GameTest
{
    // Screen points in pixels: the camera looks down on the player, and Ahead is over the floor about 20 m in
    // front of it.
    static readonly Vector2 Ahead = new Vector2(960, 810);

    /// <summary>
    /// Finger 1 is pressed for two frames and then released, with one more frame after. Using
    /// finger 1 lets a tap happen while finger 0 stays held, as in the run/walk test.
    /// </summary>
    static void Tap(Vector2 at)
    {
        EngineDriver.Finger(1, at, true);
        Frames(2);
        EngineDriver.Finger(1, at, false);
        Frames(1);
    }

    // A horse on WallsLayer standing at position, 1.5 high, with its saddle (manPoint) on top.
    internal static RideableHorse Horse(Vector3 position)
    {
        // The box's centre is 0.75 up, so its bottom rests on position.y. The saddle is 0.9 above
        // the centre, which is 1.65 above the ground.
        GameObject go = Box("Horse", "WallsLayer", position + new Vector3(0, 0.75f, 0), new Vector3(1, 1.5f, 2));
        RideableHorse h = go.AddComponent<RideableHorse>();
        h.manPoint = Child("Saddle", go.transform, new Vector3(0, 0.9f, 0));
        h.myBody = go.AddComponent<Rigidbody>();
        h.anim = go.AddComponent<Animator>();
        return h;
    }

    // The body in the air at height, falling, then on the ground at y, frame by frame as physics would.
    static void Land(GameScene s, float height, float y = 0)
    {
        // Each call uses two frames. In the first the body is at height with a velocity of 10
        // downward. In the second it is at y with zero velocity, so the mover sees a fall from
        // height to y.
        Rigidbody body = s.playerObject.GetComponent<Rigidbody>();
        s.playerObject.transform.position = new Vector3(0, height, 5);
        body.velocity = new Vector3(0, -10, 0);
        Frames(1);
        s.playerObject.transform.position = new Vector3(0, y, 5);
        body.velocity = Vector3.zero;
        Frames(1);
    }

    [Fact]
    public void RunningMovesToTheDestinationFootstepsDrawEnemiesAndJumpLaunches()
    {
        GameScene s = Gameplay();
        // The enemy starts 6 m to the side and heads far away. Its destination moving to within 3
        // m of the player after RunningFootHit shows that footsteps draw enemies.
        Enemy e = SpawnEnemy(EnemyPrefab(), new Vector3(-6, 0, 0), new Vector3(-20, 0, 0));
        s.Start();
        Mover m = s.playerMover;
        EngineDriver.Finger(0, Ahead, true);
        Frames(60);

        // After 60 frames of holding over Ahead, the motion speed has reached the full running
        // speed.
        Assert.Equal(m.speed, m.motionSpeed);
        Assert.True(s.player.anim.GetBool("isMoving"));
        Assert.True(s.playerObject.transform.position.z > 5);
        m.RunningFootHit();
        Assert.True((e.myAgent.destination - s.playerObject.transform.position).magnitude < 3);

        m.JumpButtonClicked();
        Assert.True(s.player.anim.GetBool("Jump"));
        // JumpStarted and TryJumping run the launch steps after the click. The expected upward
        // speed, sqrt(2 × 9.81) ≈ 4.43, is the speed that rises 1 m under a gravity of 9.81.
        m.JumpStarted();
        m.TryJumping();
        Assert.Equal(Mathf.Sqrt(2 * 9.81f), s.playerObject.GetComponent<Rigidbody>().velocity.y, 3);
        Assert.True(m.isJumping);
        Assert.Empty(EngineDriver.Errors);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void FingerHeldOnTheFloorLeadsThePlayerLiftingStopsAndATapSwitchesRunAndWalkByTheSetting(bool runWalkToggle)
    {
        // The setting is assigned before Gameplay so the player reads it at Start.
        TheGame.instance = new TheGame { runWalkToggle = runWalkToggle };
        GameScene s = Gameplay();
        s.Start();
        Mover m = s.playerMover;
        EngineDriver.Finger(0, Ahead, true);
        Frames(30);
        Assert.Equal(Mover.MOVEMODE_RUN, m.movemode);
        // While finger 0 is held over Ahead, the destination is between 15 and 25 m ahead of the
        // player, matching the floor point Ahead hits.
        Assert.InRange(m.destinationPoint.z - s.playerObject.transform.position.z, 15f, 25f);

        // A tap with finger 1 switches to walk only when the setting is on. With it off, the mode
        // stays run.
        Tap(Ahead);
        Frames(1);
        Assert.Equal(runWalkToggle ? Mover.MOVEMODE_WALK : Mover.MOVEMODE_RUN, m.movemode);
        // After finger 0 is lifted the mode reaches none within 30 frames, and the position then
        // stays fixed for 10 more frames.
        EngineDriver.Finger(0, Ahead, false);
        Frames(30);
        Assert.Equal(Mover.MOVEMODE_NONE, m.movemode);
        Vector3 stopped = s.playerObject.transform.position;
        Frames(10);
        Assert.Equal(stopped, s.playerObject.transform.position);
        // Pressing again brings back the mode chosen by the tap, so a walk choice lasts across the
        // lift.
        EngineDriver.Finger(0, Ahead, true);
        Frames(1);
        Assert.Equal(runWalkToggle ? Mover.MOVEMODE_WALK : Mover.MOVEMODE_RUN, m.movemode);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void TapOnAnEnemysFingerTargetAimsAtItUnlessTheJumpButtonTookTheTap()
    {
        GameScene s = Gameplay();
        GameObject prefab = EnemyPrefab();
        // The target sits 1 m above the enemy with the DynamicFingerTarget tag and a 1 m sphere,
        // so a tap on its projected pixel can hit it.
        GameObject target = Child("FingerTarget", prefab.transform, new Vector3(0, 1, 0));
        target.tag = "DynamicFingerTarget";
        target.AddComponent<SphereCollider>().radius = 1;
        target.AddComponent<DynamicFingerTarget>();
        prefab.GetComponent<Enemy>().fingerTargetObject = target;
        Enemy e = SpawnEnemy(prefab, new Vector3(4, 0, 20), new Vector3(4, 0, 40));
        s.Start();
        Vector3 v = s.camera.WorldToViewportPoint(e.fingerTargetObject.transform.position);
        // The viewport point is scaled by the screen size to get the pixel to tap.
        Vector2 onTarget = new Vector2(v.x * Screen.width, v.y * Screen.height);

        // The jump button takes the next tap. That tap sets no target and clears
        // willCancelASingleTap, so the second tap is handled normally.
        s.playerMover.JumpButtonClicked();
        Tap(onTarget);
        Assert.Null(s.playerGunner.targetHittable);
        Assert.False(s.player.willCancelASingleTap);
        Tap(onTarget);
        Assert.Same(e.meHittable, s.playerGunner.targetHittable);
        // Aiming leaves destinationPoint at zero, so the tap on the target does not move the
        // player.
        Assert.Equal(Vector3.zero, s.playerMover.destinationPoint);
        Assert.Empty(EngineDriver.Errors);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void CameraKeepsItsOffsetTurningBehindWithAutoRotate_FrameRateShownByTheSetting(bool on)
    {
        // One flag turns on both auto-rotate and frame-rate display, so each case checks both
        // settings.
        TheGame.instance = new TheGame { cameraAutoRotate = on, showFrameRate = on };
        GameScene s = Gameplay();
        s.player.frameRateText = Widget<Text>("FrameRate", s.playerObject.transform);
        s.Start();
        // The mover is disabled so the player stays at (5,0,5) facing +x (yaw 90) for the whole
        // second.
        s.playerMover.enabled = false;
        s.playerObject.transform.position = new Vector3(5, 0, 5);
        s.playerObject.transform.rotation = Quaternion.Euler(0, 90, 0);
        Seconds(1);

        Vector3 offset = s.camera.transform.position - s.playerObject.transform.position;
        // With auto-rotate on, the camera sits 12 m behind the player's +x facing and 8 m up. With
        // it off, it keeps the fixed offset (0,8,−12).
        Assert.True((offset - (on ? new Vector3(-12, 8, 0) : new Vector3(0, 8, -12))).magnitude < 1e-3f);
        Assert.InRange(Vector3.Angle(on ? Vector3.right : Vector3.forward, s.camera.transform.forward), 29.9f, 30.1f);
        Assert.Equal(on, s.player.frameRateText.gameObject.activeSelf);
        Assert.Equal("50", s.player.frameRateText.text);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void JumpAtALedgeClimbsUpUntilClimbEnded()
    {
        GameScene s = Gameplay();
        // The wall is 2 m high with its front face at z = 1. The climb point is 2.5 m up and 1.2 m
        // ahead of the player, which puts it past that face and above the wall's 2 m top.
        Box("Wall", "WallsLayer", new Vector3(0, 1, 1.5f), new Vector3(2, 2, 1));
        s.playerMover.climbPoint = Child("ClimbPoint", s.playerObject.transform, new Vector3(0, 2.5f, 1.2f));
        s.Start();
        Mover m = s.playerMover;
        Rigidbody body = s.playerObject.GetComponent<Rigidbody>();

        m.JumpButtonClicked();
        // A jump click in front of the ledge starts climbing instead of jumping, and it turns
        // gravity off on the body.
        Assert.True(m.isInClimbingState);
        Assert.True(s.player.anim.GetBool("isClimbing"));
        Assert.False(body.useGravity);
        Frames(10);
        Assert.Equal(0.2f, s.playerObject.transform.position.y, 3);
        Assert.Equal(0.2f, s.playerObject.transform.position.z, 3);

        // Only ClimbEnded leaves the climbing state, and it turns gravity back on.
        m.ClimbEnded();
        Assert.False(m.isInClimbingState);
        Assert.True(body.useGravity);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void WalkAndSneakSpeeds()
    {
        GameScene s = Gameplay();
        s.Start();
        Mover m = s.playerMover;
        m.destinationPoint = new Vector3(0, 0, 50);
        m.movemode = Mover.MOVEMODE_WALK;
        Frames(10);
        Assert.Equal(m.walkSpeed, m.motionSpeed);
        Assert.True(s.player.anim.GetBool("isWalking"));

        // While crouched, even run mode moves at sneakSpeed.
        s.player.CrouchButtonClicked();
        m.movemode = Mover.MOVEMODE_RUN;
        Frames(10);
        Assert.Equal(m.sneakSpeed, m.motionSpeed);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void LandingFromAboveFourAndAHalfMetersCripplesAndFallsHurtAboveSafeHeight()
    {
        GameScene s = Gameplay();
        s.Start();
        Mover m = s.playerMover;

        // A 4 m fall leaves the mover uncrippled and drops hit points to 85. A further 6 m fall
        // cripples, sets Fall and drops them to 50.
        Land(s, 4);
        Assert.False(m.isCrippled);
        Assert.Equal(85f, s.playerHittable.hitPoints, 3);

        Land(s, 6);
        Assert.True(m.isCrippled);
        Assert.True(s.player.anim.GetBool("Fall"));
        Assert.Equal(50f, s.playerHittable.hitPoints, 3);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void LandingOnHorseSeatsRiderHorseRunsAndDismountWaitsBelowFive()
    {
        GameScene s = Gameplay();
        RideableHorse horse = Horse(new Vector3(0, 0, 5));
        s.Start();
        // The riding skill level is set after Start.
        TheGame.instance.horseRidingSkillLevel = 1;
        Mover m = s.playerMover;
        Rigidbody body = s.playerObject.GetComponent<Rigidbody>();

        // Landing ends at y 1.6, just under the saddle height of 1.65, over the horse's x and z.
        // The landing seats the rider and makes the body kinematic.
        Land(s, 3, 1.6f);
        Assert.Same(horse, s.player.ridingHorse);
        Assert.True(body.isKinematic);
        m.destinationPoint = new Vector3(0, 0, 100);
        m.movemode = Mover.MOVEMODE_RUN;
        // After 1.4 s of running the horse goes faster than 6 along +z, its body velocity equals
        // currentSpeed, and the rider stays at the saddle.
        Seconds(1.4f);
        Assert.Equal(horse.manPoint.transform.position, s.playerObject.transform.position);
        Assert.True(horse.currentSpeed > 6);
        Assert.Equal(horse.currentSpeed, horse.myBody.velocity.z, 3);

        // The jump click does not dismount at once: one frame later the rider is still on. Within
        // 0.5 s the dismount is complete and the horse has stopped.
        m.JumpButtonClicked();
        Frames(1);
        Assert.Same(horse, s.player.ridingHorse);
        Seconds(0.5f);
        Assert.Null(s.player.ridingHorse);
        Assert.False(m.willExitHorse);
        Assert.False(body.isKinematic);
        Assert.False(s.player.anim.GetBool("isOnHorse"));
        Assert.Equal(0f, horse.currentSpeed);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void OnlineCharacterJumpButtonStandsUpThenJumps()
    {
        // Here the mover sits on a MultiplayerCharacter instead of the scene's player. While
        // crouched, the first jump click only stands the character up, and the second starts the
        // jump.
        GameObject go = Inactive("OnlinePlayer");
        Animator anim = go.AddComponent<Animator>();
        go.AddComponent<Rigidbody>();
        go.AddComponent<Hittable>();
        Mover mover = go.AddComponent<Mover>();
        MultiplayerCharacter mpc = go.AddComponent<MultiplayerCharacter>();
        mpc.isOnCrouchMode = true;
        go.SetActive(true);
        Frames(1);
        mover.JumpButtonClicked();
        Assert.False(mpc.isOnCrouchMode);
        Assert.False(anim.GetBool("Jump"));
        mover.JumpButtonClicked();
        Assert.True(anim.GetBool("Jump"));
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void SymmetricTriggerAppliesEffectsOnEnterAndReversesThemOnExit()
    {
        GameScene s = Gameplay();
        // The trigger's disable-jump effect hides this button, and its exit brings the button
        // back.
        s.player.jumpButton = Widget<Button>("Jump");
        GameObject door = new GameObject("Door");
        door.SetActive(false);
        // The zone covers x −2 to 2, y 0 to 2 and z 8 to 12. The player is inside at (0,0,10) and
        // outside at the origin.
        GameObject zone = Box("Zone", "Default", new Vector3(0, 1, 10), new Vector3(4, 2, 4));
        zone.GetComponent<BoxCollider>().isTrigger = true;
        zone.AddComponent<SymmetricTrigger>();
        Triggerer t = zone.AddComponent<Triggerer>();
        t.objectToActivate = door;
        t.willDisableRunning = true;
        t.willDisableJump = true;
        t.willDisableGunAtHand = true;
        s.Start();

        s.playerObject.transform.position = new Vector3(0, 0, 10);
        Frames(1);
        Assert.True(door.activeSelf);
        Assert.True(s.player.runDisabled);
        Assert.False(s.player.jumpButton.gameObject.activeSelf);
        Assert.False(s.playerGunner.myGunAH.gameObject.activeSelf);

        // Leaving the zone reverses all four effects: the door deactivates, running comes back,
        // and the jump button and gun reappear.
        s.playerObject.transform.position = Vector3.zero;
        Frames(1);
        Assert.False(door.activeSelf);
        Assert.False(s.player.runDisabled);
        Assert.True(s.player.jumpButton.gameObject.activeSelf);
        Assert.True(s.playerGunner.myGunAH.gameObject.activeSelf);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void TimedPauserMessagePausesUntilTheButtonAndPerformsItsTriggerer()
    {
        Loader();
        GameScene s = Gameplay();
        s.player.pauserPanel = new GameObject("Pauser");
        s.player.pauserText = Widget<Text>("PauserText", s.player.pauserPanel.transform);
        GameObject door = new GameObject("Door");
        door.SetActive(false);
        GameObject tutorial = new GameObject("Tutorial");
        TimedPauserMessage pauser = tutorial.AddComponent<TimedPauserMessage>();
        // The message appears 1 s after start and pauses the game. The Triggerer on the same
        // object activates the door when the message shows.
        pauser.appearTime = 1;
        pauser.willPauseTheScreen = true;
        tutorial.AddComponent<Triggerer>().objectToActivate = door;
        GameObject zone = Box("Zone", "Default", new Vector3(0, 1, 10), new Vector3(4, 2, 4));
        zone.GetComponent<BoxCollider>().isTrigger = true;
        zone.AddComponent<SymmetricTrigger>();
        zone.AddComponent<Triggerer>().willDisableRunning = true;
        s.Start();

        // After 1.1 s time is frozen, the text reads "Message", the door is active, and the
        // tutorial object has been destroyed (false under Unity's null check).
        Seconds(1.1f);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("Message", s.player.pauserText.text);
        Assert.True(door.activeSelf);
        Assert.False(tutorial);
        // While paused, Time.time does not advance and the player does not move toward its
        // destination. The zone it was placed in has not yet disabled running.
        float pausedAt = Time.time;
        s.playerMover.destinationPoint = new Vector3(0, 0, 50);
        s.playerMover.movemode = Mover.MOVEMODE_RUN;
        s.playerObject.transform.position = new Vector3(0, 0, 10);
        Frames(5);
        Assert.Equal(pausedAt, Time.time);
        Assert.Equal(new Vector3(0, 0, 10), s.playerObject.transform.position);
        Assert.False(s.player.runDisabled);

        // Resuming sets the time scale back to 1 and hides the panel. The zone's effect appears on
        // the next frame.
        s.player.PauserButtonClicked();
        Assert.Equal(1f, Time.timeScale);
        Assert.False(s.player.pauserPanel.activeSelf);
        Frames(1);
        Assert.True(s.player.runDisabled);
        Assert.Empty(EngineDriver.Errors);
    }
}
