/*
 * Runs a gun shop screen where the player browses gun models one at a time, sees each gun's price
 * and stat bars, and buys or equips it. Each entry in gunModels is matched by its GameObject name
 * against SceneLoader gun item ids for stats and price, and against the shared TheGame instance
 * for ownership and the equipped gun. TheGame also holds the akce balance and does the saving.
 * Start must run first: it creates and loads TheGame if needed and selects the last used gun.
 * Every button handler then calls UpdateScreen, which rebuilds the purchase and equip flags and
 * all the visible UI from scratch.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using UnityEngine.EventSystems;
#pragma warning disable 0108

public class GunShopController : MonoBehaviour {

    public AudioSource gunSelectAudio;
    public AudioSource moneyGivingAudio;


    public Button purchaseButton;
    public Button equipButton;
    public Text gunPriceText;
    public Text akceText;
    public GameObject loadingWheel;
    public Button exitButton;


    /// <summary>
    /// Each model's name is the key used for lookups in SceneLoader gun items and in TheGame, so
    /// renaming a model breaks the match. Null entries are skipped when models are shown or hidden.
    /// </summary>
    public GameObject[] gunModels;
    /// <summary>
    /// Next and Previous change this without a range check. It stays inside gunModels only because
    /// UpdateScreen makes those buttons non-interactable at either end of the array.
    /// </summary>
    public int currentLookedGunIndex = 0;
    public Button nextGunButton;
    public Button previousGunButton;


    /// <summary>
    /// Set back to 5 on every UpdateScreen and then replaced by the price of the matching gun item.
    /// A value below 1 makes the gun count as owned.
    /// </summary>
    private int priceOfTheCurrentGun = 5;
    /// <summary>
    /// Both flags are recomputed by UpdateScreen for the gun being looked at. The purchase and
    /// equip handlers read whatever the last UpdateScreen left here.
    /// </summary>
    private bool isCurrentGunPurchased = false;
    private bool isCurrentGunInUse = false;


    //Stat Bars--------------------------------------------
    private float maxRange = 150;
    /// <summary>
    /// maxRange, maxDamage and maxNoise are reset to 1 on every UpdateScreen when a SceneLoader
    /// exists, so these starting values only apply without one.
    /// </summary>
    private float maxDamage = 400;
    private float maxNoise = 150;
    public Image rangeBar;
    public Image damageBar;
    public Image noiseBar;
    /// <summary>
    /// Shows -1 when no SceneLoader gun item matches the current model.
    /// </summary>
    public Text clipSizeText;
    //-----------------------------------------------------



    // Use this for initialization
    void Start() {
        // Creates the shared game state if no instance exists yet and tries to load saved data. A
        // failed load is only logged, and the fresh instance is kept.
        if (TheGame.instance == null) {
            Debug.Log("Creating new TheGame Instance");
            TheGame.instance = new TheGame();
            if (TheGame.instance.LoadTheGame() == true) {
                Debug.Log("Loaded The Game");
            } else {
                Debug.Log("Load Failed");
            }
        }
        // Scans the whole array, so if several models share the saved name the last one wins. If
        // none matches, the index keeps its inspector value.
        if (TheGame.instance != null && TheGame.instance.lastUsedGunItemID != null && TheGame.instance.lastUsedGunItemID.Length > 0) {
            for (int i = 0; i < gunModels.Length; i++) {
                if (gunModels[i] && gunModels[i].name.Equals(TheGame.instance.lastUsedGunItemID)) {
                    currentLookedGunIndex = i;
                }
            }
        }
        
        
        UpdateAkceText();
        UpdateScreen();
        

        // Hidden only after the first UpdateScreen, so the wheel covers the screen while it is
        // being built.
        if (loadingWheel) {
            loadingWheel.SetActive(false);
        }

    }//End of Start

    // Update is called once per frame
    void Update() {
        
    }//End of Update

    public void PurchaseButtonClicked() {
        
        // Buys only when the gun is not owned and the balance covers the price. For example, price
        // 20 with 25 akce leaves 5. A bought gun also becomes the equipped gun right away, and the
        // state is saved.
        if (!isCurrentGunPurchased && TheGame.instance != null && priceOfTheCurrentGun <= TheGame.instance.akce) {
            TheGame.instance.addToPurchasedGuns(gunModels[currentLookedGunIndex].name);
            TheGame.instance.akce -= priceOfTheCurrentGun;
            TheGame.instance.lastUsedGunItemID = gunModels[currentLookedGunIndex].name;
            TheGame.instance.SaveTheGame(true);
            if (gunSelectAudio) {
                gunSelectAudio.Play(24000);
            }
            if (moneyGivingAudio) {
                moneyGivingAudio.Play();
            }

        }
        // Runs even when nothing was bought, so SceneLoader is told again about whichever gun
        // TheGame now has equipped.
        if (SceneLoader.instance) {
            SceneLoader.instance.SetCurrentGunItemFromThaGameInfo();
        }
        // Recomputes the flags so the purchase button disappears and the price text changes to the
        // equipped label.
        UpdateScreen();
    }//End of Purchase button clicked

    public void EquipButtonClicked() {

        // Equips only a gun that is owned and not already in use. This includes free guns, which
        // UpdateScreen marks as owned although they never enter TheGame's purchased list.
        if (!isCurrentGunInUse && isCurrentGunPurchased && TheGame.instance != null) {
            TheGame.instance.lastUsedGunItemID = gunModels[currentLookedGunIndex].name;
            TheGame.instance.SaveTheGame(false);
            if (gunSelectAudio) {
                gunSelectAudio.Play();
            }
        }
        if (SceneLoader.instance) {
            SceneLoader.instance.SetCurrentGunItemFromThaGameInfo();
        }
        UpdateScreen();
    }//End of Equip button clicked

    public void NextGunButtonClicked() {
        currentLookedGunIndex++;
        UpdateScreen();
    }

    public void PreviousGunButtonClicked() {
        currentLookedGunIndex--;
        UpdateScreen();
    }

    public void UpdateAkceText() {
        if (akceText && TheGame.instance != null) {
            // Concatenating with an empty string turns the number into text.
            akceText.text = "" + TheGame.instance.akce;
        }
    }

    /// <summary>
    /// Plays the fire clip of every gun item whose id matches the current model, at the world
    /// origin.
    /// </summary>
    public void PlayFireSoundOfCurrentGun() {
        if (SceneLoader.instance) {
            for (int i=0; i<SceneLoader.instance.gunItems.Length; i++) {
                if (gunModels[currentLookedGunIndex].name.Equals(SceneLoader.instance.gunItems[i].id)) {
                    if (SceneLoader.instance.gunItems[i].fireSound) {
                        AudioSource.PlayClipAtPoint(SceneLoader.instance.gunItems[i].fireSound, Vector3.zero);
                    }
                }
            }
        }
    }

    public void UpdateScreen() {

        // Resets to defaults so values from the previous gun do not carry over. A model with no
        // matching gun item shows price 5, clip size -1 and stat values of 1.
        priceOfTheCurrentGun = 5;
        isCurrentGunInUse = false;
        isCurrentGunPurchased = false;

        int currentGunClipSize = -1;
        float currentGunRange = 1;
        float currentGunDamage = 1;
        float currentGunSoundRange = 1;

        for (int i = 0; i < gunModels.Length; i++) {
            if (gunModels[i]) {
                if (i == currentLookedGunIndex) {
                    gunModels[i].SetActive(true);
                } else {
                    gunModels[i].SetActive(false);
                }
            }
        }
        // With 4 models, index 3 disables Next and index 0 disables Previous. With an empty array
        // both are disabled.
        if (currentLookedGunIndex >= (gunModels.Length - 1)) {
            if (nextGunButton) {
                nextGunButton.interactable = false;
            }
        } else {
            if (nextGunButton) {
                nextGunButton.interactable = true;
            }
        }
        if (currentLookedGunIndex <= 0) {
            if (previousGunButton) {
                previousGunButton.interactable = false;
            }
        } else {
            if (previousGunButton) {
                previousGunButton.interactable = true;
            }
        }

        // Stat bars----------------------
        if (SceneLoader.instance) {
            // The maxima are found in the same loop that finds the current gun, starting from 1 so
            // no divisor can be zero. For example, ranges of 50, 120 and 80 give maxRange 120, so
            // the gun with 80 gets a bar scale of about 0.67.
            this.maxDamage = 1;
            this.maxRange = 1;
            this.maxNoise = 1;
            for (int i=0; i<SceneLoader.instance.gunItems.Length; i++) {
                //a gun item
                if (gunModels[currentLookedGunIndex].name.Equals(SceneLoader.instance.gunItems[i].id)) {
                    priceOfTheCurrentGun = SceneLoader.instance.gunItems[i].akceToPurchase;
                    currentGunClipSize = SceneLoader.instance.gunItems[i].clipSize;
                    currentGunRange = SceneLoader.instance.gunItems[i].range;
                    currentGunDamage = SceneLoader.instance.gunItems[i].damage;
                    currentGunSoundRange = SceneLoader.instance.gunItems[i].soundRange;
                }

                if (SceneLoader.instance.gunItems[i].soundRange > maxNoise) {
                    maxNoise = SceneLoader.instance.gunItems[i].soundRange;
                }
                if (SceneLoader.instance.gunItems[i].range > maxRange) {
                    maxRange = SceneLoader.instance.gunItems[i].range;
                }
                if (SceneLoader.instance.gunItems[i].damage > maxDamage) {
                    maxDamage = SceneLoader.instance.gunItems[i].damage;
                }

            }//End of going over gun items
        }//End of if SceneLoader.instance
        // If localization is not ready, the text keeps its previous value.
        if (clipSizeText && LocalizationManager.instance && LocalizationManager.instance.GetIsReady()) {
            clipSizeText.text = LocalizationManager.instance.GetLocalizedValue ("bullet_cap") + ": " + currentGunClipSize;
        }
        if (rangeBar) {
            // A bar's length is its x scale, from 0 to 1 relative to the longest gun. localScale
            // is a struct, so it is copied, changed and assigned back.
            Vector3 theScale = rangeBar.rectTransform.localScale;
            theScale.x = currentGunRange / this.maxRange;
            rangeBar.rectTransform.localScale = theScale;
        }
        if (damageBar) {
            Vector3 theScale = damageBar.rectTransform.localScale;
            theScale.x = currentGunDamage / this.maxDamage;
            damageBar.rectTransform.localScale = theScale;
        }
        if (noiseBar) {
            Vector3 theScale = noiseBar.rectTransform.localScale;
            theScale.x = currentGunSoundRange / this.maxNoise;
            noiseBar.rectTransform.localScale = theScale;
        }
        //------------------------------


        if (TheGame.instance != null) {
            // A gun is owned if TheGame lists it as purchased, and in use if its name equals the
            // saved last used gun id.
            if (TheGame.instance.IsGunPurchased(gunModels[currentLookedGunIndex].name)) {
                isCurrentGunPurchased = true;
            }
            if (gunModels[currentLookedGunIndex].name.Equals(TheGame.instance.lastUsedGunItemID)) {
                isCurrentGunInUse = true;
            }
        }

        // Guns priced 0 or less count as owned, so they show Equip instead of Purchase.
        if (priceOfTheCurrentGun < 1) {
            isCurrentGunPurchased = true;
        }

        // The label shows the equipped text, the owned text, or the price followed by the
        // localized plural of the currency. Each of these is written only when localization is
        // ready.
        if (gunPriceText) {
            if (isCurrentGunPurchased) {
                if (isCurrentGunInUse) {
                    if (LocalizationManager.instance && LocalizationManager.instance.GetIsReady ()) {
                        gunPriceText.text = LocalizationManager.instance.GetLocalizedValue("equipped");
                    }
                } else {
                    if (LocalizationManager.instance && LocalizationManager.instance.GetIsReady ()) {
                        gunPriceText.text = LocalizationManager.instance.GetLocalizedValue("owned");
                    }
                }
            } else {
                if (LocalizationManager.instance && LocalizationManager.instance.GetIsReady()) {
                    gunPriceText.text = "" + priceOfTheCurrentGun + " " + LocalizationManager.instance.GetLocalizedValue("akce_plural");
                }
            }
        }

        //Buttons
        if (!isCurrentGunPurchased) {
            // Not owned shows only Purchase. Owned and equipped shows neither button. Owned but
            // not equipped shows only Equip.
            if (purchaseButton) {
                purchaseButton.gameObject.SetActive(true);
            }
            if (equipButton) {
                equipButton.gameObject.SetActive(false);
            }
        } else {
            if (isCurrentGunInUse) {
                if (purchaseButton) {
                    purchaseButton.gameObject.SetActive(false);
                }
                if (equipButton) {
                    equipButton.gameObject.SetActive(false);
                }
            } else {
                if (purchaseButton) {
                    purchaseButton.gameObject.SetActive(false);
                }
                if (equipButton) {
                    equipButton.gameObject.SetActive(true);
                }
            }
        }

        // Refreshed here because a purchase changes the balance before UpdateScreen runs.
        UpdateAkceText();

    }//End of UpdateScreen

    public void GetToLoadingMode() {

        if (loadingWheel) {
            loadingWheel.SetActive(true);
        }
        if (exitButton) {
            // Hiding the exit button keeps it from being clicked again while the next scene loads.
            exitButton.gameObject.SetActive(false);
        }
    }//End of GetToLoadingMode

    public void ExitButtonClicked() {
        GetToLoadingMode();
        if (SceneLoader.instance) {
            // Returns to the scene of the last chapter the player entered. Without a SceneLoader
            // it falls back to the startup scene by path.
            SceneLoader.instance.LoadScene(SceneLoader.instance.chapters[SceneLoader.instance.lastEnteredChapter].sceneFileName);
        } else {
            Debug.Log("No SceneLoader. Going to startup");
            SceneManager.LoadScene("Scenes/StartupScene");
        }
    }//End of ExitButtonClicked

}//End of GunShopController
