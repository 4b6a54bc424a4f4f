// The start: does the host's part that Unity does for the game. It builds the startup scene's objects
// (SceneLoader with the chapters and gun items, LocalizationManager, GPGController, StartupManager), steps
// frames, builds the main menu when it is loaded, clicks the main menu handlers named on the command line
// in order, and prints what the menu shows. Gameplay scenes are not built here: they load empty.
// Usage: dotnet run --project Play -- [MainMenuController handler names...]
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Program
{
    /// <summary>
    /// Set by BuildMainMenu once the main menu scene loads, and unset before that; Main and
    /// PrintMenu test it with Unity's object truth check before use. A second load of the menu
    /// scene would replace it with the new controller.
    /// </summary>
    static MainMenuController menu;

    static int Main(string[] args)
    {
        // Subscribed before the startup objects exist, so no scene load they start during the
        // first frames goes unseen; without it the main menu would never be built and every click
        // would be refused.
        SceneManager.sceneLoaded += SceneLoaded;
        BuildStartupScene();
        // Thirty steps of 1/30 s give the startup objects one simulated second to run before the
        // first click.
        Run(30);
        foreach (string handler in args)
        {
            if (EngineDriver.QuitRequested) break;
            // Type.EmptyTypes restricts the lookup to a public method with this exact,
            // case-sensitive name and no parameters. A handler that takes arguments, or an unknown
            // name, yields null and is reported instead of invoked.
            MethodInfo click = typeof(MainMenuController).GetMethod(handler, Type.EmptyTypes);
            if (!menu || click == null)
            {
                // When both checks fail, the message reports the missing menu.
                Console.WriteLine("Play: cannot click " + handler + (menu ? ": no such handler" : ": the main menu is not loaded"));
                continue;
            }
            Console.WriteLine("Play: click " + handler);
            // An exception thrown inside the handler arrives wrapped in a
            // TargetInvocationException and ends the run.
            click.Invoke(menu, null);
            // Each click gets another simulated second, so what it starts can settle before the
            // next click or the final print.
            Run(30);
        }
        PrintMenu();
        // The exit code is 1 whenever EngineDriver recorded any error during the run, so a menu
        // that prints normally can still fail.
        return EngineDriver.Errors.Count == 0 ? 0 : 1;
    }

    static void Run(int frames)
    {
        // Stops early once a quit is requested, so fewer than the asked frames may run.
        for (int i = 0; i < frames && !EngineDriver.QuitRequested; i++) EngineDriver.Step(1f / 30f);
        if (EngineDriver.QuitRequested) Console.WriteLine("Play: the game quit");
    }

    /// <summary>
    /// Objects start inactive so that components added to them get no Awake until their fields are
    /// filled in and SetActive(true) is called.
    /// </summary>
    static GameObject Inactive(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent);
        return go;
    }

    /// <summary>
    /// Builds both text keys from one stem: for example, "ch1_m1" gives "ch1_m1_name" and
    /// "ch1_m1_desc". The two ints before the rewards are the gang and parkour counts the mission
    /// needs.
    /// </summary>
    static Mission Mission(string key, string scene, int gangs, int parkours, int akce, int exper)
    {
        return new Mission { nameKey = key + "_name", descriptionKey = key + "_desc", sceneFile = scene, requiredGangsCleared = gangs, requiredParkoursDone = parkours, rewardAkce = akce, rewardExper = exper };
    }

    static void BuildStartupScene()
    {
        GameObject loaderObject = Inactive("SceneLoader");
        SceneLoader loader = loaderObject.AddComponent<SceneLoader>();
        // The third chapter sets no missions or rewards, so it keeps the empty mission array and
        // zero rewards from Chapter's defaults.
        loader.chapters = new Chapter[]
        {
            new Chapter { nameKey = "ch1_name", descriptionKey = "ch1_desc", sceneFileName = "Scenes/CiftlikScene", parkoursInThisChapter = 2,
                gangRewardAkceStart = 40, gangRewardAkceIncrease = 10, gangRewardExperStart = 2, gangRewardExperIncrease = 1,
                parkourRewardAkceStart = 30, parkourRewardAkceIncrease = 10, parkourRewardExperStart = 1, parkourRewardExperIncrease = 1,
                missions = new Mission[] { Mission("ch1_m1", "Scenes/RamiTekkeScene", 0, 0, 100, 5), Mission("ch1_m2", "Scenes/WatchtowerScene", 1, 0, 150, 8) } },
            new Chapter { nameKey = "ch2_name", descriptionKey = "ch2_desc", sceneFileName = "Scenes/SamatyaScene", parkoursInThisChapter = 2,
                gangRewardAkceStart = 60, gangRewardAkceIncrease = 15, gangRewardExperStart = 3, gangRewardExperIncrease = 1,
                parkourRewardAkceStart = 45, parkourRewardAkceIncrease = 15, parkourRewardExperStart = 2, parkourRewardExperIncrease = 1,
                missions = new Mission[] { Mission("ch2_m1", "Scenes/MarketScene", 1, 0, 200, 10), Mission("ch2_m2", "Scenes/BuildingScene", 1, 1, 250, 12) } },
            new Chapter { nameKey = "ch3_name", descriptionKey = "ch3_desc", sceneFileName = "Scenes/FortressScene", parkoursInThisChapter = 1 }
        };
        loader.gunItems = new GunItem[]
        {
            new GunItem { id = "Pistol", akceToPurchase = 0, damage = 10, range = 25, soundRange = 60, clipSize = 6 },
            new GunItem { id = "Revolver", akceToPurchase = 300, damage = 18, range = 30, soundRange = 80, clipSize = 6 },
            new GunItem { id = "Rifle", akceToPurchase = 900, damage = 30, range = 60, soundRange = 120, clipSize = 10 }
        };
        GameObject locObject = Inactive("LocalizationManager");
        locObject.AddComponent<LocalizationManager>();
        GameObject gpgObject = Inactive("GPGController");
        gpgObject.AddComponent<GPGController>();
        GameObject startupObject = Inactive("StartupManager");
        startupObject.AddComponent<StartupManager>();
        // Activation runs each object's Awake right away, in this order, so SceneLoader wakes
        // before the others; all fields are already set by then.
        foreach (GameObject go in new GameObject[] { loaderObject, locObject, gpgObject, startupObject }) go.SetActive(true);
    }

    static void SceneLoaded(Scene scene, LoadSceneMode mode)
    {
        Console.WriteLine("Play: scene " + scene.path + " loaded");
        // The match is on the exact scene path; any other path is treated as a gameplay scene.
        if (scene.path == "Scenes/MainMenuScene") BuildMainMenu();
        else Console.WriteLine("Play: " + scene.path + " is a gameplay scene, which this start does not build; it is empty");
    }

    /// <summary>
    /// The object is parented before the component is added, so under an inactive parent the
    /// component waits for activation like everything else.
    /// </summary>
    static T Widget<T>(string name, Transform parent) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        return go.AddComponent<T>();
    }

    static Slider NewSlider(string name, Transform parent, float min, float max)
    {
        Slider s = Widget<Slider>(name, parent);
        s.minValue = min;
        s.maxValue = max;
        return s;
    }

    // The main menu scene as the scene file holds it: the controller and its panels, texts, buttons,
    // sliders and toggles.
    static void BuildMainMenu()
    {
        // The root stays inactive until every reference below is assigned, so MainMenuController
        // wakes with a complete menu.
        GameObject root = Inactive("MainMenu");
        menu = root.AddComponent<MainMenuController>();
        Transform canvas = root.transform;
        // Every panel begins inactive; only the four listed near the end are switched on.
        menu.mainPanel = Inactive("MainPanel", canvas);
        menu.modeSelectionPanel = Inactive("ModeSelectionPanel", canvas);
        menu.singleModeSelectionPanel = Inactive("SingleModeSelectionPanel", canvas);
        menu.sureToExitPanel = Inactive("SureToExitPanel", canvas);
        menu.storyMainPanel = Inactive("StoryMainPanel", canvas);
        menu.settingsPanel = Inactive("SettingsPanel", canvas);
        menu.quickMatchPanel = Inactive("QuickMatchPanel", canvas);
        menu.matchWaitingPanel = Inactive("MatchWaitingPanel", canvas);
        menu.chaptersPanel = Inactive("ChaptersPanel", canvas);
        menu.loadingWheel = Inactive("LoadingWheel", canvas);
        Transform main = menu.mainPanel.transform, chapters = menu.chaptersPanel.transform, settings = menu.settingsPanel.transform;
        menu.akceUI = new GameObject("AkceUI");
        menu.akceUI.transform.SetParent(main);
        menu.akceText = Widget<Text>("AkceText", menu.akceUI.transform);
        menu.experUI = new GameObject("ExperUI");
        menu.experUI.transform.SetParent(main);
        menu.experText = Widget<Text>("ExperText", menu.experUI.transform);
        menu.userButton = Widget<Button>("UserButton", main);
        menu.userButton.gameObject.AddComponent<Image>();
        menu.usernameText = Widget<Text>("UsernameText", main);
        menu.signOutButton = Widget<Button>("SignOutButton", main);
        menu.saveToCloudButton = Widget<Button>("SaveToCloudButton", main);
        menu.userButtonEnabledSprite = new Sprite { name = "UserEnabled" };
        menu.userButtonDisabledSprite = new Sprite { name = "UserDisabled" };
        menu.chapterNameText = Widget<Text>("ChapterNameText", chapters);
        menu.chapterDescText = Widget<Text>("ChapterDescText", chapters);
        menu.missionNameText = Widget<Text>("MissionNameText", chapters);
        menu.missionDescText = Widget<Text>("MissionDescText", chapters);
        menu.missionsLabelText = Widget<Text>("MissionsLabelText", chapters);
        menu.previousChapterButton = Widget<Button>("PreviousChapterButton", chapters);
        menu.nextChapterButton = Widget<Button>("NextChapterButton", chapters);
        menu.previousMissionButton = Widget<Button>("PreviousMissionButton", chapters);
        menu.nextMissionButton = Widget<Button>("NextMissionButton", chapters);
        menu.enterChapterButton = Widget<Button>("EnterChapterButton", chapters);
        menu.enterMissionButton = Widget<Button>("EnterMissionButton", chapters);
        menu.musicVolumeSlider = NewSlider("MusicVolumeSlider", settings, 0, 10);
        // The value is set before the listeners are added below, so this starting value calls no
        // handler.
        menu.musicVolumeSlider.value = 10;
        menu.minEnemiesSlider = NewSlider("MinEnemiesSlider", menu.quickMatchPanel.transform, 1, 7);
        menu.maxEnemiesSlider = NewSlider("MaxEnemiesSlider", menu.quickMatchPanel.transform, 1, 7);
        menu.minEnemiesValText = Widget<Text>("MinEnemiesValText", menu.quickMatchPanel.transform);
        menu.maxEnemiesValText = Widget<Text>("MaxEnemiesValText", menu.quickMatchPanel.transform);
        // The lambdas drop the slider value and call the parameterless handlers.
        menu.musicVolumeSlider.onValueChanged.AddListener(v => menu.MusicVolumeChanged());
        menu.minEnemiesSlider.onValueChanged.AddListener(v => menu.MinEnemiesChanged());
        menu.maxEnemiesSlider.onValueChanged.AddListener(v => menu.MaxEnemiesChanged());
        menu.cameraAutoRotateToggle = Widget<Toggle>("CameraAutoRotateToggle", settings);
        menu.autoAimToggle = Widget<Toggle>("AutoAimToggle", settings);
        menu.showFPSToggle = Widget<Toggle>("ShowFPSToggle", settings);
        menu.runWalkToggleToggle = Widget<Toggle>("RunWalkToggle", settings);
        menu.bgMusicSource = root.AddComponent<AudioSource>();
        // Panels are switched on first and the root last, so one activation wakes the controller
        // with its main, chapter, settings and quick-match panels already active.
        foreach (GameObject panel in new GameObject[] { menu.mainPanel, menu.chaptersPanel, menu.settingsPanel, menu.quickMatchPanel }) panel.SetActive(true);
        root.SetActive(true);
    }

    static void PrintMenu()
    {
        Console.WriteLine();
        // Prints whichever scene is active at the end, which may be a gameplay scene after a
        // click.
        Console.WriteLine("=== " + SceneManager.GetActiveScene().path + " ===");
        if (!menu)
        {
            Console.WriteLine("(no main menu in this scene)");
            return;
        }
        // Indexes are printed one-based: for example, currentChapter 0 prints "Chapter 1".
        Console.WriteLine("Chapter " + (menu.currentChapter + 1) + ": " + menu.chapterNameText.text + " - " + menu.chapterDescText.text);
        // The mission line depends on the mission name text's own active flag, so a hidden mission
        // selector prints a placeholder instead of its text.
        Console.WriteLine("Mission " + (menu.currentMission + 1) + ": " + (menu.missionNameText.gameObject.activeSelf ? menu.missionNameText.text + " - " + menu.missionDescText.text : "(no mission selector)"));
        Console.WriteLine("Chapter arrows: " + Arrow(menu.previousChapterButton) + " / " + Arrow(menu.nextChapterButton) + ", enter chapter: " + Arrow(menu.enterChapterButton) + ", enter mission: " + Arrow(menu.enterMissionButton));
        Console.WriteLine("Akce: " + menu.akceText.text + (menu.akceUI.activeSelf ? "" : " (hidden)") + ", experience: " + menu.experText.text + (menu.experUI.activeSelf ? "" : " (hidden)"));
        // An empty username text is read as not signed in.
        Console.WriteLine("User: " + (menu.usernameText.text == "" ? "(not signed in)" : menu.usernameText.text));
        // The quality name is looked up by the current quality level index.
        Console.WriteLine("Settings: music " + menu.musicVolumeSlider.value + "/" + menu.musicVolumeSlider.maxValue + ", enemies " + menu.minEnemiesSlider.value + "-" + menu.maxEnemiesSlider.value
            + ", auto aim " + menu.autoAimToggle.isOn + ", camera auto rotate " + menu.cameraAutoRotateToggle.isOn + ", quality " + QualitySettings.names[QualitySettings.GetQualityLevel()]);
        string active = "";
        // Panels are listed in this fixed order and judged only by their own active flag, not by
        // whether their parents are active.
        foreach (GameObject panel in new GameObject[] { menu.mainPanel, menu.storyMainPanel, menu.chaptersPanel, menu.settingsPanel, menu.modeSelectionPanel, menu.singleModeSelectionPanel, menu.quickMatchPanel, menu.matchWaitingPanel, menu.sureToExitPanel, menu.loadingWheel })
        {
            if (panel.activeSelf) active += (active == "" ? "" : ", ") + panel.name;
        }
        Console.WriteLine("Active panels: " + (active == "" ? "none" : active));
    }

    static string Arrow(Button b)
    {
        // A button prints "on" only while it reports itself interactable.
        return b.IsInteractable() ? "on" : "off";
    }
}
