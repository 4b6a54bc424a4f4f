using UnityEngine;

public class Disposable : MonoBehaviour
{
    public bool isReadyToDispose = false;
    public float disposeAfterTimeSec; // an absolute time, see Hittable.Die
    public float minDisposeDistanceFromPlayer = 30.0f;
}
