/*
 * Places a collectible relic in a level. On start it registers in TPSGameController's secretRelics
 * list. When TheGame and SceneLoader exist, it stays active only if its id equals the chapter's
 * found count, so relics are taken in id order. When the player touches it, it hides and adds
 * currency and experience, reduced when an ad failure is flagged. It then raises the chapter's
 * found count, saves, updates the HUD and shows a notification. The last relic by id in chapter 1
 * or 2 unlocks an achievement when the user is signed in.
 */
using UnityEngine;

public class SecretRelic : MonoBehaviour
{
    /// <summary>
    /// Order within the chapter, starting at 0. It is shown to the player as id+1, and the last
    /// list index counts as the final relic.
    /// </summary>
    public int id = 0;

	// Use this for initialization
	void Start ()
    {
        if(TPSGameController.instance)
        {
            // The size of this list is used as the number of relics in the level.
            TPSGameController.instance.secretRelics.Add(this);
        }

        if( TheGame.instance!=null && SceneLoader.instance)
        {
            // Example: with 2 relics found, only the relic with id 2 stays active and the others
            // are hidden for this load.
            if(TheGame.instance.chapterRelicsFound[SceneLoader.instance.lastEnteredChapter]!=id)
            {
                gameObject.SetActive(false);
            }
        }
	}

    public void OnTriggerEnter(Collider other)
    {
        if (TPSGameController.instance && TPSGameController.thePlayer && other.gameObject == TPSGameController.thePlayer.gameObject)
        {
            // Hidden at once; an inactive object gets no further trigger calls.
            gameObject.SetActive(false);

            if (TheGame.instance != null)
            {
                int akceEarned = TPSGameController.instance.akcePerSecretRelic;
                int experEarned = TPSGameController.instance.experPerSecretRelic;

                if (GPGController.instance && GPGController.instance.isThereAnAdFailure)
                {
                    // Example: 100 akce at a rate of 0.25 gives 75. Experience is cut by the same
                    // rate.
                    akceEarned = (int)(akceEarned * (1 - TPSGameController.instance.adFailureAkceReductionRate));
                    experEarned = (int)(experEarned * (1 - TPSGameController.instance.adFailureAkceReductionRate));
                }

                TheGame.instance.akce += akceEarned;
                TheGame.instance.experience += experEarned;

                if(akceEarned>0)
                {
                    TPSGameController.instance.PlayAkceEarnSound();
                }

                if(SceneLoader.instance)
                {
                    // Start compares ids against this count on the next load.
                    TheGame.instance.chapterRelicsFound[SceneLoader.instance.lastEnteredChapter]++;
                }

                TheGame.instance.SaveTheGame(true);

                TPSGameController.thePlayer.UpdateAkceText();
                TPSGameController.thePlayer.UpdateExperText();

                if(LocalizationManager.instance && LocalizationManager.instance.GetIsReady())
                {
                    string notificationText = (id+1) + " " +LocalizationManager.instance.GetLocalizedValue("secret_relic_found") + "\n(+" + akceEarned + " " + LocalizationManager.instance.GetLocalizedValue("akce_plural") +")";
                    if(experEarned>0)
                    {
                        notificationText += "\n(+" + experEarned + " " + LocalizationManager.instance.GetLocalizedValue("exper_plural") + ")";
                    }
                    // Example: with 5 relics, picking id 1 shows "2" and remaining 3.
                    notificationText += "\n\n" + LocalizationManager.instance.GetLocalizedValue("remaining") + ": " + (TPSGameController.instance.secretRelics.Count - id-1);

                    TPSGameController.thePlayer.ShowNotification(null, notificationText);
                }
            }

            // Conditional Achievement: 
            if( Social.localUser.authenticated && (id == TPSGameController.instance.secretRelics.Count-1) && SceneLoader.instance)
            {
                // Only the relic whose id is the last list index gets here. Chapters other than 1
                // and 2 unlock nothing.
                if (SceneLoader.instance.lastEnteredChapter == 1 )
                {
                    // The callback only logs the result.
                    GooglePlayGames.PlayGamesPlatform.Instance.UnlockAchievement("ACHIEVEMENT_ID_CHAPTER_1_RELICS", (bool success) => {
                        if (success)
                        {
                            Debug.Log("Achevement unlocked.");
                        }
                        else
                        {
                            Debug.Log("Failed to unlock achievement");
                        }
                    });
                }
                else if (SceneLoader.instance.lastEnteredChapter == 2)
                {
                    GooglePlayGames.PlayGamesPlatform.Instance.UnlockAchievement("ACHIEVEMENT_ID_CHAPTER_2_RELICS", (bool success) => {
                        if (success)
                        {
                            Debug.Log("Achevement unlocked.");
                        }
                        else
                        {
                            Debug.Log("Failed to unlock achievement");
                        }
                    });
                }
            }


        }
    }
    
}
