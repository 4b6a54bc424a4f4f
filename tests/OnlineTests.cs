/*
 * Tests sign-in, quick matches, cloud saves, leaderboards, achievements and ads through
 * PlayGamesPlatform and Interstitial. The tests read what those classes recorded in static
 * members: quick-game requests, room state, reported scores, unlocked achievements and shown ads.
 * GPG, Menu and Level build the startup objects that persist across scenes, then a menu or a
 * gameplay scene. The player signs in either through CallAuthenticateToGPG before the scene starts
 * or through the menu's user button. Cloud slots are files under the persistent data path's cloud
 * folder, and Logged captures console output for messages that have no UI.
 */
using System;
using System.IO;
using Ads;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Jobs 5, 6, 7, 11, 32 and the signed-in parts of 19, 27, 28: Google Play Games and the ads.
public class OnlineTests : GameTest
{
    // The startup scene's GPGController: activated (Awake activates the platform), a frame for Start's ad.
    static void GPG()
    {
        GameObject go = Inactive("GPGController");
        go.AddComponent<GPGController>();
        go.SetActive(true);
        Frames(1);
    }

    // The startup scene's kept objects, then the main menu parts the online and cloud buttons use.
    static MainMenuController Menu(bool signedIn = false)
    {
        // GPG comes first so that GPGController.instance exists before the optional sign-in call
        // below.
        GPG();
        Loader();
        if (signedIn) GPGController.instance.CallAuthenticateToGPG();
        GameObject root = Inactive("MainMenu");
        MainMenuController m = root.AddComponent<MainMenuController>();
        m.mainPanel = Inactive("MainPanel", root.transform);
        m.modeSelectionPanel = Inactive("ModeSelectionPanel", root.transform);
        m.quickMatchPanel = Inactive("QuickMatchPanel", root.transform);
        m.matchWaitingPanel = Inactive("MatchWaitingPanel", root.transform);
        m.userButton = Widget<Button>("UserButton", m.mainPanel.transform);
        // The tests read the sign-in state from userButton.image.sprite, which needs this Image.
        m.userButton.gameObject.AddComponent<Image>();
        m.usernameText = Widget<Text>("UsernameText", m.mainPanel.transform);
        m.userButtonEnabledSprite = new Sprite();
        m.userButtonDisabledSprite = new Sprite();
        m.minEnemiesSlider = Widget<Slider>("MinEnemiesSlider", m.quickMatchPanel.transform);
        m.maxEnemiesSlider = Widget<Slider>("MaxEnemiesSlider", m.quickMatchPanel.transform);
        // No listeners are added here, so tests call MaxEnemiesChanged and MinEnemiesChanged
        // themselves after setting a value. The range 1 to 7 holds the values 2 and 5 the tests
        // use.
        m.minEnemiesSlider.minValue = m.maxEnemiesSlider.minValue = 1;
        m.minEnemiesSlider.maxValue = m.maxEnemiesSlider.maxValue = 7;
        m.minEnemiesValText = Widget<Text>("MinEnemiesValText", m.quickMatchPanel.transform);
        m.maxEnemiesValText = Widget<Text>("MaxEnemiesValText", m.quickMatchPanel.transform);
        root.SetActive(true);
        Frames(1);
        return m;
    }

    // A gameplay scene entered from a chapter, with the kept objects, a save and the mission's rewards.
    static GameScene Level(int chapter, string scenePath, bool signedIn, int akce = 0, int exper = 0)
    {
        GPG();
        SceneLoader loader = Loader();
        // The chapter and base rewards go on the loader and the scene path on a new TheGame,
        // because completion, relic and achievement code read them from there.
        loader.lastEnteredChapter = chapter;
        loader.nextMissionBaseRewardAkce = akce;
        loader.nextMissionBaseRewardExper = exper;
        TheGame.instance = new TheGame();
        TheGame.instance.lastEnteredSceneFileName = scenePath;
        if (signedIn) GPGController.instance.CallAuthenticateToGPG();
        return Gameplay();
    }

    static SecretRelic Relic(int id, Vector3 position)
    {
        GameObject go = new GameObject("Relic" + id);
        go.transform.position = position;
        SphereCollider c = go.AddComponent<SphereCollider>();
        c.isTrigger = true;
        SecretRelic r = go.AddComponent<SecretRelic>();
        // The id tells the two relics of one scene apart. Each relic's sphere is a trigger that
        // fires when the player walks in.
        r.id = id;
        return r;
    }

