using UnityEngine;

// Turns with the main camera so it always faces it.
public class Billboard : MonoBehaviour
{
    void LateUpdate()
    {
        if (Camera.main)
        {
            transform.rotation = Camera.main.transform.rotation;
        }
    }
}
