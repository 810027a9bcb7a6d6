// The start: builders of the menu scenes (what the editor's scenes hold): MainScene, Settings,
// MissionInfo and the level briefings, PrevMissions, LevelSelect and CampaignSelect. Each makes the
// objects, named children, field wiring and button listeners the scripts use, nothing more. Names
// follow the script's field without its underscore. Not part of the game.
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using MadLevelManager;

static class MenuScenes
{
    public static void Register()
    {
        StandIn.RegisterScene("MainScene", BuildMainScene);
        StandIn.RegisterScene("Settings", BuildSettings);
        StandIn.RegisterScene("MissionInfo", BuildBriefing);
        foreach (string level in Levels.Briefings)
            StandIn.RegisterScene(level, BuildBriefing);
        StandIn.RegisterScene("PrevMissions", BuildPrevMissions);
        StandIn.RegisterScene("LevelSelect", BuildLevelSelect);
        StandIn.RegisterScene("CampaignSelect", BuildCampaignSelect);
    }

    // --- the pieces every scene has ---

    // The UI root (its name is left out of printed paths) and the EventSystem the buttons report to.
    public static GameObject Canvas()
    {
        Build.Add<EventSystem>(Build.Go("EventSystem"));
        GameObject canvas = Build.Go("Canvas");
        Build.Add<Canvas>(canvas);
        return canvas;
    }

    public static Camera MainCamera(Vector3 pos)
    {
        GameObject go = Build.Go("Main Camera");
        go.tag = "MainCamera";
        go.transform.position = pos;
        return Build.Add<Camera>(go);
    }

    // A panel holding other UI objects.
    public static GameObject Panel(string name, GameObject parent, bool active = true)
    {
        GameObject go = Build.Ui(name, parent);
        go.SetActive(active);
        return go;
    }

    public static Dropdown Dropdown(string name, GameObject parent)
    {
        return Build.Ui(name, parent).AddComponent<Dropdown>();
    }

    // Goes to another scene as the game's own buttons do.
    static void Go(string scene)
    {
        SimpleSceneFader.ChangeSceneWithFade(scene);
    }

    // --- MainScene: with the persistent objects its scripts keep across scenes ---

