/*
 * Applies a set of scene changes chosen in its inspector fields. Each change runs only when its
 * flag or reference is set, and player or game effects also need the TPSGameController singleton
 * or its player. Perform runs them in a fixed order: music, physics, objects, damage, allies,
 * player controls, slow motion, scene completion or failure, weapon visibility, weapon mode and
 * sound. ReversePerform inverts some of these for triggers that run again. It does not undo
 * removed objects, kills, damage, ammo refills, slow motion, scene endings, music clips,
 * achievements or the horse exit.
 */
using UnityEngine;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;

public class Triggerer : MonoBehaviour
{
    public GameObject objectToActivate;
    /// <summary>
    /// Perform deactivates this object and ReversePerform activates it again.
    /// </summary>
    public GameObject objectToDeactivate;
    public GameObject objectToRemove;
    public Ally allyToFollowSomething;
    public Ally allyToFollowPlayer;
    public GameObject thingToBeFollowed;
    /// <summary>
    /// When Perform runs, this gunner's extra bullet count is set to its maximum.
    /// </summary>
    public Gunner gunnerToFillExtraBullets;
    public bool willGetToGunMode;
    public bool willGetToKnifeMode;
    public bool willDisableGunAtHand;
    public bool willEnableGunAtHand;
    public bool willDisableKnifeAtHand;
    public bool willEnableKnifeAtHand;
    public bool willDisableRunning;
    public bool willEnableRunning;
    public bool willDisableJump;
    public bool willEnableJump;
    public bool willStartEnemyBarnahing;
    public bool willEndEnemyBarnahing;
    public bool willDisableReloadButton;
    public bool willEnableReloadButton;
    public bool willDisableCrouchButton;
    public bool willEnableCrouchButton;
    public bool willDisableSlowButton;
    public bool willEnableSlowButton;
    public bool willDisableDipcikButton;
    public bool willEnableDipcikButton;
    public bool willDisableMapButton;
    public bool willEnableMapButton;
    /// <summary>
    /// Slow motion runs only when this is above 0.01 seconds, so zero turns it off.
    /// </summary>
    public float willSlowMoForSeconds;
    /// <summary>
    /// Time scale passed to GetToSlowMoForSomeTime for that many seconds.
    /// </summary>
    public float targetTimeScaleForSlowmo = 1f;
    public bool willCompleteTheScene;
    /// <summary>
    /// This controls only the notification; the scene still completes whenever willCompleteTheScene
    /// is set.
    /// </summary>
    public bool willSayMissionCompleted = true;
    public float completeSceneDelay = 2f;
    public AudioSource audioSourceToPlay;
    public Hittable hittableToKill;
    public bool willFailTheMission;
    /// <summary>
    /// Takes damage equal to a share of its starting hit points, set by damageRatioGivenToHittable.
    /// </summary>
    public Hittable hittableToGiveDamage;
    /// <summary>
    /// Share of the hittable's startingHitPoints dealt as damage: 0.25 of 200 hit points deals 50.
    /// </summary>
    public float damageRatioGivenToHittable;
    public AudioClip clipToMakeCalmClip; // inCase of success, music will be changed with this, for finalConts i think
    public bool willMakeCalmClipContinuous;
    public bool willRemoveActionMusicClips;
    public Rigidbody rbToMakeDynamic;
    /// <summary>
    /// Has an effect only with achievementID set and an authenticated local user.
    /// </summary>
    public bool willUnlockAnAchievement;
    public string achievementID;
    /// <summary>
    /// Handled first in Perform, before any other action.
    /// </summary>
    public bool willForceExitHorse;

