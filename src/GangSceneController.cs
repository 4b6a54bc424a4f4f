/*
 * Tracks which of a chapter's gangs is active and detects when it is wiped out. Awake loads the
 * chapter's cleared-gang count into currentGangIndex and counts every GangControl. Because all
 * Awake calls run before any Start, that count includes the gangs that GangControl.Start then
 * destroys. About once per second the marker is moved to the average position of the living
 * enemies. The first time none are alive, the chapter's cleared count is incremented and
 * TPSGameController is told to finish the scene.
 */
using UnityEngine;

public class GangSceneController : MonoBehaviour
{
    public static GangSceneController instance;
    public int currentGangIndex, totalGangs;
    float nextSecondlyUpdateTime;
    /// <summary>
    /// Set on the first check that finds no enemies, so the cleared count is incremented only once
    /// even though the checks keep running.
    /// </summary>
    bool endedTheSceneOnce;
    public bool willCompleteTheGangScene;
    public GameObject gangMarkPrefab, gangMark;
    public float enemyDamageIncreaseForATour = 0.2f;

    private void Awake()
    {
        instance = this;
        if (TheGame.instance != null && SceneLoader.instance)
        {
            currentGangIndex = TheGame.instance.chapterGangsCleared[SceneLoader.instance.lastEnteredChapter]; //in chapter
        }
        GangControl[] gs = FindObjectsOfType<GangControl>();
        totalGangs = gs.Length;
        // Starting at -1 lets a gang with index 0 count as the largest; with no gangs, the
        // totalGangs check below skips the flag.
        int maxIndex = -1;
        for (int i = 0; i < gs.Length; i++)
        {
            if (gs[i].gangIndex > maxIndex)
            {
                maxIndex = gs[i].gangIndex; // assuming last one is the largest
            }
        }
        // The index is taken modulo totalGangs, as GangControl does, so the last gang of every
        // round is marked.
        if (totalGangs > 0 && currentGangIndex % totalGangs == maxIndex)
        {
            willCompleteTheGangScene = true;
        }
    }
    private void OnDestroy()
    {
        instance = null;
    }
    // Start is called before the first frame update
    void Start()
    {
        nextSecondlyUpdateTime = Time.time + 1;
        // Invoke finds the method by its name string, so renaming CreateGangMark without changing
        // this string stops the marker from being created.
        Invoke("CreateGangMark", 1.9f); // to make it last
    }
    void CreateGangMark()
    {
        if (gangMarkPrefab)
        {
            gangMark = Instantiate(gangMarkPrefab);
        }
    }
    // Update is called once per frame
    void Update()
    {
        if (nextSecondlyUpdateTime < Time.time)
        {
            SecondlyUpdate();
        }
    }
    void SecondlyUpdate()
    {
        // The next check is scheduled from the current time, so checks run about one second apart
        // whatever the frame rate.
        nextSecondlyUpdateTime = Time.time + 1;
        if (TPSGameController.instance)
        {
            bool thereAreNoEnemies = true;
            int enemCount = 0;
            Vector3 pos = Vector3.zero;
            for (int i = 0; i < TPSGameController.instance.enemies.Count; i++)
            {
                Enemy enem = TPSGameController.instance.enemies[i];
                if (enem.died)
                {
                    continue;
                }
                pos += enem.transform.position;
                enemCount++;
                thereAreNoEnemies = false;
            }
            if (thereAreNoEnemies)
            {
                if (!endedTheSceneOnce)
                {
                    endedTheSceneOnce = true;
                    if (TheGame.instance != null && SceneLoader.instance)
                    {
                        TheGame.instance.chapterGangsCleared[SceneLoader.instance.lastEnteredChapter]++;
                    }
                    if (TPSGameController.thePlayer && !TPSGameController.thePlayer.isMissionFailed)
                    {
                        TPSGameController.thePlayer.ShowNotification(null, "gang_done");
                        TPSGameController.instance.GetToSlowMoForSomeTime(0.2f, 2f);
                        TPSGameController.instance.CompleteTheSceneIn(1.1f);
                    }
                }
                if (gangMark)
                {
                    Destroy(gangMark);
                }
            }
            else if (gangMark)
            {
                // enemCount is at least one here, because this branch is reached only after a
                // living enemy was added to pos.
                pos /= enemCount;
                gangMark.transform.position = pos;
                if(TPSGameController.thePlayer)
                {
                    TPSGameController.thePlayer.MarkCompassTargetOnMap();
                }
            }
        }
    }


}