    static void BuildMainScene()
    {
        Build.Add<LoadData>(Build.Go("LoadData"));
        Build.Add<PrevMissionManager>(Build.Go("PrevMissionManager"));
        Build.Add<DailyPlayerManager>(Build.Go("DailyPlayerManager"));
        Build.Add<InAppPurchaser>(Build.Go("InAppPurchaser"));
        Build.Add<AdController>(Build.Go("AdController"));

        // MainScene.LoadScene hides it before leaving.
        Build.Go("SceneObjects");

        GameObject menu = Build.Go("Menu");
        MainScene ms = Build.Add<MainScene>(menu);
        TutorialController tc = Build.Add<TutorialController>(menu);
        MainMenu mm = Build.Add<MainMenu>(menu);

        GameObject c = Canvas();
        ms.DailyMissionButton = Build.Button("DailyMissionButton", c, ms.LoadMissionInfo).gameObject;
        ms.OldMissionsButton = Build.Button("OldMissionsButton", c, () => ms.LoadScene("PrevMissions")).gameObject;
        ms.LeaderboardButton = Build.Button("LeaderboardButton", c, ms.LoadLeaderboard).gameObject;
        Build.Button("SettingsButton", c, ms.LoadSettings);
        Build.Button("QuitButton", c, ms.Quit);
        Build.Button("PlayButton", c, mm.LoadScene);
        Build.Button("StudioLink", c, mm.LoadBrowser);

        // The tutorial button opens the list of training levels; a locked level's button is
        // greyed out as the level icons of Mad Level Manager are.
        GameObject tutorials = null;
        Button tb = Build.Button("TutorialButton", c, () => tutorials.SetActive(!tutorials.activeSelf));
        ms.TutorialButton = tb.gameObject;
        tutorials = Panel("TutorialPanel", tb.gameObject, false);
        string[] types = { "Flight", "Bombs", "Guns", "Rockets", "Flares", "FreePlay" };
        foreach (string type in types)
        {
            string t = type, level = type == "FreePlay" ? type : "Tutorial" + type;
            Button b = Build.Button(level, tutorials, () => tc.LoadTutorial(t));
            b.interactable = !MadLevelProfile.IsLocked(level);
        }

        // The local scoreboard: its first cell is the row the manager writes first, the others are
        // copies of it.
        GameObject board = Panel("LeaderboardPanel", c);
        ms.LeaderboardPanel = board;
        ms.LocalScoresButton = Build.Button("LocalScoresButton", c, () => board.SetActive(!board.activeSelf)).gameObject;
        LeaderboardManager lm = Build.Add<LeaderboardManager>(board);
        lm._PlayerPanel = Panel("PlayerPanel", board);
        lm._PlayerCellPrefab = Panel("PlayerCell", lm._PlayerPanel);
        Build.Text("PlayerName", lm._PlayerCellPrefab);
        Build.Text("PlayerScore", lm._PlayerCellPrefab);

        // The player picker: the dropdown's caption, its arrow, and the name entry that finishes
        // with CreateNewPlayer.
        ms.PlayerDropdown = Dropdown("PlayerDropdown", c);
        ms.PlayerLabel = Build.Text("PlayerLabel", ms.PlayerDropdown.gameObject);
        ms.PlayerDropdown.captionText = ms.PlayerLabel;
        ms.PlayerArrow = Build.Ui("PlayerArrow", ms.PlayerDropdown.gameObject);
        ms.PlayerInputField = Build.Ui("PlayerInputField", c).AddComponent<InputField>();
        ms.PlayerInputField.onEndEdit.AddListener(s => ms.CreateNewPlayer());
        ms.PlayerInputField.gameObject.SetActive(false);

        ms.DebugMsg = Build.Text("DebugMsg", c);

        // The ticker strip along the bottom, with the offline message in its place.
        GameObject ticker = Build.Go("Ticker");
        TickerTape tt = Build.Add<TickerTape>(ticker);
        LoadXML lx = Build.Add<LoadXML>(ticker);
        tt.tickerText = lx.tickerText = Build.Text("TickerText", c);
        tt.tickerText.rectTransform.position = new Vector3(960, 40, 0);
        tt.tickerText.rectTransform.sizeDelta = new Vector2(1600, 60);
        tt.errorMsg = lx.errorMsg = Build.Text("ErrorMsg", c);
    }

    // --- Settings ---

    static void BuildSettings()
    {
        MainCamera(new Vector3(0, 60, -150));
        GameObject c = Canvas();
        Options(c);
        Build.Button("BackButton", c, () => Go("MainScene"));
    }

    // The options object with its music, and its controls under c, each wired to its handler; the
    // game scene holds the same under its pause panel.
    public static void Options(GameObject c)
    {
        GameObject opts = Build.Go("Options");
        Build.Add<AudioSource>(opts);
        OptionsControl oc = Build.Add<OptionsControl>(opts);
        oc.MusicGamePlay = Resources.Load<AudioClip>("audio/music-gameplay");

        oc._VolumeControl = Build.Slider("VolumeControl", c);
        oc._VolumeControl.onValueChanged.AddListener(v => oc.SetVolumne());
        oc._MusicVolume = Build.Slider("MusicVolume", c);
        oc._MusicVolume.onValueChanged.AddListener(v => oc.SetMusicVolume());
        oc._ZoomControl = Build.Slider("ZoomControl", c);
        oc._ZoomControl.onValueChanged.AddListener(v => oc.SetZoom());
        // Dimmed and blocking no touches unless joystick or tilt is on.
        oc._SensitivityControl = Panel("SensitivityControl", c);
        Build.Add<CanvasGroup>(oc._SensitivityControl);
        oc._JoystickControl = Build.Slider("JoystickControl", oc._SensitivityControl);
        oc._JoystickControl.onValueChanged.AddListener(v => oc.SetJoystickSensitivity());

        oc._AutoVideo = Build.Toggle("AutoVideo", c);
        oc._AutoVideo.onValueChanged.AddListener(v => oc.SetAutoRecordVideo());
        oc._ShowRollButton = Build.Toggle("ShowRollButton", c);
        oc._ShowRollButton.onValueChanged.AddListener(v => oc.SetShowRollButton());

        // The control modes and the button sizes are toggle groups: one on at a time.
        GameObject modes = Group("ControlModes", c);
        oc._TouchOn = Member("TouchOn", modes);
        oc._DpadOn = Member("DpadOn", modes);
        oc._JoystickOn = Member("JoystickOn", modes);
        oc._TiltOn = Member("TiltOn", modes);
        oc._TouchOn.onValueChanged.AddListener(v => oc.SetTouchOn());
        oc._DpadOn.onValueChanged.AddListener(v => oc.SetDpadOn());
        oc._JoystickOn.onValueChanged.AddListener(v => oc.SetJoystickOn());
        oc._TiltOn.onValueChanged.AddListener(v => oc.SetTiltOn());
        GameObject sizes = Group("ButtonSizes", c);
        oc._ButtonSmall = Member("ButtonSmall", sizes);
        oc._ButtonLarge = Member("ButtonLarge", sizes);
        oc._ButtonSmall.onValueChanged.AddListener(v => oc.SetButtonSmall());
    }

