/*
 * Tests the startup scene and the main menu by building scene objects in code, advancing the
 * engine with Frames, and reading back UI state, TheGame.instance, the active scene path and
 * EngineDriver.Errors. Boot and Menu build the scenes. Both create their objects inactive, wire
 * them, and only then activate them, so Awake and Start see complete objects. Before calling Menu,
 * most tests call Loader() for the chapter data and set TheGame.instance for progress and
 * settings. Arrows packs the six selector buttons into one string, so one assertion covers the
 * whole chapter and mission selector.
 */
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Boot, the main menu (chapters and missions, entering scenes, settings, exit), the story scene and LocalizedText.
public class MenuTests : GameTest
{
    /// <summary>
    /// Each test that uses Arrows sets this from Menu(), so Arrows must not run before that
    /// assignment.
    /// </summary>
    MainMenuController menu;

    // The startup scene: SceneLoader, LocalizationManager, GPGController and StartupManager.
    static void Boot(bool withLocalization = true)
    {
        // The objects start inactive so that every component is attached before any Awake runs.
        // The foreach below then activates them one by one, in array order.
        GameObject[] objects = { Inactive("SceneLoader"), Inactive("LocalizationManager"), Inactive("GPGController"), Inactive("StartupManager") };
        objects[0].AddComponent<SceneLoader>();
        // When this is false the LocalizationManager object stays empty, which gives the boot path
        // with no localization that Boot_WithoutALocalizationManager checks.
        if (withLocalization) objects[1].AddComponent<LocalizationManager>();
        objects[2].AddComponent<GPGController>();
        objects[3].AddComponent<StartupManager>();
        foreach (GameObject go in objects) go.SetActive(true);
        // The assertions after Boot expect the main menu to be the active scene, so the load must
        // finish within these two frames.
        Frames(2);
    }

    static GameObject Panel(string name, Transform parent)
    {
        return Child(name, parent, Vector3.zero);
    }

    static Slider EnemySlider(string name, Transform parent)
    {
        Slider s = Widget<Slider>(name, parent);
        // The range 1 to 7 holds every value the enemy-slider tests assign (2 to 6). A Slider
        // clamps any assigned value to its range.
        s.minValue = 1;
        s.maxValue = 7;
        return s;
    }

    // The main menu scene as its file holds it (the parts these tests read), started for one frame.
    static MainMenuController Menu()
    {
        // The root stays inactive until every field below is set, because MainMenuController's
        // Awake and Start read these references.
        GameObject root = Inactive("MainMenu");
        MainMenuController m = root.AddComponent<MainMenuController>();
        Transform t = root.transform;
        m.mainPanel = Panel("MainPanel", t);
        m.storyMainPanel = Panel("StoryMainPanel", t);
        m.chaptersPanel = Panel("ChaptersPanel", t);
        m.settingsPanel = Panel("SettingsPanel", t);
        m.quickMatchPanel = Panel("QuickMatchPanel", t);
        m.sureToExitPanel = Panel("SureToExitPanel", t);
        m.loadingWheel = Panel("LoadingWheel", t);
        Transform c = m.chaptersPanel.transform, s = m.settingsPanel.transform, q = m.quickMatchPanel.transform;
        m.chapterNameText = Widget<Text>("ChapterName", c);
        m.chapterDescText = Widget<Text>("ChapterDesc", c);
        m.missionNameText = Widget<Text>("MissionName", c);
        m.missionDescText = Widget<Text>("MissionDesc", c);
        m.previousChapterButton = Widget<Button>("PreviousChapter", c);
        m.nextChapterButton = Widget<Button>("NextChapter", c);
        m.previousMissionButton = Widget<Button>("PreviousMission", c);
        m.nextMissionButton = Widget<Button>("NextMission", c);
        m.enterChapterButton = Widget<Button>("EnterChapter", c);
        m.enterMissionButton = Widget<Button>("EnterMission", c);
        m.musicVolumeSlider = Widget<Slider>("MusicVolume", s);
        // With a maximum of 10, the settings test's value of 7 gives an audio volume of 0.7. The
        // volume is the slider value divided by 10.
        m.musicVolumeSlider.maxValue = 10;
        m.autoAimToggle = Widget<Toggle>("AutoAim", s);
        m.cameraAutoRotateToggle = Widget<Toggle>("CameraAutoRotate", s);
        m.showFPSToggle = Widget<Toggle>("ShowFPS", s);
        m.runWalkToggleToggle = Widget<Toggle>("RunWalk", s);
        m.minEnemiesSlider = EnemySlider("MinEnemies", q);
        m.maxEnemiesSlider = EnemySlider("MaxEnemies", q);
        m.minEnemiesValText = Widget<Text>("MinEnemiesVal", q);
        m.maxEnemiesValText = Widget<Text>("MaxEnemiesVal", q);
        m.bgMusicSource = root.AddComponent<AudioSource>();
        // These listeners make an assigned slider value call the controller's handler, so tests
        // set .value instead of calling MusicVolumeChanged or the enemy handlers themselves.
        m.musicVolumeSlider.onValueChanged.AddListener(v => m.MusicVolumeChanged());
        m.minEnemiesSlider.onValueChanged.AddListener(v => m.MinEnemiesChanged());
        m.maxEnemiesSlider.onValueChanged.AddListener(v => m.MaxEnemiesChanged());
        root.SetActive(true);
        // One frame lets Start fill the chapter and mission texts and set the selector buttons'
        // states, which tests read right after Menu returns.
        Frames(1);
        return m;
    }

