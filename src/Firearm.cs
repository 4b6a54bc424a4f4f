using UnityEngine;

/// <summary>
/// The gun model held by a Gunner; shots start at its barrel tip when one is set.
/// </summary>
public class Firearm : MonoBehaviour
{
    public GameObject barrelTip;
}