    // A panel whose toggles are one on at a time.
    static GameObject Group(string name, GameObject parent)
    {
        GameObject go = Panel(name, parent);
        Build.Add<ToggleGroup>(go);
        return go;
    }

    static Toggle Member(string name, GameObject group)
    {
        Toggle t = Build.Toggle(name, group);
        t.group = group.GetComponent<ToggleGroup>();
        return t;
    }

    // --- MissionInfo (DailyMission) and each level's briefing: the same page ---

    static void BuildBriefing()
    {
        MainCamera(new Vector3(0, 0, -10));
        GameObject page = Build.Go("Briefing");
        MissionInfo mi = Build.Add<MissionInfo>(page);
        AircraftNewsPanel np = Build.Add<AircraftNewsPanel>(page);

        // The aircraft models, one shown.
        GameObject planes = Build.Go("Planes");
        mi._Plane_OV10 = Model("Plane_OV10", planes);
        mi._Plane_A6 = Model("Plane_A6", planes);
        mi._Plane_A10 = Model("Plane_A10", planes);
        mi._Plane_F16 = Model("Plane_F16", planes);
        mi._Plane_F18 = Model("Plane_F18", planes);
        mi._Plane_F35 = Model("Plane_F35", planes);

        GameObject c = Canvas();
        mi._MissionTitle = Build.Text("MissionTitle", c);
        mi._MissionObjective = Build.Text("MissionObjective", c);
        mi._tod = Build.Image("tod", c);

        GameObject arms = mi._ArmamentList = Panel("ArmamentList", c);
        mi._BombsText = Build.Text("BombsText", arms);
        mi._SmartBombsText = Build.Text("SmartBombsText", arms);
        mi._RocketsText = Build.Text("RocketsText", arms);
        mi._SmartRocketsText = Build.Text("SmartRocketsText", arms);
        mi._BulletsText = Build.Text("BulletsText", arms);
        mi._FlaresText = Build.Text("FlaresText", arms);
        mi._ftBombs = Build.Button("ftBombs", arms, mi.ShowUpgradesPanel).gameObject;
        mi._ftRockets = Build.Button("ftRockets", arms, mi.ShowUpgradesPanel).gameObject;

        // The enemy list: the first cell is written in place, the others are copies of it.
        mi._EnemyPanel = Panel("EnemyPanel", c);
        mi._EnemyCellPrefab = Panel("EnemyCell", mi._EnemyPanel);
        Build.Text("EnemyName", mi._EnemyCellPrefab);
        Build.Text("EnemyNum", mi._EnemyCellPrefab);
        Build.Image("EnemyIcon", mi._EnemyCellPrefab);

        Build.Button("UpgradesButton", c, mi.ShowUpgradesPanel);
        Build.Button("PlayButton", c, () => Go("Scene"));
        Build.Button("BackButton", c, () => Go("MainScene"));

        // The weapon upgrades shop: five banners and five slots.
        GameObject shop = mi._UpgradesPanel = Panel("UpgradesPanel", c, false);
        UpgradeController uc = Build.Add<UpgradeController>(shop);
        GameObject promo = Panel("PromoBanner", shop);
        for (int i = 1; i <= 5; i++)
        {
            Build.Image("Image" + i, promo);
            Build.Ui("Inner", Panel("Outer" + i, promo));
        }
        for (int i = 1; i <= 5; i++)
        {
            int item = i - 1;
            GameObject slot = Panel("Upgrade" + i, shop);
            // The panel holds five slots; those past the store's products stay hidden.
            slot.SetActive(item < InAppPurchaser.IAP_Items.Length);
            Build.Text("UpgradePrice", slot);
            Build.Button("UpgradeButton", slot, () => uc.BuyNonConsumable(item), UpgradeController.BuyStr);
        }
        Build.Button("CloseButton", shop, mi.CloseUpgradesPanel);

        // The aircraft news, pulled out from the side.
        np._NewsPanel = Build.Ui("NewsPanel", c, 1700, 540, 400, 600);
        np._NewsRect = Build.Ui("NewsRect", np._NewsPanel, 1700, 540, 400, 500);
        np._NewsHeading = Build.Text("NewsHeading", np._NewsRect);
        np._NewsBody = Build.Text("NewsBody", np._NewsRect);
        np._NewsSource = Build.Text("NewsSource", np._NewsRect);
        np._PullOutButton = Build.Button("PullOutButton", np._NewsPanel, np.PullOutClicked, null, 1480, 540, 40, 80).gameObject;
    }

