/*
 * Marks a mission entry point in the world. In Start it loads requirements and rewards from the
 * SceneLoader chapter table and fills in computed gang and parkour rewards. It then removes itself
 * if it is not yet unlocked, already completed, or not the current parkour. When the player enters
 * its trigger, PerformPlayerEntered shows the go-to-mission button and the reward only if every
 * requirement is met. StartMyScene runs when that button is used: it either pays out an endless
 * hunt or switches to sceneFileToStart, and then destroys the starter.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionStarter : MonoBehaviour {
	
	

	public GameObject glow;

	public bool compassShouldPointToVisualObject;

	public Civilian attachedCivilian;

	public string sceneFileToStart;
	public string sceneFileToUnlock;
	public GameObject visualObject;

	public bool isEndlessHunt;
	public bool isMultiplayer;
	public bool isGangFight;
	public bool isWeaponShop;
	public bool isSeclusion;
	public bool isParkourRun;
	public bool isHostageSaving;

	public int requiredParkoursDone;
	public int requiredGangsCleared;
	public int rewardAkce;
	public int rewardExper;
	public int rewardIntel;
	public int requiredIntel;

	public bool willRecordPositionOnGo;

	/// <summary>
	/// Which parkour slot in the chapter's rotation this starter stands for. It is compared in
	/// Start against the player's progress.
	/// </summary>
	public int requiredParkourNumber;
	
	
	void Start () {
		
		if(SceneLoader.instance){
			// The loop has no break, so the last chapter mission whose sceneFile matches
			// overwrites the fields. With no match, the inspector values stay.
			for(int i= 0; i<SceneLoader.instance.chapters.Length; i++){
				for(int j= 0; j<SceneLoader.instance.chapters[i].missions.Length; j++){
					if(SceneLoader.instance.chapters[i].missions[j].sceneFile==sceneFileToStart){
						requiredGangsCleared = 
							SceneLoader.instance.chapters[i].missions[j].requiredGangsCleared;
						requiredParkoursDone = 
							SceneLoader.instance.chapters[i].missions[j].requiredParkoursDone;
						rewardAkce = 
							SceneLoader.instance.chapters[i].missions[j].rewardAkce;
						rewardExper = 
							SceneLoader.instance.chapters[i].missions[j].rewardExper;
						rewardIntel = 
							0;
						requiredIntel = 
							SceneLoader.instance.chapters[i].missions[j].requiredIntel;
					}	
				}
			}//i
		

			//Artificial rewards
			if(rewardAkce == 0){
				if(isGangFight){
					if(TheGame.instance!=null){
						rewardAkce = SceneLoader.instance.chapters[SceneLoader.instance.lastEnteredChapter].gangRewardAkceStart + 
							TheGame.instance.chapterGangsCleared[SceneLoader.instance.lastEnteredChapter] * SceneLoader.instance.chapters[SceneLoader.instance.lastEnteredChapter].gangRewardAkceIncrease;
					}
				}else
				if(isParkourRun){
					if(TheGame.instance!=null){
						// Parkours cycle through the chapter's slots. With 7 done and 3 per
						// chapter, 7 % 3 = 1, so only the starter whose requiredParkourNumber is 1
						// survives. The return skips the rest of Start for a destroyed parkour
						// starter.
						int wantedParkourNumber = TheGame.instance.chapterParkoursDone[SceneLoader.instance.lastEnteredChapter] % SceneLoader.instance.chapters[SceneLoader.instance.lastEnteredChapter].parkoursInThisChapter;
						if(wantedParkourNumber != requiredParkourNumber){
							Destroy(gameObject);	
							return;
						}
						rewardAkce = SceneLoader.instance.chapters[SceneLoader.instance.lastEnteredChapter].parkourRewardAkceStart + 
							TheGame.instance.chapterParkoursDone[SceneLoader.instance.lastEnteredChapter] * SceneLoader.instance.chapters[SceneLoader.instance.lastEnteredChapter].parkourRewardAkceIncrease;
					}
				}
			}
			if(rewardExper == 0){
				if(isGangFight){
					if(TheGame.instance!=null){
						rewardExper = SceneLoader.instance.chapters[SceneLoader.instance.lastEnteredChapter].gangRewardExperStart + 
							TheGame.instance.chapterGangsCleared[SceneLoader.instance.lastEnteredChapter] * SceneLoader.instance.chapters[SceneLoader.instance.lastEnteredChapter].gangRewardExperIncrease;
					}
				}else
				if(isParkourRun){
					if(TheGame.instance!=null){
						rewardExper = SceneLoader.instance.chapters[SceneLoader.instance.lastEnteredChapter].parkourRewardExperStart + 
							TheGame.instance.chapterParkoursDone[SceneLoader.instance.lastEnteredChapter] * SceneLoader.instance.chapters[SceneLoader.instance.lastEnteredChapter].parkourRewardExperIncrease;
					}
				}
			}
			// Gang fights, hostage saves and parkour runs grant one intel when no other amount was
			// set.
			if(rewardIntel == 0){
				if(isGangFight){
					rewardIntel = 1;
				}else
				if(isHostageSaving){
					rewardIntel = 1;
				}else
				if(isParkourRun){
					rewardIntel = 1;
				}
			}

			
		}else{
			Debug.Log("Sceneloader problem");
		}

		
		if(TheGame.instance!=null){
			// Only plain story missions are removed once their scene is completed. Every special
			// type stays available, and so does everything while the controller is in endless-hunt
			// mode.
			if(!isEndlessHunt && 
			   !isMultiplayer && 
			   !isGangFight && 
			   !isWeaponShop && 
			   !isSeclusion && 
			   !isParkourRun && 
			   TPSGameController.instance && 
			   !TPSGameController.instance.isEndlessHunt &&
			   !isHostageSaving &&
			   TheGame.instance.IsSceneCompleted(sceneFileToStart)){
					Destroy(gameObject);
			}
			// A starter only exists once the scene named in sceneFileToUnlock has been completed.
			// Destroy takes effect at the end of the frame, so the code below still runs in this
			// Start.
			if(TheGame.instance.IsSceneCompleted(sceneFileToUnlock)){
			

			}else{
				Destroy(gameObject);


				
			}
			// Counts as the intel mission once intel meets the requirement.
			if(requiredIntel>0 && TheGame.instance.intel >= requiredIntel){	
				// The delays let the controller register starters after this Start. Without a glow
				// object, a starter that lacks intel is never registered as
				// missionStarterWithNotEnoughIntel, and its glow is not hidden.
				Invoke("SetMeAsIntelMissionStarter",2f);
			}else 
			if(requiredIntel>0 && glow){
				Invoke("SetMeAsNoIntelMissionStarter",0.2f);
				glow.gameObject.SetActive(false);
			}
		}else{
			Debug.Log("TheGame instance is null");
		}
		
	}//Start()
	
	public void SetMeAsNoIntelMissionStarter(){
		Debug.Log("Intel not gathered it seems");
		if(TPSGameController.instance){	
			TPSGameController.instance.missionStarterWithNotEnoughIntel = this;
		}else{
			Debug.Log("No Controller");
		}
		
	}//SetMeAsNoIntel..
	
	public void SetMeAsIntelMissionStarter(){
		Debug.Log("Intel gathered it seems");
		if(TPSGameController.instance){

			TPSGameController.instance.missionStarterWhichHasIntel = this;

		}else{
			Debug.Log("No Controller");
		}
		
	}//SetMeAsIntel..
	
	/// <summary>
	/// Needs TPSGameController.thePlayer to be non-null, because it is dereferenced before any
	/// check. Requirements are checked in the same order as the message shower: gangs, parkours,
	/// intel. If any one is unmet, no button or reward is shown. The player's
	/// lastActivatedMissionStarter is set and the visual is hidden whether or not the requirements
	/// are met.
	/// </summary>
	public void PerformPlayerEntered(bool deactivateVisual, bool activateEnterButon){
		//          ------START-------
		if(TPSGameController.thePlayer.goToMissionButton && SceneLoader.instance && TheGame.instance != null){
			int gangsCleared = 
				TheGame.instance.chapterGangsCleared[SceneLoader.instance.lastEnteredChapter];
			int parkoursDone = 
				TheGame.instance.chapterParkoursDone[SceneLoader.instance.lastEnteredChapter];
			Debug.Log("Cleared: "+parkoursDone+" Required: "+this.requiredParkoursDone);
			if(gangsCleared < this.requiredGangsCleared){
				
			}else
			if(parkoursDone < this.requiredParkoursDone){
					
				
			}else
			if(TheGame.instance.intel < requiredIntel){
				
				
			}else
			{
			
				if(activateEnterButon){
					TPSGameController.thePlayer.goToMissionButton.gameObject.SetActive (true);
				}



				// For example, rewardAkce 250 and rewardExper 40 give the localized "reward: 250
				// akce_plural" followed by a new line with "+40 exper_plural".
				if(rewardAkce>0 || rewardExper > 0 || rewardIntel > 0){
					if(TPSGameController.thePlayer){
						
						string reward = LocalizationManager.instance.GetLocalizedValue("reward")+": ";
						
						if(rewardAkce>0){
							
							reward = reward + rewardAkce + " "+ LocalizationManager.instance.GetLocalizedValue("akce_plural");
						}
						if(rewardExper>0){
						
							reward = reward+"\n+" + rewardExper + " "+ LocalizationManager.instance.GetLocalizedValue("exper_plural");
						}
						// The intel line is added only while the controller has some
						// missionStarterWithNotEnoughIntel registered. A single intel is shown
						// without a number.
						if(rewardIntel>0 && TPSGameController.instance && TPSGameController.instance.missionStarterWithNotEnoughIntel){

							if(rewardIntel == 1){
								reward = reward+ "\n+ "+ LocalizationManager.instance.GetLocalizedValue("intel");
							}else{
								reward = reward+"\n+" + rewardIntel + " "+ LocalizationManager.instance.GetLocalizedValue("intel");
							}
						}
	
						TPSGameController.thePlayer.ShowNotification2(null,reward);
						
					}
				}
				
			}
			
		}else{
			Debug.Log("Can't get: required gangs cleared count");
		}
		//          -------END------
		

		TPSGameController.thePlayer.lastActivatedMissionStarter = this;

		if(visualObject && deactivateVisual){
			visualObject.SetActive (false);
		}
	}//PerformPE
	
	void OnTriggerEnter (Collider other) {
		
		if(TPSGameController.instance && TPSGameController.thePlayer){
			if (other.gameObject == TPSGameController.thePlayer.gameObject){

				// Stops the attached civilian where it stands. Setting the agent's destination to
				// its own position halts it, and resetting startingPosition keeps it from walking
				// back. It then turns toward the player and leaves the sitting animation.
				if(attachedCivilian){
					attachedCivilian.isSitter = false;
					attachedCivilian.isRandomWalker = false;
					if(attachedCivilian.myAgent){
						attachedCivilian.myAgent.SetDestination(attachedCivilian.transform.position);
						attachedCivilian.startingPosition = attachedCivilian.transform.position;
						attachedCivilian.turnsToPlayer = true;
					}
					if(attachedCivilian.anim){
						attachedCivilian.anim.SetBool("isSitting",false);
					}
				}


				// Passing true, true hides the visual marker and allows the enter button.
				PerformPlayerEntered(true,true);

				
			}
		}else{
			Debug.Log("TPSGC or thePlayer is missing null");
		}//if TPSgc
		
	}//trigger
	
	/// <summary>
	/// Undoes the enter effects: the button is hidden and the visual marker returns.
	/// </summary>
	void OnTriggerExit (Collider other) {
		if (TPSGameController.thePlayer && other.gameObject == TPSGameController.thePlayer.gameObject) {
			if(TPSGameController.thePlayer.goToMissionButton){
				TPSGameController.thePlayer.goToMissionButton.gameObject.SetActive (false);
			}
			if(visualObject){
				visualObject.SetActive (true);
			}
		}
	}//trigger
	
	/// <summary>
	/// Does nothing without a TPSGameController. Otherwise the starter is destroyed at the end, so
	/// each starter acts once.
	/// </summary>
	public void StartMyScene(){

		if (TPSGameController.instance) {

			if(TPSGameController.instance.isEndlessHunt){
				
				if(TheGame.instance!=null){
					
					if(GPGController.instance && GPGController.instance.isThereAnAdFailure){
						// After an ad failure, both payouts are cut by adFailureAkceReductionRate
						// and rounded up. For example, 101 akce at a rate of 0.25 gives
						// ceil(75.75) = 76. Experience uses the same akce rate.
						TheGame.instance.akce+=(int)Mathf.Ceil(TPSGameController.instance.akceToEarnOnCompletion*(1f-TPSGameController.instance.adFailureAkceReductionRate));
						TheGame.instance.experience+=(int)Mathf.Ceil(TPSGameController.instance.experToEarnOnCompletion*(1f-TPSGameController.instance.adFailureAkceReductionRate));
					}else{
						TheGame.instance.akce+=TPSGameController.instance.akceToEarnOnCompletion;
						TheGame.instance.experience+=TPSGameController.instance.experToEarnOnCompletion;
					}
					// Clearing the pending amounts stops a later call from paying them again.
					TPSGameController.instance.akceToEarnOnCompletion = 0;
					TPSGameController.instance.experToEarnOnCompletion = 0;
					
					TheGame.instance.SaveTheGame(true);
					
					
					if(TPSGameController.thePlayer){
						TPSGameController.thePlayer.UpdateAkceText();
						TPSGameController.thePlayer.UpdateExperText();

						if(TPSGameController.thePlayer.anim){
							TPSGameController.thePlayer.anim.SetBool("isMoving",false);
							TPSGameController.thePlayer.anim.SetBool("isWalking",false);
						}

						Mover tpsMover = TPSGameController.thePlayer.GetComponent<Mover>();
						if(tpsMover){
							tpsMover.enabled = false;
						}
					

						// The hunt ends through the player's death path after the movement and
						// animations are stopped.
						TPSGameController.thePlayer.PlayerDied();
						
						if(TPSGameController.thePlayer.goToMissionButton){
							TPSGameController.thePlayer.goToMissionButton.gameObject.SetActive (false);
						}
					}
					
				}


				if(TPSGameController.instance){
					TPSGameController.instance.RecordPosition(false);
				}
				
				
			}else{






				if(TPSGameController.thePlayer){
					// These types, or a starter flagged willRecordPositionOnGo, save the player's
					// position before the scene switch.
					if(isWeaponShop || 
					   isSeclusion || 
					   isHostageSaving ||
					   willRecordPositionOnGo){
						if(TPSGameController.instance){
							TPSGameController.instance.RecordPosition(false);
						}
					}
					if(TPSGameController.thePlayer.anim){
						TPSGameController.thePlayer.anim.SetBool("isMoving",false);
						TPSGameController.thePlayer.anim.SetBool("isWalking",false);
					}
				}





				TPSGameController.instance.SwitchScene(sceneFileToStart);


				// The base rewards are handed to SceneLoader only after SwitchScene is called.
				if(SceneLoader.instance){
					SceneLoader.instance.nextMissionBaseRewardAkce = rewardAkce;
					SceneLoader.instance.nextMissionBaseRewardExper = rewardExper;
				}

			}








			Destroy(this.gameObject);
		}
		
	}//SSClicked
	

}
