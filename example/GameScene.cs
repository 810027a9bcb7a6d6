// The start: builder of the game scene "Scene" that SceneLoader plays a mission in (what the
// editor's scene holds): the ground, the camera, the lights, the scene's managers, and the canvas
// with the HUD, its four button layouts, the end-of-mission panels and the options under the pause
// panel. Also the stand-ins for the animation clips whose events the scripts wait for. Not part of
// the game.
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using CnControls;
using UnityStandardAssets.ImageEffects;

static class GameScene
{
    public static void Register()
    {
        StandIn.RegisterScene("Scene", BuildScene);
    }

    // The aircraft's clips (AnimatedComponent's Animator, state by "flight_mode"): the start
    // cutscene ends by handing the controls over, a roll by giving them back; the end-of-world
    // reversal and the stall (which FlightModeManager can start) end with their own events.
    public static readonly AnimationClipEvents.Clip[] AircraftClips =
    {
        new AnimationClipEvents.Clip(0, "Base Layer.normal_flight", 0, null),
        new AnimationClipEvents.Clip(1, "Base Layer.cutscene_mission_start_1", 3, "resetFlightMode"),
        new AnimationClipEvents.Clip(3, "Base Layer.cutscene_mission_end_1", 0, null),
        new AnimationClipEvents.Clip(4, "Base Layer.roll", 1, "resetFlightMode"),
        new AnimationClipEvents.Clip(6, "Base Layer.cutscene_eow_reversal", 2, "resetFlightAtEOW"),
        new AnimationClipEvents.Clip(8, "Base Layer.cutscene_mission_end_1", 0, null),
        new AnimationClipEvents.Clip(9, "Base Layer.stall", 3, "resetFlightStall"),
    };

    // The Scud launcher's one clip, played once LaunchScud enables its Animator: the missile is
    // raised for 30 s, then the clip turns MoveTank's fire on; with its 5 s wind-up (fuseDelay) the
    // missile leaves as the HUD's 35 s countdown runs out.
    public static readonly AnimationClipEvents.Clip[] ScudClips =
    {
        new AnimationClipEvents.Clip(0, "Base Layer.scud_launch", 30, "setAutoFireOn"),
    };

    static void BuildScene()
    {
        // The ground: flat at y = 0 over x -2000..2000 around the base at x -1615, tagged and layered
        // as the scripts test it.
        GameObject ground = Build.Go("Terrain");
        ground.tag = "dirt";
        ground.layer = Prefabs.GroundLayer;
        ground.transform.position = new Vector3(-2000, 0, -500);
        Terrain terrain = ground.AddComponent<Terrain>();
        terrain.terrainData = new TerrainData();
        terrain.terrainData.size = new Vector3(4000, 600, 1000);

        GameObject cam = MenuScenes.MainCamera(new Vector3(-1450, 60, -150)).gameObject;
        cam.AddComponent<FollowObject>();
        cam.AddComponent<GlobalFog>().enabled = false;

        GameObject sun = Build.Go("Directional Light");
        sun.AddComponent<Light>();
        GameObject playerLight = Build.Go("PlayerLight");
        playerLight.AddComponent<Light>();

        Build.Go("PooledObjects");
        GameObject ammoEtc = Build.Go("AmmoEtc");
        GameObject enemies = Build.Go("Enemies");
        GameObject friendlies = Build.Go("Friendlies");

        // The managers. SceneLoader comes first: the HUD's Awake asks it.
        SceneLoader sl = Build.Go("SceneLoader").AddComponent<SceneLoader>();
        SceneHelper sh = Build.Go("SceneHelper").AddComponent<SceneHelper>();
        Build.Go("ObjectPoolManager").AddComponent<ObjectPoolManager>();
        SoundController sound = Build.Go("SoundController").AddComponent<SoundController>();
        sound.GarbledAudio_1 = Clip("garbled_1");
        sound.GarbledAudio_2 = Clip("garbled_2");
        sound.GarbledAudio_3 = Clip("garbled_3");
        sound.WeaponLock = Clip("weapon_lock");
        sound.StallWarning = Clip("stall_warning");
        sound.StallAlert = Clip("stall_alert");
        sound.AlertMissileLaunch = Clip("missile_launch");
        sound.AlertRadarWarning = Clip("radar_warning");
        sound.CameraClick = Clip("camera_click");
        DialogManager dm = Build.Go("DialogManager").AddComponent<DialogManager>();
        ScoreController score = Build.Go("ScoreController").AddComponent<ScoreController>();
        Build.Go("EventSystem").AddComponent<EventSystem>();

        GameObject canvas = Build.Ui("Canvas", null, 960, 540, 1920, 1080);
        sl._canvas = canvas.AddComponent<Canvas>();
        canvas.AddComponent<GraphicRaycaster>();

        // Recording: the blinking light, the timer and the record button's text.
        GameObject viewFinder = Build.Ui("ViewFinder", canvas, 200, 940, 300, 40);
        ViewFinderController vf = viewFinder.AddComponent<ViewFinderController>();
        vf._RecordLight = Picture("RecordLight", viewFinder, 60, 940, 30, 30).gameObject;
        vf._Timer = Label("Timer", viewFinder, 170, 940, "00:00:00");
        vf._videoRecText = Label("RecText", viewFinder, 290, 940, "REC");

        HudController hud = BuildHud(canvas, sl, sh, vf);
        BuildPanels(canvas, sl, hud, dm, score, vf);

        sl._ammoEtc = ammoEtc;
        sl._light = sun;
        sl._playerLight = playerLight;
        sh._enemies = enemies;
        sh._friendlies = friendlies;
    }