    static GameObject Model(string name, GameObject parent)
    {
        GameObject go = Build.Go(name, parent);
        go.SetActive(false);
        return go;
    }

    // --- PrevMissions ---

    static void BuildPrevMissions()
    {
        GameObject go = Build.Go("OldMissions");
        OldMissionsController om = Build.Add<OldMissionsController>(go);

        GameObject c = Canvas();
        om._BackPanel = Panel("BackPanel", c);
        om._pmDropDown = Dropdown("pmDropDown", om._BackPanel);
        om._pmDropDown.onValueChanged.AddListener(v => om.DropdownCallback(om._pmDropDown));
        om._MissionPanel = Panel("MissionPanel", om._BackPanel);
        // The first cell is the template the others are copied from; its button's name carries the
        // index (see OldMissionsController.UpdateMissionList).
        GameObject cell = om._MissionCell = Panel("MissionCell", om._MissionPanel);
        Build.Text("MissionDesc", cell);
        Build.Text("MissionDate", cell);
        Build.Image("MissionAircraft", cell);
        Build.Image("tod_icon", cell);
        for (int i = 1; i <= 3; i++)
            Build.Image("star_" + i, cell);
        Build.Button("MissionButton", cell, om.LoadOldMission);
        Build.Button("BackButton", om._BackPanel, () => Go("MainScene"));

        om._ErrorPanel = Panel("ErrorPanel", c);
        Build.Button("ErrorOk", om._ErrorPanel, om.ErrorPanelOk);
        om._ProgressCircle = Build.Ui("ProgressCircle", c);
    }

    // --- LevelSelect and CampaignSelect ---

    static void BuildLevelSelect()
    {
        GameObject go = Build.Go("LevelSelect");
        LevelController lc = Build.Add<LevelController>(go);
        GameObject c = Canvas();
        lc.droneStatusTxt = Build.Text("droneStatusTxt", c);
        lc.angleTxt = Build.Text("angleTxt", c);
        Build.Button("BackButton", c, lc.GoBack);
    }

    static void BuildCampaignSelect()
    {
        GameObject go = Build.Go("CampaignSelect");
        CampaignManager cm = Build.Add<CampaignManager>(go);
        GameObject c = Canvas();
        Build.Button("LevelSelectButton", c, cm.LoadLevelSelect);
        Build.Button("BackButton", c, cm.GoBack);
    }
}