    static TheGame Game(params string[] completedScenes)
    {
        // Returns a new game that already has the given scene paths completed. Tests assign it to
        // TheGame.instance before Menu(), so the menu reads progress from it.
        TheGame g = new TheGame();
        g.completedScenes.AddRange(completedScenes);
        return g;
    }

    // Interactable states, in order: previous/next chapter, previous/next mission, enter chapter, enter mission.
    string Arrows()
    {
        // Each button adds "1" if it is interactable and "0" if not. For example, "101010" means
        // previous chapter, previous mission and enter chapter are usable, and the other three are
        // not.
        string s = "";
        foreach (Button b in new Button[] { menu.previousChapterButton, menu.nextChapterButton, menu.previousMissionButton, menu.nextMissionButton, menu.enterChapterButton, menu.enterMissionButton })
            s += b.interactable ? "1" : "0";
        return s;
    }

    static string Entered()
    {
        return TheGame.instance.lastEnteredSceneFileName;
    }

    [Fact]
    public void Boot_LoadsTheSaveAndTheTextThenTheMainMenu()
    {
        // A save with akce 75 is written before Boot. Seeing 75 afterwards proves startup read it
        // from disk, and the presence of a save is why isFirstOpening must be false.
        new TheGame { akce = 75 }.SaveTheGame(false);
        Boot();
        Assert.Equal(75, TheGame.instance.akce);
        Assert.False(StartupManager.isFirstOpening);
        Assert.Equal("Chapter 1", LocalizationManager.instance.GetLocalizedValue("ch1_name"));
        Assert.Equal("Scenes/MainMenuScene", SceneManager.GetActiveScene().path);
        Assert.Equal("Scenes/MainMenuScene", Entered());
        // Both singletons must still exist after the switch to the main menu scene.
        Assert.True(SceneLoader.instance && GPGController.instance);
        Assert.Empty(EngineDriver.Errors);
    }