    static AudioClip Clip(string name)
    {
        AudioClip clip = new AudioClip();
        clip.name = name;
        return clip;
    }

    // A readout: touches pass through it (raycastTarget off), so a touch there still steers.
    static Text Label(string name, GameObject parent, float x, float y, string text = "", float w = 300, float h = 40)
    {
        Text t = Build.Ui(name, parent, x, y, w, h).AddComponent<Text>();
        t.text = text;
        t.raycastTarget = false;
        return t;
    }

    // A picture touches pass through.
    static Image Picture(string name, GameObject parent, float x, float y, float w, float h)
    {
        Image image = Build.Image(name, parent, x, y, w, h);
        image.raycastTarget = false;
        return image;
    }

    // --- the HUD ---

    static HudController BuildHud(GameObject canvas, SceneLoader sl, SceneHelper sh, ViewFinderController vf)
    {
        GameObject hudGo = Build.Ui("HUD", canvas, 960, 540, 1920, 1080);
        HudController hud = hudGo.AddComponent<HudController>();

        // Readouts along the top, warnings above the middle, the slider's marks beside it.
        hud._health = Label("Health", hudGo, 150, 1040);
        hud._fuel = Label("Fuel", hudGo, 150, 1000);
        hud._baseHealth = Label("BaseHealth", hudGo, 420, 1040);
        hud._friendlyText = Label("Friendlies", hudGo, 420, 1000);
        hud._scoreText = Label("Score", hudGo, 700, 1040);
        hud._missileText = Label("MissileWarning", hudGo, 960, 940);
        hud._fuelWarning = Label("FuelWarning", hudGo, 960, 900);
        hud._stallWarning = Label("StallWarning", hudGo, 960, 860, "STALL");
        hud._scudLaunchText = Label("ScudLaunch", hudGo, 1350, 940, "SCUD LAUNCH");
        hud._scudTimeText = Label("ScudTime", hudGo, 1350, 900);
        hud._readyText = Label("Ready", hudGo, 960, 640);
        hud._sliderPower = Label("SliderPower", hudGo, 170, 720, "POWER");
        hud._sliderMax = Label("SliderMax", hudGo, 170, 670, "MAX");
        hud._sliderMil = Label("SliderMil", hudGo, 170, 500, "MIL");
        hud._sliderMin = Label("SliderMin", hudGo, 170, 170, "MIN");
        sl._PromoTargetText = Label("PromoTarget", hudGo, 960, 80);
        sl._FPSText = Label("FPS", hudGo, 960, 20);

        // The four button layouts (large or small buttons, with or without the on-screen stick);
        // HudController shows the one the options pick. The HUD starts on the first one's controls.
        hud._buttonsPhone = Buttons("ButtonsPhone", hudGo, sl, hud, vf, 1, false);
        hud._buttonsTablet = Buttons("ButtonsTablet", hudGo, sl, hud, vf, 0.8f, false);
        hud._buttonsPhoneJoystick = Buttons("ButtonsPhoneJoystick", hudGo, sl, hud, vf, 1, true);
        hud._buttonsTabletJoystick = Buttons("ButtonsTabletJoystick", hudGo, sl, hud, vf, 0.8f, true);
        GameObject first = hud._buttonsPhone;
        hud._numAmmo = Utils.GetChildGameObject(first, "NumAmmo").GetComponent<Text>();
        hud._numFlares = Utils.GetChildGameObject(first, "NumFlares").GetComponent<Text>();
        hud._airSpeed = Utils.GetChildGameObject(first, "AirSpeed").GetComponent<Text>();
        hud._flareButton = Utils.GetChildGameObject(first, "FlareButton");
        hud._pauseButton = Utils.GetChildGameObject(first, "PauseButton");
        hud._fireButton = Utils.GetChildGameObject(first, "FireButton");
        hud._weaponButton = Utils.GetChildGameObject(first, "WeaponModeButton");
        hud._rollButton = Utils.GetChildGameObject(first, "RollButton");
        hud._cameraButton = Utils.GetChildGameObject(first, "Camera");
        hud._videoRecButton = Utils.GetChildGameObject(first, "VideoRec");
        hud._thrustSlider = first.GetComponentInChildren<Slider>();

        // The on-screen stick and the D-pad (bottom left), for the options that turn them on.
        hud._Joystick = Build.Image("Joystick", hudGo, 300, 250, 300, 300).gameObject;
        hud._Joystick.AddComponent<SensitiveJoystick>();
        hud._Dpad = Build.Ui("Dpad", hudGo, 300, 250, 200, 300);
        sl._DpadAxisUp = DpadButton("DpadUp", hud._Dpad, 330, 1);
        sl._DpadAxisDown = DpadButton("DpadDown", hud._Dpad, 170, -1);

        // The radar (top right of the middle): the player's blip and the templates of the others.
        sh._radarPanel = Build.Ui("Radar", hudGo, 1300, 1010, 360, 100);
        sh._radarPlayer = Picture("RadarPlayer", sh._radarPanel, 1300, 1010, 12, 12);
        sh._radarEnemy = Picture("RadarEnemy", sh._radarPanel, 1300, 1010, 10, 10);
        sh._radarEnemy.gameObject.SetActive(false);
        sh._radarFriendly = Picture("RadarFriendly", sh._radarPanel, 1300, 1010, 10, 10);
        sh._radarFriendly.gameObject.SetActive(false);
        // Enemies off screen to either side, at the edges.
        sh._leftArrow = Picture("LeftArrow", hudGo, 40, 540, 50, 50);
        sh._leftText = Label("LeftText", hudGo, 110, 540, "00", 80);
        sh._rightArrow = Picture("RightArrow", hudGo, 1880, 540, 50, 50);
        sh._rightText = Label("RightText", hudGo, 1810, 540, "00", 80);
        // The aiming marks SceneHelper moves onto the target; at rest off screen.
        sh._bulletTarget = Picture("BulletTarget", hudGo, -100, -100, 60, 60).gameObject;
        sh._bombTarget = Picture("BombTarget", hudGo, -100, -100, 60, 60).gameObject;
        sh._rocketTarget = Picture("RocketTarget", hudGo, -100, -100, 60, 60).gameObject;
        return hud;
    }

