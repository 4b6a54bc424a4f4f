using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Made in the startup scene and kept across scenes: loads scenes, holds the chapters and gun items
/// (scene data) and hands values from one scene to the next.
/// </summary>
public class SceneLoader : MonoBehaviour
{
    public static SceneLoader instance;

    public Chapter[] chapters = new Chapter[0];
    public GunItem[] gunItems = new GunItem[0];
    public GunItem currentGunItem;

    public int lastEnteredChapter;
    public bool isOnMainMap;
    public bool isOnFastTest;

    // Set by the scene that starts a mission, read by the mission's scene.
    public int nextMissionBaseRewardAkce;
    public int nextMissionBaseRewardExper;

    // Where the player left the map, for coming back to it.
    public bool willStartAtRecordedPosition;
    public Vector3 recordedPosition;
    public Vector3 recordedCameraPosition;
    public RideableHorse recordedHorse;
    public Vector3 recordedHorsePosition;
    public Quaternion recordedHorseRotation;
    public bool recordedOnHorse;

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void LoadScene(string scenePath)
    {
        if (TheGame.instance != null)
        {
            TheGame.instance.lastEnteredSceneFileName = scenePath;
        }

        isOnMainMap = false;
        for (int i = 0; i < chapters.Length; i++)
        {
            if (chapters[i].sceneFileName == scenePath)
            {
                isOnMainMap = true;
            }
        }

        Debug.Log("Loading scene: " + scenePath);
        SceneManager.LoadScene(scenePath);
    }

    /// <summary>
    /// A mission is completed when its scene is; a chapter when all its missions are, or, with no
    /// missions, when its own scene is.
    /// </summary>
    public void MarkChaptersAndMissions()
    {
        for (int i = 0; i < chapters.Length; i++)
        {
            Chapter chapter = chapters[i];
            bool allMissionsCompleted = true;
            for (int j = 0; j < chapter.missions.Length; j++)
            {
                chapter.missions[j].isCompleted = TheGame.instance.IsSceneCompleted(chapter.missions[j].sceneFile);
                if (!chapter.missions[j].isCompleted)
                {
                    allMissionsCompleted = false;
                }
            }
            if (chapter.missions.Length == 0)
            {
                chapter.isCompleted = TheGame.instance.IsSceneCompleted(chapter.sceneFileName);
            }
            else
            {
                chapter.isCompleted = allMissionsCompleted;
            }
        }
    }

    /// <summary>
    /// The gun item whose id is the last used one; else the first free one; else the first.
    /// </summary>
    public void SetCurrentGunItemFromThaGameInfo()
    {
        for (int i = 0; i < gunItems.Length; i++)
        {
            if (gunItems[i].id == TheGame.instance.lastUsedGunItemID)
            {
                currentGunItem = gunItems[i];
                return;
            }
        }
        for (int i = 0; i < gunItems.Length; i++)
        {
            if (gunItems[i].akceToPurchase < 1)
            {
                currentGunItem = gunItems[i];
                return;
            }
        }
        currentGunItem = gunItems.Length > 0 ? gunItems[0] : null;
    }
}