    /// <summary>
    /// Reads the same fields as Perform and inverts the reversible ones, so the inspector setup
    /// must stay the same between the two calls for the undo to match.
    /// </summary>
    public void ReversePerform()
    { // for reusable conts, dont forget that we get here after this one is done with it
        // Turns off the continuous calm-music flag that Perform turned on.
        if (willMakeCalmClipContinuous && TPSGameController.instance)
        {
            TPSGameController.instance.calmClipStartsWhenNoMusic = false;
        }

        // Returns the body to kinematic with no gravity, whatever state it had before Perform.
        if (rbToMakeDynamic)
        {
            rbToMakeDynamic.isKinematic = true;
            rbToMakeDynamic.useGravity = false;
        }
        // The activate and deactivate targets swap states; objectToRemove is not restored because
        // Perform destroyed it.
        if (objectToActivate)
        {
            objectToActivate.SetActive(false);
        }
        if (objectToDeactivate)
        {
            objectToDeactivate.SetActive(true);
        }
        // Uses the same condition as Perform, so the ally is released only where Perform could
        // have assigned a target.
        if (allyToFollowSomething && thingToBeFollowed)
        {
            allyToFollowSomething.followedObject = null;
        }
        // Unlike Perform, this clears the follow target even when there is no player.
        if (allyToFollowPlayer)
        {
            allyToFollowPlayer.followedObject = null;
        } if (willDisableGunAtHand && TPSGameController.thePlayer)
        { //debacle for globalConts
            // Undoing a gun hide shows the weapon only outside knife mode, while the gun, reload
            // and auto-fire buttons always come back.
            if (TPSGameController.thePlayer.meGunner && TPSGameController.thePlayer.meGunner.myGunAH && !TPSGameController.thePlayer.isOnKnifeMode)
            {
                TPSGameController.thePlayer.meGunner.myGunAH.gameObject.SetActive(true);
            }
            if (TPSGameController.thePlayer.gunButton)
            {
                TPSGameController.thePlayer.gunButton.gameObject.SetActive(true);
            }
            if (TPSGameController.thePlayer.reloadButton)
            {
                TPSGameController.thePlayer.reloadButton.gameObject.SetActive(true);
            }
            if (TPSGameController.thePlayer.autoFireButton)
            {
                TPSGameController.thePlayer.autoFireButton.gameObject.SetActive(true);
            }
        }
        if (willEnableGunAtHand && TPSGameController.thePlayer)
        {
            // Undoing a gun show hides the weapon and its three buttons again.
            if (TPSGameController.thePlayer.meGunner && TPSGameController.thePlayer.meGunner.myGunAH)
            {
                TPSGameController.thePlayer.meGunner.myGunAH.gameObject.SetActive(false);
            }
            if (TPSGameController.thePlayer.gunButton)
            {
                TPSGameController.thePlayer.gunButton.gameObject.SetActive(false);
            }
            if (TPSGameController.thePlayer.reloadButton)
            {
                TPSGameController.thePlayer.reloadButton.gameObject.SetActive(false);
            }
            if (TPSGameController.thePlayer.autoFireButton)
            {
                TPSGameController.thePlayer.autoFireButton.gameObject.SetActive(false);
            }
        } if (willDisableKnifeAtHand && TPSGameController.thePlayer)
        { //debacle for globalConts
            // The knife reversal mirrors the gun case but has no knife-mode check.
            if (TPSGameController.thePlayer.myKnife)
            {
                TPSGameController.thePlayer.myKnife.SetActive(true);
            }
            if (TPSGameController.thePlayer.knifeButton)
            {
                TPSGameController.thePlayer.knifeButton.gameObject.SetActive(true);
            }
            if (TPSGameController.thePlayer.knivesImage)
            {
                TPSGameController.thePlayer.knivesImage.gameObject.SetActive(true);
            }
        }
        if (willEnableKnifeAtHand && TPSGameController.thePlayer)
        {
            if (TPSGameController.thePlayer.myKnife)
            {
                TPSGameController.thePlayer.myKnife.SetActive(false);
            }
            if (TPSGameController.thePlayer.knifeButton)
            {
                TPSGameController.thePlayer.knifeButton.gameObject.SetActive(false);
            }
            if (TPSGameController.thePlayer.knivesImage)
            {
                TPSGameController.thePlayer.knivesImage.gameObject.SetActive(false);
            }
        }
        // Run, jump and each button toggle below call the opposite of what Perform calls for the
        // same flag.
        if (willDisableRunning && TPSGameController.thePlayer)
        {
            TPSGameController.thePlayer.runDisabled = false;
        }
        if (willEnableRunning && TPSGameController.thePlayer)
        {
            TPSGameController.thePlayer.runDisabled = true;
        }
        if (willDisableJump && TPSGameController.thePlayer)
        {
            TPSGameController.thePlayer.EnableJumpButton();
        }
        if (willEnableJump && TPSGameController.thePlayer)
        {
            TPSGameController.thePlayer.DisableJumpButton();
        }if (willEnableCrouchButton && TPSGameController.thePlayer)
        {
            TPSGameController.thePlayer.DisableCrouchButton();
        }
        if (willDisableCrouchButton && TPSGameController.thePlayer)
        {
            TPSGameController.thePlayer.EnableCrouchButton();
        }if (willEnableDipcikButton && TPSGameController.thePlayer)
        {
            TPSGameController.thePlayer.DisableDipcikButton();
        }
        if (willDisableDipcikButton && TPSGameController.thePlayer)
        {
            TPSGameController.thePlayer.EnableDipcikButton();
        }if (willEnableMapButton && TPSGameController.thePlayer)
        {
            TPSGameController.thePlayer.DisableMapButton();
        }
        if (willDisableMapButton && TPSGameController.thePlayer)
        {
            TPSGameController.thePlayer.EnableMapButton();
        }if (willEnableSlowButton && TPSGameController.thePlayer)
        {
            TPSGameController.thePlayer.DisableSlowButton();
        }
        if (willDisableSlowButton && TPSGameController.thePlayer)
        {
            TPSGameController.thePlayer.EnableSlowButton();
        }
        if (willEnableReloadButton && TPSGameController.thePlayer)
        {
            TPSGameController.thePlayer.DisableReloadButton();
        }
        if (willDisableReloadButton && TPSGameController.thePlayer)
        {
            TPSGameController.thePlayer.EnableReloadButton();
        } if (willStartEnemyBarnahing && TPSGameController.thePlayer)
        {
            // isShowingClosestEnemyWithBarnah gets the opposite of the value Perform gives it.
            TPSGameController.thePlayer.isShowingClosestEnemyWithBarnah = false;
        }
        if (willEndEnemyBarnahing && TPSGameController.thePlayer)
        {
            TPSGameController.thePlayer.isShowingClosestEnemyWithBarnah = true;
        }
    }