    static DpadAxis DpadButton(string name, GameObject dpad, float y, float multiplier)
    {
        DpadAxis axis = Build.Image(name, dpad, 300, y, 150, 120).gameObject.AddComponent<DpadAxis>();
        axis.AxisName = "Vertical";
        axis.AxisMultiplier = multiplier;
        return axis;
    }

    // One button layout, scaled toward the screen's corners (size 1 for phones, smaller for
    // tablets): pause, record and camera at the top right; fire, weapon and flares in the fire
    // area at the bottom right; the thrust slider and roll at the left (roll above the stick when
    // there is one). The middle of the screen stays free for steering.
    static GameObject Buttons(string name, GameObject hudGo, SceneLoader sl, HudController hud, ViewFinderController vf,
                              float size, bool joystick)
    {
        GameObject set = Build.Ui(name, hudGo, 960, 540, 1920, 1080);
        Layout at = new Layout(size);

        at.Button("PauseButton", set, sl.PauseScene, 1850, 1020, 100, 80);
        at.Button("VideoRec", set, vf.RecordVideo, 1720, 1020, 100, 80);
        at.Button("Camera", set, hud.ScreenShot, 1590, 1020, 100, 80);

        GameObject fireArea = at.Ui("FireControl", set, 1600, 190, 640, 380);
        Held(at.Button("FireButton", fireArea, null, 1790, 150, 220, 220), () => sl.SetWeaponFlag(1), () => sl.SetWeaponFlag(0));
        Button weapon = at.Button("WeaponModeButton", fireArea, sl.ChangeWeapon, 1520, 270, 180, 100);
        foreach (string icon in new string[] { "CannonIcon", "BombIcon", "RocketIcon", "SmartBombIcon", "SmartRocketIcon" })
        {
            at.Ui(icon, weapon.gameObject, 1480, 270, 80, 80).AddComponent<Image>().raycastTarget = false;
        }
        at.Text("NumAmmo", weapon.gameObject, 1570, 270, "000");
        Button flare = at.Button("FlareButton", fireArea, null, 1520, 90, 180, 100);
        Held(flare, sl.SetFlareTrue, sl.SetFlareFalse);
        at.Text("NumFlares", flare.gameObject, 1570, 90, "000");

        Slider thrust = at.Ui("ThrustSlider", set, 80, 420, 80, 500).AddComponent<Slider>();
        thrust.onValueChanged.AddListener(value => sl.SetThrust());
        at.Text("AirSpeed", set, 170, 770, "000 KTS");
        at.Button("RollButton", set, sl.Roll, 300, joystick ? 520 : 100, 160, 100);
        return set;
    }