    // A trigger box that unlocks an achievement when the player walks in.
    static void AchievementTrigger(Vector3 position, string id)
    {
        GameObject go = Box("Trigger", "Default", position, new Vector3(2, 2, 2));
        go.GetComponent<BoxCollider>().isTrigger = true;
        go.AddComponent<SymmetricTrigger>();
        Triggerer t = go.AddComponent<Triggerer>();
        t.willUnlockAnAchievement = true;
        t.achievementID = id;
    }

    static void Walk(GameScene s, Vector3 to)
    {
        // The player is placed on the ground at the target's x and z, and one frame runs the
        // trigger callbacks.
        s.playerObject.transform.position = new Vector3(to.x, 0, to.z);
        Frames(1);
    }

    static string Cloud(string slot)
    {
        return Path.Combine(Application.persistentDataPath, "cloud", slot);
    }

    static string Logged(Action action)
    {
        // Console.Out is restored in finally, even if the action throws, and the text written
        // meanwhile is returned.
        TextWriter old = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try { action(); }
        finally { Console.SetOut(old); }
        return log.ToString();
    }

    [Fact]
    public void UserButtonSignsInAndShowsTheNameSignOutShowsNotSignedIn()
    {
        MainMenuController m = Menu();
        m.UserButtonClicked();
        Assert.True(Social.localUser.authenticated);
        // After sign-in the name text shows the system user name and the button shows the enabled
        // sprite. After sign-out it shows the localized not-signed-in text, which must differ from
        // the raw key.
        Assert.Equal(Environment.UserName, m.usernameText.text);
        Assert.Same(m.userButtonEnabledSprite, m.userButton.image.sprite);

        m.SignOutButtonClicked();
        Assert.False(Social.localUser.authenticated);
        Assert.Equal(LocalizationManager.instance.GetLocalizedValue("not_signed_in"), m.usernameText.text);
        Assert.NotEqual("not_signed_in", m.usernameText.text);
        Assert.Same(m.userButtonDisabledSprite, m.userButton.image.sprite);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void MenuOpenedAgainWhileSignedInShowsTheNameAfterHalfASecond()
    {
        MainMenuController m = Menu(true);
        // When the menu opens already signed in, the name is empty at first and filled within 0.6
        // s.
        Assert.Equal("", m.usernameText.text);
        Seconds(0.6f);
        Assert.Equal(Environment.UserName, m.usernameText.text);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void OnlineButtonSignsInFirstAndOpensQuickMatchOnlyWhenSignedIn()
    {
        MainMenuController m = Menu();
        // The first click only signs in and stays on the main panel. The second click, now signed
        // in, opens quick match.
        m.OnlineButtonClicked();
        Assert.False(m.quickMatchPanel.activeSelf);
        Assert.True(m.mainPanel.activeSelf);
        Assert.Equal(Environment.UserName, m.usernameText.text);

        m.OnlineButtonClicked();
        Assert.True(m.quickMatchPanel.activeSelf);
        Assert.False(m.mainPanel.activeSelf);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void QuickMatchAsksForTheSlidersOpponentsAndLeavingEndsTheRoom()
    {
        MainMenuController m = Menu();
        m.UserButtonClicked();
        m.OnlineButtonClicked();
        // Max is set before min so min 2 never exceeds max 5. The request then asks for 2 to 5
        // opponents, as unsigned values.
        m.maxEnemiesSlider.value = 5;
        m.MaxEnemiesChanged();
        m.minEnemiesSlider.value = 2;
        m.MinEnemiesChanged();
        m.GoToOnlineBattleButtonClicked();

        QuickGameRequest request = Assert.Single(PlayGamesPlatform.QuickGameRequests);
        Assert.Equal(2u, request.minOpponents);
        Assert.Equal(5u, request.maxOpponents);
        Assert.True(PlayGamesPlatform.IsRoomOpen);
        Assert.True(GPGController.instance.showingWaitingRoom);
        Assert.True(m.matchWaitingPanel.activeSelf);
        Assert.False(m.quickMatchPanel.activeSelf);
        // Joining also writes the game to the default cloud slot.
        Assert.True(File.Exists(Cloud(TheGame.DEFAULT_CLOUD_SLOT_NAME)));

        // Leaving the waiting room closes the room and returns to the quick-match panel.
        m.MatchWaitingExitButtonClicked();
        Assert.False(PlayGamesPlatform.IsRoomOpen);
        Assert.False(GPGController.instance.showingWaitingRoom);
        Assert.False(m.matchWaitingPanel.activeSelf);
        Assert.True(m.quickMatchPanel.activeSelf);

        // A second request makes two in all. Going back from quick match also closes its room and
        // returns to mode selection.
        m.GoToOnlineBattleButtonClicked();
        m.QuickMatchBackButtonClicked();
        Assert.Equal(2, PlayGamesPlatform.QuickGameRequests.Count);
        Assert.False(GPGController.instance.showingWaitingRoom);
        Assert.False(PlayGamesPlatform.IsRoomOpen);
        Assert.False(m.quickMatchPanel.activeSelf);
        Assert.True(m.modeSelectionPanel.activeSelf);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void OnlineBattleWhileSignedOutAsksForNoMatchAndSavesOnlyOnTheDevice()
    {
        MainMenuController m = Menu();
        // While signed out, no match is requested, the save is written on the device only, and no
        // cloud folder is created.
        m.GoToOnlineBattleButtonClicked();
        Assert.Empty(PlayGamesPlatform.QuickGameRequests);
        Assert.False(m.matchWaitingPanel.activeSelf);
        Assert.True(File.Exists(Path.Combine(saveFolder, TheGame.SAVE_FILE_NAME)));
        Assert.False(Directory.Exists(Path.Combine(saveFolder, "cloud")));
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void SaveToCloudWritesTheGameToTheSelectedSlotAndLaterSavesFollowIt()
    {
        MainMenuController m = Menu();
        m.UserButtonClicked();
        TheGame.instance.akce = 120;
        // The button writes to the slot named "save". A later SaveTheGame(true) follows that slot,
        // so the second write replaces 120 with 300.
        m.SaveToCloudButtonClicked();
        Assert.Equal(120, JsonUtility.FromJson<TheGame>(File.ReadAllText(Cloud("save"))).akce);

        TheGame.instance.akce = 300;
        TheGame.instance.SaveTheGame(true);
        Assert.Equal(300, JsonUtility.FromJson<TheGame>(File.ReadAllText(Cloud("save"))).akce);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void SaveToCloudWhileSignedOutSaysToSignInAndWritesNoSlot()
    {
        MainMenuController m = Menu();
        // Signed out, the button only writes a message containing "sign in" to the console, and a
        // later SaveTheGame(true) still writes no cloud slot.
        string log = Logged(m.SaveToCloudButtonClicked);
        Assert.Contains("sign in", log);
        TheGame.instance.SaveTheGame(true);
        Assert.False(Directory.Exists(Path.Combine(saveFolder, "cloud")));
        Assert.True(File.Exists(Path.Combine(saveFolder, TheGame.SAVE_FILE_NAME)));
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void StorySceneShowsTheAdThenLoadsTheNextScene()
    {
        GPG();
        Loader();
        TheGame.instance = new TheGame();
        GameObject go = Inactive("StoryScene");
        StorySceneController story = go.AddComponent<StorySceneController>();
        story.loadingWheel = Inactive("LoadingWheel", go.transform);
        story.nextSceneToLoad = "Scenes/CiftlikScene";
        story.willShowAdAfterEnd = true;
        go.SetActive(true);
        Frames(1);

        // The ad is shown and the wheel appears straight away. The next scene becomes active one
        // frame later.
        story.LoadTheNextScene();
        Assert.True(story.loadingWheel.activeSelf);
        Assert.Equal(1, Interstitial.ShownCount);
        Frames(1);
        Assert.Equal("Scenes/CiftlikScene", SceneManager.GetActiveScene().path);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void CompletionShowsTheAdAndPaysInFull()
    {
        // Chapter 1 with base rewards of 100 akce and 8 experience. When the ad shows, completion
        // pays all of it.
        GameScene s = Level(1, "Scenes/BuildingScene", false, 100, 8);
        s.controller.willShowAdOnCompletion = true;
        s.Start();
        s.controller.CompleteTheScene();
        Assert.Equal(1, Interstitial.ShownCount);
        Assert.Equal(100, TheGame.instance.akce);
        Assert.Equal(8, TheGame.instance.experience);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void FailedAdReducesRelicAndCompletionEarningsAndTheMessageShowsAtSecond30()
    {
        // Loading is set to fail before Level, so the ad load during Start fails and sets
        // isThereAnAdFailure.
        Interstitial.FailLoading = true;
        GameScene s = Level(1, "Scenes/BuildingScene", false, 100, 8);
        s.controller.willShowAdOnCompletion = true;
        SecretRelic relic = Relic(0, new Vector3(0, 1, 5));
        s.Start();
        Assert.True(GPGController.instance.isThereAnAdFailure);

        // Picking up the relic during the ad failure pays 12 akce, and the failure message shows
        // after about 30 s.
        Walk(s, relic.transform.position);
        Assert.Equal(12, TheGame.instance.akce);
        Seconds(31);
        Assert.Contains(LocalizationManager.instance.GetLocalizedValue("ad_failure_msg"), s.player.notificationText2.text);

        // Completion then pays a quarter of the base rewards, 100 → 25 akce and 8 → 2 experience,
        // and shows no ad.
        s.controller.CompleteTheScene();
        Assert.Equal(12 + 25, TheGame.instance.akce);
        Assert.Equal(2, TheGame.instance.experience);
        Assert.Equal(0, Interstitial.ShownCount);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void FullVersionFromTheConsoleShowsNoAd()
    {
        GameScene s = Level(1, "Scenes/BuildingScene", false, 100, 8);
        s.controller.willShowAdOnCompletion = true;
        s.Start();
        // Submitting this console string marks the full version as purchased, after which
        // completion shows no ad.
        s.controller.consoleText.text = "gvmfllvrsn";
        s.controller.ConsoleStringEntered("");
        s.controller.CompleteTheScene();
        Assert.Equal(0, Interstitial.ShownCount);
        Assert.True(TheGame.instance.isFullVersionPurchased);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void GangSceneCompletionPostsTheRoundToTheChaptersLeaderboard()
    {
        GameScene s = Level(0, "Scenes/RamiGangScene", true);
        // Two gangs are already cleared in chapter 0. Within 10 s the gang scene posts this round
        // as 3 (2 + 1) to the chapter's leaderboard and returns to the main menu.
        TheGame.instance.chapterGangsCleared[0] = 2;
        new GameObject("GangScene").AddComponent<GangSceneController>();
        s.Start();
        Seconds(10);
        ReportedScore posted = Assert.Single(PlayGamesPlatform.ReportedScores);
        Assert.Equal(3, posted.score);
        Assert.Equal("LEADERBOARD_ID_PLACEHOLDER_1", posted.board);
        Assert.Equal("Scenes/MainMenuScene", SceneManager.GetActiveScene().path);
        Assert.Empty(EngineDriver.Errors);
    }

    [Theory]
    [InlineData(1, 1, "ACHIEVEMENT_ID_CHAPTER_1_RELICS")]
    [InlineData(2, 1, "ACHIEVEMENT_ID_CHAPTER_2_RELICS")]
    [InlineData(1, 0, null)]
    [InlineData(0, 1, null)]
    public void FindingTheLastRelicOfChapter1Or2UnlocksItsAchievementOnly(int chapter, int found, string unlocked)
    {
        GameScene s = Level(chapter, "Scenes/SamatyaScene", true);
        // The relic walked to is relics[found]. With one relic already found in chapter 1 or 2, it
        // is the last one and unlocks that chapter's achievement. With none found, or in chapter
        // 0, nothing is unlocked, though the count still rises by one.
        TheGame.instance.chapterRelicsFound[chapter] = found;
        SecretRelic[] relics = { Relic(0, new Vector3(0, 1, 5)), Relic(1, new Vector3(5, 1, 5)) };
        s.Start();
        Walk(s, relics[found].transform.position);
        Assert.Equal(found + 1, TheGame.instance.chapterRelicsFound[chapter]);
        Assert.Equal(unlocked == null ? new string[0] : new[] { unlocked }, PlayGamesPlatform.UnlockedAchievements);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void TriggerWalkedIntoUnlocksItsAchievement()
    {
        GameScene s = Level(1, "Scenes/SamatyaScene", true);
        AchievementTrigger(new Vector3(0, 1, 5), "ACHIEVEMENT_ID_ROOFTOP");
        s.Start();
        Walk(s, new Vector3(0, 0, 5));
        Assert.Equal(new[] { "ACHIEVEMENT_ID_ROOFTOP" }, PlayGamesPlatform.UnlockedAchievements);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void SignedOutNothingIsUnlockedOrPostedWhileTheGameGoesOn()
    {
        // Signed out, the relic, the trigger and the gang round still apply (akce 50, one gang
        // cleared, return to the menu), but no achievement is unlocked and no score is posted.
        GameScene s = Level(1, "Scenes/SamatyaGangScene", false);
        SecretRelic relic = Relic(0, new Vector3(0, 1, 5));
        AchievementTrigger(new Vector3(5, 1, 5), "ACHIEVEMENT_ID_ROOFTOP");
        new GameObject("GangScene").AddComponent<GangSceneController>();
        s.Start();
        Walk(s, relic.transform.position);
        Walk(s, new Vector3(5, 0, 5));
        Seconds(10);
        Assert.Empty(PlayGamesPlatform.UnlockedAchievements);
        Assert.Empty(PlayGamesPlatform.ReportedScores);
        Assert.Equal(50, TheGame.instance.akce);
        Assert.Equal(1, TheGame.instance.chapterGangsCleared[1]);
        Assert.Equal("Scenes/MainMenuScene", SceneManager.GetActiveScene().path);
        Assert.Empty(EngineDriver.Errors);
    }
}
