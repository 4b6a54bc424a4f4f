/*
 * Runs the startup scene. It sets static platform flags that other scripts read, and creates and
 * loads TheGame when none exists, marking a first opening if the load fails. It picks Turkish or
 * English text from the system language, then waits for localization before loading the main menu.
 * Start is a coroutine, so the wait yields each frame instead of blocking.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class StartupManager : MonoBehaviour {

    /// <summary>
    /// On the macOS editor only, this forces Turkish even when the system language is different.
    /// </summary>
    public bool isAlwaysTurkish = false;
    /// <summary>
    /// Static, so these values outlive this scene and need no reference to read; isPC and isEditor
    /// are only ever set to true here.
    /// </summary>
    public static bool isPC = false;
    public static bool isEditor = false;
    public static bool isTester = false;

    /// <summary>
    /// Set when LoadTheGame reports failure, which is treated as a launch with no save.
    /// </summary>
    public static bool isFirstOpening = false;


    // Use this for initialization
    IEnumerator Start () {

        // Desktop and Universal Windows players plus the editors count as PC; any other platform
        // leaves the flag false.
        if(Application.platform == RuntimePlatform.WindowsEditor 
            || Application.platform == RuntimePlatform.WindowsPlayer
            || Application.platform == RuntimePlatform.LinuxEditor
            || Application.platform == RuntimePlatform.OSXEditor
            || Application.platform == RuntimePlatform.OSXPlayer
            || Application.platform == RuntimePlatform.WSAPlayerARM
            || Application.platform == RuntimePlatform.WSAPlayerX64
            || Application.platform == RuntimePlatform.WSAPlayerX86
            || Application.platform == RuntimePlatform.LinuxPlayer
            || Application.platform == RuntimePlatform.OSXDashboardPlayer
            )
        {
            isPC = true;
        }

        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.LinuxEditor)
        {
            isEditor = true;

        }

        Debug.Log("Data path: " + Application.dataPath);
        Debug.Log("Persistant Data path: " + Application.persistentDataPath);
        Debug.Log("Streaming Assets path: " + Application.streamingAssetsPath);

        if (TheGame.instance==null)
        {
            Debug.Log("Creating new TheGame Instance");
            TheGame.instance = new TheGame();

            if(TheGame.instance.LoadTheGame())
            {
                Debug.Log("Loaded The Game");
            }
            else
            {
                Debug.Log("Load Failed");
                isFirstOpening = true;
            }
        }
        else
        {
            Debug.Log("Already have a game instance");
        }

 
        // Set the Language
        if(LocalizationManager.instance != null)
        {
            // Example: an English system language on the macOS editor with isAlwaysTurkish set
            // loads the Turkish file.
            if (Application.systemLanguage == SystemLanguage.Turkish || (isAlwaysTurkish && Application.platform == RuntimePlatform.OSXEditor))
            {
                LocalizationManager.instance.LoadLocalizedText("localizedText_tr.json");
            }
            else
            {
                LocalizationManager.instance.LoadLocalizedText("localizedText_en.json");
            }
        }
        else
        {
            Debug.Log("LocalizationManager instance is NULL on the StartupManager.");
        }

        // Wait until locaman is ready
        while (LocalizationManager.instance != null && !LocalizationManager.instance.GetIsReady())
        {
            // Checks once per frame. With no manager the loop is skipped and the menu loads at
            // once.
            Debug.Log("Loc Manager Not Ready!");
            yield return null;
        }

        if(SceneLoader.instance)
        {
            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // Only on the SceneLoader path does iOS get a 60 fps target before the menu loads.
                Application.targetFrameRate = 60;
            }

            SceneLoader.instance.LoadScene("Scenes/MainMenuScene");
        }
        else
        {
            Debug.Log("Sceneloader instance not exist");
            SceneManager.LoadScene("Scenes/MainMenuScene"); 

        }


        

    }
	
}