    // The fire and flare buttons act while held (the editor wires pointer down and up); a click is
    // a tap: pressed, and let go at the end of the frame that acted on it.
    static void Held(Button button, UnityAction press, UnityAction release)
    {
        HeldButton held = button.gameObject.AddComponent<HeldButton>();
        held.Release = release;
        button.onClick.AddListener(press);
        button.onClick.AddListener(held.Press);
    }

    public class HeldButton : MonoBehaviour
    {
        public UnityAction Release;
        bool mHeld;

        public void Press()
        {
            mHeld = true;
        }

        void LateUpdate()
        {
            if (mHeld)
            {
                mHeld = false;
                Release();
            }
        }
    }

    // Screen positions and sizes of one layout: sizes scaled, positions pulled toward the nearest
    // corner by the same factor.
    class Layout
    {
        float mSize;

        public Layout(float size)
        {
            mSize = size;
        }

        float X(float x)
        {
            return x > 960 ? 1920 - (1920 - x) * mSize : x * mSize;
        }

        float Y(float y)
        {
            return y > 540 ? 1080 - (1080 - y) * mSize : y * mSize;
        }

        public GameObject Ui(string name, GameObject parent, float x, float y, float w, float h)
        {
            return Build.Ui(name, parent, X(x), Y(y), w * mSize, h * mSize);
        }

        public Button Button(string name, GameObject parent, UnityAction onClick, float x, float y, float w, float h)
        {
            return Build.Button(name, parent, onClick, null, X(x), Y(y), w * mSize, h * mSize);
        }

        public Text Text(string name, GameObject parent, float x, float y, string text)
        {
            return Label(name, parent, X(x), Y(y), text, 120 * mSize, 40 * mSize);
        }
    }

    // --- the panels ---

