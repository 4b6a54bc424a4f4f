/*
 * Shows the notification for a mission entry point when the player walks into its trigger, or when
 * called with isFromMap set. The text depends on which type flag is set on the linked
 * MissionStarter. After that, ShowMyMessage may add a second notification that names the first
 * entry requirement the player has not yet met. It reads shared progress from TheGame,
 * SceneLoader, LocalizationManager and TPSGameController. It writes nothing back except the
 * controller's isIntelNoticed flag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;

public class MissionMessageShower : MonoBehaviour {


	/// <summary>
	/// Source of the type flags, requirements and scene name. Found in Start if not set in the
	/// inspector.
	/// </summary>
	public MissionStarter missionStarter;


	void Start () {
	
		// GetComponentInParent checks this GameObject first and then its ancestors, so the
		// component may sit on the same object or higher up.
		if(!missionStarter) missionStarter = GetComponentInParent<MissionStarter>();
		if(!missionStarter) Debug.Log("MissionMessageShower is missing MissionStarter");

	}//Start



	/// <summary>
	/// The first true flag picks the branch, in this order: endless hunt, multiplayer, weapon shop,
	/// seclusion, hostage, gang, parkour, then the controller's endless hunt, and finally a story
	/// mission. When isFromMap is true, each branch that adds a description shows only the title
	/// and leaves out the blank line and the description. Nothing is shown unless localization is
	/// ready and missionStarter is set.
	/// </summary>
	public void ShowMyMessage(bool isFromMap){
		//         ---------START-----------
		if(LocalizationManager.instance && LocalizationManager.instance.GetIsReady()){
			if(missionStarter){
				
				if(missionStarter.isEndlessHunt){
					
					string huntMessage = LocalizationManager.instance.GetLocalizedValue("hunt_t");
					
				
					if(!isFromMap) huntMessage+="\n\n";
					// The description for signed-in Android users is chosen over the offline one
					// only when both conditions hold.
					if (Social.localUser.authenticated && Application.platform == RuntimePlatform.Android) { 
						if(!isFromMap) huntMessage+= LocalizationManager.instance.GetLocalizedValue("hunt_t_desc");
					}else{
						if(!isFromMap) huntMessage+= LocalizationManager.instance.GetLocalizedValue("hunt_t_desc_offline");
					}
					
					if(TPSGameController.thePlayer){
						TPSGameController.thePlayer.ShowNotification(null,huntMessage);
					}else{
						Debug.Log("thePlayer missing");
					}
					
					

					
				}else
				if(missionStarter.isMultiplayer){

					string multiMessage = LocalizationManager.instance.GetLocalizedValue("online_t");

					if(!isFromMap) multiMessage+="\n\n";
					if(!isFromMap) multiMessage+=LocalizationManager.instance.GetLocalizedValue("online_t_desc");
					
					if(TPSGameController.thePlayer){
						TPSGameController.thePlayer.ShowNotification(null,multiMessage);
					}else{
						Debug.Log("thePlayer missing");
					}

				}else
				if(missionStarter.isWeaponShop){
					
					
					if(TPSGameController.thePlayer){
						TPSGameController.thePlayer.ShowNotification(null,"weapon_shop");
					}else{
						Debug.Log("thePlayer missing");
					}
					
				}else
				if(missionStarter.isSeclusion){
					
					
					if(TPSGameController.thePlayer){
						TPSGameController.thePlayer.ShowNotification(null,"seclusion");
					}else{
						Debug.Log("thePlayer missing");
					}
				}else
				if(missionStarter.isHostageSaving){
					
					
					if(TPSGameController.thePlayer){
						if(isFromMap){
							TPSGameController.thePlayer.ShowNotification(null,"hostage_case");
						}else{
							TPSGameController.thePlayer.ShowNotification(null,LocalizationManager.instance.GetLocalizedValue("hostage_case")+"\n\n"+LocalizationManager.instance.GetLocalizedValue("hostage_case_desc"));
						}
					}else{
						Debug.Log("thePlayer missing");
					}
					
				}else
				if(missionStarter.isGangFight){
					
					// -2 is kept when TheGame or SceneLoader is missing, so a tester then sees
					// "(--2-)". With 2 gangs already cleared in the current chapter, the suffix is
					// "(-3-)".
					int nextGangNumber = -2;
					if(TheGame.instance!=null && SceneLoader.instance){
						nextGangNumber = TheGame.instance.chapterGangsCleared[SceneLoader.instance.lastEnteredChapter] +1;
					}
					string gangMessage = LocalizationManager.instance.GetLocalizedValue("gang_t");
					// Only tester builds get the next gang's index appended to the title.
					if(StartupManager.isTester){
						gangMessage = gangMessage+"(-"+nextGangNumber+"-)";
					}
					if(!isFromMap) gangMessage+="\n\n";
					if(!isFromMap) gangMessage+=LocalizationManager.instance.GetLocalizedValue("gang_t_desc");
					
					if(TPSGameController.thePlayer){
						TPSGameController.thePlayer.ShowNotification(null,gangMessage);
					}else{
						Debug.Log("thePlayer missing");
					}
					
					
				}else
				if(missionStarter.isParkourRun){
					
					// Same scheme as the gang count, using chapterParkoursDone.
					int nextParkourNumber = -2;
					if(TheGame.instance!=null && SceneLoader.instance){
						nextParkourNumber = TheGame.instance.chapterParkoursDone[SceneLoader.instance.lastEnteredChapter] +1;
					}
					string parkourMessage = LocalizationManager.instance.GetLocalizedValue("parkour_t");
					if(StartupManager.isTester){
						parkourMessage = parkourMessage+"(-"+nextParkourNumber+"-)";
					}
					if(!isFromMap) parkourMessage+="\n\n";
					if(!isFromMap) parkourMessage+=LocalizationManager.instance.GetLocalizedValue("parkour_t_desc");
					
					if(TPSGameController.thePlayer){
						TPSGameController.thePlayer.ShowNotification(null,parkourMessage);
					}else{
						Debug.Log("thePlayer missing");
					}
					
					
				}else
				if(TPSGameController.instance && TPSGameController.instance.isEndlessHunt){
					if(TPSGameController.thePlayer){
						TPSGameController.thePlayer.ShowNotification(null,"end_the_mission");
					}
					
				}else{
					
					string missionMessage = LocalizationManager.instance.GetLocalizedValue("next_mission");
					
					// The mission's name and description are only revealed once the player's intel
					// reaches the starter's requiredIntel. Before that, only the generic title is
					// shown.
					bool isIntelMission = false;
					
					if(TheGame.instance!=null && TheGame.instance.intel >= missionStarter.requiredIntel){
						isIntelMission = true;
					}
					
					if(SceneLoader.instance){
						string nameKey = "msn_nm_ky";
						string descKey = "msn_dsc_ky";
						// The loop has no break, so if several chapter missions share the scene
						// file, the last one found gives the keys. If none match, the placeholder
						// keys stay.
						for(int i= 0; i<SceneLoader.instance.chapters.Length; i++){
							for(int j= 0; j<SceneLoader.instance.chapters[i].missions.Length; j++){
								if(SceneLoader.instance.chapters[i].missions[j].sceneFile==missionStarter.sceneFileToStart){
									nameKey = 
										SceneLoader.instance.chapters[i].missions[j].nameKey;
									descKey = 
										SceneLoader.instance.chapters[i].missions[j].descriptionKey;
								}
							}
						}
						
						
						if(isIntelMission){
							missionMessage+=": ";
							missionMessage+=LocalizationManager.instance.GetLocalizedValue(nameKey)+".";
							if(!isFromMap) missionMessage+="\n\n";
							if(!isFromMap) missionMessage+=LocalizationManager.instance.GetLocalizedValue(descKey)+".";
							//Intel notice purposes
							if(TPSGameController.instance && !isFromMap){
								TPSGameController.instance.isIntelNoticed = true;
							}
						}
						if(TPSGameController.thePlayer){
							TPSGameController.thePlayer.ShowNotification(null,missionMessage);
						}else{
							Debug.Log("thePlayer missing");
						}
					}else{
						Debug.Log("Sceneloader problem");
					}

				}
				
				
				
				// Second notification, checked after any branch. Only the first unmet requirement
				// is reported, in the order gangs, parkours, intel. For example, with
				// requiredGangsCleared 3 and 1 cleared, it joins the localized
				// "to_enter_this_mission", "at_least", 3 and "gangs_must_be_handled" into one
				// sentence.
				if(SceneLoader.instance && TheGame.instance != null){
					int gangsCleared = 
						TheGame.instance.chapterGangsCleared[SceneLoader.instance.lastEnteredChapter];
					int parkoursDone = 
						TheGame.instance.chapterParkoursDone[SceneLoader.instance.lastEnteredChapter];
					if(gangsCleared < missionStarter.requiredGangsCleared){
						if(TPSGameController.thePlayer){
							TPSGameController.thePlayer.ShowNotification2(null,LocalizationManager.instance.GetLocalizedValue("to_enter_this_mission")+", "+LocalizationManager.instance.GetLocalizedValue("at_least")+ " "+missionStarter.requiredGangsCleared+" "+ LocalizationManager.instance.GetLocalizedValue("gangs_must_be_handled")+".");
						}
					}else
					if(parkoursDone < missionStarter.requiredParkoursDone){
						if(TPSGameController.thePlayer){
							TPSGameController.thePlayer.ShowNotification2(null,LocalizationManager.instance.GetLocalizedValue("to_enter_this_mission")+", "+LocalizationManager.instance.GetLocalizedValue("at_least")+ " "+missionStarter.requiredParkoursDone+" "+ LocalizationManager.instance.GetLocalizedValue("parkours_must_be_handled")+".");
						}
					}else
					if(TheGame.instance.intel < missionStarter.requiredIntel){
						if(TPSGameController.thePlayer){
							TPSGameController.thePlayer.ShowNotification2(null,LocalizationManager.instance.GetLocalizedValue("to_enter_this_mission")+", "+
							                                              LocalizationManager.instance.GetLocalizedValue("at_least")+ " "+missionStarter.requiredIntel+" "+ 
							                                              LocalizationManager.instance.GetLocalizedValue("intel_is_required")+".");
						}
					}
				}else{
					Debug.Log("Can't get: required gangs cleared count");
				}



			}
		}else{
			Debug.Log("Locman problem");
		}
		//          ------END------

	}//ShowMessage

	/// <summary>
	/// Only the player's own collider triggers the full message with descriptions.
	/// </summary>
	void OnTriggerEnter(Collider other) {
		if(TPSGameController.thePlayer && other.gameObject == TPSGameController.thePlayer.gameObject){

			ShowMyMessage(false);
		}
	}//Trigger
	

}
