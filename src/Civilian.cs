/*
 * Gives a civilian its navigation helpers: it records its spawn pose in Awake and uses its
 * NavMeshAgent to wander or flee. WalkToARandomPosition picks a point around the starting
 * position, not the current one, and resets the walk countdown; the int Random.Range(5, 15) yields
 * 5 to 14. RunAwayFromPoint sends it runAwayDistance away horizontally. TurnToPlayer turns it to
 * face the player.
 */
using UnityEngine;
using UnityEngine.AI;

public class Civilian : MonoBehaviour
{
    public Animator anim;
    public NavMeshAgent myAgent;

    public bool canHaveRandomMissions = false;
    public bool neverDeactivate = false;
    public bool isNeverDisabled = false;
    public float deactivationDistanceMultiplier = 1.0f;

    public bool turnsToPlayer = false;
    public bool isRandomWalker = false;
    public bool isSitter = false;

    public int hasFearFor = 0;
    public int willTakeAnotherWalkIn = 0;

    public float randomWalkRadius = 10.0f;
    public float runAwayDistance = 20.0f;

    public Vector3 startingPosition;
    public Quaternion startingRotation;

    void Awake()
    {
        startingPosition = transform.position;
        startingRotation = transform.rotation;
        myAgent = GetComponent<NavMeshAgent>();
        anim = GetComponent<Animator>();
        if (!anim)
        {
            anim = GetComponentInChildren<Animator>();
        }
    }

    public void WalkToARandomPosition()
    {
        if (myAgent)
        {
            // Each axis is drawn separately, so with a radius of 10 the point lies in a 20 by 20
            // square, not a circle.
            Vector3 randomPos = startingPosition + new Vector3(Random.Range(-randomWalkRadius, randomWalkRadius), 0, Random.Range(-randomWalkRadius, randomWalkRadius));
            myAgent.SetDestination(randomPos);
        }
        // counted down once a second by TPSGameController.UpdateCivilians
        willTakeAnotherWalkIn = Random.Range(5, 15);
    }

    public void TurnToPlayer()
    {
        if (TPSGameController.thePlayer)
        {
            Vector3 pos = TPSGameController.thePlayer.transform.position;
            // Levelling the look point to its own height keeps the turn to a yaw, with no tilt.
            pos.y = transform.position.y;
            transform.LookAt(pos);
        }
    }

    public void RunAwayFromPoint(Vector3 point)
    {
        if (myAgent)
        {
            Vector3 away = transform.position - point;
            away.y = 0;
            // If it stands exactly on the point, the away vector normalizes to zero and the
            // destination is its own position.
            myAgent.SetDestination(transform.position + away.normalized * runAwayDistance);
        }
    }
}
