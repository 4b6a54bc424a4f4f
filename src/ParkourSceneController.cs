using UnityEngine;

// Marks a parkour run scene: TPSGameController.CompleteTheScene counts the parkour when it is present.
public class ParkourSceneController : MonoBehaviour
{
    public static ParkourSceneController instance = null;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }
}
