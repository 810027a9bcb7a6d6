/*
 * Drives the in-flight heads-up display: it formats health, base health, fuel, air speed, score,
 * ammo, flare and friendly counts into text fields, raises blinking fuel, stall, missile and
 * countdown warnings, and fades controls that go unused. A static instance is set in Awake, which
 * builds the blink coroutines, resets every readout, then picks one of four button layouts from
 * the options and rebinds the button and counter references to that layout's children. A polling
 * coroutine started in Start fades the thrust slider, weapon and flare buttons once their timers
 * expire, and input methods push those timers forward. Screenshot capture and Android image
 * sharing also live here.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class HudController : MonoBehaviour
{
	/// <summary>
	/// Inspector references; the layout-dependent ones (ammo and flare counters, flare, pause,
	/// fire, weapon, roll, camera and video buttons, thrust slider, air speed) are overwritten with
	/// children of the active layout each time UpdateTextAndButtons runs.
	/// </summary>
	[SerializeField]
	public Text _health;

	[SerializeField]
	public Text _fuel;

	[SerializeField]
	public Text _baseHealth;

	[SerializeField]
	public Text _missileText;

	[SerializeField]
	public Text _friendlyText;

	[SerializeField]
	public Text _scoreText;

	[SerializeField]
	public Text _airSpeed;

	[SerializeField]
	public Text _numAmmo;

	[SerializeField]
	public Text _numFlares;

	[SerializeField]
	public Text _fuelWarning;

	[SerializeField]
	public Text _scudLaunchText;

	[SerializeField]
	public Text _scudTimeText;

	[SerializeField]
	public Text _stallWarning;

	[SerializeField]
	public Text _readyText;

	[SerializeField]
	public GameObject _pauseButton;

	[SerializeField]
	public GameObject _flareButton;

	[SerializeField]
	public GameObject _fireButton;

	[SerializeField]
	public GameObject _weaponButton;

	[SerializeField]
	public GameObject _rollButton;

	[SerializeField]
	public GameObject _cameraButton;

	[SerializeField]
	public GameObject[] _PrevMissionsButtonArray;

	[SerializeField]
	public GameObject _videoRecButton;

	[SerializeField]
	public Slider _thrustSlider;

	[SerializeField]
	public Text _sliderPower;

	[SerializeField]
	public Text _sliderMax;

	[SerializeField]
	public Text _sliderMin;

	[SerializeField]
	public Text _sliderMil;

	/// <summary>
	/// Seconds a control may go untouched before the polling coroutine fades it to DimAlpha.
	/// </summary>
	private static int DimTime = 5;
	private static float DimAlpha = 0.25f;

	public static HudController inst;
	public static string imgFile = "CAS_Hero_screenshot.jpg";

	public GameObject _buttonsPhone;
	public GameObject _buttonsTablet;
	public GameObject _buttonsPhoneJoystick;
	public GameObject _buttonsTabletJoystick;
	public GameObject _Joystick;
	public GameObject _Dpad;

	private float mThrustSliderTime = 0;
	private float mWeaponButtonTime = 0;
	private float mFlareButtonTime = 0;
	private bool mIsDimmed = false;
	private float mButtonPadding;
	private List<Rect> mButtonAreas = new List<Rect>();
	/// <summary>
	/// Serves both as the three-digit format for counters and as the text that marks an empty
	/// counter in UpdateWeaponsAlpha, so a count of 0 renders as exactly this string.
	/// </summary>
	private string mWeaponsDefaultStr = "000";

	private GameObject mActiveWeapon = null;

	private int mBaseHealth = 100;

	private int numInitialFriendlies = 0;
	private int numSafeFriendlies = 0;
	private int numKilledFriendlies = 0;
	private int numKilledEnemies = 0;

	/// <summary>
	/// Seconds counted down after a launch warning; mScudList maps each launcher's instance ID to
	/// the Time.time its warning began.
	/// </summary>
	private int mScudTimer = 35;
	private Dictionary<int, float> mScudList = new Dictionary<int, float>();

	private int mScore = 0;

	private SceneLoader mSceneLoader;

	private bool mFuelCritical = false;
	private bool mFuelLow = false;
	private bool mStallAlert = false;
	private bool mStallWarn = false;

	private Color mOrigFuelColor;

	private IEnumerator mFuelLowCoroutine;
	private IEnumerator mFuelCriticalCoroutine;
	private IEnumerator mScudCoroutine;
	private IEnumerator mMissileLaunchCoroutine;
	private IEnumerator mStallAlertCoroutine;
	private IEnumerator mReadyTextCoroutine;
	private IEnumerator mGoTextCoroutine;
	/// <summary>
	/// Numbers of radar locks and of launched missiles aimed at the player; UpdateMissileText shows
	/// the most severe non-zero one.
	/// </summary>
	private int mMissileWarn = 0;
	private int mMissileLaunch = 0;

	private String mScreenshotFile;
	private int mFuelVal = 0;

	void Awake ()
	{ 
		//Check if there is already an instance of HudController
		if (inst == null) {
			//Set instance to this
			inst = this;
		} else if (inst != null) {
			//Destroy this, this enforces our singleton pattern so there can only be one instance of HudController.
			Destroy (gameObject);
		}
		// The blink enumerators are created once and kept, so StartCoroutine and StopCoroutine
		// always act on the same objects; they must exist before Reset, which can start the fuel
		// blink.
		mSceneLoader = FindObjectOfType<SceneLoader> ();

		mFuelLowCoroutine = BlinkFuel (.2f);
		mFuelCriticalCoroutine = BlinkText (_fuelWarning, .2f);
		mMissileLaunchCoroutine = BlinkText (_missileText, .2f);
		mStallAlertCoroutine = BlinkText (_stallWarning, .2f);

		// Captured before anything turns the fuel text red so UpdateFuel can restore it when fuel
		// recovers.
		mOrigFuelColor = _fuel.color;

		// Reset runs against the inspector-assigned controls; UpdateJoystick then rebinds them to
		// the chosen layout and rewrites the counters there.
		Reset ();

		if (!Application.isEditor) {
			_cameraButton.SetActive (false);
		}

		UpdateJoystick ();
		// Each fade timer starts DimTime seconds from now, so all three controls stay fully
		// visible for the first five seconds.
		mThrustSliderTime = Time.time + DimTime;
		mWeaponButtonTime = Time.time + DimTime;
		mFlareButtonTime = Time.time + DimTime;
	}

	void
		Start ()
	{
		StartCoroutine (UpdateButtonsAlpha ());
	}

	public IEnumerator
		UpdateButtonsAlpha ()
	{
		// Polls twice a second; a timer set to Mathf.Infinity never passes, which keeps that
		// control opaque, and nothing fades while the whole HUD is dimmed.
		while (true) {
			if (Time.time > mThrustSliderTime && mIsDimmed == false) {
				Utils.ChangeGameObjectAlpha (_thrustSlider.gameObject, DimAlpha);	
			}
			if (Time.time > mWeaponButtonTime && mIsDimmed == false) {
				Utils.ChangeGameObjectAlpha (_weaponButton, DimAlpha);	
			}
			if (Time.time > mFlareButtonTime && mIsDimmed == false) {
				Utils.ChangeGameObjectAlpha (_flareButton, DimAlpha);	
			}
			yield return new WaitForSeconds (0.5f);
		}
	}

	void UpdateTextAndButtons ()
	{
		_buttonsPhone.SetActive (false);
		_buttonsTablet.SetActive (false);
		_buttonsPhoneJoystick.SetActive (false);
		_buttonsTabletJoystick.SetActive (false);

		GameObject buttons;

		// Counts are read back from the current layout's text before it is hidden so the new
		// layout can show the same numbers.
		int numAmmo = 0;
		if (_numAmmo != null) {
			// The "∞" shown for counts above 5000 reads back as a count above 5000.
			numAmmo = int.TryParse (_numAmmo.text, out numAmmo) ? numAmmo : 5001;	
		}
		int numFlares = 0;
		if (_numFlares != null) {
			numFlares = int.TryParse (_numFlares.text, out numFlares) ? numFlares : 5001;	
		}

		// Small buttons pick the tablet layouts with 15 units of touch padding, otherwise the
		// phone layouts with 10; a joystick or D-pad selects the variant that leaves room for it.
		if (OptionsControl.IsButtonsSmall ()) {
			mButtonPadding = 15;
			if (OptionsControl.IsJoystickOn () || OptionsControl.IsDpadOn ()) {
				buttons = _buttonsTabletJoystick;		
			} else {
				buttons = _buttonsTablet;		
			}
		} else {
			mButtonPadding = 10;
			if (OptionsControl.IsJoystickOn () || OptionsControl.IsDpadOn ()) {
				buttons = _buttonsPhoneJoystick;	
			} else {
				buttons = _buttonsPhone;
			}
		}

		buttons.SetActive (true);
		_numAmmo = Utils.GetChildTextObject (buttons, "NumAmmo");
		_numFlares = Utils.GetChildTextObject (buttons, "NumFlares");
		_flareButton = Utils.GetChildGameObject (buttons, "FlareButton");
		_pauseButton = Utils.GetChildGameObject (buttons, "PauseButton");
		_fireButton = Utils.GetChildGameObject (buttons, "FireButton");
		_weaponButton = Utils.GetChildGameObject (buttons, "WeaponModeButton");
		_thrustSlider = buttons.GetComponentInChildren<Slider> ();
		_airSpeed = Utils.GetChildTextObject (buttons, "AirSpeed");
		_rollButton = Utils.GetChildGameObject (buttons, "RollButton");
		_cameraButton = Utils.GetChildGameObject (buttons, "Camera");
		_videoRecButton = Utils.GetChildGameObject (buttons, "VideoRec");

		if (OptionsControl.IsRollButtonOn ()) {
			_rollButton.SetActive (true);
		} else {
			_rollButton.SetActive (false);
		}

		// Touch areas are rebuilt after the rebinding and roll-button toggle so they match the
		// visible layout and padding.
		AddButtonRects ();

		// Hides every weapon icon in the new weapon button, then shows the one named like the
		// previously active icon, so the selected weapon carries over between layouts.
		Transform[] tArray = _weaponButton.transform.GetComponentsInChildren<Transform> (false);
		foreach (Transform t in tArray) {
			if (t.gameObject.name.EndsWith ("Icon")) {
				t.gameObject.SetActive (false);
			}
		}

		if (mActiveWeapon != null) {
			GameObject go = Utils.GetChildGameObject (_weaponButton, mActiveWeapon.name);
			if (go != null) {
				go.SetActive (true);	
			}
			mActiveWeapon = go;
		}

		UpdateNumAmmo (numAmmo);
		UpdateNumFlares (numFlares);
	}

	public void UpdateJoystick ()
	{
		if (OptionsControl.IsJoystickOn ()) {
			_Joystick.SetActive (true);
		} else {
			_Joystick.SetActive (false);
		}
		if (OptionsControl.IsDpadOn ()) {
			_Dpad.SetActive (true);
		} else {
			_Dpad.SetActive (false);
		}

		UpdateTextAndButtons ();
	}

	/// <summary>
	/// Static so option screens can call it; it does nothing before the HUD exists.
	/// </summary>
	public static void SetJoystickSensitivity (float f)
	{
		if (inst == null) {
			return;
		}

		CnControls.SensitiveJoystick sj = inst._Joystick.GetComponent<CnControls.SensitiveJoystick> ();
		if (sj != null) {
			// Builds a straight-line curve from (0,0) to (1,f), so with f = 0.5 full stick
			// deflection maps to 0.5.
			sj.SensitivityCurve = new AnimationCurve (new Keyframe (0, 0), new Keyframe (1, f));
		}
	}

	public void UpdateAirSpeed (float f)
	{
		// Multiplies by 5 and rounds, then formats with at least three digits followed by " KTS";
		// for example f = 40 gives "200 KTS" and f = 3 gives "015 KTS".
		_airSpeed.text = Mathf.RoundToInt (f * 5).ToString ("000 KTS");
	}

	public void UpdateNumAmmo (int n)
	{
		UpdateNumHelper (_numAmmo, _weaponButton, n);

		// Below five rounds the weapon button is kept opaque indefinitely and never fades.
		if (n < 5) {
			mWeaponButtonTime = Mathf.Infinity;
			Utils.ChangeGameObjectAlpha (_weaponButton, 1);
		}
	}

	public void UpdateNumFlares (int n)
	{
		UpdateNumHelper (_numFlares, _flareButton, n);
	}

	public void ChangeWeaponTo (SceneLoader.WeaponMode wm, int num)
	{
		if (mActiveWeapon != null) {
			mActiveWeapon.SetActive (false);	
		}

		// Any mode other than the four matched below falls back to the cannon icon.
		string str = "CannonIcon";
		if (wm == SceneLoader.WeaponMode.BOMB) {
			str = "BombIcon";
		} else if (wm == SceneLoader.WeaponMode.ROCKET) {
			str = "RocketIcon";
		} else if (wm == SceneLoader.WeaponMode.GBOMB) {
			str = "SmartBombIcon";
		} else if (wm == SceneLoader.WeaponMode.GROCKET) {
			str = "SmartRocketIcon";
		}

		GameObject go = Utils.GetChildGameObject (_weaponButton, str);
		if (go != null) {
			go.SetActive (true);	
		}

		mActiveWeapon = go;
		UpdateNumHelper (_numAmmo, _weaponButton, num);

		// A low count pins the button visible; otherwise the fade timer restarts, and the button
		// is made opaque either way.
		if (num < 5) {
			mWeaponButtonTime = Mathf.Infinity;
		} else {
			mWeaponButtonTime = Time.time + DimTime;
		}

		Utils.ChangeGameObjectAlpha (_weaponButton, 1);
	}

	public void UpdateHealth (float fh)
	{
		// Rounds and clamps to 0..100, then pads to two digits; 57.6 shows "HEALTH  58%", -3 shows
		// "HEALTH  00%".
		int n = Mathf.RoundToInt (fh);
		if (n < 0) {
			n = 0;
		}
		if (n > 100) {
			n = 100;
		}
		_health.text = "HEALTH  " + n.ToString ("00") + "%";
	}

	public void UpdateBaseHealth (int h)
	{
		if (h < 0) {
			h = 0;	
		}
		if (h > 100) {
			h = 100;	
		}
		mBaseHealth = h;
		_baseHealth.text = "BASE " + h.ToString ("00") + "%";
	}

	/// <summary>
	/// Keeps the last clamped value passed to UpdateBaseHealth.
	/// </summary>
	public int GetBaseHealth ()
	{
		return mBaseHealth;
	}

	public void DisplayStall (bool f)
	{
		// The mStallWarn flag makes repeated calls with the same value return early, so the
		// looping stall sound is only started or stopped on a change.
		if (f) {
			if (mStallWarn) {
				return;
			}
			mStallWarn = true;
			AudioSource aSrc = SceneLoader.inst.GetAircraft ().GetAudio (FlyJet.AudioType.STALL);
			Utils.PlaySound (aSrc, SoundController.inst.StallWarning, true);
			_stallWarning.enabled = true;
			_stallWarning.color = Color.yellow;
		} else {
			if (mStallWarn == false) {
				return;	
			}
			mStallWarn = false;	
			AudioSource aSrc = SceneLoader.inst.GetAircraft ().GetAudio (FlyJet.AudioType.STALL);
			Utils.PlaySound (aSrc, null, false);
			_stallWarning.enabled = false;
		}
	}

	/// <summary>
	/// Red blinking alert layered on the stall text; the mStallAlert flag likewise guards against
	/// restarting the sound and coroutine on every call.
	/// </summary>
	public void BlinkStall (bool f)
	{
		if (f) {
			if (mStallAlert) {
				return;
			}
			AudioSource aSrc = SceneLoader.inst.GetAircraft ().GetAudio (FlyJet.AudioType.STALL);
			Utils.PlaySound (aSrc, SoundController.inst.StallAlert, true);
			mStallAlert = true;
			_stallWarning.color = Color.red;
			StartCoroutine (mStallAlertCoroutine);
		} else {
			if (mStallAlert == false) {
				return;	
			}
			AudioSource aSrc = SceneLoader.inst.GetAircraft ().GetAudio (FlyJet.AudioType.STALL);
			Utils.PlaySound (aSrc, null, false);
			mStallAlert = false;
			if (mStallAlertCoroutine != null) {
				StopCoroutine (mStallAlertCoroutine);
			}
		}
	}

	string GetFuelText ()
	{
		return "FUEL " + mFuelVal.ToString ("00");
	}

	/// <summary>
	/// Clamps to 0..100 and stores it in mFuelVal; the text is written directly only above 15,
	/// because at 15 or less the blink coroutine rewrites it from mFuelVal on each cycle.
	/// </summary>
	public void UpdateFuel (int f)
	{
		if (_fuel == null) {
			return;
		}

		if (f < 0) {
			f = 0;	
		}
		if (f > 100) {
			f = 100;	
		}
		mFuelVal = f;
		if (f > 15) {
			_fuel.text = GetFuelText ();
		}

		// Crossing to 15 or below turns the text red and starts blinking once; rising above 15
		// restores the saved color and stops the blink.
		if (f <= 15) {
			if (mFuelLow == false) {
				mFuelLow = true;
				_fuel.color = Color.red;
				StartCoroutine (mFuelLowCoroutine);
			}
		} else {
			if (mFuelLow == true) {
				mFuelLow = false;
				_fuel.color = mOrigFuelColor;
				if (mFuelLowCoroutine != null) {
					StopCoroutine (mFuelLowCoroutine);
				}
			}
		}

		// A second, independent warning at 5 or below shows "FUEL CRITICAL" in the warning field
		// and blinks it.
		if (f <= 5) {
			if (mFuelCritical == false) {
				mFuelCritical = true;
				_fuelWarning.color = Color.red;
				_fuelWarning.text = "FUEL CRITICAL";
				StartCoroutine (mFuelCriticalCoroutine);
			}
		} else {
			if (mFuelCritical == true) {
				mFuelCritical = false;
				_fuelWarning.text = string.Empty;
				StopCoroutine (mFuelCriticalCoroutine);
			}
		}
	}

	/// <summary>
	/// Every scored event also counts as one killed enemy.
	/// </summary>
	public void AddScore (int s)
	{
		numKilledEnemies++;
		mScore += s;
		UpdateScore ();
	}

	public void UpdateScore ()
	{
		// Zero-padded to six digits, for example 1250 shows "001250".
		_scoreText.text = mScore.ToString ("000000");
	}

	public int GetScore ()
	{
		return mScore;
	}

	/// <summary>
	/// Returns the HUD to a fresh mission: undims, clears warnings and counters, resets the
	/// viewfinder and score controllers if present, and hides fuel and friendly readouts in
	/// FreePlay.
	/// </summary>
	public void Reset ()
	{
		Dim (false);
		_missileText.text = string.Empty;
		_fuelWarning.text = string.Empty;
		_stallWarning.enabled = false;

		mMissileWarn = 0;
		mMissileLaunch = 0;

		if (ViewFinderController.inst != null) {
			ViewFinderController.inst.Reset ();	
		}

		if (ScoreController.inst != null) {
			ScoreController.inst.Reset ();	
		}

		if (MissionInfo._CurrentLevel.Equals ("FreePlay")) {
			_fuel.enabled = false;
			_fuelWarning.enabled = false;
			_friendlyText.enabled = false;
		} else {
			_fuel.enabled = true;
			_fuelWarning.enabled = true;
			_friendlyText.enabled = true;
		}

		UpdateHealth (100);
		UpdateBaseHealth (100);
		UpdateFuel (100);
		UpdateNumAmmo (0);
		UpdateNumFlares (0);
		// Counters are zeroed before UpdateFriendlyText so it shows "FRIENDLIES 0/0".
		numInitialFriendlies = 0;
		numKilledFriendlies = 0;
		numSafeFriendlies = 0;
		mScore = 0;
		numKilledEnemies = 0;
		UpdateScore ();
		UpdateFriendlyText ();
		// Stopping the countdown before clearing the list leaves no launcher entries or running
		// timer behind.
		ScudStopHelper ();
		mScudList.Clear ();
		DisplayStall (false);
	}

	void ScudStartHelper (int secs)
	{
		// Only one countdown runs at a time; a later warning while one is running adds its entry
		// but does not restart the display.
		if (mScudCoroutine != null) {
			return;
		}
		_scudLaunchText.enabled = true;
		_scudTimeText.enabled = true;
		mScudCoroutine = CountDownText (_scudTimeText, secs);
		StartCoroutine (mScudCoroutine);
	}

	void ScudStopHelper ()
	{
		if (mScudCoroutine != null) {
			StopCoroutine (mScudCoroutine);
			mScudCoroutine = null;
		}
		_scudLaunchText.enabled = false;
		_scudTimeText.enabled = false;
	}

	public void UpdateScudWarning (GameObject go)
	{
		// Keys by instance ID with the warning time; each object may be registered only once until
		// removed, since Dictionary.Add throws on a repeated key.
		mScudList.Add (go.GetInstanceID (), Time.time);
		ScudStartHelper (mScudTimer);
	}

	public void StopScudCountdown (GameObject go)
	{
		if (mScudCoroutine != null) {
			mScudList.Remove (go.GetInstanceID ());	
			ScudStopHelper ();
		} 

		// With launchers still pending, restarts the display from the earliest one; if it began at
		// t = 100 and now is t = 110, timeLeft = 35 - 110 + 100 = 25.
		if (mScudList.Count > 0) {
			float nextTime = Mathf.Infinity;
			foreach (KeyValuePair<int, float> kvp in mScudList) {
				if (kvp.Value < nextTime) {
					nextTime = kvp.Value;	
				}
			}

			int timeLeft = Mathf.RoundToInt (mScudTimer - Time.time + nextTime);
			ScudStartHelper (timeLeft);
		}
	}

	/// <summary>
	/// Called on flare use: makes the button opaque and restarts its fade timer.
	/// </summary>
	public void ResetFlareButt ()
	{
		mFlareButtonTime = Time.time + DimTime;
		Utils.ChangeGameObjectAlpha (_flareButton, 1);
	}

	/// <summary>
	/// Reading the slider counts as using it, so this brightens the slider and restarts its fade
	/// timer.
	/// </summary>
	public float GetThrustSliderValue ()
	{
		mThrustSliderTime = Time.time + DimTime;
		Utils.ChangeGameObjectAlpha (_thrustSlider.gameObject, 1);
		return _thrustSlider.value;
	}

	public void SetThrustSliderValue (float f)
	{
		_thrustSlider.value = f;
	}

	/// <summary>
	/// Clamps the result to 0..1; 0.9 plus 0.3 sets 1, 0.1 minus 0.3 sets 0.
	/// </summary>
	public void IncrThrustSliderValue (float f)
	{
		float n = _thrustSlider.value + f;
		if (n > 1) {
			SetThrustSliderValue (1);
		} else if (n < 0) {
			SetThrustSliderValue (0);
		} else {
			SetThrustSliderValue (n);
		}
	}

	void UpdateFriendlyText ()
	{
		// Friendlies already brought to safety leave the total; with 6 initial, 2 safe and 1
		// killed it shows "FRIENDLIES 3/4".
		int total = numInitialFriendlies - numSafeFriendlies;
		_friendlyText.text = "FRIENDLIES " + (total - numKilledFriendlies) + "/" + (total);
	}

	public int NumInitialFriendlies ()
	{
		return numInitialFriendlies;	
	}

	/// <summary>
	/// Computed as initial minus killed; safe friendlies are not subtracted here.
	/// </summary>
	public int NumSafeFriendlies ()
	{
		return numInitialFriendlies - numKilledFriendlies;
	}

	public int NumKilledEnemies ()
	{
		return numKilledEnemies;	
	}

	public void IncrNumInitialFriendies ()
	{
		numInitialFriendlies++;
		UpdateFriendlyText ();
	}

	public void IncrNumKilledFriendlies ()
	{
		numKilledFriendlies++;
		UpdateFriendlyText ();
		// Signals the scene loader when every registered friendly has been killed; the positive
		// check keeps a mission with none registered from triggering it.
		if (numInitialFriendlies > 0 && numInitialFriendlies == numKilledFriendlies) {
			mSceneLoader.SetFriendliesDestroyed ();
		}
	}

	public void IncrNumSafeFriendlies ()
	{
		numSafeFriendlies++;
		UpdateFriendlyText ();
	}

	/// <summary>
	/// Only missiles locking a Player-tagged object change the count, and it never drops below
	/// zero.
	/// </summary>
	public void DecrMissileWarning (GameObject go)
	{
		if (go == null) {
			return;	
		}
		if (!go.tag.Equals ("Player")) {
			return;	
		}
		if (mMissileWarn > 0) {
			mMissileWarn--;	
		} else {
			mMissileWarn = 0;	
		}
		UpdateMissileText ();
	}

	public void IncrMissileWarning (GameObject go)
	{
		if (go == null) {
			return;	
		}
		if (!go.tag.Equals ("Player")) {
			return;	
		}
		mMissileWarn++;
		UpdateMissileText ();
	}

	public void IncrMissileLaunch ()
	{
		mMissileLaunch++;
		mMissileWarn--;
		UpdateMissileText ();
	}

	public void DecrMissileLaunch ()
	{
		if (mMissileLaunch > 0) {
			mMissileLaunch--;	
		} else {
			mMissileLaunch = 0;	
		}
		UpdateMissileText ();
	}

	/// <summary>
	/// Chooses by severity: any launch shows red blinking "MISSILE LAUNCH", otherwise any lock
	/// shows yellow "RADAR DETECTED", otherwise the text clears; nothing changes once the game is
	/// over.
	/// </summary>
	void UpdateMissileText ()
	{
		if (SceneLoader.inst.IsGameOver ()) {
			return;	
		}

		if (mMissileLaunch > 0) {
			// Returning when the text already matches keeps the alert sound and blink coroutine
			// from restarting on every count change.
			if (_missileText.text.Equals ("MISSILE LAUNCH")) {
				return;	
			}
			_missileText.color = Color.red;
			_missileText.text = "MISSILE LAUNCH";
			AudioSource aSrc = SceneLoader.inst.GetAircraft ().GetAudio (FlyJet.AudioType.MISSILE);
			Utils.PlaySound (aSrc, SoundController.inst.AlertMissileLaunch, true);
			StartCoroutine (mMissileLaunchCoroutine);
			// While a threat is active the flare button is pinned opaque; clearing the threat
			// restarts its fade timer.
			mFlareButtonTime = Mathf.Infinity;
			Utils.ChangeGameObjectAlpha (_flareButton, 1);

		} else if (mMissileWarn > 0) {
			if (_missileText.text.Equals ("RADAR DETECTED")) {
				return;	
			}
			_missileText.color = Color.yellow;
			_missileText.text = "RADAR DETECTED";
			AudioSource aSrc = SceneLoader.inst.GetAircraft ().GetAudio (FlyJet.AudioType.MISSILE);
			Utils.PlaySound (aSrc, SoundController.inst.AlertRadarWarning, true);
			StopCoroutine (mMissileLaunchCoroutine);
			mFlareButtonTime = Mathf.Infinity;
			Utils.ChangeGameObjectAlpha (_flareButton, 1);

		} else {
			_missileText.text = string.Empty;
			AudioSource aSrc = SceneLoader.inst.GetAircraft ().GetAudio (FlyJet.AudioType.MISSILE);
			Utils.PlaySound (aSrc, null, true);
			StopCoroutine (mMissileLaunchCoroutine);
			mFlareButtonTime = Time.time + DimTime;
		}
	}

	/// <summary>
	/// Passes the dim flag to every HUD text and control, cancels the GO animation when dimming,
	/// and hides the weapon button, joystick and D-pad outright instead of fading them.
	/// </summary>
	public void Dim (bool dim)
	{
		if (dim) {
			mIsDimmed = true;
		} else {
			mIsDimmed = false;
		}

		if (dim && mGoTextCoroutine != null) {
			StopCoroutine (mGoTextCoroutine);
			_readyText.enabled = false;
		}

		Utils.ChangeTextAlpha (_readyText, dim);
		Utils.ChangeTextAlpha (_scoreText, dim);
		Utils.ChangeTextAlpha (_missileText, dim);
		Utils.ChangeTextAlpha (_health, dim);
		Utils.ChangeTextAlpha (_baseHealth, dim);
		Utils.ChangeTextAlpha (_fuel, dim);
		Utils.ChangeTextAlpha (_stallWarning, dim);
		Utils.ChangeTextAlpha (_fuelWarning, dim);

		Utils.ChangeGameObjectAlpha (_pauseButton, dim);
		Utils.ChangeGameObjectAlpha (_thrustSlider.gameObject, dim);
		Utils.ChangeGameObjectAlpha (_rollButton, dim);
		Utils.ChangeGameObjectAlpha (_cameraButton, dim);
		Utils.ChangeGameObjectAlpha (_videoRecButton, dim);

		if (dim) {
			_weaponButton.SetActive (false);
		} else {
			_weaponButton.SetActive (true);
		}

		Utils.ChangeGameObjectAlpha (_fireButton, dim);

		// Flares go through UpdateWeaponsAlpha so an empty flare counter stays faded even when the
		// HUD is undimmed.
		UpdateWeaponsAlpha (_numFlares, _flareButton, dim);

		Utils.ChangeTextAlpha (_friendlyText, dim);
		Utils.ChangeTextAlpha (_sliderMax, dim);
		Utils.ChangeTextAlpha (_sliderMin, dim);
		Utils.ChangeTextAlpha (_sliderMil, dim);
		Utils.ChangeTextAlpha (_sliderPower, dim);

		Utils.ChangeTextAlpha (_scudLaunchText, dim);
		Utils.ChangeTextAlpha (_scudTimeText, dim);
		Utils.ChangeTextAlpha (_airSpeed, dim);

		if (SceneHelper.inst != null) {
			SceneHelper.inst.Dim (dim);
		}

		if (dim) {
			_Joystick.SetActive (false);
			_Dpad.SetActive (false);
		} else {
			// Undimming reruns the layout selection, which also rebinds controls and rebuilds
			// touch areas.
			UpdateJoystick ();
		}
	}

	/// <summary>
	/// When undimming, the faded state instead follows the counter: "000" passes true, any other
	/// count passes false.
	/// </summary>
	void UpdateWeaponsAlpha (Text t, GameObject go, bool dim)
	{
		bool b = dim;
		if (dim == false) {
			if (t.text.Equals (mWeaponsDefaultStr)) {
				b = true;	
			} else {
				b = false;	
			}
		} 

		Utils.ChangeTextAlpha (t, b);
		Utils.ChangeGameObjectAlpha (go, b);
	}

	void DrawBoxOnCanvas (GameObject go)
	{
		Rect rtRect = Utils.RectTransformToScreenSpace (go.GetComponent<RectTransform> ());

		// Grows the rectangle by the padding on every side; a 100 by 50 button with padding 10
		// becomes 120 by 70.
		Rect r = new Rect (rtRect.xMin - mButtonPadding, rtRect.yMin - mButtonPadding, 2 * mButtonPadding + rtRect.width, 2 * mButtonPadding + rtRect.height);
		GUI.Box (r, string.Empty);
	}

	public void AddButtonRects ()
	{
		mButtonAreas.Clear ();

		AddButtonRectHelper (_pauseButton);
		// The fire button's parent is registered rather than the button, so the whole container
		// counts as a touch area.
		AddButtonRectHelper (_fireButton.transform.parent.gameObject);
		if (_rollButton.activeSelf)
			AddButtonRectHelper (_rollButton);
		AddButtonRectHelper (_thrustSlider.gameObject);
	}

	/// <summary>
	/// True when the position falls inside any padded control area registered by AddButtonRects.
	/// </summary>
	public bool OnButton (Vector2 pos)
	{
		foreach (Rect  r in mButtonAreas) {
			if (r.Contains (pos)) {
				return true;
			}
		} 
		return false;
	}

	void AddButtonRectHelper (GameObject go)
	{
		RectTransform rt = go.GetComponent<RectTransform> ();
		if (rt) {
			Rect ul = Utils.GetWorldRect (rt);
			Rect r = new Rect (ul.xMin - mButtonPadding, ul.yMin - mButtonPadding, 2 * mButtonPadding + ul.width, 2 * mButtonPadding + ul.height);
			mButtonAreas.Add (r);	
		}

	}

	/// <summary>
	/// Does nothing after game over or without a text; negatives show as "000", values up to 5000
	/// use three-digit padding (7 shows "007"), and anything above 5000 shows "∞".
	/// </summary>
	void UpdateNumHelper (Text t, GameObject go, int n)
	{
		if (SceneLoader.inst.IsGameOver ()) {
			return;	
		}
		if (t == null) {
			return;	
		}
		if (n < 0) {
			n = 0;	
		}
		if (n > 5000) {
			t.text = "∞";
		} else {
			t.text = n.ToString (mWeaponsDefaultStr);
		}
	}

	//This method blinks the fuel
	public IEnumerator BlinkFuel (float secs)
	{
		// Alternates empty and full fuel text every secs seconds until the fuel text object is
		// destroyed.
		while (_fuel != null) {
			_fuel.text = string.Empty;
			yield return new WaitForSeconds (secs);
			_fuel.text = GetFuelText ();
			yield return new WaitForSeconds (secs);
		}
	}

	//This method blinks the text
	public IEnumerator BlinkText (Text text, float secs)
	{
		while (text != null) {
			// Saves the current text at the start of each cycle and puts it back after the blank
			// interval.
			string t = text.text;
			text.text = string.Empty;
			yield return new WaitForSeconds (secs);
			text.text = t;
			yield return new WaitForSeconds (secs);
		}
	}

	public IEnumerator CountDownText (Text text, int secs)
	{
		int n = secs;
		// Shows secs down to 0 once per second, so 35 shows 36 values; afterwards it hides the
		// warning and clears mScudCoroutine so a new countdown may start.
		while (text != null && n >= 0) {
			text.text = n.ToString ("000");
			yield return new WaitForSeconds (1);
			n--;
		}
		_scudLaunchText.enabled = false;
		_scudTimeText.enabled = false;
		mScudCoroutine = null;
	}

	public void StartGameCountdown ()
	{
		_readyText.enabled = true;
		// The ready text starts at font size 12 and grows by 3 every 0.02 seconds until it reaches
		// 96, about 0.56 seconds later, then holds there until stopped.
		mReadyTextCoroutine = DisplayReadyText ("GET READY");
		StartCoroutine (mReadyTextCoroutine);
	}

	public void StopGameCountDown ()
	{
		StopCoroutine (mReadyTextCoroutine);
		// Swaps the growing "GET READY" for the GO animation, whose reference lets Dim cancel it.
		mGoTextCoroutine = DisplayGoText ();
		StartCoroutine (mGoTextCoroutine);
	}

	public IEnumerator DisplayGoText ()
	{
		if (_readyText != null) {
			int i = 0;
			_readyText.text = "GO!";
			Color fontColor = _readyText.color;
			// Thirty steps of 0.02 seconds each add 90 to the font size and remove 0.6 alpha
			// before the text is hidden.
			while (i++ < 30) {
				_readyText.fontSize += 3;
				fontColor.a -= 0.02f;
				_readyText.color = fontColor;
				yield return new WaitForSeconds (0.02f);
			}
			mGoTextCoroutine = null;
			_readyText.enabled = false;
		}
	}

	public IEnumerator DisplayReadyText (string str)
	{
		_readyText.text = str;
		_readyText.fontSize = 12;
		Color fontColor = _readyText.color;
		// Restores full alpha, which the GO animation of a previous round left reduced.
		fontColor.a = 1.0f;
		_readyText.color = fontColor;
		while (true) {
			yield return new WaitForSeconds (0.02f);
			if (_readyText.fontSize < 96) {
				_readyText.fontSize += 3;
			}
		}
	}

	public void ScreenShot (int x, int y, int w, int h)
	{
		StartCoroutine (TakeScreenShot (x, y, w, h));
	}

	public IEnumerator TakeScreenShot (int x, int y, int w, int h)
	{
		// Waits for the end of the frame so ReadPixels copies the fully rendered screen.
		yield return new WaitForEndOfFrame ();
		Texture2D tex = new Texture2D (w, h, TextureFormat.RGB24, false);
		tex.ReadPixels (new Rect (x, y, w, h), 0, 0);
		tex.Apply ();
		SoundController.inst.PlayClip (SoundController.inst.CameraClick);
		DialogManager.inst.SetScreenShot (tex);
	}

	/// <summary>
	/// Outside the editor, encodes the texture as JPEG into the persistent data folder under
	/// imgFile and opens an Android share chooser with that file plus the subject, title and
	/// message.
	/// </summary>
	public static void ShareImage (Texture2D tex, string subject, string title, string message)
	{
		if (tex == null) {
			return;
		}
		if (!Application.isEditor) {

			byte[] bytes = tex.EncodeToJPG ();
			string filePath = System.IO.Path.Combine (Application.persistentDataPath, imgFile);
			File.WriteAllBytes (filePath, bytes);
			string imgPath = System.IO.Path.Combine (Application.persistentDataPath, imgFile);

			AndroidJavaClass intentClass = new AndroidJavaClass ("android.content.Intent");
			AndroidJavaObject intentObject = new AndroidJavaObject ("android.content.Intent");
			intentObject.Call<AndroidJavaObject> ("setAction", intentClass.GetStatic<string> ("ACTION_SEND"));

			AndroidJavaClass uriClass = new AndroidJavaClass ("android.net.Uri");
			AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject> ("parse", "file://" + imgPath);

			intentObject.Call<AndroidJavaObject> ("putExtra", intentClass.GetStatic<string> ("EXTRA_STREAM"), uriObject);
			intentObject.Call<AndroidJavaObject> ("putExtra", intentClass.GetStatic<string> ("EXTRA_SUBJECT"), subject);
			intentObject.Call<AndroidJavaObject> ("putExtra", intentClass.GetStatic<string> ("EXTRA_TITLE"), title);
			intentObject.Call<AndroidJavaObject> ("putExtra", intentClass.GetStatic<string> ("EXTRA_TEXT"), message);
			intentObject.Call<AndroidJavaObject> ("setType", "image/jpeg");

			AndroidJavaClass unity = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject> ("createChooser", intentObject, "Share Via");
			AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject> ("currentActivity");
			currentActivity.Call ("startActivity", chooser);
		}
	}

	public void ScreenShot ()
	{
		StartCoroutine (TakeEditorScreenShot ());
	}

	/// <summary>
	/// Hides the camera button for the capture and shows it again once the helper has finished.
	/// </summary>
	public IEnumerator TakeEditorScreenShot ()
	{
		yield return new WaitForEndOfFrame ();// Without this, the screenshot doesn't take effect. This needs to be inside this method, I tried putting it outside it didn't work
		yield return StartCoroutine (TakeEditorScreenShotHelper ());
		_cameraButton.SetActive (true);
	}

	public IEnumerator TakeEditorScreenShotHelper ()
	{
		_cameraButton.SetActive (false);
		// A suffix kept in PlayerPrefs numbers the files, padded to two digits, for example
		// "CAS_Hero_03.png".
		int suf = PlayerPrefs.GetInt (Utils.screenShotSuffixStr, 0);

		string fileName = "CAS_Hero_" + suf.ToString ("00") + ".png";
		mScreenshotFile = Application.persistentDataPath + "/" + fileName;

		if (Application.isEditor) {
			// The second argument supersizes the capture by a factor of 8; the suffix is reset to
			// 0 before it would reach 100.
			Application.CaptureScreenshot (mScreenshotFile, 8);
			if (suf + 1 >= 100) {
				suf = 0;	
			}
		}

		PlayerPrefs.SetInt (Utils.screenShotSuffixStr, suf + 1);

		yield return null;
	}

	/// <summary>
	/// Shows the previous-mission buttons only when MissionInfo reports a previous mission, and
	/// hides them otherwise.
	/// </summary>
	public void EnableButtons ()
	{
		bool b = false;
		if (MissionInfo.IsPreviousMission ()) {
			b = true;
		}

		foreach (GameObject go in _PrevMissionsButtonArray) {
			go.SetActive (b);	
		}
	}

}