    /// <summary>
    /// Applies every configured action in the order written. Where two opposing flags are both set,
    /// the later block decides the result, and that order is not the same for every pair.
    /// </summary>
    public void Perform()
    {
        if(willForceExitHorse && TPSGameController.thePlayer)
        {
            TPSGameController.thePlayer.ExitHorse();
        }
        

        if (willUnlockAnAchievement)
        {
            // When the user is not authenticated, unlocking is skipped with no retry; the result
            // comes back through the callback and is only logged.
            if (Social.localUser.authenticated)
            {
                PlayGamesPlatform.Instance.UnlockAchievement(achievementID, success =>
                {

                    if (success)
                    {
                        Debug.Log("Achevement unlocked.");
                    }
                    else
                    {
                        Debug.Log("Failed to unlock achievement");

                    }
                });
            }
        }
        if (willMakeCalmClipContinuous && TPSGameController.instance)
        {
            TPSGameController.instance.calmClipStartsWhenNoMusic = true;
        }

        // Replaces the clip list with an empty array, so no action tracks remain, and
        // ReversePerform does not restore them.
        if (willRemoveActionMusicClips && TPSGameController.instance)
        {
            TPSGameController.instance.actionMusicClips = new AudioClip[0];
        }

        // Swapping the calm clip is also permanent, because ReversePerform leaves it as is.
        if (clipToMakeCalmClip && TPSGameController.instance)
        {
            TPSGameController.instance.calmMusicClip = clipToMakeCalmClip;
        }
        if (rbToMakeDynamic)
        {
            rbToMakeDynamic.isKinematic = false;
            rbToMakeDynamic.useGravity = true;
        }
        // Destroy takes effect at the end of the frame, so the object still exists during the rest
        // of this call.
        if (objectToRemove)
        {
            Destroy(objectToRemove);
        }
        if (objectToActivate)
        {
            objectToActivate.SetActive(true);
        }
        if (objectToDeactivate)
        {
            objectToDeactivate.SetActive(false);
        }
        if (hittableToKill)
        {
            // Die is called directly, whatever hit points the hittable has left.
            hittableToKill.Die();
        }
        if (hittableToGiveDamage)
        {
            // Damage scales with the target's starting hit points, not its current ones.
            hittableToGiveDamage.ReceiveDamage(hittableToGiveDamage.startingHitPoints * damageRatioGivenToHittable);
        }
        if (allyToFollowSomething && thingToBeFollowed)
        {
            // Needs both the ally and the target; an ally set without a target keeps whatever it
            // was following.
            allyToFollowSomething.followedObject = thingToBeFollowed;
        }
        if (allyToFollowPlayer && TPSGameController.thePlayer)
        {
            // The ally follows the player's GameObject as it is when Perform runs.
            allyToFollowPlayer.followedObject = TPSGameController.thePlayer.gameObject;
        }
        if (gunnerToFillExtraBullets)
        {
            // Sets the reserve to extraBulletCountMax instead of adding to it.
            gunnerToFillExtraBullets.extraBulletCount = gunnerToFillExtraBullets.extraBulletCountMax;
        }

        // If both run flags are set, enabling wins because it runs second; the same holds for the
        // two jump flags.
        if (willDisableRunning && TPSGameController.thePlayer)
        {
            TPSGameController.thePlayer.runDisabled = true;
        }
        if (willEnableRunning && TPSGameController.thePlayer)
        {
            TPSGameController.thePlayer.runDisabled = false;
        }
        if (willDisableJump && TPSGameController.thePlayer)
        {
            TPSGameController.thePlayer.DisableJumpButton();
        }
        if (willEnableJump && TPSGameController.thePlayer)
        {
            TPSGameController.thePlayer.EnableJumpButton();
        }
        // Here the order is reversed: with both crouch flags set, disabling wins, and the same
        // holds for the Dipcik, map, slow and reload buttons.
        if (willEnableCrouchButton && TPSGameController.thePlayer)
        {
            TPSGameController.thePlayer.EnableCrouchButton();
        }
        if (willDisableCrouchButton && TPSGameController.thePlayer)
        {
            TPSGameController.thePlayer.DisableCrouchButton();
        }
        if (willEnableDipcikButton && TPSGameController.thePlayer)
        {
            TPSGameController.thePlayer.EnableDipcikButton();
        }
        if (willDisableDipcikButton && TPSGameController.thePlayer)
        {
            TPSGameController.thePlayer.DisableDipcikButton();
        }
        if (willEnableMapButton && TPSGameController.thePlayer)
        {
            TPSGameController.thePlayer.EnableMapButton();
        }
        if (willDisableMapButton && TPSGameController.thePlayer)
        {
            TPSGameController.thePlayer.DisableMapButton();
        }
        if (willEnableSlowButton && TPSGameController.thePlayer)
        {
            TPSGameController.thePlayer.EnableSlowButton();
        }
        if (willDisableSlowButton && TPSGameController.thePlayer)
        {
            TPSGameController.thePlayer.DisableSlowButton();
        }
        if (willEnableReloadButton && TPSGameController.thePlayer)
        {
            TPSGameController.thePlayer.EnableReloadButton();
        }
        if (willDisableReloadButton && TPSGameController.thePlayer)
        {
            TPSGameController.thePlayer.DisableReloadButton();
        }
        // With both flags set, willEndEnemyBarnahing wins and the flag ends as false.
        if (willStartEnemyBarnahing && TPSGameController.thePlayer)
        {
            TPSGameController.thePlayer.isShowingClosestEnemyWithBarnah = true;
        }
        if (willEndEnemyBarnahing && TPSGameController.thePlayer)
        {
            TPSGameController.thePlayer.isShowingClosestEnemyWithBarnah = false;
        }
        if (willSlowMoForSeconds > 0.01f && TPSGameController.instance)
        {
            TPSGameController.instance.GetToSlowMoForSomeTime(targetTimeScaleForSlowmo, willSlowMoForSeconds);
        }
        if (willCompleteTheScene)
        {
            // If willFailTheMission is also set, the completion notice can still show, because the
            // failure is applied only later in this call.
            if (TPSGameController.thePlayer && !TPSGameController.thePlayer.isMissionFailed && willSayMissionCompleted)
            {
                TPSGameController.thePlayer.ShowNotification(null, "mission_completed");
            }
            if (TPSGameController.instance)
            {
                // Completion is scheduled after completeSceneDelay seconds, even when there is no
                // player.
                TPSGameController.instance.CompleteTheSceneIn(completeSceneDelay);
            }
        }
        if (willFailTheMission && TPSGameController.thePlayer)
        {
            // The failed flag is set before PlayerDied, so anything that reads isMissionFailed
            // during that call already sees the failure.
            TPSGameController.thePlayer.isMissionFailed = true;
            TPSGameController.thePlayer.PlayerDied();
        }
        // Unlike the other branches, a missing player or weapon reference is logged here instead
        // of skipped without notice.
        if (willDisableGunAtHand)
        {
            Debug.Log("Triggerer disables Gun AH");
            if (TPSGameController.thePlayer)
            { 
                if (TPSGameController.thePlayer.meGunner && TPSGameController.thePlayer.meGunner.myGunAH)
                {
                    TPSGameController.thePlayer.meGunner.myGunAH.gameObject.SetActive(false);
                }
                else
                {
                    Debug.Log("meGunner myGunAh no found");
                }
                if (TPSGameController.thePlayer.gunButton)
                {
                    TPSGameController.thePlayer.gunButton.gameObject.SetActive(false);
                }
                else
                {
                    Debug.Log("gunButton no found");
                }
                if (TPSGameController.thePlayer.reloadButton)
                {
                    TPSGameController.thePlayer.reloadButton.gameObject.SetActive(false);
                }
                else
                {
                    Debug.Log("rldbutton no found");
                }
                if (TPSGameController.thePlayer.autoFireButton)
                {
                    TPSGameController.thePlayer.autoFireButton.gameObject.SetActive(false);
                }
                else
                {
                    Debug.Log("firebutton no found");
                }
            }
            else
            {
                Debug.Log("Player no found");
            }
        }
        // Gun enabling runs after disabling, so with both flags set the gun ends up shown; the
        // knife flags below behave the same way.
        if (willEnableGunAtHand && TPSGameController.thePlayer)
        {
            // The weapon model is shown only outside knife mode, but its buttons are shown either
            // way.
            if (TPSGameController.thePlayer.meGunner && TPSGameController.thePlayer.meGunner.myGunAH && !TPSGameController.thePlayer.isOnKnifeMode)
            {
                TPSGameController.thePlayer.meGunner.myGunAH.gameObject.SetActive(true);
            }
            if (TPSGameController.thePlayer.gunButton)
            {
                TPSGameController.thePlayer.gunButton.gameObject.SetActive(true);
            }
            if (TPSGameController.thePlayer.reloadButton)
            {
                TPSGameController.thePlayer.reloadButton.gameObject.SetActive(true);
            }
            if (TPSGameController.thePlayer.autoFireButton)
            {
                TPSGameController.thePlayer.autoFireButton.gameObject.SetActive(true);
            }
        } if (willDisableKnifeAtHand && TPSGameController.thePlayer)
        {
            // Hiding the knife needs no mode check; each of the three knife parts is hidden if it
            // is present.
            if (TPSGameController.thePlayer.myKnife)
            {
                TPSGameController.thePlayer.myKnife.SetActive(false);
            }
            if (TPSGameController.thePlayer.knifeButton)
            {
                TPSGameController.thePlayer.knifeButton.gameObject.SetActive(false);
            }
            if (TPSGameController.thePlayer.knivesImage)
            {
                TPSGameController.thePlayer.knivesImage.gameObject.SetActive(false);
            }
        }
        if (willEnableKnifeAtHand && TPSGameController.thePlayer)
        {
            if (TPSGameController.thePlayer.myKnife)
            {
                TPSGameController.thePlayer.myKnife.SetActive(true);
            }
            if (TPSGameController.thePlayer.knifeButton)
            {
                TPSGameController.thePlayer.knifeButton.gameObject.SetActive(true);
            }
            if (TPSGameController.thePlayer.knivesImage)
            {
                TPSGameController.thePlayer.knivesImage.gameObject.SetActive(true);
            }
        } if (willGetToGunMode && TPSGameController.thePlayer)
        {
            // Calls the player's GunSelectButtonClicked, then clears willCancelASingleTap.
            TPSGameController.thePlayer.GunSelectButtonClicked();
            TPSGameController.thePlayer.willCancelASingleTap = false; //for icons not for tutorials
        }
        if (willGetToKnifeMode && TPSGameController.thePlayer)
        {
            // Knife selection runs after gun selection, so if both mode flags are set, knife mode
            // is chosen last.
            TPSGameController.thePlayer.KnifeSelectButtonClicked();
            TPSGameController.thePlayer.willCancelASingleTap = false; //for icons not for tutorials
        }
        // The sound plays last, after every other action.
        if (audioSourceToPlay)
        {
            audioSourceToPlay.Play();
        }
    }
}
