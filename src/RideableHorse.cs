using UnityEngine;

/// <summary>
/// A horse the player can ride. The rider's Mover drives it: currentSpeed moves toward
/// targetedSpeed by acceleration and deceleration, up to maxSpeed.
/// </summary>
public class RideableHorse : MonoBehaviour
{
    public GameObject manPoint;
    public Rigidbody myBody;
    public Animator anim;

    public float maxSpeed = 15f;
    public float currentSpeed;
    public float targetedSpeed;
    public float acceleration = 5f;
    public float deceleration = 10f;

    public Collider beltCollider;
    public GameObject objectToActivateOnRidden;
}
