using UnityEngine;
using System.Collections.Generic;
using System.IO;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

/// <summary>
/// The save: progress, currency, skills and settings. A plain class, kept in a JSON file in
/// Application.persistentDataPath and, when signed in, in a Google Play Games saved-game slot.
/// </summary>
public class TheGame
{
    public static TheGame instance;

    public static string SAVE_FILE_NAME = "theGameSave.json";
    public static string DEFAULT_CLOUD_SLOT_NAME = "theGameSave";
    // Per-chapter counters are indexed by chapter, so they are kept at least this long.
    public static int CHAPTER_SLOT_COUNT = 10;

    public int akce;
    public int experience;
    public int intel;

    public bool autoAim;
    public bool cameraAutoRotate;
    public bool runWalkToggle;
    public bool showFrameRate;
    public float musicVolume;
    public int minEnemiesPref;
    public int maxEnemiesPref;

    public List<string> completedScenes;
    public List<string> purchasedGuns;

    public int[] chapterGangsCleared;
    public int[] chapterParkoursDone;
    public int[] chapterRelicsFound;

    public int concentrationSkillLevel;
    public int quickSightingSkillLevel;
    public int fastReloadSkillLevel;
    public int horseRidingSkillLevel;

    public string lastEnteredSceneFileName;
    public string lastUsedGunItemID;
    public int totalSecondsPlayed;
    public bool sumbissionDisabled;
    public bool isFullVersionPurchased;

    // The saved-game slot that SaveTheGame(true) commits to; ShowSelectUI changes it.
    public string cloudSlotName;

    public TheGame()
    {
        SetDefaults();
    }

    private void SetDefaults()
    {
        akce = 0;
        experience = 0;
        intel = 0;

        autoAim = false;
        cameraAutoRotate = false;
        runWalkToggle = false;
        showFrameRate = false;
        musicVolume = 1;
        minEnemiesPref = 0;
        maxEnemiesPref = 0;

        completedScenes = new List<string>();
        purchasedGuns = new List<string>();

        chapterGangsCleared = new int[CHAPTER_SLOT_COUNT];
        chapterParkoursDone = new int[CHAPTER_SLOT_COUNT];
        chapterRelicsFound = new int[CHAPTER_SLOT_COUNT];

        concentrationSkillLevel = 0;
        quickSightingSkillLevel = 0;
        fastReloadSkillLevel = 0;
        horseRidingSkillLevel = 0;

        lastEnteredSceneFileName = "";
        lastUsedGunItemID = "";
        totalSecondsPlayed = 0;
        sumbissionDisabled = false;

        cloudSlotName = DEFAULT_CLOUD_SLOT_NAME;
    }

    private string GetSaveFilePath()
    {
        return Path.Combine(Application.persistentDataPath, SAVE_FILE_NAME);
    }

    /// <summary>
    /// False when there is no save or it can't be read; the defaults are kept then.
    /// </summary>
    public bool LoadTheGame()
    {
        string filePath = GetSaveFilePath();
        if (!File.Exists(filePath))
        {
            Debug.Log("No save file at: " + filePath);
            return false;
        }
        try
        {
            string json = File.ReadAllText(filePath);
            JsonUtility.FromJsonOverwrite(json, this);
        }
        catch (System.Exception e)
        {
            Debug.Log("Save file can't be read: " + e.Message);
            SetDefaults();
            return false;
        }

        // An older save may hold shorter chapter arrays.
        chapterGangsCleared = GrowChapterArray(chapterGangsCleared);
        chapterParkoursDone = GrowChapterArray(chapterParkoursDone);
        chapterRelicsFound = GrowChapterArray(chapterRelicsFound);
        return true;
    }

    private int[] GrowChapterArray(int[] counts)
    {
        if (counts.Length < CHAPTER_SLOT_COUNT)
        {
            System.Array.Resize(ref counts, CHAPTER_SLOT_COUNT);
        }
        return counts;
    }

    /// <summary>
    /// Writes the save file; with saveToCloud also commits it to the cloud slot when signed in.
    /// </summary>
    public void SaveTheGame(bool saveToCloud)
    {
        string json = JsonUtility.ToJson(this, true);
        File.WriteAllText(GetSaveFilePath(), json);

        if (saveToCloud)
        {
            if (Social.localUser.authenticated)
            {
                CommitToCloud(cloudSlotName, json);
            }
            else
            {
                Debug.Log("Not signed in, the game is saved only on this device");
            }
        }
    }

    private void CommitToCloud(string slotName, string json)
    {
        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        byte[] data = System.Text.Encoding.UTF8.GetBytes(json);
        System.TimeSpan playedTime = System.TimeSpan.FromSeconds(totalSecondsPlayed);

        savedGameClient.OpenWithAutomaticConflictResolution(slotName, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime,
            (SavedGameRequestStatus status, ISavedGameMetadata metadata) =>
            {
                SavedGameMetadataUpdate update = new SavedGameMetadataUpdate.Builder()
                    .WithUpdatedPlayedTime(playedTime)
                    .WithUpdatedDescription("Saved at " + System.DateTime.Now)
                    .Build();
                savedGameClient.CommitUpdate(metadata, update, data,
                    (SavedGameRequestStatus commitStatus, ISavedGameMetadata committedMetadata) =>
                    {
                        Debug.Log("Saved to cloud slot " + slotName + ": " + commitStatus);
                    });
            });
    }

    /// <summary>
    /// Lets the player pick a saved-game slot (or make a new one) and writes the game to it.
    /// </summary>
    public void ShowSelectUI()
    {
        if (!Social.localUser.authenticated)
        {
            Debug.Log("Not signed in: sign in to save the game to the cloud");
            return;
        }

        PlayGamesPlatform.Instance.SavedGame.ShowSelectSavedGameUI("Save the game", 4, true, true,
            (SelectUIStatus status, ISavedGameMetadata metadata) =>
            {
                cloudSlotName = metadata.Filename;
                Debug.Log("Cloud slot selected: " + cloudSlotName);
                SaveTheGame(true);
            });
    }

    public bool IsSceneCompleted(string scenePath)
    {
        if (scenePath == null || scenePath.Length == 0)
        {
            return false;
        }
        return completedScenes.Contains(scenePath);
    }

    public void addToCompletedScenes(string scenePath)
    {
        if (!completedScenes.Contains(scenePath))
        {
            completedScenes.Add(scenePath);
        }
    }

    public bool IsGunPurchased(string gunItemId)
    {
        if (gunItemId == null || gunItemId.Length == 0)
        {
            return false;
        }
        return purchasedGuns.Contains(gunItemId);
    }

    public void addToPurchasedGuns(string gunItemId)
    {
        if (!purchasedGuns.Contains(gunItemId))
        {
            purchasedGuns.Add(gunItemId);
        }
    }

    /// <summary>
    /// Back to a new game, saved at once. The full version flag is not progress and is kept.
    /// </summary>
    public void ResetTheGame()
    {
        SetDefaults();
        SaveTheGame(false);
    }
}
