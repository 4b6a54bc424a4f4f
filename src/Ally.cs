/*
 * Drives an ally on its 0.1-second ticks: it walks after a followed object and picks a target for
 * its gun. It adds itself to TPSGameController.instance.allies at Start and removes itself at
 * OnDestroy. ZUpdate does nothing while its Hittable is dead. For targeting, it walks the
 * controller's enemy list for the nearest living, active enemy within the Gunner's range that
 * passes the sight raycast, then lets the Gunner run its own tick.
 */
using UnityEngine;
using UnityEngine.AI;

public class Ally : MonoBehaviour
{
    public GameObject followedObject;
    public float followDistance = 3.0f;

    public bool neverDeactivate = false;
    public bool navmeshAgentStaysActive = false;

    public GameObject eyeCenter;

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
        // The Animator may sit on a child model, so a child is searched when this object has none.
        if (!anim)
        {
            anim = GetComponentInChildren<Animator>();
        }
    }

    void Start()
    {
        if (TPSGameController.instance)
        {
            TPSGameController.instance.allies.Add(this);
        }
    }

    void OnDestroy()
    {
        if (TPSGameController.instance)
        {
            TPSGameController.instance.allies.Remove(this);
        }
    }

    // run every 0.1 seconds by TPSGameController.UpdateEnemies
    public void ZUpdate()
    {
        if (meHittable && meHittable.isDead)
        {
            return;
        }

        // follow, stopping near the followed object
        if (followedObject && myAgent && myAgent.isActiveAndEnabled)
        {
            Vector3 dist = followedObject.transform.position - transform.position;
            // For example, with followDistance 3 and the followed object 5 away, it walks toward
            // it; at 2 away it is told to stay where it is.
            if (dist.magnitude > followDistance)
            {
                myAgent.SetDestination(followedObject.transform.position);
            }
            else
            {
                myAgent.SetDestination(transform.position);
            }
        }
        if (anim)
        {
            anim.SetBool("isMoving", myAgent && myAgent.isActiveAndEnabled && myAgent.velocity.magnitude > 0.1f);
        }

        if (meGunner)
        {
            // the nearest living enemy in gun range that is seen
            Hittable closestEnemyHittable = null;
            // Starting from gunRange means enemies beyond range are never picked; because the test
            // is <=, a later enemy at the same distance replaces an earlier one.
            float closestDistance = meGunner.gunRange;
            if (TPSGameController.instance)
            {
                for (int i = 0; i < TPSGameController.instance.enemies.Count; i++)
                {
                    Enemy e = TPSGameController.instance.enemies[i];
                    if (e && !e.died && e.isActiveAndEnabled && e.meHittable && !e.meHittable.isDead)
                    {
                        float distance = (e.transform.position - transform.position).magnitude;
                        if (distance <= closestDistance && DoISeeThatHittable(e.meHittable))
                        {
                            closestDistance = distance;
                            closestEnemyHittable = e.meHittable;
                        }
                    }
                }
            }
            // When no enemy qualifies, the Gunner keeps whatever target it already had.
            if (closestEnemyHittable)
            {
                meGunner.targetHittable = closestEnemyHittable;
            }
            meGunner.ZUpdate();
        }
    }

    // the first floor, wall or target hit on the line from the eye is that hittable
    public bool DoISeeThatHittable(Hittable h)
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
        RaycastHit hit;
        // The ray runs one unit past the target point so that it still reaches the target's
        // collider.
        if (Physics.Raycast(seesFrom, direction, out hit, direction.magnitude + 1.0f,
            LayerMask.GetMask("FloorLayer")
            | LayerMask.GetMask("WallsLayer")
            | LayerMask.GetMask("BulletTargetLayer")))
        {
            // A wall, the floor or another hittable in front counts as not seen, and so does a ray
            // that hits nothing.
            return hit.collider.GetComponentInParent<Hittable>() == h;
        }
        return false;
    }
}