    static void BuildPanels(GameObject canvas, SceneLoader sl, HudController hud, DialogManager dm, ScoreController score,
                            ViewFinderController vf)
    {
        // Mission won: replay, home, the previous missions (for an old mission), the recording.
        GameObject next = Panel("NextPanel", canvas, 700, 300);
        dm._SocialText = Label("SocialText", next, 960, 800, "", 700);
        Build.Button("ReplayButton", next, sl.ReplayScene, null, 760, 620);
        Build.Button("HomeButton", next, sl.LoadHomeScene, null, 960, 620);
        GameObject prev1 = Build.Button("PrevMissionsButton", next, sl.PrevMissionsScene, null, 1160, 620).gameObject;
        GameObject play1 = Build.Button("VideoReplay", next, vf.ReplayVideo, null, 960, 720).gameObject;

        // The score, with a mission won: hidden with the next panel.
        GameObject scorePanel = Panel("ScorePanel", next, 330, 400);
        scorePanel.SetActive(false);
        score._ScoreText = Label("TotalScore", scorePanel, 960, 480, "", 400);
        score._BonusText = Label("Bonus", scorePanel, 960, 330, "", 600, 220);
        score._Stars = new Image[3];
        for (int i = 0; i < 3; i++)
        {
            score._Stars[i] = Picture("Star" + (i + 1), scorePanel, 860 + 100 * i, 180, 60, 60);
        }

        // Mission lost: why, and replay, home, the previous missions, the recording.
        GameObject replay = Panel("ReplayPanel", canvas, 540, 600);
        dm._ReplayImage = Picture("ReplayImage", replay, 960, 700, 400, 200);
        dm._ReplayText = Label("ReplayReason", replay, 960, 560, "", 700);
        Build.Button("ReplayButton", replay, sl.ReplayScene, null, 760, 330);
        Build.Button("HomeButton", replay, sl.LoadHomeScene, null, 960, 330);
        GameObject prev2 = Build.Button("PrevMissionsButton", replay, sl.PrevMissionsScene, null, 1160, 330).gameObject;
        GameObject play2 = Build.Button("VideoReplay", replay, vf.ReplayVideo, null, 960, 430).gameObject;

        // Paused: a tap outside this panel also resumes.
        GameObject resume = Panel("ResumePanel", canvas, 540, 400, 600);
        Build.Button("ResumeButton", resume, sl.ResumeScene, null, 960, 640);
        Build.Button("StartOverButton", resume, sl.StartOver, null, 960, 540);
        Build.Button("HomeButton", resume, sl.LoadHomeScene, null, 960, 440);
        // The options, as on the Settings screen, opened and closed from the pause panel.
        GameObject options = MenuScenes.Panel("OptionsPanel", resume, false);
        MenuScenes.Options(options);
        Build.Button("OptionsButton", resume, () => options.SetActive(!options.activeSelf), null, 960, 340);

        // Free play over: the score against the top score.
        GameObject freePlay = Panel("FreePlayPanel", canvas, 540, 500);
        sl._freePlayTopScoreTxt = Label("TopScoreText", freePlay, 960, 680);
        sl._freePlayTopScore = Label("TopScore", freePlay, 960, 620);
        sl._freePlayPoints = Label("Points", freePlay, 960, 560);
        Build.Button("ReplayButton", freePlay, sl.ReplayScene, null, 860, 400);
        Build.Button("HomeButton", freePlay, sl.LoadHomeScene, null, 1060, 400);

        // Tutorial won: its wings and title, and on to the next tutorial.
        GameObject tutorial = Panel("NextTutorialPanel", canvas, 540, 500);
        Picture("Tutorial_Art", tutorial, 960, 680, 300, 150);
        Label("TutorialMode", tutorial, 960, 560, "", 500);
        sl._nextSceneButton = Build.Button("NextButton", tutorial, sl.NextScene, null, 1160, 400).gameObject;
        Build.Button("ReplayButton", tutorial, sl.ReplayScene, null, 960, 400);
        Build.Button("HomeButton", tutorial, sl.LoadHomeScene, null, 760, 400);

        sl._nextScenePanel = next;
        sl._scorePanel = scorePanel;
        sl._replayScenePanel = replay;
        sl._resumeScenePanel = resume;
        sl._freePlayPanel = freePlay;
        sl._nextTutorialPanel = tutorial;
        sl._videoReplayButton1 = play1;
        sl._videoReplayButton2 = play2;
        vf._PlayButtons = new GameObject[] { play1, play2 };
        hud._PrevMissionsButtonArray = new GameObject[] { prev1, prev2 };
    }

    // A panel centred across the screen at height y; it catches the touches on it.
    static GameObject Panel(string name, GameObject canvas, float y, float h, float w = 800)
    {
        return Build.Image(name, canvas, 960, y, w, h).gameObject;
    }

    // --- animation clips ---

    // Stand-in for an Animator's clips and the events on them (the editor's animation assets are
    // not part of the scripts): plays the state of the Animator's "flight_mode" parameter (0 when
    // it has none) while the Animator is enabled, and when that state's clip has run its length
    // (at the Animator's speed) fires the clip's event as the engine would.
    public class AnimationClipEvents : MonoBehaviour
    {
        [System.Serializable]
        public class Clip
        {
            public int Mode;
            public string State;
            public float Length;
            public string Event;

            public Clip(int mode, string state, float length, string ev)
            {
                Mode = mode;
                State = state;
                Length = length;
                Event = ev;
            }
        }

        public Clip[] Clips;

        Animator mAnim;
        Clip mClip;
        float mTime;

        void Awake()
        {
            mAnim = GetComponent<Animator>();
        }

        void Update()
        {
            if (!mAnim.enabled)
            {
                return;
            }
            int mode = mAnim.GetInteger("flight_mode");
            if (mClip == null || mClip.Mode != mode)
            {
                mClip = null;
                mTime = 0;
                foreach (Clip clip in Clips)
                {
                    if (clip.Mode == mode)
                    {
                        mClip = clip;
                        mAnim.Play(clip.State);
                    }
                }
            }
            if (mClip == null || mClip.Event == null || mTime < 0)
            {
                return;
            }
            mTime += Time.deltaTime * mAnim.speed;
            if (mTime >= mClip.Length)
            {
                mTime = -1;
                StandIn.AnimationEvent(gameObject, mClip.Event);
            }
        }
    }
}
