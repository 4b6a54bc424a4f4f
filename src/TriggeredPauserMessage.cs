/*
 * Shows a message and runs the object's Triggerers when either the player or an object with a
 * given name enters the trigger. By default it destroys itself afterwards.
 */
using UnityEngine;

public class TriggeredPauserMessage : MonoBehaviour {
	
	
	public bool willShowAMessage = true;
	public string messageTextKey = "default_key";
	public Sprite imageSprite;
	
	public bool willPauseTheScreen;
	public bool willDestroyAfterTrigger = true;

	public bool isTriggeredByPlayer = true;
	public bool isTriggeredByOtherObjects = false;
	public string expectedObjectName = "xyzdf"; //for special trigger events
	public bool willDestroyTriggeringObjects = false; //also for special trigger events

	// Use this for initialization
	void Start () {

	}
	

	/// <summary>
	/// The player check comes first. Named objects are only tested when the entering collider is
	/// not a player match. A non-player object counts only if its name equals expectedObjectName
	/// exactly.
	/// </summary>
	void OnTriggerEnter (Collider other) {
		if(isTriggeredByPlayer && TPSGameController.thePlayer && other.gameObject == TPSGameController.thePlayer.gameObject){
			DoTrigger();
		}else
		if(isTriggeredByOtherObjects){
			if(other.gameObject.name.Equals(expectedObjectName)){
				if(willDestroyTriggeringObjects){
					// Destroy takes effect at the end of the frame, so removing the triggering
					// object first does not stop DoTrigger.
					Destroy(other.gameObject);
				}
				DoTrigger();
			}
		}
	}//trigger

	/// <summary>
	/// The message needs the player to exist, but the Triggerers run regardless.
	/// </summary>
	void DoTrigger(){
		if(willShowAMessage && TPSGameController.thePlayer){
			if(willPauseTheScreen){
				TPSGameController.thePlayer.ShowPauserMessage(imageSprite,messageTextKey);
			}else{
				TPSGameController.thePlayer.ShowNotification(imageSprite,messageTextKey);
			}
		}
		Triggerer[] triggerers = GetComponents<Triggerer>();
		foreach(Triggerer trg in triggerers){
			trg.Perform();
		}
		
		if(willDestroyAfterTrigger){
			Destroy(gameObject);
		}
	}
}
