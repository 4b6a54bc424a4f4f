/*
 * Runs a main menu scene. On Start it creates and loads the shared TheGame save if none exists,
 * shows only the main panel, copies saved settings into the sliders and toggles, and picks the
 * chapter and mission to display. Button handlers switch panels on and off, write setting changes
 * back into TheGame, and pass scene loading to SceneLoader after GetToLoadingMode hides the menu.
 * Chapter browsing rests on currentChapter and currentMission, which
 * DecideCurrentChapterAndMissionAsLastUnlocked sets and UpdateChaptersScreen reads to fill texts
 * and enable arrows. Online play goes through GPGController and the Play Games real-time API, and
 * GPGController holds a back-reference to this controller from Start until OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi.Multiplayer;

public class MainMenuController : MonoBehaviour {

	public Text akceText;
	public GameObject akceUI;

	public Text experText;
	public GameObject experUI;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so other scripts can reach the menu only while it
	/// exists and find null afterwards.
	/// </summary>
	public static MainMenuController instance;
	private Resolution entranceResolution;

	/// <summary>
	/// Index into SceneLoader.instance.chapters. The arrow handlers step it by one, and
	/// UpdateChaptersScreen disables the previous arrow at 0 and the next arrow at the last index,
	/// which keeps it in range.
	/// </summary>
	public int currentChapter = 0;
	/// <summary>
	/// Index into the missions of the current chapter. It is reset by
	/// DecideCurrentMissionAsLastUnlocked whenever the chapter changes, but the mission arrows move
	/// it freely.
	/// </summary>
	public int currentMission = 0;

	public Button previousChapterButton;
	public Button nextChapterButton;

	public Button previousMissionButton;
	public Button nextMissionButton;

	public Button enterChapterButton;
	public Button enterMissionButton;

	public Button saveToCloudButton;

	public Text chapterNameText;
	public Text missionNameText;
	public Text chapterDescText;
	public Text missionDescText;
	public Text missionsLabelText;

	public Text usernameText;
	public Button userButton;
	public Button signOutButton;

	public Sprite userButtonEnabledSprite;
	public Sprite userButtonDisabledSprite;

	public Text minEnemiesValText;
	public Text maxEnemiesValText;

	public Slider minEnemiesSlider;
	public Slider maxEnemiesSlider;

	/// <summary>
	/// Start switches all of these off and then shows mainPanel alone; GetToLoadingMode switches
	/// every one of them off.
	/// </summary>
	public GameObject modeSelectionPanel;
	public GameObject singleModeSelectionPanel;
	public GameObject sureToExitPanel;
	public GameObject mainPanel;
	public GameObject storyMainPanel;
	public GameObject settingsPanel;
	public GameObject quickMatchPanel;
	public GameObject matchWaitingPanel;
	public GameObject chaptersPanel;


	public Slider musicVolumeSlider;

	public AudioSource bgMusicSource;

	public Toggle cameraAutoRotateToggle;

	public Toggle autoAimToggle;

	public Toggle showFPSToggle;

	public Toggle runWalkToggleToggle;

	/// <summary>
	/// Shown by GetToLoadingMode while a scene load is in progress; Start hides it.
	/// </summary>
	public GameObject loadingWheel;


	// Use this for initialization
	void Awake () {
		instance = this;
	}

	/// <summary>
	/// Order matters here. TheGame must exist before the controls are filled from it, and
	/// SceneLoader's MarkChaptersAndMissions runs before
	/// DecideCurrentChapterAndMissionAsLastUnlocked reads the chapters' isCompleted flags.
	/// </summary>
	void Start () {
		if(TheGame.instance == null){
			TheGame.instance = new TheGame();
			// On a failed load the freshly created TheGame is kept and only a log line is written.
			if(!TheGame.instance.LoadTheGame()){
				Debug.Log("Load Failed");
			}
		}
		if(sureToExitPanel){ sureToExitPanel.SetActive(false); }

		if(modeSelectionPanel){ modeSelectionPanel.SetActive(false); }
		if(chaptersPanel){ chaptersPanel.SetActive(false); }
		if(singleModeSelectionPanel){ singleModeSelectionPanel.SetActive(false); }
		if(matchWaitingPanel){ matchWaitingPanel.SetActive(false); }
		if(quickMatchPanel){ quickMatchPanel.SetActive(false); }
		if(storyMainPanel){storyMainPanel.SetActive(false); }
		if(settingsPanel){ settingsPanel.SetActive(false); }

		if(mainPanel){ mainPanel.SetActive(true); }

		if(musicVolumeSlider){
			// musicVolume is stored as a fraction, so it is scaled up by the slider maximum. For
			// example, 0.5 with maxValue 10 gives 5. MusicVolumeChanged divides it back.
			musicVolumeSlider.value = TheGame.instance.musicVolume * (musicVolumeSlider.maxValue);
		}

		if(maxEnemiesSlider){
			maxEnemiesSlider.value = TheGame.instance.maxEnemiesPref;
		}

		if(minEnemiesSlider){
			minEnemiesSlider.value = TheGame.instance.minEnemiesPref;
		}

		if(loadingWheel){
			loadingWheel.SetActive(false);
		}

		if(cameraAutoRotateToggle){
			cameraAutoRotateToggle.isOn = TheGame.instance.cameraAutoRotate;
		}

		if(autoAimToggle){
			autoAimToggle.isOn = TheGame.instance.autoAim;
		}

		if(showFPSToggle){
			showFPSToggle.isOn = TheGame.instance.showFrameRate;
		}

		if(runWalkToggleToggle){
			runWalkToggleToggle.isOn = TheGame.instance.runWalkToggle;
		}

		if(Social.localUser.authenticated){
			// Invoke finds the method by its string name after 0.5 seconds, so renaming
			// UpdateUserButtonWithSocialLocalUserName stops the name from showing, with no compile
			// error.
			Invoke("UpdateUserButtonWithSocialLocalUserName", 0.5f);
		}else{
			Debug.Log("Not Authenticated yet");
		}

		if(GPGController.instance){
			// OnDestroy clears this back-reference again.
			GPGController.instance.theMainMenuController = this;
		}

		if(SceneLoader.instance){
			SceneLoader.instance.SetCurrentGunItemFromThaGameInfo();
			SceneLoader.instance.MarkChaptersAndMissions();
		}

		DecideCurrentChapterAndMissionAsLastUnlocked();
		UpdateChaptersScreen();

		Resolution res = new Resolution();
		res = Screen.currentResolution;
		// Records the screen resolution at entry and logs it.
		entranceResolution = res;
		Debug.Log("Current resol: "+res.width+"x"+res.height+" - "+res.refreshRate+"hz");

		UpdateAkceText();
		UpdateExperText();
		if(TheGame.instance != null){
			if(akceUI){
				// The money and experience readouts appear only with more than two completed
				// scenes. With 3 both show; with 2 both stay hidden.
				if(TheGame.instance.completedScenes.Count > 2){
					akceUI.SetActive(true);
				}else{
					akceUI.SetActive(false);
				}
			}
			if(experUI){
				if(TheGame.instance.completedScenes.Count > 2){
					experUI.SetActive(true);
				}else{
					experUI.SetActive(false);
				}
			}
			// This is a one-time skill grant. It applies to a save with zero experience and all
			// four skills at 0 that has completed Scenes/RamiTekkeScene. Three skills go to 1 and
			// the save is written; fast reload stays 0. Because the levels are no longer all zero
			// afterwards, later starts skip this.
			if( TheGame.instance.experience == 0 && TheGame.instance.concentrationSkillLevel == 0 && TheGame.instance.quickSightingSkillLevel == 0 && TheGame.instance.fastReloadSkillLevel == 0 && TheGame.instance.horseRidingSkillLevel == 0 && TheGame.instance.IsSceneCompleted("Scenes/RamiTekkeScene") ){
				TheGame.instance.concentrationSkillLevel	= 1;
				TheGame.instance.quickSightingSkillLevel 	= 1;
				TheGame.instance.horseRidingSkillLevel 		= 1;
				TheGame.instance.SaveTheGame(false);
			}
		}
	}

	void OnDestroy(){
		instance = null;

		if(GPGController.instance){
			GPGController.instance.theMainMenuController = null;
		}
	}

	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// The loop walks every chapter and the last match wins. A chapter matches if it is incomplete
	/// while the one before it is complete, or if it is the final chapter and complete. For
	/// example, flags T,T,F,F give 2; T,T,T give 2; and F,F give 0 because index 0 never matches.
	/// </summary>
	public void DecideCurrentChapterAndMissionAsLastUnlocked(){
		currentChapter = 0;
		currentMission = 0;
		if(SceneLoader.instance && TheGame.instance != null){
			for(int i=0; i<SceneLoader.instance.chapters.Length;i++){
				Chapter tempChapter = SceneLoader.instance.chapters[i];
				if( !tempChapter.isCompleted && i>0 && SceneLoader.instance.chapters[i-1].isCompleted ){
					currentChapter = i;
					Debug.Log("Current Chapter decided as: "+currentChapter);
				}else if(i == SceneLoader.instance.chapters.Length-1 && tempChapter.isCompleted){
					currentChapter = i;
					Debug.Log("Current Chapter decided as: "+currentChapter);
				}
			}
			// The mission choice depends on currentChapter, so it must run after the chapter loop.
			DecideCurrentMissionAsLastUnlocked();
		}else{
			Debug.Log("SceneLoader problem");
		}
	}

	/// <summary>
	/// This uses the same scan over the current chapter's missions, but an unlocked mission is
	/// selected only if the chapter's cleared-gang and parkour counters meet its requirements;
	/// otherwise the one before it is selected. For example, flags T,T,F with 2 gangs cleared
	/// against a requirement of 3 give 1. If no mission matches, the result is 0. TheGame.instance
	/// must be non-null here.
	/// </summary>
	public void DecideCurrentMissionAsLastUnlocked(){
		currentMission = 0;
		if(SceneLoader.instance){
			Chapter tempChapter = SceneLoader.instance.chapters[currentChapter];
			for(int i=0; i<tempChapter.missions.Length;i++){
				Mission tempMission = tempChapter.missions[i];
				if(i>0 && !tempMission.isCompleted && tempChapter.missions[i-1].isCompleted){
					if( (TheGame.instance.chapterGangsCleared[currentChapter] >= tempMission.requiredGangsCleared) &&
						(TheGame.instance.chapterParkoursDone[currentChapter] >= tempMission.requiredParkoursDone) ){
						currentMission = i;
						Debug.Log("Current Mission decided as: "+currentMission);
					}else{
						currentMission = i-1;
						Debug.Log("Current Mission decided as: "+currentMission);
					}
				}
			}
		}else{
			Debug.Log("SceneLoader problem");
		}
	}

	/// <summary>
	/// The mission widgets are re-shown first, so a mission section hidden at the end for one
	/// chapter reappears when browsing to another chapter.
	/// </summary>
	public void UpdateChaptersScreen(){
		if(missionDescText){
			missionDescText.gameObject.SetActive(true);
		}
		if(missionNameText){
			missionNameText.gameObject.SetActive(true);
		}
		if(nextMissionButton){
			nextMissionButton.gameObject.SetActive(true);
		}
		if(previousMissionButton){
			previousMissionButton.gameObject.SetActive(true);
		}
		if(enterMissionButton){
			enterMissionButton.gameObject.SetActive(true);
		}
		if(missionsLabelText){
			missionsLabelText.gameObject.SetActive(true);
		}

		if(SceneLoader.instance){
			// The texts are filled only when localization is ready, but the button states below
			// are still updated.
			if( LocalizationManager.instance && LocalizationManager.instance.GetIsReady() ){
				if(SceneLoader.instance.chapters.Length > currentChapter){
					Chapter tempChapter = SceneLoader.instance.chapters[currentChapter];
					if(chapterNameText){
						chapterNameText.text = LocalizationManager.instance.GetLocalizedValue(tempChapter.nameKey);
					}
					if(chapterDescText){
						chapterDescText.text = LocalizationManager.instance.GetLocalizedValue(tempChapter.descriptionKey);
					}
					if(tempChapter.missions.Length > currentMission){
						Mission tempMission = tempChapter.missions[currentMission];
						if(missionNameText){
							missionNameText.text = LocalizationManager.instance.GetLocalizedValue(tempMission.nameKey);
						}
						if(missionDescText){
							missionDescText.text = LocalizationManager.instance.GetLocalizedValue(tempMission.descriptionKey);
						}
					}
				}
			}else{
				Debug.Log("Locman Problem");
			}

			/// Buttons' Appearance
			if(previousChapterButton){
				if(currentChapter == 0){
					previousChapterButton.interactable = false;
				}else{
					previousChapterButton.interactable = true;
				}
			}
			if(nextChapterButton){
				if(currentChapter == SceneLoader.instance.chapters.Length - 1){
					nextChapterButton.interactable = false;
				}else{
					nextChapterButton.interactable = true;
				}
			}
			// Unlike the text block above, this indexes without a length check, so currentChapter
			// must already be a valid index.
			Chapter tempChapter2 = SceneLoader.instance.chapters[currentChapter];
			if(tempChapter2 != null){
				if(previousMissionButton){
					if(currentMission == 0){
						previousMissionButton.interactable = false;
					}else{
						previousMissionButton.interactable = true;
					}
				}
				if(nextMissionButton){
					if(currentMission == tempChapter2.missions.Length - 1){
						nextMissionButton.interactable = false;
					}else{
						nextMissionButton.interactable = true;
					}
				}
			}

			if(enterChapterButton){
				// A chapter is enterable if it is the first one or the chapter before it is
				// completed.
				if( currentChapter == 0 || (currentChapter > 0 && SceneLoader.instance.chapters[currentChapter-1].isCompleted)){
					enterChapterButton.interactable = true;
				}else{
					enterChapterButton.interactable = false;
				}
			}
			if(enterMissionButton){
				// A mission is enterable only if its chapter is enterable and the selected mission
				// is itself completed. enterChapterButton must be assigned whenever
				// enterMissionButton is, since its state is read here.
				if(enterChapterButton.IsInteractable() && tempChapter2.missions.Length > 0 && tempChapter2.missions[currentMission].isCompleted){
					enterMissionButton.interactable = true;
				}else{
					enterMissionButton.interactable = false;
				}
			}

			// A chapter with no missions, or with one mission whose scene is the chapter's own
			// scene, has its whole mission section hidden, which leaves only chapter entry.
			if(
				(tempChapter2.missions.Length == 1 && (tempChapter2.sceneFileName.Equals(tempChapter2.missions[0].sceneFile))) 	||
				(tempChapter2.missions.Length == 0)){
				if(missionDescText){
					missionDescText.gameObject.SetActive(false);
				}
				if(missionNameText){
					missionNameText.gameObject.SetActive(false);
				}
				if(nextMissionButton){
					nextMissionButton.gameObject.SetActive(false);
				}
				if(previousMissionButton){
					previousMissionButton.gameObject.SetActive(false);
				}
				if(enterMissionButton){
					enterMissionButton.gameObject.SetActive(false);
				}
				if(missionsLabelText){
					missionsLabelText.gameObject.SetActive(false);
				}
			}
		}else{
			Debug.Log("Sceneloader instance missing");
		}
	}

	public void EnterChapterButtonClicked(){
		if(SceneLoader.instance){
			// lastEnteredChapter is recorded before the load so SceneLoader knows the chapter of
			// the scene it is opening.
			SceneLoader.instance.lastEnteredChapter = currentChapter;
			Debug.Log("ENTERING: "+SceneLoader.instance.chapters[currentChapter].sceneFileName);
			GetToLoadingMode();
			SceneLoader.instance.LoadScene(SceneLoader.instance.chapters[currentChapter].sceneFileName);
		}else{
			Debug.Log("Sceneloader problem");
		}
	}

	public void EnterMissionButtonClicked(){
		if(SceneLoader.instance){
			SceneLoader.instance.lastEnteredChapter = currentChapter;
			Debug.Log("ENTERING: "+SceneLoader.instance.chapters[currentChapter].missions[currentMission].sceneFile);
			GetToLoadingMode();
			SceneLoader.instance.LoadScene(SceneLoader.instance.chapters[currentChapter].missions[currentMission].sceneFile);
			// The mission's base rewards are copied onto SceneLoader after the load call.
			SceneLoader.instance.nextMissionBaseRewardAkce = 	SceneLoader.instance.chapters[currentChapter].missions[currentMission].rewardAkce;
			SceneLoader.instance.nextMissionBaseRewardExper = 	SceneLoader.instance.chapters[currentChapter].missions[currentMission].rewardExper;
		}else{
			Debug.Log("Sceneloader problem");
		}
	}

	/// <summary>
	/// There is no bound check here; this relies on the button being disabled at chapter 0. The
	/// mission is then re-picked for the new chapter.
	/// </summary>
	public void PreviousChapterButtonClicked(){
		currentChapter--;
		DecideCurrentMissionAsLastUnlocked();
		UpdateChaptersScreen();
	}

	public void NextChapterButtonClicked(){
		currentChapter++;
		DecideCurrentMissionAsLastUnlocked();
		UpdateChaptersScreen();
	}

	/// <summary>
	/// Mission arrows only move the index and refresh the screen; they do not re-run the unlock
	/// checks.
	/// </summary>
	public void PreviousMissionButtonClicked(){
		currentMission--;
		UpdateChaptersScreen();
	}

	public void NextMissionButtonClicked(){
		currentMission++;
		UpdateChaptersScreen();
	}

	///Story
	public void StoryContinueButtonClicked(){
		if(SceneLoader.instance){
			bool foundStory = false;
			for(int i=0; i<SceneLoader.instance.chapters.Length;i++){
				Chapter tempChapter = SceneLoader.instance.chapters[i];
				if(!tempChapter.isCompleted){
					Debug.Log("ENTERING: "+tempChapter.sceneFileName);
					GetToLoadingMode();
					SceneLoader.instance.lastEnteredChapter = i;
					SceneLoader.instance.LoadScene(tempChapter.sceneFileName);
					foundStory = true;
					break;
				}
			}
			if(!foundStory){
				GetToLoadingMode();
				SceneLoader.instance.lastEnteredChapter = SceneLoader.instance.chapters.Length-1;
				SceneLoader.instance.LoadScene(SceneLoader.instance.chapters[SceneLoader.instance.chapters.Length-1].sceneFileName);
			}
		}else{
			Debug.Log("No Sceneleoader instance");
		}
	}

	/// <summary>
	/// Cloud saving is handed entirely to TheGame.ShowSelectUI.
	/// </summary>
	public void SaveToCloudButtonClicked(){
		Debug.Log("Save button clicked");
		Debug.Log("Calling ShowSelectUI");
		if(TheGame.instance != null){
			TheGame.instance.ShowSelectUI();
		}
	}

	public void StoryChaptersButtonClicked(){
		if(storyMainPanel){
			storyMainPanel.SetActive(false);
		}
		if(chaptersPanel){
			chaptersPanel.SetActive(true);
		}
	}

	public void ChaptersBackButtonClicked(){
		if(storyMainPanel){
			storyMainPanel.SetActive(true);
		}
		if(chaptersPanel){
			chaptersPanel.SetActive(false);
		}
	}

	public void StoryMainPanelBackButtonClicked(){
		if(storyMainPanel){
			storyMainPanel.SetActive(false);
		}
		if(mainPanel){
			mainPanel.SetActive(true);
		}
	}

	//Online
	public void QuickMatchBackButtonClicked(){
		if(quickMatchPanel){
			quickMatchPanel.SetActive(false);
		}
		if(mainPanel){
			mainPanel.SetActive(false);
		}
		if(modeSelectionPanel){
			modeSelectionPanel.SetActive(true);
		}
		PlayGamesPlatform.Instance.RealTime.LeaveRoom();
	}

	/// <summary>
	/// The sign-in check is skipped in the macOS editor. When the user is not signed in elsewhere,
	/// sign-in is started instead of opening the panel.
	/// </summary>
	public void OnlineButtonClicked(){
		//Start a game
		if(Social.localUser.authenticated || Application.platform == RuntimePlatform.OSXEditor){
			if(quickMatchPanel){
				quickMatchPanel.SetActive(true);
			}
			if(mainPanel){
				mainPanel.SetActive(false);
			}
			if(modeSelectionPanel){
				modeSelectionPanel.SetActive(false);
			}
		}else{
			Debug.Log("LocalUser not authed");
			UserButtonClicked();
		}
	}

	public void UpdateUserButtonWithSocialLocalUserName(){
		UpdateUserButtonWith(Social.localUser.userName);
	}

	/// <summary>
	/// The enabled sprite is applied only when both the button and the sprite are assigned.
	/// </summary>
	public void UpdateUserButtonWith(string username){
		if(usernameText){
			usernameText.text = username;
		}else{
			Debug.Log("usernameText is Null");
		}
		if(userButton && userButtonEnabledSprite){
			userButton.image.sprite = userButtonEnabledSprite;
		}
	}

	public void UserButtonClicked(){
		if(GPGController.instance){
			GPGController.instance.CallAuthenticateToGPG();
		}
	}

	/// <summary>
	/// The username falls back to a fixed placeholder when localization is not ready.
	/// </summary>
	public void SignOutButtonClicked(){
		if(GPGController.instance){
			GPGController.instance.CallSignOutFromGPG();
		}
		//Update Username
		if(usernameText){
			if(LocalizationManager.instance && LocalizationManager.instance.GetIsReady()){
				usernameText.text = LocalizationManager.instance.GetLocalizedValue("not_signed_in");
			}else{
				usernameText.text = "    -    ";
			}
		}
		if(userButton && userButtonDisabledSprite){
			userButton.image.sprite = userButtonDisabledSprite;
		}
	}

	/// <summary>
	/// Routing depends on progress. Without the tutorial done, the tutorial loads. With the
	/// tutorial done but not CiftlikScene, that scene loads as chapter 0. With both done, the story
	/// panel opens. SceneLoader.instance must exist on the loading branches.
	/// </summary>
	public void StartButtonClicked(){
		if(TheGame.instance != null){
			if(TheGame.instance.IsSceneCompleted("Scenes/TutorialScene")){
				if(TheGame.instance.IsSceneCompleted("Scenes/CiftlikScene")){
					if(mainPanel){
						mainPanel.SetActive(false);
					}
					if(storyMainPanel){
						storyMainPanel.SetActive(true);
					}
				}else{
					GetToLoadingMode();
					SceneLoader.instance.lastEnteredChapter = 0;
					SceneLoader.instance.LoadScene("Scenes/CiftlikScene");
				}
			}else{
				//Load Tutorial
				GetToLoadingMode();
				SceneLoader.instance.LoadScene("Scenes/TutorialScene");
			}
		}else{
			Debug.Log("Something wrong, theGame instance null");
		}
	}

	/// <summary>
	/// Toggle handlers only change TheGame in memory. BackFromSettingsButtonClicked writes them to
	/// disk with SaveTheGame.
	/// </summary>
	public void CameraAutoRotateToggleValueChanged(){
		if(TheGame.instance != null && cameraAutoRotateToggle){
			TheGame.instance.cameraAutoRotate = cameraAutoRotateToggle.isOn;
		}
	}

	public void RunWalkToggleToggleValueChanged(){
		if(TheGame.instance != null && runWalkToggleToggle){
			TheGame.instance.runWalkToggle = runWalkToggleToggle.isOn;
		}
	}

	public void AutoAimToggleValueChanged(){
		if(TheGame.instance != null && autoAimToggle){
			TheGame.instance.autoAim = autoAimToggle.isOn;
		}
	}

	public void ShowFPSToggleValueChanged(){
		if(TheGame.instance != null && showFPSToggle){
			TheGame.instance.showFrameRate = showFPSToggle.isOn;
		}
	}

	public void ExitButtonClicked(){
		if(sureToExitPanel && mainPanel){
			sureToExitPanel.SetActive(true);
			mainPanel.SetActive(false);
		}
	}

	public void SureExitButtonClicked(){
		Debug.Log("Quitting");
		Application.Quit();
	}

	/// <summary>
	/// Called before every LoadScene in this class. It hides every panel plus the user and sign-out
	/// buttons and shows the loading wheel.
	/// </summary>
	public void GetToLoadingMode(){
		if(loadingWheel){
			loadingWheel.SetActive(true);
		}
		if(chaptersPanel){ chaptersPanel.SetActive(false); }
		if(mainPanel){ mainPanel.SetActive(false); }
		if(storyMainPanel){storyMainPanel.SetActive(false); }
		if(singleModeSelectionPanel){ singleModeSelectionPanel.SetActive(false); }
		if(matchWaitingPanel){ matchWaitingPanel.SetActive(false); }
		if(modeSelectionPanel){ modeSelectionPanel.SetActive(false); }
		if(quickMatchPanel){ quickMatchPanel.SetActive(false); }
		if(settingsPanel){ settingsPanel.SetActive(false); }
		if(sureToExitPanel){ sureToExitPanel.SetActive(false); }

		if(userButton){ userButton.gameObject.SetActive(false); }
		if(signOutButton){ signOutButton.gameObject.SetActive(false); }
	}

	public void TutorialGoButtonClicked(){
		GetToLoadingMode();
		SceneLoader.instance.LoadScene("Scenes/TutorialScene");
	}

	public void HuntButtonClicked(){
		GetToLoadingMode();
		SceneLoader.instance.LoadScene("Scenes/TownScene");
	}

	//Main Mode
	public void StoryButtonClicked(){
		//Main Mode
		if(TheGame.instance != null){
			if(TheGame.instance.IsSceneCompleted("Scenes/CiftlikScene")){
				if(storyMainPanel){
					storyMainPanel.SetActive(true);
				}
				if(singleModeSelectionPanel){
					singleModeSelectionPanel.SetActive(false);
				}
			}else{
				if(SceneLoader.instance){
					GetToLoadingMode();
					SceneLoader.instance.LoadScene("Scenes/CiftlikScene");
				}
			}
		}else{
			Debug.Log("TheGame instance is null");
		}
	}

	public void OfflineGoButtonClicked(){
		if(modeSelectionPanel){
			modeSelectionPanel.SetActive(false);
		}
		if(singleModeSelectionPanel){
			singleModeSelectionPanel.SetActive(true);
		}
	}

	public void SingleModeSelectionBackButtonClicked(){
		if(mainPanel){
			mainPanel.SetActive(true);
		}
		if(singleModeSelectionPanel){
			singleModeSelectionPanel.SetActive(false);
		}
	}

	public void BackFromExitButtonClicked(){
		if(sureToExitPanel && mainPanel){
			sureToExitPanel.SetActive(false);
			mainPanel.SetActive(true);
		}
	}

	public void BackFromModeSelectionButtonClicked(){
		if(mainPanel){
			mainPanel.SetActive(true);
		}
		if(modeSelectionPanel){
			modeSelectionPanel.SetActive(false);
		}
	}

	public void SettingsButtonClicked(){
		if(mainPanel){
			mainPanel.SetActive(false);
		}
		if(settingsPanel){
			settingsPanel.SetActive(true);
		}
	}

	/// <summary>
	/// Leaving settings is where the toggle, slider and volume changes get saved.
	/// </summary>
	public void BackFromSettingsButtonClicked(){
		if(mainPanel){
			mainPanel.SetActive(true);
		}
		if(settingsPanel){
			settingsPanel.SetActive(false);
		}
		if(TheGame.instance != null){
			TheGame.instance.SaveTheGame(false);
		}else{
			Debug.Log("TheGame instance is NULL.");
		}
	}

	/// <summary>
	/// Selects the quality level whose name matches exactly. If no level has that name nothing
	/// changes, and if several do the last one wins.
	/// </summary>
	public void QualityFastestButtonClicked(){
		string [] qs = QualitySettings.names;
		for(int i=0;i<qs.Length;i++){
			if(qs[i].Equals("Fastest")){
				Debug.Log("Setting: "+i);
				QualitySettings.SetQualityLevel(i);
			}
		}
	}

	public void QualityFastButtonClicked(){
		string [] qs = QualitySettings.names;
		for(int i=0;i<qs.Length;i++){
			if(qs[i].Equals("Fast")){
				Debug.Log("Setting: "+i);
				QualitySettings.SetQualityLevel(i);
			}
		}
	}
	public void QualitySimpleButtonClicked(){
		string [] qs = QualitySettings.names;
		for(int i=0;i<qs.Length;i++){
			if(qs[i].Equals("Simple")){
				Debug.Log("Setting: "+i);
				QualitySettings.SetQualityLevel(i);
			}
		}
	}
	public void QualityGoodButtonClicked(){
		string [] qs = QualitySettings.names;
		for(int i=0;i<qs.Length;i++){
			if(qs[i].Equals("Good")){
				Debug.Log("Setting: "+i);
				QualitySettings.SetQualityLevel(i);
			}
		}
	}
	public void QualityBeautifulButtonClicked(){
		string [] qs = QualitySettings.names;
		for(int i=0;i<qs.Length;i++){
			if(qs[i].Equals("Beautiful")){
				Debug.Log("Setting: "+i);
				QualitySettings.SetQualityLevel(i);
			}
		}
	}
	public void QualityFantasticButtonClicked(){
		string [] qs = QualitySettings.names;
		for(int i=0;i<qs.Length;i++){
			if(qs[i].Equals("Fantastic")){
				Debug.Log("Setting: "+i);
				QualitySettings.SetQualityLevel(i);
			}
		}
	}

	/// <summary>
	/// Keeps min no greater than max by pushing the max slider up. For example, max 3 with min
	/// moved to 5 sets max to 5. The stored preference is the slider value truncated to an int.
	/// </summary>
	public void MinEnemiesChanged(){
		if(minEnemiesSlider && minEnemiesValText){
			minEnemiesValText.text = ""+(int)(minEnemiesSlider.value);
			if(maxEnemiesSlider){
				if(maxEnemiesSlider.value < minEnemiesSlider.value){
					maxEnemiesSlider.value = minEnemiesSlider.value;
				}
			}
		}
		if(TheGame.instance != null && minEnemiesSlider){
			TheGame.instance.minEnemiesPref = (int)minEnemiesSlider.value;
		}
	}

	/// <summary>
	/// This mirrors MinEnemiesChanged. Lowering max below min pulls min down, for example min 6
	/// with max moved to 4 sets min to 4.
	/// </summary>
	public void MaxEnemiesChanged(){
		if(maxEnemiesSlider && maxEnemiesValText){
			maxEnemiesValText.text = ""+(int)(maxEnemiesSlider.value);
			if(minEnemiesSlider){
				if(minEnemiesSlider.value > maxEnemiesSlider.value){
					minEnemiesSlider.value = maxEnemiesSlider.value;
				}
			}
		}
		if(TheGame.instance != null && maxEnemiesSlider){
			TheGame.instance.maxEnemiesPref = (int)(maxEnemiesSlider.value);
		}
	}

	/// <summary>
	/// Opens the waiting panel and asks GPGController for a quick game sized by the two sliders,
	/// truncated to ints. The save with true runs whether or not a game was requested.
	/// </summary>
	public void GoToOnlineBattleButtonClicked(){
		if(Social.localUser.authenticated || Application.platform == RuntimePlatform.OSXEditor){
			if(GPGController.instance){
				if(matchWaitingPanel){
					matchWaitingPanel.SetActive(true);
				}
				if(quickMatchPanel){
					quickMatchPanel.SetActive(false);
				}
				GPGController.instance.CreateRealTimeQuickGameWithGPG((int)(minEnemiesSlider.value), (int)(maxEnemiesSlider.value));
			}
		}
		if(TheGame.instance != null){
			TheGame.instance.SaveTheGame(true);
		}else{
			Debug.Log("TheGame instance is NULL.");
		}
	}

	/// <summary>
	/// Goes back to the quick match panel, clears GPGController's waiting-room flag, and leaves the
	/// room only when signed in.
	/// </summary>
	public void MatchWaitingExitButtonClicked(){
		if(mainPanel){
			mainPanel.SetActive(false);
		}
		if(matchWaitingPanel){
			matchWaitingPanel.SetActive(false);
		}
		if(quickMatchPanel){
			quickMatchPanel.SetActive(true);
		}
		if(modeSelectionPanel){
			modeSelectionPanel.SetActive(false);
		}
		if(GPGController.instance){
			GPGController.instance.showingWaitingRoom = false;
		}
		if(Social.localUser.authenticated){
			PlayGamesPlatform.Instance.RealTime.LeaveRoom();
		}
	}

	/// <summary>
	/// Stores the slider position as a fraction of its maximum. For example, 3 of 10 gives 0.3,
	/// which is also applied straight to the background music source.
	/// </summary>
	public void MusicVolumeChanged(){
		if(TheGame.instance != null){
			if(musicVolumeSlider){
				TheGame.instance.musicVolume = (musicVolumeSlider.value/musicVolumeSlider.maxValue);
			}
			if(bgMusicSource){
				bgMusicSource.volume = TheGame.instance.musicVolume;
			}
		}
	}

	/// <summary>
	/// Shows TheGame's money value as plain text; UpdateExperText does the same for experience.
	/// </summary>
	public void UpdateAkceText(){
		if(akceText && TheGame.instance != null){
			akceText.text = ""+(TheGame.instance.akce);
		}
	}

	public void UpdateExperText(){
		if(experText && TheGame.instance != null){
			experText.text = ""+(TheGame.instance.experience);
		}
	}
}
