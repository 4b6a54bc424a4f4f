using UnityEngine;

/// <summary>
/// Aim of an online character: Mover turns it toward targetedPoint while isTargetingAPoint is set.
/// </summary>
public class MultiGunner : MonoBehaviour
{
    public bool isTargetingAPoint;
    public Vector3 targetedPoint;
}