    [Theory]
    [InlineData(null)]
    [InlineData("{\"akce\":50,")]
    public void Boot_WithoutAReadableSave_IsAFirstOpeningWithANewGame(string save)
    {
        // The null case writes no file. The other case writes truncated JSON. Both must give a
        // first opening with a new game: akce 0 and no completed scenes.
        if (save != null) File.WriteAllText(Path.Combine(saveFolder, TheGame.SAVE_FILE_NAME), save);
        Boot();
        Assert.True(StartupManager.isFirstOpening);
        Assert.Equal(0, TheGame.instance.akce);
        Assert.Empty(TheGame.instance.completedScenes);
        Assert.Equal("Scenes/MainMenuScene", SceneManager.GetActiveScene().path);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void Boot_WithoutALocalizationManager_StillLoadsTheMainMenu()
    {
        Boot(false);
        Assert.Equal("Scenes/MainMenuScene", SceneManager.GetActiveScene().path);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void Boot_OnATurkishSystem_LoadsTheTurkishText()
    {
        CultureInfo culture = CultureInfo.CurrentUICulture;
        // The UI culture is Turkish only while Boot runs and is restored in finally, so a failing
        // boot cannot leave it set for other tests. The lookup after the restore still returns
        // Turkish, which shows the language is chosen at load time.
        CultureInfo.CurrentUICulture = new CultureInfo("tr-TR");
        try
        {
            Boot();
        }
        finally
        {
            CultureInfo.CurrentUICulture = culture;
        }
        Assert.Equal("1. Bölüm", LocalizationManager.instance.GetLocalizedValue("ch1_name"));
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void Browsing_StartsAtTheLastUnlockedMission_ArrowsStep()
    {
        SceneLoader loader = Loader();
        // These keys give chapter 2 and its second mission the description and name texts that the
        // assertions below expect.
        loader.chapters[1].descriptionKey = "ch2_desc";
        loader.chapters[1].missions[1].nameKey = "ch2_m2_name";
        loader.chapters[1].missions[1].descriptionKey = "ch2_m2_desc";
        // Three completed scenes, plus one gang cleared and one parkour done in chapter index 1,
        // make the menu open on chapter 2's second mission, "Night patrol".
        TheGame.instance = Game("Scenes/RamiTekkeScene", "Scenes/WatchtowerScene", "Scenes/MarketScene");
        TheGame.instance.chapterGangsCleared[1] = 1;
        TheGame.instance.chapterParkoursDone[1] = 1;
        menu = Menu();
        Assert.Equal("Chapter 2", menu.chapterNameText.text);
        Assert.StartsWith("The town is restless", menu.chapterDescText.text);
        Assert.Equal("Night patrol", menu.missionNameText.text);
        Assert.StartsWith("Walk the streets", menu.missionDescText.text);
        // Expected states: previous chapter, previous mission and enter chapter are usable, and
        // the other three are not.
        Assert.Equal("101010", Arrows());

        // Moving to chapter 1 resets the mission to its first one. After that, "010111" leaves
        // only next chapter, next mission and both enter buttons usable.
        menu.PreviousChapterButtonClicked();
        Assert.Equal("Chapter 1", menu.chapterNameText.text);
        Assert.Equal(0, menu.currentMission);
        Assert.Equal("010111", Arrows());
        // Stepping forward one mission turns previous mission on and next mission off, giving
        // "011011".
        menu.NextMissionButtonClicked();
        Assert.Equal("011011", Arrows());
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void Browsing_MissionsNeedTheChapterCounters_ChaptersTheOneBefore()
    {
        Loader();
        TheGame.instance = Game("Scenes/RamiTekkeScene");
        menu = Menu();
        // The second mission needs a gang cleared: the first stays chosen.
        Assert.Equal(0, menu.currentMission);
        // With only the first scene done, the first mission of chapter 1 is selected with next
        // mission usable. The menu still allows moving on to chapter 2.
        Assert.Equal("010111", Arrows());
        menu.NextChapterButtonClicked();
        Assert.Equal(1, menu.currentChapter);
        // On chapter 2, only previous chapter and next mission are usable, and neither enter
        // button is.
        Assert.Equal("100100", Arrows());
        // The gang counter is raised only after Start. The second mission being chosen on return
        // shows the counters are read again on each chapter change.
        TheGame.instance.chapterGangsCleared[0] = 1;
        menu.PreviousChapterButtonClicked();
        Assert.Equal(1, menu.currentMission);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void Browsing_AllDone_ShowsTheLastChapterWithoutMissionSelector()
    {
        SceneLoader loader = Loader();
        // With an empty mission array, the menu hides the mission name and the enter-mission
        // button instead of showing an empty selector, while enter chapter stays usable.
        loader.chapters[1].missions = new Mission[0];
        TheGame.instance = Game("Scenes/RamiTekkeScene", "Scenes/WatchtowerScene", "Scenes/SamatyaScene");
        menu = Menu();
        Assert.Equal(1, menu.currentChapter);
        Assert.True(menu.enterChapterButton.interactable);
        Assert.False(menu.missionNameText.gameObject.activeSelf);
        Assert.False(menu.enterMissionButton.gameObject.activeSelf);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void EnterMission_LoadsItsSceneAndHandsOnItsRewards()
    {
        SceneLoader loader = Loader();
        TheGame.instance = Game("Scenes/RamiTekkeScene", "Scenes/WatchtowerScene", "Scenes/MarketScene");
        menu = Menu();
        // The loading wheel shows at once. The scene switch only becomes visible after the next
        // frame.
        menu.EnterMissionButtonClicked();
        Assert.True(menu.loadingWheel.activeSelf);
        Frames(1);
        Assert.Equal("Scenes/MarketScene", SceneManager.GetActiveScene().path);
        Assert.Equal("Scenes/MarketScene", Entered());
        // The loader records chapter index 1, the mission's base rewards of 200 akce and 10
        // experience, and isOnMainMap false, for the entered scene to read.
        Assert.Equal(1, loader.lastEnteredChapter);
        Assert.Equal(200, loader.nextMissionBaseRewardAkce);
        Assert.Equal(10, loader.nextMissionBaseRewardExper);
        Assert.False(loader.isOnMainMap);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void StartStoryContinueChapterTutorialHunt_LoadTheirScenes()
    {
        SceneLoader loader = Loader();
        TheGame.instance = Game();
        menu = Menu();
        // With nothing completed, Start enters the tutorial. Once the tutorial counts as
        // completed, Story enters CiftlikScene.
        menu.StartButtonClicked();
        Assert.Equal("Scenes/TutorialScene", Entered());
        TheGame.instance.addToCompletedScenes("Scenes/TutorialScene");
        menu.StoryButtonClicked();
        Assert.Equal("Scenes/CiftlikScene", Entered());
        // The loader is set to chapter 1 to show that Start, when entering CiftlikScene, resets
        // lastEnteredChapter to 0.
        loader.lastEnteredChapter = 1;
        menu.StartButtonClicked();
        Assert.Equal("Scenes/CiftlikScene", Entered());
        Assert.Equal(0, loader.lastEnteredChapter);
        TheGame.instance.addToCompletedScenes("Scenes/CiftlikScene");
        // Once CiftlikScene is completed as well, Start opens the story panel instead of loading a
        // scene.
        menu.StartButtonClicked();
        Assert.True(menu.storyMainPanel.activeSelf);

        // With chapter 0 marked completed, Continue enters SamatyaScene as chapter 1.
        loader.chapters[0].isCompleted = true;
        menu.StoryContinueButtonClicked();
        Assert.Equal("Scenes/SamatyaScene", Entered());
        Assert.Equal(1, loader.lastEnteredChapter);
        // The menu was built with nothing completed, so the current chapter is still 0. Entering
        // it loads CiftlikScene on the main map.
        menu.EnterChapterButtonClicked();
        Assert.Equal("Scenes/CiftlikScene", Entered());
        Assert.Equal(0, loader.lastEnteredChapter);
        Assert.True(loader.isOnMainMap);
        menu.TutorialGoButtonClicked();
        Assert.Equal("Scenes/TutorialScene", Entered());
        menu.HuntButtonClicked();
        // Hunt's scene load only shows in the active scene after a frame.
        Frames(1);
        Assert.Equal("Scenes/TownScene", SceneManager.GetActiveScene().path);
    }

    [Fact]
    public void Settings_AreSavedOnBackAndShownOnTheNextStart()
    {
        Loader();
        menu = Menu();
        menu.SettingsButtonClicked();
        // The toggles have no listeners here, so each change handler is called directly after isOn
        // is set.
        foreach (Toggle t in new Toggle[] { menu.autoAimToggle, menu.cameraAutoRotateToggle, menu.showFPSToggle, menu.runWalkToggleToggle }) t.isOn = true;
        menu.AutoAimToggleValueChanged();
        menu.CameraAutoRotateToggleValueChanged();
        menu.ShowFPSToggleValueChanged();
        menu.RunWalkToggleToggleValueChanged();
        menu.musicVolumeSlider.value = 7;
        // Max is set before min, so min 3 never exceeds max and neither slider gets pushed by the
        // min/max rule.
        menu.maxEnemiesSlider.value = 5;
        menu.minEnemiesSlider.value = 3;
        menu.QualityFastButtonClicked();
        Assert.Equal(0.7f, menu.bgMusicSource.volume, 3);
        Assert.Equal("Fast", QualitySettings.names[QualitySettings.GetQualityLevel()]);
        menu.BackFromSettingsButtonClicked();
        Assert.True(menu.mainPanel.activeSelf);

        // Destroying the menu and clearing TheGame.instance means the new menu can only get these
        // values from the save written on Back.
        Object.Destroy(menu.gameObject);
        TheGame.instance = null;
        Frames(1);
        menu = Menu();
        Assert.True(menu.autoAimToggle.isOn && menu.cameraAutoRotateToggle.isOn && menu.showFPSToggle.isOn && menu.runWalkToggleToggle.isOn);
        Assert.Equal(7f, menu.musicVolumeSlider.value, 3);
        Assert.Equal(3f, menu.minEnemiesSlider.value);
        Assert.Equal(5f, menu.maxEnemiesSlider.value);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void EnemySliders_KeepMinNotAboveMax()
    {
        Loader();
        menu = Menu();
        // Min is raised to 6 above max 4, so max rises to 6. Then max drops to 2, so min drops to
        // 2. The value texts and TheGame's prefs follow each change.
        menu.maxEnemiesSlider.value = 4;
        menu.minEnemiesSlider.value = 6;
        Assert.Equal(6f, menu.maxEnemiesSlider.value);
        Assert.Equal("6", menu.minEnemiesValText.text);
        Assert.Equal(6, TheGame.instance.minEnemiesPref);
        Assert.Equal(6, TheGame.instance.maxEnemiesPref);
        menu.maxEnemiesSlider.value = 2;
        Assert.Equal(2f, menu.minEnemiesSlider.value);
        Assert.Equal("2", menu.maxEnemiesValText.text);
        Assert.Equal(2, TheGame.instance.maxEnemiesPref);
        Assert.Equal(2, TheGame.instance.minEnemiesPref);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void Exit_AsksFirstThenQuits()
    {
        Loader();
        menu = Menu();
        // Exit only opens the confirmation panel. EngineDriver.QuitRequested becomes true only
        // after SureExitButtonClicked.
        menu.ExitButtonClicked();
        Assert.True(menu.sureToExitPanel.activeSelf);
        Assert.False(menu.mainPanel.activeSelf);
        menu.BackFromExitButtonClicked();
        Assert.False(menu.sureToExitPanel.activeSelf);
        Assert.True(menu.mainPanel.activeSelf);
        Assert.False(EngineDriver.QuitRequested);
        menu.ExitButtonClicked();
        menu.SureExitButtonClicked();
        Assert.True(EngineDriver.QuitRequested);
        Assert.Empty(EngineDriver.Errors);
    }

    [Fact]
    public void LocalizedText_ShowsTheTextOfItsKey_OrTheKeyWithoutOne()
    {
        Loader();
        // Both objects are activated only after their keys are set. A known key shows its English
        // value, and an unknown key shows the key itself.
        GameObject title = Inactive("Title"), other = Inactive("Other");
        Text titleText = title.AddComponent<Text>(), otherText = other.AddComponent<Text>();
        title.AddComponent<LocalizedText>().key = "ch1_name";
        other.AddComponent<LocalizedText>().key = "no_such_key";
        title.SetActive(true);
        other.SetActive(true);
        Frames(1);
        Assert.Equal("Chapter 1", titleText.text);
        Assert.Equal("no_such_key", otherText.text);
        Assert.Empty(EngineDriver.Errors);
    }
}
