/*
 * Runs a skill-training screen. Next and previous buttons step through the serialized skills
 * array, and each step calls UpdateTheScreen. That method reads the shown skill's stored level
 * from TheGame, works out the next level's cost, sets the learn button and fills in the localized
 * texts. UpdateTheScreen also stores the shown skill's cost, level and key in the lastLooked
 * fields. LearnButtonClicked spends from those stored values, so it relies on UpdateTheScreen
 * having run for the skill on screen. Awake and Start create a TheGame or a LocalizationManager
 * when none exists, then load saved data or English text.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Serializable so Unity shows and stores each Skill's fields in the inspector, for example as
/// entries of the controller's skills array.
/// </summary>
[System.Serializable]
public class Skill // Custom class
{
    public Sprite iconSprite;
    /// <summary>
    /// The key serves as the localized name key and, with "_desc" added, as the description key. It
    /// also picks which TheGame level field the skill uses, and only "concentration",
    /// "quick_sighting", "fast_reload" and "horse_riding" map to one.
    /// </summary>
    public string skillNameKey = "skll_nm_ky";
    public int baseCost = 10;
    public float costIncreasePowerBase = 2; // Her seviye atladığında üssüne bir kere yükselip baseCost ile çarpılmasına karar verdim
    /// <summary>
    /// Once the stored level reaches this value, the learn button is hidden and the status shows
    /// "learned".
    /// </summary>
    public int maxLevel = 6;
}

public class SeclusionSceneController : MonoBehaviour  // Actually Training House Scene. This controls the skill development.
{
    public Skill[] skills;
    public GameObject loadingWheel;
    public Button nextSkillButton;
    public Button previousSkillButton;
    public Button exitButton;
    public Button learnButton;
    public Text experText;
    public Text skillNameText;
    public Text skillDescText;
    public Text skillStatusText;
    public Text skillRequiresText;
    public Text learnButtonText;
    public Image skillAvatarImage;
    /// <summary>
    /// The next and previous handlers change this by one and rely on UpdateTheScreen disabling
    /// those buttons at each end.
    /// </summary>
    public int currentSkillIndex;
    public AudioSource learnAudioSource;
    /// <summary>
    /// These hold the skill last shown by UpdateTheScreen. Before the first refresh, the 999 cost
    /// and empty ID mean a click either fails the experience check or lands in the refund branch.
    /// </summary>
    private int lastLookedSkillCost = 999, lastLookedSkillLevel = 99;
    private string lastLookedSkillID = string.Empty;

	/// <summary>
	/// TheGame is created and loaded only when none exists, so opening this scene directly still
	/// has save data, and an instance from earlier scenes is kept.
	/// </summary>
	private void Awake()
    {
        if(TheGame.instance==null)
        {
            Debug.Log("Creating new TheGame Instance");
            TheGame.instance = new TheGame();

            if (TheGame.instance.LoadTheGame())
            {
                Debug.Log("Loaded The Game");
            }
            else
            { 
                Debug.Log("Load Failed");
            }
        }
    }

    // Use this for initialization
	void Start () 
    {
        // The wheel starts hidden; GetToLoadingMode shows it when the player leaves the scene.
        if (loadingWheel)
        {
            loadingWheel.gameObject.SetActive(false);
        }

        // First refresh. If localization is not ready yet, the texts are left as they are and only
        // a log line is written.
        UpdateTheScreen();

        // When the scene opens without a manager, a LocMan object is given the component and
        // English text is requested.
        if (!LocalizationManager.instance) // if no Localization manager
        {
            Debug.Log("Creating new Locaman instance");
            LocalizationManager locMan = new LocalizationManager(); // create one
            GameObject container = new GameObject("LocMan");
            container.AddComponent(locMan.GetType());
            LocalizationManager.instance.LoadLocalizedText("localizedText_en.json");

            // A second refresh after a short delay lets the texts fill in once the new manager has
            // loaded.
            Invoke("UpdateTheScreen", 0.1f); // Update itself with 0.1 sec delay
        }

        // Report mode
        if(StartupManager.isTester)
        {
            Debug.Log("Yes is tester! ");
            // For testers, Report runs two seconds later and overwrites the description with a
            // horse count.
            Invoke("Report", 2);
        }
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void Report()
    {
        Debug.Log("Report comes... ");

        RideableHorse[] ourHorses = FindObjectsOfType<RideableHorse>();

        if(skillDescText) {
            skillDescText.text = "Horses: " + ourHorses.Length;
        }



    }

    public void GetToLoadingMode() // Canvas'a bakan loading wheel'i açtıktan sonra diğerlerine dokunulmaması için koydum
    {
        if (loadingWheel)
        {
            loadingWheel.SetActive(true);
        }

        // Hiding exit stops a second ExitButtonClicked while the next scene is loading.
        if(exitButton)
        {
            exitButton.gameObject.SetActive(false);
        }

    }


    /// <summary>
    /// Steps run in this order: level lookup, cost, cache, learn button state, localized texts,
    /// navigation buttons and experience text. The last two steps run even when the index is past
    /// the end.
    /// </summary>
    public void UpdateTheScreen()
    {
        if(currentSkillIndex<skills.Length)
        {
            string skillID = skills[currentSkillIndex].skillNameKey;

            // A skill without an icon keeps whatever sprite was shown before.
            if (skills[currentSkillIndex].iconSprite)
            {
                skillAvatarImage.sprite = skills[currentSkillIndex].iconSprite;
            }

            // The level stays 0 when there is no TheGame, so the cost falls back to baseCost.
            int currentSkillLevel=0;

            if(TheGame.instance!=null)
            {
                if (skillID.Equals("concentration"))
                {
                    currentSkillLevel = TheGame.instance.concentrationSkillLevel;
                }
                else if (skillID.Equals("quick_sighting"))
                {
                    currentSkillLevel = TheGame.instance.quickSightingSkillLevel;
                }
                else if (skillID.Equals("fast_reload"))
                {
                    currentSkillLevel = TheGame.instance.fastReloadSkillLevel;
                }
                else if (skillID.Equals("horse_riding"))
                {
                    currentSkillLevel = TheGame.instance.horseRidingSkillLevel;
                }
                else
                {
                    // An unknown key gets level 99, which hides the learn button and shows
                    // "learned" whenever maxLevel is 99 or less.
                    currentSkillLevel = 99;
                }

            }


            // Example: with baseCost 10, base 2 and level 3, the cost is 10 * 2^3 = 80, and at
            // level 0 it is 10. The float result is truncated to int.
            int costForCurrentLevel = (int) (skills[currentSkillIndex].baseCost * Mathf.Pow(skills[currentSkillIndex].costIncreasePowerBase,currentSkillLevel));


            // LearnButtonClicked charges exactly this cost and raises the skill with this key.
            lastLookedSkillCost = costForCurrentLevel;
            lastLookedSkillLevel = currentSkillLevel;
            lastLookedSkillID = skillID;

            if(learnButton && TheGame.instance != null)
            {
                // A cost of 0 or less keeps the button disabled even when there is enough
                // experience.
                if(costForCurrentLevel>0 && costForCurrentLevel <= TheGame.instance.experience)
                {
                    learnButton.interactable = true;
                }
                else
                {
                    learnButton.interactable = false;
                }

                // At max level the button is hidden rather than just disabled.
                if(currentSkillLevel>= skills[currentSkillIndex].maxLevel)
                {
                    learnButton.gameObject.SetActive(false);
                }
                else
                {
                    learnButton.gameObject.SetActive(true);
                }
            }

            if (LocalizationManager.instance && LocalizationManager.instance.GetIsReady())
            {
                if (skillNameText)
                {
                    skillNameText.text = LocalizationManager.instance.GetLocalizedValue(skillID);
                }

                if (skillDescText)
                {
                    skillDescText.text = LocalizationManager.instance.GetLocalizedValue(skillID + "_desc");
                }

                // Both texts must exist. At max level learnButtonText keeps its last value, since
                // the button is hidden anyway.
                if (skillStatusText && learnButtonText)
                {
                    if(currentSkillLevel >= skills[currentSkillIndex].maxLevel)
                    {
                        skillStatusText.text = LocalizationManager.instance.GetLocalizedValue("learned");
                    }
                    else if(currentSkillLevel == 0)
                    {
                        skillStatusText.text = LocalizationManager.instance.GetLocalizedValue("not_learned");
                        learnButtonText.text = LocalizationManager.instance.GetLocalizedValue("learn");
                    }
                    else
                    {
                        // Example: at level 2 this shows the localized "level" word followed by ":
                        // 2".
                        skillStatusText.text = LocalizationManager.instance.GetLocalizedValue("level") + ": " + (currentSkillLevel);
                        learnButtonText.text = LocalizationManager.instance.GetLocalizedValue("improve");
                    }
                }

                if (skillRequiresText)
                {
                    string requiresText = string.Empty;

                    // At max level the requirement text is left empty.
                    if (currentSkillLevel >= skills[currentSkillIndex].maxLevel)
                    {

                    }
                    else
                    {

                        // Turkish puts the cost before "requires_experience". Other languages
                        // write the prefix, a colon, the cost and "experience", so level 1 at cost
                        // 20 becomes "<next_level_requires>: 20 <experience>".
                        if (Application.systemLanguage == SystemLanguage.Turkish)
                        {
                            if (currentSkillLevel > 0)
                            {
                                requiresText += LocalizationManager.instance.GetLocalizedValue("next_level") + " ";
                            }
                            requiresText += costForCurrentLevel + " " + LocalizationManager.instance.GetLocalizedValue("requires_experience");
                        }
                        else
                        {
                            if (currentSkillLevel > 0)
                            {
                                requiresText += LocalizationManager.instance.GetLocalizedValue("next_level_requires");
                            }
                            else
                            {
                                requiresText += LocalizationManager.instance.GetLocalizedValue("requires");
                            }
                            requiresText += ": " + costForCurrentLevel + " " + LocalizationManager.instance.GetLocalizedValue("experience");
                        }
                    }

                    skillRequiresText.text = requiresText;
                }
            }
            else
            {
                Debug.Log("Locaman Problem");
                if(!LocalizationManager.instance)
                {
                    Debug.Log("instance is not here");
                }
                else if(!LocalizationManager.instance.GetIsReady())
                {
                    Debug.Log("instance is not ready");

                }
            }
           
        }

        if(previousSkillButton)
        {
            // Previous is disabled at index 0 and next at the last index. With an empty array both
            // end up disabled.
            if(currentSkillIndex<1)
            {
                previousSkillButton.interactable = false;
            }
            else
            {
                previousSkillButton.interactable = true;
            }
        }

        if (nextSkillButton)
        {
            if (currentSkillIndex >=skills.Length-1)
            {
                nextSkillButton.interactable = false;
            }
            else
            {
                nextSkillButton.interactable = true;
            }
        }

        // Exper text guncellemesi
        UpdateExperText();

    }

    public void UpdateExperText()
    {
        if(experText && TheGame.instance!=null)
        {
            experText.text = "" + TheGame.instance.experience;
        }
    }


    public void ExitButtonClicked()
    {
        GetToLoadingMode();

        if(SceneLoader.instance)
        {
            // Returns to the scene of the chapter last entered, looked up in SceneLoader's
            // chapters.
            SceneLoader.instance.LoadScene(SceneLoader.instance.chapters[SceneLoader.instance.lastEnteredChapter].sceneFileName);
        }
        else
        {
            Debug.Log("No SceneLoader. Going to startup");
            // Without a SceneLoader, the startup scene is loaded directly.
            SceneManager.LoadScene("Scenes/StartupScene");
        }
    }

    public void LearnButtonClicked()
    {
        if(TheGame.instance!=null)
        {
            // The check uses the stored cost, not the button state, so it depends on the last
            // refresh matching the shown skill.
            if(TheGame.instance.experience >= lastLookedSkillCost)
            {
                TheGame.instance.experience -= lastLookedSkillCost;

                // skill output
                if(lastLookedSkillID.Equals("concentration"))
                {
                    TheGame.instance.concentrationSkillLevel++;
                }
                else if (lastLookedSkillID.Equals("quick_sighting"))
                {
                    TheGame.instance.quickSightingSkillLevel++;
                }
                else if (lastLookedSkillID.Equals("horse_riding"))
                {
                    TheGame.instance.horseRidingSkillLevel++;
                }
                else if (lastLookedSkillID.Equals("fast_reload"))
                {
                    TheGame.instance.fastReloadSkillLevel++;
                }
                else
                {
                    // For an unknown key the deducted experience is given back, but the sound,
                    // save and refresh below still run.
                    TheGame.instance.experience += lastLookedSkillCost;
                }

                if(learnAudioSource)
                {
                    learnAudioSource.Play();
                }

                // Saving right away keeps the new level and the reduced experience.
                TheGame.instance.SaveTheGame(true);

                // The refresh works out the next level's cost and updates the button for the new
                // balance.
                UpdateTheScreen();

            }
        }
    }


    public void PreviousSkillButtonClicked()
    {
        // No bounds check here; this relies on the button being disabled at index 0.
        currentSkillIndex--;
        UpdateTheScreen();
    }

    public void NextSkillButtonClicked()
    {
        // Relies on the next button being disabled at the last index.
        currentSkillIndex++;
        UpdateTheScreen();
    }

}
