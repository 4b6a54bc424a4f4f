/*
 * A thrown knife turns each frame toward targetRotation. If it has a target, then once flyTime has
 * passed since Start it raises the target's stabbedKnives, deals damage, plays stabClip and
 * destroys itself. Hits are timed, not detected by collision. Without a target, it is destroyed
 * after lifeTime.
 */
using UnityEngine;

public class Knife : MonoBehaviour
{
	public float lifeTime = 10.0f;
	public float damage = 50.0f;
	public float turnSpeed = 6.0f;

	float startTime;

	public Quaternion targetRotation;

	public Hittable targetHittable;

	public float flyTime;

	public AudioClip stabClip;

	Rigidbody myBody;

	// Use this for initialization
	public void Start ()
	{	
		startTime = Time.time;
		myBody = GetComponent<Rigidbody> ();
	}
	
	// Update is called once per frame
	public void Update ()
	{
		if (Time.time > startTime + lifeTime) {
			Destroy (gameObject);
		}else{
			if(myBody){
				myBody.MoveRotation(Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime *  turnSpeed));
			}
		}

		if (targetHittable) {
			if(Time.time > startTime + flyTime){
				targetHittable.stabbedKnives ++;
				targetHittable.ReceiveDamage (damage);
				if(stabClip){
					AudioSource.PlayClipAtPoint(stabClip, transform.position);
				}
				Destroy (gameObject);
			}
		}


	}
}
