/*
 * Relays the player entering and leaving this trigger to every Triggerer component on the same
 * GameObject. Enter calls Perform and exit calls ReversePerform. The object can destroy itself
 * after the exit.
 */
using UnityEngine;

public class SymmetricTrigger : MonoBehaviour {

	public bool willDestroyOnExit;

	// Use this for initialization
	void Start () {
	
	}
	
	void OnTriggerEnter (Collider other) {
		
		if (TPSGameController.thePlayer && other.gameObject == TPSGameController.thePlayer.gameObject) {
			Triggerer[] triggerers = GetComponents<Triggerer>();
			foreach(Triggerer trg in triggerers){
				trg.Perform();
			}
		}
	}//trigger
	
	void OnTriggerExit (Collider other) {
		if (TPSGameController.thePlayer && other.gameObject == TPSGameController.thePlayer.gameObject) {
			Triggerer[] triggerers = GetComponents<Triggerer>();
			foreach(Triggerer trg in triggerers){
				trg.ReversePerform();
			}
			// Destroying the object happens only after the reverse actions have run.
			if(willDestroyOnExit){
				Destroy(gameObject);
			}
		}
	}//trigger
	
}
