/*
 * Handles shooting and reloading for a character that carries a Firearm, for both the player and
 * non-player characters. ZUpdate only sets Animator flags, based on the target, the clip, the
 * reserve ammo and the fire cooldown. BulletFired applies a shot and OneReloadEnded applies one
 * reload step. These methods share bulletsInClip, extraBulletCount, lastFireTime and
 * targetHittable. Once BulletFired gets past its early checks it always clears targetHittable, so
 * a new target must be assigned before the next shot. Player shots additionally need a clear line
 * of sight, update the on-screen counters and raise a sound alarm through TPSGameController.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
#pragma warning disable 0108

public class Gunner : MonoBehaviour {

    private Animator anim;

    /// <summary>
    /// BulletFired does nothing unless both this and an Animator are present. Its barrel tip, when
    /// set, is where bullets start.
    /// </summary>
    public Firearm myGunAH;
    public GameObject gunBlow;
    public Hittable targetHittable;

    private Mover meMover;
    
    public AudioClip fireSound;
    public AudioClip reloadSound;
    public AudioClip dryFireSound;
    public AudioClip emptyClipSound;


    public float gunDamage = 10f;
    public float gunRange = 10f;
    /// <summary>
    /// Private, so it is not set per character, and it is passed unchanged to
    /// TPSGameController.FireBullet.
    /// </summary>
    float gunDamageReductionRateMax = 0.75f;

    public float gunSoundRange = 80f;


    /// <summary>
    /// This is a cooldown in seconds rather than a rate. With 1.5, a new shot is allowed only once
    /// Time.time reaches lastFireTime + 1.5.
    /// </summary>
    public float fireRate = 1.5f;
    /// <summary>
    /// Set only when a real bullet leaves the gun, so dry fires never start the cooldown.
    /// </summary>
    private float lastFireTime = 0;

    
    /// <summary>
    /// clipSize is the capacity, bulletsInClip the current load, and bulletAddInAReload how many
    /// rounds one reload step moves from extraBulletCount.
    /// </summary>
    public int clipSize = 6;
    public int bulletsInClip = 6;
    public int bulletAddInAReload = 1;


    private Hittable meHittable;
    private Ally meAlly;
    private Enemy meEnemy;

    /// <summary>
    /// Inaccuracy that grows with distance. For example, 0.02 at 10 m against a target with
    /// dodgeMultiplier 1 gives a random offset of up to ±0.2 on each axis.
    /// </summary>
    public float missPerMeter = 0f;

    public float runningMissMultiplier = 3f;

    public GameObject extraBulletIndicator;
    public int extraBulletCount = 12;
    public int extraBulletCountMax = 12;

    public GameObject clipBulletIndicator;
    

    /// <summary>
    /// Forced to true in Start when a ThirPersonCharacter is present, so it can be set in the
    /// inspector but cannot be turned off that way for such a character.
    /// </summary>
    public bool amIThePlayer = false;

    private ThirPersonCharacter meTPC;

    // Use this for initialization
    void Start() {
        anim = GetComponent<Animator>();
        meHittable = GetComponent<Hittable>();
        ExtraBulletCountUpdated();
        ClipBulletCountUpdated();
        // Falls back to an Animator on a child object when the root has none.
        if (!anim) {
            anim = GetComponentInChildren<Animator>();
        }

        meTPC = GetComponent<ThirPersonCharacter>();
        if (meTPC) {
            amIThePlayer = true;
        }

        meAlly = GetComponent<Ally>();
        meEnemy = GetComponent<Enemy>();

        meMover = GetComponent<Mover>();
    }//End of Start

    public void ZUpdate() {

        if (!meHittable) {
            return;
        }
        if (meHittable.isDead) {
            return;
        }

        // With an empty clip, this requests a reload if reserve ammo exists and stops shooting.
        // Once the cooldown has passed, it requests shooting, but a player who is isDipciking does
        // not shoot. Otherwise it stops shooting. Only non-players clear the reload flag here; for
        // the player that happens in BulletFired and OneReloadEnded.
        if (targetHittable) {
            if (anim) {
                if (bulletsInClip < 1) {
                    if (extraBulletCount > 0) {
                        anim.SetBool("isReloading", true);
                    }
                    anim.SetBool("isShooting", false);
                } else if (Time.time >= (lastFireTime + fireRate)) {
                    if (!amIThePlayer || !anim.GetBool("isDipciking")) {
                        anim.SetBool("isShooting", true);
                    }
                    if (!amIThePlayer) {
                        anim.SetBool("isReloading", false);
                    }
                } else {
                    anim.SetBool("isShooting", false);
                }
            }
        } else {
            if (anim) {
                anim.SetBool("isShooting", false);
            }
        }
    }//End of ZUpdate

    public void BulletFired() {
        if (!meHittable) {
            return;
        }
        if (meHittable.isDead) {
            return;
        }
        // Returning here during the cooldown also leaves targetHittable untouched.
        if (Time.time < (lastFireTime + fireRate)) {
            return;
        }

        if (meMover) {
            meMover.StopTurningToTargetHittable();
        }

        // An empty clip still goes through aiming and turning, but no bullet is fired.
        bool theFireIsDry = false;

        if (myGunAH && anim) {
            if (bulletsInClip < 1) {
                theFireIsDry = true;
            }
            if (targetHittable && !targetHittable.isDead) {
                bool didItShoot = false;
                Vector3 gunTargetPosition = targetHittable.transform.position;
                // Aims at the target's hit center when it has one, otherwise at its root position.
                if (targetHittable.hitCenter) {
                    gunTargetPosition = targetHittable.hitCenter.transform.position;
                }
                if (amIThePlayer) {
                    RaycastHit RC;
                    // The player's ray goes from the eye center toward the aim point, 1.4 times
                    // gunRange long (14 units for a range of 10), and hits floor, wall and bullet
                    // target layers. The shot counts only if the first thing hit is on the bullet
                    // target layer, so a wall or the floor in between blocks it.
                    if (meTPC.eyeCenter && Physics.Raycast(meTPC.eyeCenter.transform.position, gunTargetPosition - meTPC.eyeCenter.transform.position, out RC, gunRange * 1.4f, (LayerMask.GetMask("FloorLayer")| LayerMask.GetMask("WallsLayer")| LayerMask.GetMask("BulletTargetLayer")))) {
                        if (RC.collider.gameObject.layer == LayerMask.NameToLayer("BulletTargetLayer")) {
                            didItShoot = true;
                            meTPC.nextAutoFireTime = Time.time + 0.9f;
                            anim.SetBool("isReloading", false);
                        }
                    } else { }
                    anim.SetBool("isJumping", false);
                    // With no line of sight, the no-sight image is shown and no shot happens.
                    if (!didItShoot && meTPC.noSightImage) {
                        meTPC.noSightImage.enabled = true;
                    }
                } else {
                    // Non-players skip the line-of-sight check.
                    didItShoot = true;
                }

                if (didItShoot) {
                    if (!theFireIsDry) {
                        bulletsInClip--;
                    }
                    if (amIThePlayer) {
                        ClipBulletCountUpdated();
                        if (meMover) {
                            Vector3 directionToLook = targetHittable.transform.position - this.transform.position;
                            directionToLook.y = 0;

                            // The direction is flattened to the ground plane. An enemy marked to
                            // the left turns the character's left side toward it, an enemy to the
                            // right turns its right side toward it, and otherwise the character
                            // faces the target.
                            if (meMover.enemyToTheLeft) {
                                transform.right = -directionToLook;
                            } else if (meMover.enemyToTheRight) {
                                transform.right = directionToLook;
                            } else {
                                transform.forward = directionToLook;
                            }

                        }
                    } else {
                        Vector3 directionToLook = targetHittable.transform.position - this.transform.position;
                        directionToLook.y = 0;

                        this.transform.forward = directionToLook;
                    }

                    Vector3 gunStartPosition;
                    if (myGunAH.barrelTip) {
                        gunStartPosition = myGunAH.barrelTip.transform.position;
                    } else {
                        gunStartPosition = myGunAH.transform.position;
                    }
                    // Shifts the aim point by a random offset up to missPerMeter × distance × the
                    // target's dodgeMultiplier on each axis.
                    if (missPerMeter > 0) {
                        float distanceToTarget = (gunTargetPosition - gunStartPosition).magnitude;
                        float maximumMissOffset = missPerMeter * distanceToTarget * targetHittable.dodgeMultiplier;
                        gunTargetPosition += new Vector3(Random.Range(-maximumMissOffset, maximumMissOffset), Random.Range(-maximumMissOffset, maximumMissOffset), Random.Range(-maximumMissOffset, maximumMissOffset));
                    }
                    if (TPSGameController.instance) {
                        if (theFireIsDry) {
                        } else {
                            // Only a shot with ammo creates a bullet and starts the cooldown.
                            TPSGameController.FireBullet(amIThePlayer, meAlly, meEnemy, gunStartPosition, gunTargetPosition, gunDamage, gunRange, gunDamageReductionRateMax, gunBlow, gunSoundRange);
                            lastFireTime = Time.time;

                            if (amIThePlayer) {
                                // The player alerts others within gunSoundRange, while non-player
                                // shots only add to the controller's shot counter for the current
                                // second.
                                TPSGameController.instance.RaiseSoundAlarm(gunStartPosition, gunSoundRange, TPSGameController.SOUNDALARM_TYPE_GUNFIRE);
                                // Plays when this shot used the last round in the clip.
                                if (bulletsInClip < 1) {
                                    if (emptyClipSound) {
                                        AudioSource.PlayClipAtPoint(emptyClipSound, gunStartPosition);
                                    }
                                }
                            } else {
                                TPSGameController.instance.shotsFiredInThisSecond++;
                            }
                        }
                        if (amIThePlayer && anim) {
                            anim.SetBool("isJumping", false);
                        }
                    } else {
                        Debug.Log("TPSGameController instance is missing");
                    }

                    // The side flags apply to one shot only, so they are cleared on both this
                    // component and the Animator.
                    if (meMover) {
                        meMover.enemyToTheLeft = false;
                        meMover.enemyToTheRight = false;
                        anim.SetBool("enemyToTheRight", false);
                        anim.SetBool("enemyToTheLeft", false);
                    }

                    //Sound Or Dry
                    if (theFireIsDry) {
                        if (dryFireSound) {
                            if (myGunAH) {
                                AudioSource.PlayClipAtPoint(dryFireSound, myGunAH.transform.position);
                            } else {
                                AudioSource.PlayClipAtPoint(dryFireSound, this.transform.position);
                            }
                        }
                        // A dry fire starts a reload if reserve ammo exists.
                        if (extraBulletCount > 0) {
                            anim.SetBool("isReloading", true);
                        }
                    } else {
                        if (fireSound) {
                            AudioSource.PlayClipAtPoint(fireSound, gunStartPosition);
                        }
                    }

                }
            }
        }

        // Cleared after every call that passed the early checks, even when no shot was made.
        targetHittable = null;
    }//End of BulletFired Method

    public void OneShotEnded() {
    }//End of OneShotEnded

    public void OneReloadEnded() {

        // Without an Animator no reload happens at all.
        if (!anim) {
            return;
        }



        // Moves one round from reserve to clip, then up to bulletAddInAReload - 1 more while there
        // is room and ammo. For example, clip 6 holding 2, reserve 10 and 3 per reload gives 5 in
        // the clip and 7 in reserve.
        if (bulletsInClip < clipSize && extraBulletCount > 0) {
            bulletsInClip++;

            if (reloadSound) {
                if (myGunAH) {
                    AudioSource.PlayClipAtPoint(reloadSound, myGunAH.transform.position);
                } else {
                    AudioSource.PlayClipAtPoint(reloadSound, this.transform.position);
                }
            }

            if (bulletsInClip > clipSize) {
                bulletsInClip = clipSize;
            }

            extraBulletCount--;



            //To add bullets as many as defined bullets when reloading
            if (bulletAddInAReload > 1) {
                for (int i = 2; i <= bulletAddInAReload; i++) {
                    if (extraBulletCount > 0) {
                        if (bulletsInClip < clipSize) {
                            bulletsInClip++;
                            extraBulletCount--;
                        }
                    }
                }
            }



            if (amIThePlayer) {

                // When time scale is below 0.9, the player's clip is filled completely in one
                // step. For example, capacity 6 holding 3 with 2 in reserve gives 5 in the clip
                // and 0 in reserve.
                if (Time.timeScale < 0.9f) {
                    int needAmount = clipSize - bulletsInClip;
                    if (needAmount > 0) {

                        int reloadAmount = needAmount;
                        if (extraBulletCount < reloadAmount) {
                            reloadAmount = extraBulletCount;
                        }
                        bulletsInClip += reloadAmount;
                        extraBulletCount -= reloadAmount;
                    }
                }

                if (extraBulletIndicator) {
                    Text theText = extraBulletIndicator.GetComponent<Text>();
                    if (theText) {
                        theText.text = "" + extraBulletCount;
                    }
                }

                if (clipBulletIndicator) {
                    Text theText = clipBulletIndicator.GetComponent<Text>();
                    if (theText) {
                        theText.text = "" + bulletsInClip;
                    }
                }

                // Only the player's counters are refreshed here, and the turn side is set again
                // when a target exists.
                if (targetHittable && meTPC) {
                    meTPC.SetTheTurnSide();
                }
            }
        }

        // Reloading stops once the clip is full or the reserve is empty. A player with a target
        // stops after every single step, so shooting can resume.
        if (bulletsInClip >= clipSize || extraBulletCount < 1) {
            anim.SetBool("isReloading", false);
        }
        if (amIThePlayer && targetHittable) {
            anim.SetBool("isReloading", false);
        }
    }//End of OneReloadEnded

    /// <summary>
    /// Writes the reserve count into the indicator's Text, if it has one. It is called from Start,
    /// and other components may call it after changing extraBulletCount.
    /// </summary>
    public void ExtraBulletCountUpdated() {
        if (extraBulletIndicator) {
            Text theText = extraBulletIndicator.GetComponent<Text>();
            if (theText) {
                theText.text = "" + extraBulletCount;
            }
        }
    }

    /// <summary>
    /// Writes the clip count into the indicator's Text. BulletFired calls it only for the player,
    /// so non-player indicators are not refreshed after shots.
    /// </summary>
    public void ClipBulletCountUpdated() {
        if (clipBulletIndicator) {
            Text theText = clipBulletIndicator.GetComponent<Text>();
            if (theText) {
                theText.text = "" + bulletsInClip;
            }
        }
    }

}//End of Gunner
