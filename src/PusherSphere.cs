using UnityEngine;

// Spawned where a body was shot dead: grows to targetScale, pushing the body, then goes.
public class PusherSphere : MonoBehaviour
{
    public float targetScale = 1.0f;
    public float growthPerSecond = 10.0f;

    void Start()
    {
        transform.localScale = Vector3.zero;
    }

    void Update()
    {
        float s = transform.localScale.x + growthPerSecond * Time.deltaTime;
        if (s >= targetScale)
        {
            s = targetScale;
            Destroy(gameObject);
        }
        transform.localScale = new Vector3(s, s, s);
    }
}
