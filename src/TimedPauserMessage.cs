/*
 * Waits appearTime seconds from Start, then shows a message once, either as a pausing message or
 * as a notification. It then runs every Triggerer on the same object and finally deactivates or
 * destroys itself. If a deactivated object is enabled again, Start does not run a second time, so
 * the old startTime makes it fire on the next Update.
 */
using UnityEngine;

public class TimedPauserMessage : MonoBehaviour {

	public float appearTime;
	private float startTime;

	public bool willShowAMessage = true;
	public string messageTextKey = "default_key";
	public Sprite imageSprite;

	public bool willPauseTheScreen;

	public bool willDeactivateNotDestroy;
	// Use this for initialization
	void Start () {
		startTime = Time.time;
	}
	
	// Update is called once per frame
	void Update () {
		if(Time.time > startTime+appearTime){
			if(TPSGameController.thePlayer){
				if(willShowAMessage){
					if(willPauseTheScreen){
						TPSGameController.thePlayer.ShowPauserMessage(imageSprite,messageTextKey);
					}else{
						TPSGameController.thePlayer.ShowNotification(imageSprite,messageTextKey);
					}
				}
			}else{
				Debug.Log("The Player doesn't exist");
			}
			// Triggerers run even when the player is missing.
			Triggerer[] triggerers = GetComponents<Triggerer>();
			foreach(Triggerer trg in triggerers){
				Debug.Log("TPM Performing a triggerer");
				trg.Perform();
			}

			if(willDeactivateNotDestroy){
				gameObject.SetActive(false);
			}else{
				Destroy(gameObject);
			}
		}
	}//Update
}
