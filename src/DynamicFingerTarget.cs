using UnityEngine;

// TPSGameController scales the sphere collider with the camera distance, starting from this radius.
public class DynamicFingerTarget : MonoBehaviour
{
    public float sphereColliderStartingRadius = 1.0f;

    void Awake()
    {
        SphereCollider sc = GetComponentInChildren<SphereCollider>();
        if (sc)
        {
            sphereColliderStartingRadius = sc.radius;
        }
    }
}
