/*
 * Keeps one instance across scene loads as the game's link to Google Play Games and to
 * interstitial ads. The first Awake claims the static instance, keeps the object through loads and
 * activates the Play Games platform; a later copy destroys only its own component. It signs in and
 * out, starts a real-time quick match with itself as listener, and broadcasts UTF-8 room messages,
 * tracking a waiting-room flag from the room callbacks. A single Interstitial is created on the
 * first request and reloaded after each close or failed show. Its load results go to
 * TPSGameController when one exists.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;
using Ads;

/// <summary>
/// Made in the startup scene and kept across scenes: the bridge to Google Play Games (sign-in, real-time
/// quick match, room messages) and to the interstitial ads.
/// </summary>
public class GPGController : MonoBehaviour, RealTimeMultiplayerListener
{
    public static GPGController instance;

    public MainMenuController theMainMenuController;
    public MultiplayerCharacter theCharacter;

    public bool showingWaitingRoom = false;
    public bool isThereAnAdFailure = false;

    public string interstitialAdUnitId = "interstitial";

    /// <summary>
    /// Passed as the match variant for every quick game.
    /// </summary>
    private const uint quickGameVariant = 0;
    private Interstitial interstitial;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            PlayGamesPlatform.Activate();
        }
        else if (instance != this)
        {
            Debug.Log("GPGController already exists, removing the new one");
            Destroy(this);
        }
    }

    void Start()
    {
        RequestInterstitial();
    }

    public void CallAuthenticateToGPG()
    {
        Social.localUser.Authenticate((bool success) =>
        {
            if (success)
            {
                Debug.Log("Signed in as " + Social.localUser.userName);
                // The menu is told of the new name only if a controller has been set.
                if (theMainMenuController)
                {
                    theMainMenuController.UpdateUserButtonWithSocialLocalUserName();
                }
            }
            else
            {
                Debug.Log("Sign in failed");
            }
        });
    }

    public void CallSignOutFromGPG()
    {
        PlayGamesPlatform.Instance.SignOut();
    }

    public void CreateRealTimeQuickGameWithGPG(int minOpponents, int maxOpponents)
    {
        Debug.Log("Quick game for " + minOpponents + "-" + maxOpponents + " opponents");
        showingWaitingRoom = false;
        PlayGamesPlatform.Instance.RealTime.CreateQuickGame((uint)minOpponents, (uint)maxOpponents, quickGameVariant, this);
    }

    public void SendRoomMessage(string message)
    {
        byte[] data = System.Text.Encoding.UTF8.GetBytes(message);
        // The true argument sends the message reliably to every participant.
        PlayGamesPlatform.Instance.RealTime.SendMessageToAll(true, data);
    }

    public void OnRoomSetupProgress(float percent)
    {
        Debug.Log("Room setup: " + percent + "%");
        showingWaitingRoom = true;
    }

    public void OnRoomConnected(bool success)
    {
        Debug.Log("Room connected: " + success);
        showingWaitingRoom = false;
    }

    public void OnLeftRoom()
    {
        Debug.Log("Left the room");
        showingWaitingRoom = false;
    }

    public void ShowSingleInterstitial()
    {
        // A purchased full version skips ads entirely.
        if (TheGame.instance != null && TheGame.instance.isFullVersionPurchased)
        {
            Debug.Log("Full version, no ad");
            return;
        }
        if (interstitial != null && interstitial.IsLoaded())
        {
            interstitial.Show();
        }
        else
        {
            Debug.Log("Interstitial is not loaded");
            // Instead of waiting, a missing or unloaded ad starts a new load, so a later call may
            // succeed.
            RequestInterstitial();
        }
    }

    void RequestInterstitial()
    {
        // Handlers are attached only when the object is first built, so repeated requests do not
        // subscribe them twice.
        if (interstitial == null)
        {
            interstitial = new Interstitial(interstitialAdUnitId);
            interstitial.OnAdLoaded += HandleInterstitialLoaded;
            interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
            interstitial.OnAdClosed += HandleInterstitialClosed;
        }
        interstitial.LoadAd();
    }

    void HandleInterstitialLoaded()
    {
        Debug.Log("Interstitial loaded");
        isThereAnAdFailure = false;
        if (TPSGameController.instance)
        {
            TPSGameController.instance.HandleAdSuccess();
        }
    }

    void HandleInterstitialFailedToLoad(string message)
    {
        Debug.Log("Interstitial failed to load: " + message);
        isThereAnAdFailure = true;
        if (TPSGameController.instance)
        {
            TPSGameController.instance.HandleAdFailure();
        }
    }

    void HandleInterstitialClosed()
    {
        Debug.Log("Interstitial closed");
        // A new ad is loaded after each close so the next show has one ready.
        RequestInterstitial();
    }
}
