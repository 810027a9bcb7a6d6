/*
 * Runs one playable mission in a Unity scene. Start works out a scale factor from the device and
 * the scene, and Setup builds the sky, base, aircraft, weapons and enemies. Each frame, Update
 * runs the promotional targeting countdown and reads input through ProcessMouseClicks. It also
 * releases timed enemies from a sorted queue, or spawns random ones in free play, and detects the
 * end of the mission. The waitDone, waitTimer and waitSecs fields form a two-phase delay before
 * the replay, next or free-play panel appears. Every spawned object is kept in _objList, so
 * DeleteObjects can clear the scene before Setup runs again on replay or start over.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CnControls;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using GameAnalyticsSDK;

/// <summary>
/// A single instance is kept in inst; other scripts reach the mission state and the spawn helpers
/// through it.
/// </summary>
public class SceneLoader : MonoBehaviour {

    /// <summary>
    /// ChangeWeapon cycles by incrementing this enum, so the order of the values is the cycling
    /// order. LASTITEM acts as a sentinel that means no weapon is selected.
    /// </summary>
    public enum WeaponMode {CANON, BOMB, ROCKET, GBOMB, GROCKET, LASTITEM};
    /// <summary>
    /// Holds every object this scene owns: the aircraft, the base, enemies, and anything added
    /// through AddObject or InstantiateGo. DeleteObjects destroys them all.
    /// </summary>
    private List<GameObject> _objList = new List<GameObject>();
    /// <summary>
    /// Holds the enemies whose spawn time is positive, sorted by LoadEnemies; Update releases them
    /// from the head of the list. In free play the list is never drained and instead serves as a
    /// pool of prefabs indexed by freePlayLevel.
    /// </summary>
    private List<FutureEnemy> _futureEnemies = new List<FutureEnemy>();
    /// <summary>
    /// Setup replaces this with the current time, and queued spawn times and the promo countdown
    /// are measured from it.
    /// </summary>
    private float _startTime = Mathf.Infinity;

    public static SceneLoader inst = null;

    public Text _sceneBonus;
    public Text _freePlayPoints;
    public Text _freePlayTopScore;
    public Text _freePlayTopScoreTxt;

    public GameObject _nextScenePanel, _nextSceneButton;
    public GameObject _replayScenePanel, _resumeScenePanel, _freePlayPanel, _nextTutorialPanel;
    public Canvas _canvas;

    public GameObject _ammoEtc;
    public GameObject _scorePanel;
    public GameObject _videoReplayButton1, _videoReplayButton2;
    public Text _FPSText;
    public Text _PromoTargetText;

    private Scene _currentScene;
    private FlyJet _aircraft;
    private FollowObject _follow;
    public GameObject _light, _playerLight;

    /// <summary>
    /// freePlayDelta is the number of seconds until the next free-play spawn, rerolled between 3
    /// and 8 after each spawn. freePlayLevel rises by one after every 10 spawns.
    /// </summary>
    float freePlayDelta = 5;
    int freePlayLevel = 1;
    float freePlayTime;
    int freePlayNumEnemies;
    bool isFreePlay = false;
    private float cutSceneTime=0;

    /// <summary>
    /// Two-phase end delay: the first end frame stores waitTimer and clears waitDone, and a later
    /// frame shows the panel once waitSecs have passed.
    /// </summary>
    float waitSecs = 5.0f;
    bool waitDone = true;
    float waitTimer;

    /// <summary>
    /// Input is ignored for 0.25 s after this time, so the tap that resumed or replayed is not read
    /// as steering.
    /// </summary>
    float unPauseTime = 0;

    /// <summary>
    /// These are cleared by SetBaseDestroyed and SetFriendliesDestroyed and set again by Setup;
    /// either one being false ends the mission as a loss.
    /// </summary>
    bool mBaseAlive = true;
    bool mFriendliesAlive = true;

    Transform mPlayer;
    int mFrameCount;

    HudController mHudController;
    SceneHelper mSceneHelper;
    /// <summary>
    /// Flags for held buttons, so Update keeps firing or dropping flares on every frame while the
    /// button is down.
    /// </summary>
    bool mFlareFlag = false;
    bool mWeaponFlag = false;

    /// <summary>
    /// Multiplies the localScale of the base, the aircraft and the scripted enemies; Start sets its
    /// value.
    /// </summary>
    private float mScaleFactor = 1.0f;
    private float mSceneLightIntensity;
    /// <summary>
    /// Finger id of the touch that steers the aircraft, or -1 when no finger is steering.
    /// </summary>
    private int mRightTouchFinger = -1;
    /// <summary>
    /// Makes sure the score of a won attempt is reported once; Setup clears it.
    /// </summary>
    private bool mScoreReported = false;
    private bool mGameOver = false;
    /// <summary>
    /// When a duplicate instance is found it destroys itself. Awake then reloads the scene data,
    /// initialises the mouse controller, caches the HUD and scene helpers, turns on global fog when
    /// the game runs in high quality, and reads how many seconds of promotional targeting to give.
    /// </summary>
    void Awake()
    {
        if (inst == null)
        {
            inst = this;
        }
        else if (inst != null)
        {
            Destroy(gameObject);
        }
        if (LoadData.inst != null)
        {
            LoadData.inst.LoadScene();
        }

        MouseController.Init();
        mHudController = FindObjectOfType<HudController>();
        mSceneHelper = FindObjectOfType<SceneHelper>();
        if (GameSettings.IsHighQuality())
        {
            UnityStandardAssets.ImageEffects.GlobalFog gf = Camera.main.GetComponent<UnityStandardAssets.ImageEffects.GlobalFog>();
            if (gf != null)
            {
                gf.enabled = true;
            }
        }
        mPromoTargetingTime = GameSettings.GetPromoTargetingTime();
    }

    private WeaponMode mWeaponSelected;

	/// <summary>
	/// Example of the scale factor: a device that is not high-density gives 1.2, and a scene Scale
	/// of 2 raises it to 2.4. A Scale of 0 leaves the device value as it is.
	/// </summary>
	void Start () 
    {
        _currentScene = Utils.GetScene();

        if (Utils.IsHighDensityDevice())
        {
            mScaleFactor = 1.5f;
        }
        else
        {
            mScaleFactor = 1.2f;
        }
        if (_currentScene.Scale != 0)
        {
            mScaleFactor *= _currentScene.Scale;
        }

        // SetupFreePlay has to run before Setup so that its sky and ammo overrides reach
        // LoadSkybox and SetupWeapons. _follow has to be assigned before Setup, because Setup
        // calls _follow.Init.
        SetupFreePlay();
        TurnOffPanels();
        _follow = Camera.main.GetComponent<FollowObject>();
        Setup();
        AudioListener.pause = false;
    }

    /// <summary>
    /// Nothing happens when the app goes into the background; when it returns, the scene data is
    /// loaded again.
    /// </summary>
    void OnApplicationPause(bool state)
    {
        if (state == true)
        {
            return;
        }
        LoadData.inst.LoadScene();
    }

    /// <summary>
    /// Only applies when the level is "FreePlay". The integer Random.Range excludes its upper
    /// bound, so i is 0 to 3 and each of the four skies is equally likely. Ammo is set to
    /// int.MaxValue and fuel to infinity.
    /// </summary>
    void SetupFreePlay()
    {
        if (!MissionInfo._CurrentLevel.Equals("FreePlay"))
        {
            return;
        }
        freePlayTime = Time.time;
        isFreePlay = true;
        int i = Random.Range(0, 4);

        if (i == 0)
        {
            _currentScene.SkySetting = "MIDDAY";
        }
        else if (i == 1)
        {
            _currentScene.SkySetting = "DUSK";
        }
        else if (i == 2)
        {
            _currentScene.SkySetting = "DAWN";
        }
        else
        {
            _currentScene.SkySetting = "NIGHT";
        }
        _currentScene.Bombs = int.MaxValue;
        _currentScene.Canons = int.MaxValue;
        _currentScene.Flares = int.MaxValue;
        _currentScene.Rockets = int.MaxValue;
        _currentScene.Fuel = float.PositiveInfinity;
    }

    public Scene GetCurrentScene()
    {
        return _currentScene;
    }

    /// <summary>
    /// Spawns at most one random enemy per call, once freePlayDelta seconds have passed. Example at
    /// level 2: the pool index is 6 (clamped to the last entry), so any of the first seven entries
    /// can be picked, and the force is 4 + 2 * 2 = 8.
    /// </summary>
    void FreePlayEnemyFactory()
    {
        if (_aircraft == null)
        {
            return;    // Ignore...
        }
        if (!isFreePlay)
        {
            return;
        }
        if (freePlayNumEnemies >= 10)
        {
            freePlayLevel++;
            freePlayNumEnemies = 0;
        }
        if ((Time.time - freePlayTime) < freePlayDelta)
        {
            return;
        }
        int index = freePlayLevel * 3;
        if (index >= _futureEnemies.Count)
        {
            index = _futureEnemies.Count - 1;
        }
        int i = Random.Range(0, index + 1);
        float force = (4 + 2 * freePlayLevel);

        Vector3 v3 = _aircraft.gameObject.transform.position;
        // Normally the spawn x is within 200 units of the aircraft on either side. Once the
        // aircraft is past -1000, enemies appear 100 to 199 units ahead. The y value is fixed at
        // 5, and z is one of -3, 0 or 3.
        if (v3.x >= -1000)
        {
            v3.x += Random.Range(-200f, 200f);
        }
        else
        {
            v3.x += Random.Range(100,200);
        }
        v3.y = 5;
        v3.z = -3 + 3 * Random.Range(0, 3);

        CreateFreePlayEnemy(_futureEnemies[i].Prefab, force, v3, _futureEnemies[i].Rotation);

        freePlayDelta = Random.Range(3f, 8f);
        freePlayTime = Time.time;
        freePlayNumEnemies++;
    }

    /// <summary>
    /// Number of seconds after _startTime during which targeting is free; Update turns this into a
    /// countdown.
    /// </summary>
    private int mPromoTargetingTime;
    private bool mAllowTargeting = false;
    /// <summary>
    /// Runs the promo countdown, applies the input cooldown, reads controls, and then follows
    /// either free play or the scripted mission. The keyboard shortcuts at the end are only reached
    /// when none of the early returns was taken.
    /// </summary>
    void Update () 
    {
        if (Time.time - _startTime < mPromoTargetingTime)
        {
            // Example: with a 30 s promo window and 12.4 s elapsed, 17.6 rounds to 18 and the text
            // shows "18".
            int secsLeft = Mathf.RoundToInt(mPromoTargetingTime - (Time.time - _startTime));
            _PromoTargetText.text = "Targeting Free for " + secsLeft.ToString("00");
            mAllowTargeting = true;
        }
        else
        {
            // On the first frame after the window closes, targets are reset and the countdown text
            // is hidden. After that mAllowTargeting stays false, so this runs once per attempt.
            if (mAllowTargeting)     // Check if targeting is on
            {
                mSceneHelper.ResetTargets();
                _PromoTargetText.gameObject.SetActive(false);
            }
            mAllowTargeting = false;
        }
        if (Time.time - unPauseTime < 0.25)
        {
            return;
        }
        ProcessMouseClicks();

        // Once Time.time exceeds waitSecs, a pending delay makes each frame return here until
        // waitSecs have passed since waitTimer. The first frame after that falls through and shows
        // the end panel.
        if (!waitDone)
        {
            if (Time.time > waitSecs)        // Game Start
            {
                if (Time.time - waitTimer < waitSecs)
                {
                    return;
                }
            }
        }
        if (isFreePlay)
        {
            FreePlayEnemyFactory();
            // Free play ends only when the aircraft is gone or the base is destroyed. The first
            // such frame starts the delay, and a later frame shows the score panel.
            if (_aircraft == null || mBaseAlive == false)
            {
                if (!_freePlayPanel.activeSelf)
                {
                    if (waitDone)
                    {
                        waitTimer = Time.time;
                        waitDone = false;
                        return;
                    }
                    else
                    {
                        ShowFreePlayPanel();
                        waitDone = true;
                    }
                }
            }
        }
        else
        {
            // Only the head of the sorted queue is checked, so at most one timed enemy appears per
            // frame. Example: an fTime of 12 spawns on the first frame at least 12 s after Setup.
            if (_futureEnemies.Count > 0)
            {
                float now = Time.time - _startTime;
                if (_futureEnemies[0].fTime <= now)
                {
                    FutureEnemy fe = _futureEnemies[0];
                    CreateEnemyAt(fe.Type, fe.Prefab, fe.Force, fe.Position, fe.Rotation, fe.StopAt);
                    _futureEnemies.RemoveAt(0);
                }
            }
            // A loss is ignored while a success panel is showing, so destroying the remaining
            // objects after a win does not turn the result into a loss.
            if ((_aircraft == null || mBaseAlive == false || mFriendliesAlive == false) &&
                (_nextScenePanel.activeSelf == false) && (_nextTutorialPanel.activeSelf == false))
            {
                // Player died, replay scene
                mGameOver = true;
                if (_replayScenePanel.activeSelf == false)
                {
                    if (waitDone)
                    {
                        if (HudController.inst != null)
                        {
                            HudController.inst.Dim(true);
                        }
                        waitTimer = Time.time;
                        waitDone = false;
                        // The end type sets the delay: 10 s after being shot down, 10 s with a
                        // screenshot taken between 2 and 4 s in after the base is destroyed, and 5
                        // s otherwise.
                        DialogManager.EndType et = DialogManager.inst.GetEndType();
                        if (et == DialogManager.EndType.SHOTDOWN)
                        {
                            waitSecs = 10.0f;           // So that user can see who shot him down
                        }
                        else if (et == DialogManager.EndType.BASEDESTROYED)
                        {
                            StartCoroutine(TakeScreenShot(2.0f, 4.0f));
                            waitSecs = 10.0f;
                        }
                        else
                        {
                            waitSecs = 5.0f;
                        }
                        return;
                    }
                    else
                    {
                        ShowReplayPanel();
                        waitDone = true;
                    }
                }
            }
            else
            {
                // A win needs no enemies alive or queued, the aircraft alive, and at least one
                // enemy in the scene. It also needs no enemy still blinking in, because blinking
                // enemies are not yet registered with SceneHelper.
                int numEnemiesAlive = NumEnemiesToKill();
                if (numEnemiesAlive == 0)
                {
                    if ((_aircraft != null) && (TotEnemies() != 0))
                    {
                        if (mNumBlinking <= 0)
                        {
                            // Level complete, go to next tutorial
                            mGameOver = true;
                            if ((_nextScenePanel.activeSelf == false) && (_nextTutorialPanel.activeSelf == false))
                            {
                                // The first winning frame starts the success cut scene and a 4 s
                                // delay; the panel appears on a later frame.
                                if (waitDone)
                                {
                                    HudController.inst.Dim(true);
                                    _aircraft.ShowSuccessCutScene();
                                    cutSceneTime = Time.time;
                                    waitTimer = Time.time;
                                    waitDone = false;
                                    waitSecs = 4;
                                    return;
                                }
                                else
                                {
                                    ShowNextPanel();
                                    waitDone = true;
                                    if (!mScoreReported)     // Update score
                                    {
                                        mScoreReported = true;
                                        // Example: with a scene Fuel of 60 and 45 fuel left, the
                                        // result is 45 * 100 / 60 = 75 percent. A scene Fuel of
                                        // 100 or more divides by 100. A Fuel of 0 or less reports
                                        // 100.
                                        float fuelPercent = 100;
                                        float maxFuel = 100;
                                        if ((_currentScene.Fuel > 0) && (_currentScene.Fuel < 100))
                                        {
                                            maxFuel = _currentScene.Fuel;
                                        }
                                        if (_currentScene.Fuel > 0)
                                        {
                                            fuelPercent = _aircraft.planeFuel * 100/ maxFuel;
                                        }
                                        ScoreController.inst.UpdateScore(_currentScene.UID, Mathf.RoundToInt(fuelPercent),_aircraft.GetPlaneHealth());
                                    }
                                }
                            }
                            // Six seconds after the cut scene started, every tracked object is
                            // destroyed, the aircraft and base included.
                            if (Time.time - cutSceneTime >= 6)
                            {
                                DeleteObjects();     // Destroy remaining enemies and base
                            }
                        }
                    }
                }
            }
        }
        // Space or a held weapon button fires on every frame, and W changes weapon once per press.
        // F or a held flare button drops flares, E rolls, P pauses, and Escape returns to the home
        // scene.
        if (Input.GetKey(KeyCode.Space) || mWeaponFlag)
        {
            FireWeapon();
        }
        if (Input.GetKeyDown(KeyCode.W))
        {
            ChangeWeapon();
        }
        if (Input.GetKey(KeyCode.F) || mFlareFlag)
        {
            DropFlare();
        }
        if (Input.GetKey(KeyCode.E))
        {
            Roll();
        }
        if (Input.GetKey(KeyCode.P))
        {
            PauseScene();
        }
        if (Input.GetKey(KeyCode.Escape))
        {
            LoadHomeScene();
        }
        mFrameCount++;
    }
    private float mPrevWKeyTime;          // If u press w too fast, we crash
    /// <summary>
    /// Calls made less than a second after the last accepted one are ignored. mPrevWKeyTime starts
    /// at 0, so a call after the first second of play is accepted.
    /// </summary>
    private void ChangeWeaponKeyed()
    {
        if ((Time.time - mPrevWKeyTime) > 1)         // 1 secs atleast
        {
            mPrevWKeyTime = Time.time;
            ChangeWeapon();
        }
    }

    /// <summary>
    /// Set on the first frame of a win or a loss and cleared by Setup.
    /// </summary>
    public bool IsGameOver()
    {
        return mGameOver;
    }

    /// <summary>
    /// Waits a random time between minSeconds and maxSeconds, then captures the full screen through
    /// the HUD if one exists.
    /// </summary>
    IEnumerator TakeScreenShot(float minSeconds, float maxSeconds)
    {
        yield return new WaitForSeconds(Random.Range(minSeconds, maxSeconds));
        if (HudController.inst != null)
        {
            HudController.inst.ScreenShot(0, 0, Screen.width, Screen.height);
        }
    }

    /// <summary>
    /// True only while the promo countdown in Update is running.
    /// </summary>
    public bool AllowTargeting()
    {
        return mAllowTargeting;
    }

    /// <summary>
    /// mKeyDownTime is when the current D-pad press began and feeds the turn ramp in
    /// GetSlerpFraction. mIsKeyDown tells a new press apart from a held one.
    /// </summary>
    private float mKeyDownTime;
    private bool mIsKeyDown;
    public DpadAxis _DpadAxisUp, _DpadAxisDown;

    /// <summary>
    /// Does nothing without an aircraft. While paused it only looks for a resume tap, and while the
    /// aircraft's controls are off it ignores input. Otherwise the options choose one scheme,
    /// checked in this order: joystick, tilt, D-pad, then plain touch.
    /// </summary>
    void ProcessMouseClicks()
    {
        if (_aircraft == null)
        {
            return;
        }
        if (_resumeScenePanel.activeSelf)
        {
            if (ResumeForScreenClick())
            {
                ResumeScene();
            }
            return;
        }
        if (_aircraft.GetControlsOff())
        {
            return;
        }
        if (OptionsControl.IsJoystickOn())
        {
            Vector3 inputVector = new Vector3(CnInputManager.GetAxis ("Horizontal"), CnInputManager.GetAxis ("Vertical"), 0);
            _aircraft.MoveDir(inputVector);
            // With the joystick centred, the aircraft is levelled by calling FlipObject(0).
            if (inputVector.Equals(Vector3.zero))
            {
                _aircraft.FlipObject(0.0f);
            }
        }
        else if (OptionsControl.IsTiltOn())
        {
            float tilt = MouseController.GetTilt();
            _FPSText.text = "tilt = " + tilt.ToString("0.0");
            // Tilt inside the dead zone levels the aircraft instead of steering it; the raw tilt
            // value is shown in the FPS text.
            if (Mathf.Abs(tilt) > MouseController.GetDeadZone())
            {          
                _aircraft.StartSlerpingByAngle(tilt);
            }
            else
            {
                _aircraft.FlipObject();
            }
        }
        else if (OptionsControl.IsDpadOn())
        {
            float vaxis = CnInputManager.GetAxis("Vertical");

            // The D-pad is treated as released when the vertical axis is about zero. On release
            // the aircraft is levelled and its trail is turned off.
            if (Mathf.Approximately(vaxis, 0.0f))
            {
                if (mIsKeyDown)                     // button up
                {
                    if (_aircraft != null)
                    {
                        _aircraft.FlipObject();
                        _aircraft.trailRenderOn(false);
                    }
                    mIsKeyDown = false;
                }
            }
            else
            {
                // Only the first frame of a press records mKeyDownTime, so the turn keeps ramping
                // up while the button stays held.
                if (!mIsKeyDown)          // The keydown event
                {
                    mKeyDownTime = Time.time;
                    mIsKeyDown = true;
                    if(_aircraft != null)
                    {
                        _aircraft.trailRenderOn(true);
                    }
                }
                if (vaxis > 0)
                {
                    _aircraft.StartSlerpingByAngle(GetSlerpFraction(false));                                           // Up
                }
                else
                {
                    _aircraft.StartSlerpingByAngle(GetSlerpFraction(true));                                           // Down
                }
            }
        }                                                     
        else                      // Normal
        {
            // A finger that lands outside the UI becomes the steering finger, and the aircraft
            // heads toward its world position while that finger stays off the UI. The steering
            // finger is cleared only when a finger lifts outside the UI, and any lifted finger
            // levels the aircraft.
            Touch[] myTouches = Input.touches;

            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = myTouches[i];

                Vector2 pos = touch.position;
                if (touch.phase == TouchPhase.Began)
                {
                    if (!IsMouseOverButton(pos))
                    {
                        mRightTouchFinger = touch.fingerId;
                    }
                }
                else if (touch.phase == TouchPhase.Ended)
                {
                    if (!IsMouseOverButton(pos))
                    {
                        mRightTouchFinger = -1;
                    }
                }
                if (!IsMouseOverButton(pos))
                {
                    if (touch.fingerId == mRightTouchFinger)
                    {
                        Vector3 v3 = new Vector3(pos.x, pos.y, 0);
                        _aircraft.StartSlerping(Utils._ScreenToWorld(v3));
                    }
                }
                if (touch.phase == TouchPhase.Ended)
                {
                    _aircraft.FlipObject();
                }
            }
        }
    }

    private float mFullTurnTime = 2;
    /// <summary>
    /// Held time ramps the turn from -0.05 at the press to -1 at mFullTurnTime seconds, and it stays
    /// at -1 after that. Held for 1 second: -0.05 - 1 * 0.95 / 2 = -0.525. The swap option and the
    /// down key each flip the sign.
    /// </summary>
    private float GetSlerpFraction(bool downKey)
    {
        float angle = -1;
        float downTime = Time.time - mKeyDownTime;

        if (downTime < mFullTurnTime)
        {
            angle = -0.05f - downTime * 0.95f/ mFullTurnTime;
        }
        // With the swap option on, pressing down gives two sign flips that cancel, so it yields
        // the same negative value as pressing up without the swap.
        if (OptionsControl.IsSwapUpDownKeys())
        {
            angle = -angle;
        }
        if (downKey)
        {
            angle = -angle;
        }
        return angle;
    }

    /// <summary>
    /// Returns true for any touch, in any phase, that falls outside the HUD buttons and the resume
    /// panel, or for a left mouse press outside them on this frame.
    /// </summary>
    bool ResumeForScreenClick()
    {
        Touch[] myTouches = Input.touches;

        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch touch = myTouches[i];

            Vector2 pos = touch.position;
           
            if (IsMouseOverScreen(pos))
            {
                return true;
            }
        }
        if (Input.GetMouseButtonDown(0))
        {
            return IsMouseOverScreen(Input.mousePosition);
        }
        return false;
    }
    /// <summary>
    /// Returns false for a point on a HUD button or inside the resume panel's world rect, and true
    /// anywhere else.
    /// </summary>
    bool IsMouseOverScreen(Vector2 mpos)
    {
        if (HudController.inst.OnButton(mpos))
        {
            return false;
        }
        RectTransform rectTransform = _resumeScenePanel.GetComponent<RectTransform>();
        if (rectTransform)
        {
            Rect r = Utils.GetWorldRect(rectTransform);
            if (r.Contains(mpos))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// A point counts as a button if it is inside a HUD button rect, or if a UI raycast through the
    /// canvas's GraphicRaycaster hits anything at all.
    /// </summary>
    bool IsMouseOverButton(Vector2 mpos)
    {
        if (HudController.inst != null)
        {
            if (HudController.inst.OnButton(mpos))
            {
                return true;
            }
        }
        PointerEventData pointer = new PointerEventData(EventSystem.current);
        pointer.position = mpos;

        GraphicRaycaster raycaster = _canvas.gameObject.GetComponent<GraphicRaycaster>();
        List<RaycastResult> results = new List<RaycastResult>();
        raycaster.Raycast(pointer, results);

        return (results.Count > 0);
    }
        
    /// <summary>
    /// Entries that were already destroyed compare equal to null in Unity and are skipped. The list
    /// is then emptied so it can be filled again.
    /// </summary>
    void DeleteObjects()
    {
        foreach (GameObject go in _objList)
        {
            if (go != null)
            {
                Destroy(go);
            }
        }
        _objList.Clear();
    }

	/// <summary>
	/// Turns the follow camera back on, shows an ad outside tutorials, sets unPauseTime so the
	/// tapped button is not read as steering, then clears the scene and rebuilds it.
	/// </summary>
	public void ReplayScene()
    {
        _follow.gameObject.GetComponent<Camera>().enabled = true;

        ShowAd();
        unPauseTime = Time.time;
        DeleteObjects();
        TurnOffPanels();
        Setup();
  	}
    /// <summary>
    /// Tutorial levels, whose names start with "Tutorial", never show an ad.
    /// </summary>
    void ShowAd()
    {
        if (!MissionInfo._CurrentLevel.StartsWith("Tutorial"))
        {
            AdController.inst.DisplayAd(AdController.MOPUB_IN_SCENE, true);
        }
    }
    public void PrevMissionsScene()
    {
        ShowAd();
        SimpleSceneFader.ChangeSceneWithFade("PrevMissions");
    }
	
    /// <summary>
    /// "TutorialFlares" goes to "DailyMission" instead of the level manager's next level. When a
    /// next level exists, the current one is marked complete, the next is unlocked, the profile is
    /// saved, and the scene fades over; otherwise the next button is hidden.
    /// </summary>
    public void NextScene()
    {
        string current = MissionInfo._CurrentLevel;
        string nextLevel = MadLevelManager.MadLevel.GetNextLevelNameTo(current);
        if (current == "TutorialFlares")
        {
            nextLevel = "DailyMission";
        }

        if (nextLevel != null) 
        {
            MadLevelManager.MadLevelProfile.SetCompleted(current, true);
            MadLevelManager.MadLevelProfile.SetLocked(nextLevel, false);
            MadLevelManager.MadLevelProfile.Save();
            MainScene.MissionSelected++;
            SimpleSceneFader.ChangeSceneWithFade(nextLevel);
        } 
        else 
        {
            _nextSceneButton.SetActive(false);
        }
    }
	
	/// <summary>
	/// Shows the button only when video recording is available; a null button is ignored.
	/// </summary>
	void ManageVideoReplayButton(GameObject button)
    {
        if (button == null)
        {
            return;
        }
        if (ViewFinderController.inst.IsVideoRecordingAvailable())
        {
            button.SetActive(true);
        }
        else
        {
            button.SetActive(false);
        }
    }
    /// <summary>
    /// Called from Update before the score is reported, so ScoreController.Reset runs ahead of
    /// UpdateScore. Tutorials get the tutorial panel, and other levels get the next panel, the
    /// score panel and a social message.
    /// </summary>
    void ShowNextPanel()
    {
        ScoreController.inst.Reset();
        HudController.inst.EnableButtons();

        GameAnalyticsHelper(GameAnalyticsSDK.GAProgressionStatus.Complete);

        if (MissionInfo._CurrentLevel.StartsWith("Tutorial"))
        {
            UpdateNextTutorialPanel();
            _nextTutorialPanel.SetActive(true);
        }
        else
        {
            DialogManager.inst.UpdateSocialMessage(true);
            _nextScenePanel.SetActive(true);
            _scorePanel.SetActive(true);
        }
        DimScene(true);
    }

    /// <summary>
    /// Every tutorial reports under one shared tutorial progression id; other levels report under
    /// their own name.
    /// </summary>
    void GameAnalyticsHelper(GameAnalyticsSDK.GAProgressionStatus gps) 
    {
        if (MissionInfo.IsTutorial()) 
        {
            GameAnalytics.NewProgressionEvent(gps, Utils.GA_TUTORIAL);            
        }
        else
        {
            GameAnalytics.NewProgressionEvent(gps, MissionInfo._CurrentLevel);    
        }
    }

    void UpdateNextTutorialPanel()
    {
        // The flight sprite is the default, and the flares tutorial keeps it while changing only
        // the text. The panel needs children named "Tutorial_Art" and "TutorialMode".
        Sprite s = Resources.Load<Sprite>("images/tutorial_wings_flight");
        string display_text = "Flight Training";
        if (MissionInfo._CurrentLevel.Equals("TutorialBombs"))
        {
            s = Resources.Load<Sprite>("images/tutorial_wings_bomb");
            display_text = "Bombing Training";
        }
        else if (MissionInfo._CurrentLevel.Equals("TutorialGuns"))
        {
            s = Resources.Load<Sprite>("images/tutorial_wings_bullets");
            display_text = "Straffing Training";
        }
        else if (MissionInfo._CurrentLevel.Equals("TutorialRockets"))
        {
            s = Resources.Load<Sprite>("images/tutorial_wings_rocket");
            display_text = "Rockets Training";
        }
        else if (MissionInfo._CurrentLevel.Equals("TutorialFlares"))
        {
            display_text = "Countermeasures Training";
        }
        GameObject go = Utils.GetChildGameObject(_nextTutorialPanel, "Tutorial_Art");
        Image img = go.GetComponent<Image>();
        img.sprite = s;
        go = Utils.GetChildGameObject(_nextTutorialPanel, "TutorialMode");
        Text txt = go.GetComponent<Text>();
        txt.text = display_text;
    }
    /// <summary>
    /// Shown after the loss delay; it also reports a failed progression.
    /// </summary>
    void ShowReplayPanel()
    {
        DialogManager.inst.UpdateReplaySprite();
        HudController.inst.EnableButtons();
        _replayScenePanel.SetActive(true);
        DimScene(true);

        GameAnalyticsHelper(GameAnalyticsSDK.GAProgressionStatus.Fail);
    }
    /// <summary>
    /// Only a score strictly above the stored top score replaces it and hides the old value; a tie
    /// shows the previous top score.
    /// </summary>
    void ShowFreePlayPanel()
    {
        int score = mHudController.GetScore();
        int topScore = PlayerPrefs.GetInt(Utils.freePlayTopScore, 0);
        _freePlayPoints.text = score.ToString();
        if (score > topScore)
        {
            PlayerPrefs.SetInt(Utils.freePlayTopScore, score);
            _freePlayTopScore.enabled = false;
            _freePlayTopScoreTxt.text = "New Top Score!";
        }
        else
        {
            _freePlayTopScore.enabled = true;
            _freePlayTopScoreTxt.text = "Top Score";
            _freePlayTopScore.text = topScore.ToString();
        }
        _freePlayPanel.SetActive(true);
        DimAllButtons(true);
        GameAnalyticsHelper(GameAnalyticsSDK.GAProgressionStatus.Complete);
    }
    /// <summary>
    /// Does nothing while the resume, replay, next or free-play panel is showing. Update keeps
    /// running at timeScale 0, so ProcessMouseClicks can still detect the resume tap.
    /// </summary>
    public void PauseScene()
    {
        if (_resumeScenePanel.activeSelf)
        {
            return;
        }
        if (_replayScenePanel.activeSelf)
        {
            return;
        }
        if (_nextScenePanel.activeSelf)
        {
            return;
        }
        if (_freePlayPanel.activeSelf)
        {
            return;
        }
        Time.timeScale = 0.0f;
        DimAllButtons(true);
        _resumeScenePanel.SetActive(true);
     }
    /// <summary>
    /// Sets unPauseTime before the input cooldown check can run, restores the time scale, hides the
    /// panel and resyncs the follow camera.
    /// </summary>
    public void ResumeScene()
    {
        unPauseTime = Time.time;
        DimAllButtons(false);
        Time.timeScale = 1.0f;
        _resumeScenePanel.SetActive(false);
        _follow.Init();
    }

    /// <summary>
    /// Same as ReplayScene but without an ad, and it also undoes a pause, because it can be called
    /// from the resume panel.
    /// </summary>
    public void StartOver()
    {
        _follow.gameObject.GetComponent<Camera>().enabled = true;
        unPauseTime = Time.time;
        DimAllButtons(false);
        Time.timeScale = 1.0f;
        _resumeScenePanel.SetActive(false);
        DeleteObjects();
        TurnOffPanels();
        Setup();
    }

    /// <summary>
    /// The time scale is restored first, so the next scene does not start frozen when leaving from
    /// a pause.
    /// </summary>
    public void LoadHomeScene()
    {
        Time.timeScale = 1.0f;
        ShowAd();
        SimpleSceneFader.ChangeSceneWithFade("MainScene");
    }
    private int mBombsDropped = 0;
    /// <summary>
    /// Each fire method copies the aircraft's running count after firing, so the Get methods below
    /// report what the aircraft counted.
    /// </summary>
    public void DropBomb()
    {
        if (_aircraft != null)
        {
            _aircraft.DropBomb();
            mBombsDropped = _aircraft.bombsDropped;
        }
    }
    private int mRocketsFired = 0;
    public void FireRocket()
    {
        if (_aircraft != null)
        {
            _aircraft.FireRocket();
            mRocketsFired = _aircraft.rocketsFired;
        }
    }
    private int mCannonsFired = 0;
    public void FireCannon()
    {
        if (_aircraft != null)
        {
            _aircraft.FireCanon();
            mCannonsFired = _aircraft.canonsFired;
        }
    }

    /// <summary>
    /// Guided bombs and rockets use the same calls as plain ones. With LASTITEM selected, nothing
    /// fires.
    /// </summary>
    public void FireWeapon()
    {
        if (_aircraft != null)
        {
            if ((mWeaponSelected == WeaponMode.BOMB) ||
                (mWeaponSelected == WeaponMode.GBOMB))
            {
                DropBomb();
            }
            else if (mWeaponSelected == WeaponMode.CANON)
            {
                FireCannon();
            }
            else if ((mWeaponSelected == WeaponMode.ROCKET) ||
                     (mWeaponSelected == WeaponMode.GROCKET))
            {
                FireRocket();
            }
        }
    }

    /// <summary>
    /// 0 releases the held weapon button, and any other value holds it. Without an aircraft the
    /// flag keeps its previous value.
    /// </summary>
    public void SetWeaponFlag(int i)
    {
        bool b = true;

        if (i == 0)
        {
            b = false;
        }
        if (_aircraft != null)
        {
            mWeaponFlag = b;
        }
    }
    /// <summary>
    /// Searches forward from the mode after the current one and then wraps from CANON, taking the
    /// first mode with ammo. Example: from ROCKET, with both guided modes empty and cannons loaded,
    /// it picks CANON. If no other mode has ammo, the selection stays unchanged, but targets are
    /// still reset.
    /// </summary>
    public void ChangeWeapon()
    {
        WeaponMode wm = mWeaponSelected;

        WeaponMode weaponSelected = WeaponMode.LASTITEM;
        int n = 0;

        SceneHelper.inst.ResetTargets();
        for (WeaponMode tryIt = wm + 1; tryIt < WeaponMode.LASTITEM;  tryIt++)
        {
            n = _aircraft.GetNumWeapons(tryIt);
            if (n > 0)
            {
                weaponSelected = tryIt;
                break;
            }
        }
        if (weaponSelected == WeaponMode.LASTITEM)
        {
            for (WeaponMode tryIt = WeaponMode.CANON; tryIt < wm; tryIt++)
            {
                n = _aircraft.GetNumWeapons(tryIt);
                if (n > 0)
                {
                    weaponSelected = tryIt;
                    break;
                }
            }
        }
        if (weaponSelected != WeaponMode.LASTITEM)
        {
            HudController.inst.ChangeWeaponTo(weaponSelected, n);
            mWeaponSelected = weaponSelected;
        }
    }
     
    /// <summary>
    /// The HUD flare button is reset on every call, even when there is no aircraft.
    /// </summary>
    private int mFlaresDropped = 0;
    public void DropFlare()
    {
        mHudController.ResetFlareButt();
        if (_aircraft != null)
        {
            _aircraft.DropFlare();
            mFlaresDropped = _aircraft.flaresDropped;
        }
    }
     

    /// <summary>
    /// Maps the slider's 0 to 1 range linearly onto the aircraft's velocity range. Example: with
    /// Min 20, Max 60 and the slider at 0.25, the target is 30.
    /// </summary>
    public void SetThrust()
    {
        if (_aircraft != null)
        {
            float targetVelocity = _aircraft.MinVelocity + (_aircraft.MaxVelocity - _aircraft.MinVelocity) * HudController.inst.GetThrustSliderValue();
            _aircraft.SetTargetVelocity(targetVelocity);
        }
    }
    public void Roll()
    {
        if (_aircraft != null)
        {
            _aircraft.Roll();
        }
    }

    void TurnOffPanels()
    {
        _nextScenePanel.SetActive(false);
        _replayScenePanel.SetActive(false);
        _resumeScenePanel.SetActive(false);
        _freePlayPanel.SetActive(false);
        _nextTutorialPanel.SetActive(false);
    }

    public void StopCameraTracking(bool f)
    {
        _follow.SetStopTracking(f);
    }

    /// <summary>
    /// Resets the counters and state for a new attempt and then builds the scene. The sky comes
    /// first because DimScene uses the light intensity it captures, and the aircraft exists before
    /// the camera is initialised and enemies are placed. mNumBlinking is zeroed before LoadEnemies
    /// starts the blink coroutines.
    /// </summary>
    void Setup()
    {
        mBombsDropped = 0;
        mRocketsFired = 0;
        mFlaresDropped = 0;
        mCannonsFired = 0;
        mScoreReported = false;
        mGameOver = false;
        mSceneHelper.Clear();
        mHudController.Reset();
        mWeaponFlag = false;
        _futureEnemies.Clear();
        LoadSkybox();
        LoadBase();
        LoadAircraft();
        _follow.Init();
        StopCameraTracking(false);
        mNumBlinking = 0;
        LoadEnemies();
        // The scene stays dimmed until StartGameCountdown runs half a second later.
        DimAllButtons(true);
        freePlayLevel = 1;
        GameAnalyticsHelper(GameAnalyticsSDK.GAProgressionStatus.Start);
        if (OptionsControl.IsRollButtonOn())
        {
            GameAnalytics.NewDesignEvent(Utils.GA_ROLL_BUTTON_ENABLED);
        }
        else
        {
            GameAnalytics.NewDesignEvent(Utils.GA_ROLL_BUTTON_DISABLED);
        }
        if (OptionsControl.IsJoystickOn())
        {
            GameAnalytics.NewDesignEvent(Utils.GA_CONTROL_JOYSTICK);
        }
        else if (OptionsControl.IsTiltOn())
        {
            GameAnalytics.NewDesignEvent(Utils.GA_CONTROL_TILT);
        }
        else if(OptionsControl.IsDpadOn())
        {
            GameAnalytics.NewDesignEvent(Utils.GA_CONTROL_DPAD);
        }
        else
        {
            GameAnalytics.NewDesignEvent(Utils.GA_CONTROL_TOUCH);
        }
        if (!MissionInfo._CurrentLevel.StartsWith("Tutorial"))
        {
            AdController.inst.RequestAd(AdController.MOPUB_IN_SCENE, true);
        }
        // In non-tutorial levels the next button starts hidden.
        if ((MissionInfo._CurrentLevel != null) && !MissionInfo._CurrentLevel.StartsWith("Tutorial"))
        {
            _nextSceneButton.SetActive(false);
        }

        mFriendliesAlive = true;
        mBaseAlive = true;

        Invoke("StartGameCountdown", 0.5f);

        // Set after LoadEnemies, so queued spawn times count from the end of Setup.
        _startTime = Time.time;

        mIsKeyDown = false;

        // The promo countdown text is shown only when targeting has not been bought and the promo
        // is not on.
        if (GameSettings.IsProductPurchased(InAppPurchaser.IAP_Targeting) ||
            GameSettings.GetPromoTargetingOn())
        {
            _PromoTargetText.gameObject.SetActive(false);
        }
        else
        {
            _PromoTargetText.gameObject.SetActive(true);
        }
        // Releases any D-pad finger left held from the previous attempt.
        if (OptionsControl.IsDpadOn())
        {
            _DpadAxisUp.TryRelease(_DpadAxisUp.LastFingerId);
            _DpadAxisDown.TryRelease(_DpadAxisDown.LastFingerId);
        }
    }

    /// <summary>
    /// Invoked 0.5 s after Setup; it starts the HUD countdown and undims the scene.
    /// </summary>
    void StartGameCountdown()
    {
        HudController.inst.StartGameCountdown();
        DimAllButtons(false);
    }

    /// <summary>
    /// Counts registered enemies plus the queue; Update uses it to refuse a win in a scene that has
    /// no enemies.
    /// </summary>
    int TotEnemies()
    {
        return mSceneHelper.GetTotalEnemies() + _futureEnemies.Count;
    }

    /// <summary>
    /// Alive enemies plus queued ones; a win needs this to be zero.
    /// </summary>
    int NumEnemiesToKill()
    {
        int i = mSceneHelper.GetNumEnemiesAlive();
        i += _futureEnemies.Count;
        return i;
    }
    
    /// <summary>
    /// Free-play enemies are not scaled and do not blink; they count toward kills at once. If
    /// loading fails, an error is logged and nothing is spawned.
    /// </summary>
    void CreateFreePlayEnemy(string prefab, float force, Vector3 loc, string rot)
    {
        try
        {
            GameObject goE = (GameObject)Instantiate(Resources.Load(prefab, typeof(GameObject)));
            if (goE == null)
            {
                Debug.LogError("Unable to instantiate free play enemy " + prefab);
            }
            MoveTank mt = (MoveTank)goE.GetComponent(typeof(MoveTank));
            if (mt != null)
            {
                mt.force = force;
            }
            goE.transform.position = loc;
            goE.transform.rotation = Utils._StringToQuaternion(rot);
            mSceneHelper.AddEnemy(goE);
            _objList.Add(goE);
        }
        catch
        {
            Debug.LogError("Did not create enemy. Check if " + prefab + " is available.");
        }
    }

    /// <summary>
    /// Number of BlinkGameObject coroutines still running; the win check waits until it falls back
    /// to zero.
    /// </summary>
    private int mNumBlinking = 0;
    /// <summary>
    /// Untyped and FRIEND types toggle visibility eight times, 0.2 s apart and starting hidden,
    /// which takes 1.6 s. The object is then forced active and registered: untyped ones as enemies,
    /// and FRIEND ones as friendlies added to the HUD's friendly count. Other types are only
    /// activated and never registered.
    /// </summary>
    private IEnumerator BlinkGameObject(GameObject go, string Type)
    {
        bool isOn = false;
        mNumBlinking++;
        if (go != null)
        {
            if (Type == null || Type.Equals(string.Empty) || Type.ToUpper().StartsWith("FRIEND"))
            {
                for (int i = 0; i < 8; i++)
                {
                    if (go != null)
                    {
                        go.SetActive(isOn);
                    }
                    isOn = !isOn;
                    yield return new WaitForSeconds(0.2f);
                }
            }
        }
        if (go != null)
        {
            go.SetActive(true);
            if (Type == null || Type.Equals(string.Empty))
            {
                mSceneHelper.AddEnemy(go);
            }
            else if (Type.ToUpper().StartsWith("FRIEND"))
            {
                mSceneHelper.AddFriendly(go);
                mHudController.IncrNumInitialFriendies();
            }
        }
        mNumBlinking--;
    }
    /// <summary>
    /// Position and rotation are parsed from the scene's strings, then the object is scaled. SCENE
    /// types skip blinking and are never registered, so they never count toward the kills a win
    /// needs. Two listed launcher prefabs are aimed at the aircraft. Every created object is
    /// tracked, and a failed load is logged and skipped.
    /// </summary>
    void CreateEnemyAt(string Type, string prefab, float force, string loc, string rot, float stopAt)
    {
        try
        {
            GameObject goE = (GameObject)Instantiate(Resources.Load(prefab, typeof(GameObject)));
            if (goE == null)
            {
                Debug.LogError("Unable to instantiate " + prefab);
            }
            MoveTank mt = (MoveTank)goE.GetComponent(typeof(MoveTank));
            if (mt != null)
            {
                mt.force = force;
            }
            if (mt != null)
            {
                mt.stopAt = stopAt;
            }
            goE.transform.position = Utils._StringToVector(loc);
            goE.transform.rotation = Utils._StringToQuaternion(rot);
            goE.transform.localScale *= mScaleFactor;
           
            if (Type != null && Type.ToUpper().StartsWith("SCENE"))           // Temporary objects, like SCUD etc
            {
                if (prefab == "enemies/Enemy_S300_launcher" ||
                    prefab == "enemies/Enemy_AARGM")
                {
                    mt.SetTarget(_aircraft.gameObject);
                }
            }
            else
            {
                StartCoroutine(BlinkGameObject(goE, Type));
            }
            // The "Av10" child is shown only when the aircraft's object name starts with the
            // checked prefix, and hidden otherwise.
            GameObject av = Utils.GetChildGameObject(goE, "Av10");
            if (av != null)
            {
                if (_aircraft != null && _aircraft.gameObject.name.StartsWith("Plane_F-35"))
                {
                    av.SetActive(true);
                }
                else
                {
                    av.SetActive(false);
                }
            }
            if (goE != null)
            {
                _objList.Add(goE);
            }
        }
        catch
        {
            Debug.LogError("Did not create enemy. Check if " + prefab + " is available.");
        }
    }

    /// <summary>
    /// Each location of each scene object is either created at once, when its fTime is 0 or less,
    /// or queued. Update only ever checks the head of the queue after this sort.
    /// </summary>
    void LoadEnemies()
    {
        SceneObject[] sobjs = _currentScene.SceneObjects;
        for (int j = 0; j < sobjs.Length; j++)
        {
            for (int i = 0; i < sobjs[j].Locations.Length; i++)
            {
                if (sobjs[j].Locations[i].fTime <= 0)       // Start right away
                {
                    CreateEnemyAt(sobjs[j].Type, sobjs[j].Prefab, sobjs[j].Locations[i].Force, 
                                  sobjs[j].Locations[i].Position, sobjs[j].Locations[i].Rotation, 
                                  sobjs[j].Locations[i].StopAt);
                }
                else
                {
                    FutureEnemy fe = new FutureEnemy();
                    fe.Type = sobjs[j].Type;
                    fe.Prefab = sobjs[j].Prefab;
                    fe.Position = sobjs[j].Locations[i].Position;
                    fe.Rotation = sobjs[j].Locations[i].Rotation;
                    fe.fTime = sobjs[j].Locations[i].fTime;
                    fe.Force = sobjs[j].Locations[i].Force;
                    fe.StopAt = sobjs[j].Locations[i].StopAt;
                    _futureEnemies.Add(fe);
                }
            }
        }
        _futureEnemies.Sort();
    }

    /// <summary>
    /// The base is parented under the ammo container, tracked for deletion, and handed to
    /// SceneHelper.
    /// </summary>
    void LoadBase()
    {
        GameObject goBase = Instantiate(Resources.Load("friendly/TheBase", typeof(GameObject))) as GameObject;
        goBase.transform.localScale *= mScaleFactor;
        AddObject(goBase);
        SceneHelper.inst.SetBase(goBase);
    }
    public float GetScaleFactor()
    {
        return mScaleFactor;
    }
    /// <summary>
    /// Maps the scene's aircraft name to a resource path. An unknown name is logged and leaves the
    /// path empty.
    /// </summary>
    void LoadAircraft()
    {
        string acLocation = string.Empty;
        string selectedAC = _currentScene.Aircraft; 
        if (selectedAC == Utils.ov10Str)
        {
            acLocation = Utils.ov10Loc;
        }
        else if(selectedAC == Utils.a10Str)
        {
            acLocation = Utils.a10Loc;
        }
        else if(selectedAC == Utils.a6Str)
        {
            acLocation = Utils.a6Loc;
        }
        else if (selectedAC == Utils.f18Str)
        {
            acLocation = Utils.f18Loc;
        }
        else if (selectedAC == Utils.f35Str)
        {
            acLocation = Utils.f35Loc;
        }
        else if (selectedAC == Utils.f16Str)
        {
            acLocation = Utils.f16Loc;
        }
        else
        {
            Debug.Log("Unknown aircraft " + selectedAC + " in Player Preferences.");
        }
        GameObject goAircraft = (GameObject)Instantiate(Resources.Load(acLocation, typeof(GameObject)));
        _aircraft = (FlyJet)goAircraft.GetComponent(typeof(FlyJet));
        mSceneHelper.SetAircraft(_aircraft);
        _objList.Add(goAircraft);
        goAircraft.transform.localScale *= mScaleFactor;
        if (_currentScene == null)
        {
            return;
        }
        Scene scene = _currentScene;
        Vector3 v3 = Vector3.zero;
        // Without a stored position, the aircraft starts at the screen's lower-left corner plus 33
        // percent of the width and 75 percent of the height. Example: lower-left (-50, 0), width
        // 300 and height 100 give (49, 75, 0). The camera's x is then moved to match.
        if (scene.AircraftPos != null)
        {
            v3 = Utils._StringToVector(scene.AircraftPos);
        }
        else
        {
            v3 = Utils._GetScreenLL();
            v3.x += 0.33f * Utils._GetScreenWidth();
            v3.y += 0.75f * Utils._GetScreenHeight();
            v3.z = 0;
        }
        goAircraft.transform.position = v3;
        Vector3 pos = Camera.main.transform.position;
        pos.x = v3.x;
        Camera.main.transform.position = pos;
        _aircraft.SetInitialVelocity(scene.InitSpeed);
        _aircraft.SetGroundDustColor(scene.GetDustColor());
        InitThrustSlider();
        SetupWeapons(scene, _aircraft);
    }
    /// <summary>
    /// Inverse of SetThrust. Example: a current speed of 30 with Min 20 and Max 60 puts the slider
    /// at 0.25.
    /// </summary>
    public void InitThrustSlider()
    {
        if ((mHudController != null) && (_aircraft != null))
        {
            mHudController.SetThrustSliderValue((_aircraft.CurrVelocity - _aircraft.MinVelocity) / (_aircraft.MaxVelocity - _aircraft.MinVelocity));
        }
    }
    /// <summary>
    /// The starting weapon is the first with ammo in the order CANON, GBOMB, GROCKET, BOMB, ROCKET
    /// that also matches InitWeapon. Because of short-circuiting, n holds the chosen mode's count.
    /// Fuel is set afterwards, and the HUD button rects are refreshed for the touch checks.
    /// </summary>
    void SetupWeapons(Scene scene, FlyJet jet)
    {
        jet.SetNumCanons(scene.Canons);
        jet.SetNumBombs(scene.Bombs);
        jet.SetNumRockets(scene.Rockets);
        jet.SetNumFlares(scene.Flares);

        mWeaponSelected = WeaponMode.LASTITEM;
        int n = 0;

        string iw = scene.InitWeapon;
        if (((n = jet.GetNumWeapons(WeaponMode.CANON))> 0) && (IsInitWeapon(WeaponMode.CANON, iw)))
        {               // If canon is there, use it.. More fun than GBombs...
            mWeaponSelected = WeaponMode.CANON;
        }
        else if (((n = jet.GetNumWeapons(WeaponMode.GBOMB)) > 0) && (IsInitWeapon(WeaponMode.GBOMB, iw)))
        {
            mWeaponSelected = WeaponMode.GBOMB;
        }
        else if (((n = jet.GetNumWeapons(WeaponMode.GROCKET)) > 0) && (IsInitWeapon(WeaponMode.GROCKET, iw)))
        {
            mWeaponSelected = WeaponMode.GROCKET;
        }
        else if (((n = jet.GetNumWeapons(WeaponMode.BOMB))> 0) && (IsInitWeapon(WeaponMode.BOMB, iw)))
        {
            mWeaponSelected = WeaponMode.BOMB;
        }
        else if (((n = jet.GetNumWeapons(WeaponMode.ROCKET))> 0) && (IsInitWeapon(WeaponMode.ROCKET, iw)))
        {
            mWeaponSelected = WeaponMode.ROCKET;
        }
        if (mWeaponSelected != WeaponMode.LASTITEM)
        {
            HudController.inst.ChangeWeaponTo(mWeaponSelected, n);
        }
        jet.SetFuel(scene.Fuel);
        if (HudController.inst != null)
        {
            HudController.inst.AddButtonRects();
        }
    }

    /// <summary>
    /// Compares only the first letter of InitWeapon, ignoring case, so "rockets" matches both
    /// ROCKET and GROCKET. A null string or the LASTITEM mode always matches.
    /// </summary>
    bool IsInitWeapon(WeaponMode wm, string s)
    {
        if (s == null)
        {
            return true;
        }
        if (wm == WeaponMode.CANON)                       
        {
            if (s.ToUpper().StartsWith("C"))            // Canon
            {
                return true;
            }
            return false;
        }
        else if ((wm == WeaponMode.BOMB) ||
                 (wm == WeaponMode.GBOMB))
        {
            if (s.ToUpper().StartsWith("B"))            // Bomb
            {
                return true;
            }
            return false;
        }
        else if ((wm == WeaponMode.ROCKET) ||
                 (wm == WeaponMode.GROCKET))
        {
            if (s.ToUpper().StartsWith("R"))            // Rockets
            {
                return true;
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// Dimming uses a third of the intensity captured in LoadSkybox; for example 1.2 becomes 0.4.
    /// </summary>
    void DimScene(bool dim)
    {
        Light l = _light.GetComponent<Light>();

        if (dim)
        {
            l.intensity = mSceneLightIntensity/3;
        }
        else
        {
            l.intensity = mSceneLightIntensity;
        }
    }

    /// <summary>
    /// Dims or restores the scene light, the promo countdown text and the HUD together.
    /// </summary>
    void DimAllButtons(bool dim)
    {
        DimScene(dim);
        Utils.ChangeTextAlpha(_PromoTargetText, dim);
        mHudController.Dim(dim);
    }

    public void SetBaseDestroyed()
    {
        mBaseAlive = false;
    }

    public void SetFriendliesDestroyed()
    {
        DialogManager.inst.SetEndType(DialogManager.EndType.FRIENDLIESDESTROYED);
        mFriendliesAlive = false;
    }

    /// <summary>
    /// Builds the sky from the scene's settings and applies the optional light container. The
    /// resulting main light intensity is stored for DimScene, and the player light and the
    /// targeting alpha are updated to match.
    /// </summary>
    void LoadSkybox()
    {
        Scene scene = _currentScene;
        SkySetting skySetting = new SkySetting(scene.SkySetting);
        skySetting.SetSkyMat(scene.Skybox);
        skySetting.SetFog(scene.Fog);
        skySetting.SetFogColor(scene.FogColor);
        skySetting.SetAmbientColor(scene.AmbientLight);
        _LightContainer lightContainer = scene.LightContainer;
        if (lightContainer != null)
        {
            skySetting.SetLightPos(lightContainer.Position);
            skySetting.SetLightRot(lightContainer.Rotation);
            skySetting.SetLightColor(lightContainer.AColor);
            skySetting.SetLightIntensity(lightContainer.Intensity);
        }
        skySetting.Go(_light);
        mSceneLightIntensity = _light.GetComponent<Light>().intensity;
        skySetting.UpdatePlayerLight(_playerLight);
        SceneHelper.inst.UpdateTargetingAlpha(skySetting);
    }

    /// <summary>
    /// Parents the object under the ammo container when there is one, and tracks it so
    /// DeleteObjects removes it on replay.
    /// </summary>
    public void AddObject(GameObject go)
    {
        if (_ammoEtc != null)
        {
            go.transform.parent = _ammoEtc.transform;
        }
        _objList.Add(go);
    }

    /// <summary>
    /// Instantiates a copy that is tracked like every other scene object, so a replay clears it.
    /// </summary>
    public GameObject InstantiateGo(GameObject d, Vector3 pos, Quaternion q)
    {
        GameObject goLoc = Instantiate(d, pos, q);
        AddObject(goLoc);
        return goLoc;
    }

    /// <summary>
    /// Held-button flags for flares; Update drops a flare on every frame while the flag is set.
    /// </summary>
    public void SetFlareTrue()
    {
        mFlareFlag = true;
    }
    public void SetFlareFalse()
    {
        mFlareFlag = false;
    }

    public FlyJet GetAircraft()
    {
        return _aircraft;
    }

    public WeaponMode GetWeaponSelected()
    {
        return mWeaponSelected;
    }

    /// <summary>
    /// Each count was copied from the aircraft after the last shot and is reset to zero by Setup.
    /// </summary>
    public int GetNumBombsDropped()
    {
        return mBombsDropped;
    }
    public int GetNumRocketsFired()
    {
        return mRocketsFired;
    }
    public int GetNumCannonsFired()
    {
        return mCannonsFired;
    }
    public int GetNumFlaresDropped()
    {
        return mFlaresDropped;
    }
}
