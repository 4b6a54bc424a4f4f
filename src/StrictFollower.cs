/*
 * Keeps this object at a fixed offset from followedObject, measured once in Awake, and destroys
 * this object once the target is gone.
 */
using UnityEngine;

public class StrictFollower : MonoBehaviour
{
    public GameObject followedObject;
    private Vector3 startngDifference;

	// Use this for initialization
	void Awake ()
    {
        if(followedObject)
        {
            startngDifference = (followedObject.transform.position - transform.position);
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
        if(followedObject)
        {
            transform.position = followedObject.transform.position - startngDifference;
        }
        else
        {
            // This also happens when no target was ever assigned.
            Destroy(this.gameObject);
        }
        
	}
}
