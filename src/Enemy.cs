/*
 * Drives an enemy on the game controller's 0.1-second ticks. It adds itself to
 * TPSGameController.instance.enemies at Start and removes itself at OnDestroy. In SecondlyUpdate
 * it chooses a target, then either stands and hands it to its Gunner or chases it with its
 * NavMeshAgent. Once it has seen the living player, it keeps pursuing even out of sight, because
 * iHaveSeenThePlayerOnce is never reset here.
 */
using UnityEngine;
using UnityEngine.AI;

public class Enemy : MonoBehaviour
{
    public bool died = false;
    public bool neverDeactivate = false;
    public bool navmeshAgentStaysActive = false;
    public bool iHaveSeenThePlayerOnce = false;

    public float visualRange = 30.0f;
    public float fieldOfViewAngle = 60.0f;

    public GameObject eyeCenter;
    public GameObject fingerTargetObject;

    public Hittable targetInMind;

    public Hittable meHittable;
    public Gunner meGunner;
    public NavMeshAgent myAgent;
    public Animator anim;

    void Awake()
    {
        meHittable = GetComponent<Hittable>();
        meGunner = GetComponent<Gunner>();
        myAgent = GetComponent<NavMeshAgent>();
        anim = GetComponent<Animator>();
        if (!anim)
        {
            anim = GetComponentInChildren<Animator>();
        }
    }

    void Start()
    {
        if (TPSGameController.instance)
        {
            TPSGameController.instance.enemies.Add(this);
        }
    }

    void OnDestroy()
    {
        if (TPSGameController.instance)
        {
            TPSGameController.instance.enemies.Remove(this);
        }
    }

    // run every 0.1 seconds by TPSGameController.UpdateEnemies
    public void SecondlyUpdate()
    {
        if (died)
        {
            return;
        }

        Hittable playerHittable = null;
        if (TPSGameController.thePlayer)
        {
            playerHittable = TPSGameController.thePlayer.GetComponent<Hittable>();
        }
        bool playerSeen = false;
        // The player is checked even when a target in mind exists, so a sighting still sets the
        // flag for later.
        if (playerHittable && !playerHittable.isDead)
        {
            playerSeen = DoISeeThatHittable(playerHittable);
            if (playerSeen)
            {
                iHaveSeenThePlayerOnce = true;
            }
        }

        // the target in mind comes first while it lives
        Hittable target = null;
        bool targetSeen = false;
        if (targetInMind && !targetInMind.isDead)
        {
            target = targetInMind;
            targetSeen = DoISeeThatHittable(targetInMind);
        }
        else if (playerHittable && !playerHittable.isDead && iHaveSeenThePlayerOnce)
        {
            target = playerHittable;
            targetSeen = playerSeen;
        }

        if (target)
        {
            Vector3 dist = target.transform.position - transform.position;
            // It stands and shoots only when the target is both seen and within gunRange; without
            // a Gunner it always chases.
            if (targetSeen && meGunner && dist.magnitude <= meGunner.gunRange)
            {
                // stand and shoot
                meGunner.targetHittable = target;
                if (myAgent && myAgent.isActiveAndEnabled)
                {
                    // Setting the destination to its own position halts the agent while it shoots.
                    myAgent.SetDestination(transform.position);
                }
            }
            else
            {
                // chase
                if (meGunner)
                {
                    meGunner.targetHittable = null;
                }
                if (myAgent && myAgent.isActiveAndEnabled)
                {
                    myAgent.SetDestination(target.transform.position);
                }
                // Zeroing the height keeps the facing turn to a yaw.
                dist.y = 0;
                transform.rotation = Quaternion.LookRotation(dist);
            }
        }
        else if (meGunner)
        {
            // With no target, the Gunner's target is cleared so it stops shooting.
            meGunner.targetHittable = null;
        }

        if (anim)
        {
            anim.SetBool("isMoving", myAgent && myAgent.isActiveAndEnabled && myAgent.velocity.magnitude > 0.1f);
        }
    }

    // within visual range and field of view, and the first thing the eye line hits is that hittable
    bool DoISeeThatHittable(Hittable h)
    {
        Vector3 seesFrom = transform.position;
        if (eyeCenter)
        {
            seesFrom = eyeCenter.transform.position;
        }
        Vector3 seesTo = h.transform.position;
        if (h.hitCenter)
        {
            seesTo = h.hitCenter.transform.position;
        }
        Vector3 direction = seesTo - seesFrom;
        // Range is measured to the target's hit center: for example, 31 units away fails with the
        // default visualRange of 30.
        if (direction.magnitude > visualRange)
        {
            return false;
        }
        // The angle between the full rotations counts looking up or down too; 60 allows up to 60
        // degrees off its facing in any direction.
        float angle = Quaternion.Angle(Quaternion.LookRotation(direction), transform.rotation);
        if (angle > fieldOfViewAngle)
        {
            return false;
        }
        RaycastHit hit;
        // PlayerLayer is included so the player's own collider can be the first hit.
        if (Physics.Raycast(seesFrom, direction, out hit, visualRange,
            LayerMask.GetMask("FloorLayer")
            | LayerMask.GetMask("WallsLayer")
            | LayerMask.GetMask("BulletTargetLayer")
            | LayerMask.GetMask("PlayerLayer")))
        {
            return hit.collider.GetComponentInParent<Hittable>() == h;
        }
        return false;
    }

    public void SeeMyDeadBody()
    {
        // Reports where this enemy's body lies to the game controller.
        if (TPSGameController.instance)
        {
            TPSGameController.instance.EnemyBodyDroppedHere(transform.position);
        }
    }
}
