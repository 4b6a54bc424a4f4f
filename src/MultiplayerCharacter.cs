using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The local character of an online match. It is never torn down on death: Hittable.FakeDie calls
/// PlayerDied and the character is revived a few seconds later. Falls and jumps are told to the
/// room through GPGController.
/// </summary>
public class MultiplayerCharacter : MonoBehaviour
{
    public static MultiplayerCharacter instance;

    public bool isOnCrouchMode;
    public Button crouchButton;
    public Sprite crouchButtonSprite;

    public bool willCancelASingleTap;

    public float reviveDelay = 3.0f;

    // A hard landing from higher than safeFallHeight costs fallDamageRatePerMeter of the starting
    // hit points for every meter above it.
    public float safeFallHeight = 2.5f;
    public float fallDamageRatePerMeter = 0.1f;

    private Hittable meHittable;

    void Awake()
    {
        instance = this;
        meHittable = GetComponent<Hittable>();
    }

    void Start()
    {
        if (GPGController.instance)
        {
            GPGController.instance.theCharacter = this;
        }
    }

    public void PlayerDied()
    {
        Invoke("ReviveFromDeath", reviveDelay);
    }

    public void ReviveFromDeath()
    {
        Hittable h = GetComponent<Hittable>();
        if (h)
        {
            h.ReviveFromFakeDeath();
        }
    }

    public void FallDetected(float yVelocityChange, float fallStartY)
    {
        float fallHeight = fallStartY - transform.position.y;
        if (meHittable && fallHeight > safeFallHeight)
        {
            meHittable.ReceiveDamage(meHittable.startingHitPoints * (fallHeight - safeFallHeight) * fallDamageRatePerMeter);
        }
    }

    public void PlayerCrippled()
    {
        SendToRoom("PlayerCrippled");
    }

    public void PlayerClickedJump()
    {
        SendToRoom("PlayerClickedJump");
    }

    public void PlayerActuallyJumped()
    {
        SendToRoom("PlayerActuallyJumped");
    }

    void SendToRoom(string message)
    {
        if (GPGController.instance)
        {
            GPGController.instance.SendRoomMessage(message);
        }
    }
}
