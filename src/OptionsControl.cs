/*
 * Options screen that loads settings from PlayerPrefs into sliders and toggles and applies them to
 * audio, camera zoom and input sensitivity. UI callbacks write each change back to PlayerPrefs.
 * The joystick, d-pad, tilt and touch modes are separate 0/1 keys, and turning one on clears all
 * four before setting its own. The static Is* getters let other code read stored settings without
 * this component. Awake sets the toggles from stored values, then Start applies volume, zoom and
 * sensitivities.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsControl : MonoBehaviour
{
    public Slider _VolumeControl;
    public Slider _MusicVolume;
    public Slider _ZoomControl;
    public Slider _JoystickControl;
    public Toggle _AutoVideo;
    public Toggle _ShowRollButton;
    public Toggle _JoystickOn, _TouchOn, _TiltOn, _DpadOn;
    public Toggle _ButtonSmall, _ButtonLarge;
    public AudioClip MusicGamePlay;
    public GameObject _SensitivityControl;

    AudioSource mAudio;
    /// <summary>
    /// Camera z is held between -175 and -100, and the zoom slider's 0 to 1 maps linearly onto that
    /// range of 75 units.
    /// </summary>
    float mCameraMaxZ = -100.0f;
    float mCameraMinZ = -175.0f;

    const string OPTS_MUSIC_VOL = "Options.MusicVolume";
    const string OPTS_ZOOM = "Options.CameraZoom";
    const string OPTS_VOLUME = "Options.Volume";
    const string OPTS_AUTO_RECORD_VIDEO = "Options.AutoRecordVideo";
    const string OPTS_SHOW_ROLL_BUTTON = "Options.ShowRollButton";
    const string OPTS_NOTIFICATIONS_OFF = "Options.NotificationsOff";
    const string OPTS_JOYSTICK_ON = "Options.JoystickOn";
    const string OPTS_TILT_ON = "Options.TiltOn";
    const string OPTS_DPAD_ON = "Options.DpadOn";
    const string OPTS_TOUCH_ON = "Options.TouchOn";
    const string OPTS_JOYSTICK_SENSITIVITY = "Options.JoystickSensitivity";
    const string OPTS_TILT_SENSITIVITY = "Options.TiltSensitivity";
    const string OPTS_DPAD_SENSITIVITY = "Options.DpadSensitivity";
    const string OPTS_BUTTON_SIZE = "Options.ButtonSize";
    const string OPTS_SWAP_UP_DOWN_KEYS = "Options.SwapUpDownKeys";

    // Use this for initialization

    void Awake()
    {
        mAudio = GetComponent<AudioSource>();
        mAudio.clip = MusicGamePlay;
        // The stored value is the slider value, and the source plays at a tenth of it. For
        // example, the default 0.15 plays at 0.015.
        mAudio.volume = PlayerPrefs.GetFloat(OPTS_MUSIC_VOL, 0.15f);
        mAudio.volume /= 10.0f;
        mAudio.loop = true;
        // Keeps music volume independent of the master volume set on AudioListener.
        mAudio.ignoreListenerVolume = true;

        if (IsAutoVideoOn() == true)
        {
            _AutoVideo.isOn = true;
        }
        else
        {
            _AutoVideo.isOn = false;
        }

        // Only one input toggle is switched on. Joystick wins over dpad, then tilt, and touch is
        // the fallback.
        if (IsJoystickOn() == true)
        {
            _JoystickOn.isOn = true;
        }
        else if (IsDpadOn())
        {
            _DpadOn.isOn = true;
        }
        else if (IsTiltOn())
        {
            _TiltOn.isOn = true;
        }
        else
        {
            _TouchOn.isOn = true;
        }

        if (IsButtonsSmall())
        {
            _ButtonSmall.isOn = true;
        }
        else
        {
            _ButtonLarge.isOn = true;
        }

        if (IsRollButtonOn() == true)
        {
            _ShowRollButton.isOn = true;
        }
        else
        {
            _ShowRollButton.isOn = false;
        }
    }

    void Start()
    {
        // Master volume defaults to 0.25 when nothing is stored, and the slider shows the same 0
        // to 1 value.
        AudioListener.volume = PlayerPrefs.GetFloat(OPTS_VOLUME, 0.25f);
        _VolumeControl.value = AudioListener.volume;
        Vector3 pos = Camera.main.transform.position;
        // A saved zoom outside the range is clamped. Without a saved value, the camera's current z
        // is used and clamped as well.
        pos.z = PlayerPrefs.GetFloat(OPTS_ZOOM, pos.z);
        if (pos.z < mCameraMinZ)
        {
            pos.z = mCameraMinZ;
        }
        if (pos.z > mCameraMaxZ)
        {
            pos.z = mCameraMaxZ;
        }
        Camera.main.transform.position = pos;
        // Converts z back to a slider position. For example, z -137.5 gives (-137.5 + 175) / 75 =
        // 0.5.
        _ZoomControl.value = (pos.z - mCameraMinZ) / (mCameraMaxZ - mCameraMinZ);

        _MusicVolume.value = PlayerPrefs.GetFloat(OPTS_MUSIC_VOL, 0.15f);

        PlayMusic();

        // Starts HudController and MouseController with the stored sensitivities, which default to
        // 1 for joystick and 0.5 for tilt.
        HudController.SetJoystickSensitivity(PlayerPrefs.GetFloat(OPTS_JOYSTICK_SENSITIVITY, 1));
        MouseController.SetTiltSensitivity(PlayerPrefs.GetFloat(OPTS_TILT_SENSITIVITY, 0.5f));

        // Runs after Awake has set the mode toggles, because it reads _JoystickOn and _TiltOn to
        // enable the sensitivity control.
        AdjustJoystickSensitivity();
    }

    public void PlayMusic()
    {
        mAudio.Play();
    }

    public void SetVolumne()
    {
        AudioListener.volume = _VolumeControl.value;
        PlayerPrefs.SetFloat(OPTS_VOLUME, AudioListener.volume);
    }

    public void SetMusicVolume()
    {
        if (mAudio == null)
        {
            return;
        }

        mAudio.volume = _MusicVolume.value;
        mAudio.volume /= 10.0f;
        PlayerPrefs.SetFloat(OPTS_MUSIC_VOL, _MusicVolume.value);
    }

    public void SetZoom()
    {
        Vector3 pos = Camera.main.transform.position;
        // Inverse of the conversion in Start. For example, slider 0.5 gives -175 + 0.5 * 75 =
        // -137.5.
        float z = mCameraMinZ + (_ZoomControl.value * (mCameraMaxZ - mCameraMinZ));
        pos.z = z;
        PlayerPrefs.SetFloat(OPTS_ZOOM, z);
        Camera.main.transform.position = pos;
    }

    public void SetJoystickSensitivity()
    {
        // One slider serves both modes. The value is saved under the joystick key when joystick is
        // on, and under the tilt key when tilt is on.
        float val = _JoystickControl.value;
        // In d-pad or touch mode the slider value is not saved.
        if (IsJoystickOn())
        {
            PlayerPrefs.SetFloat(OPTS_JOYSTICK_SENSITIVITY, val);
            HudController.SetJoystickSensitivity(val);
        }
        else if (IsTiltOn())
        {
            MouseController.SetTiltSensitivity(val);
            PlayerPrefs.SetFloat(OPTS_TILT_SENSITIVITY, val);
        }
    }

    /// <summary>
    /// Stored as 1 or 0, which IsAutoVideoOn reads back with a default of 0.
    /// </summary>
    public void SetAutoRecordVideo()
    {
        bool val = _AutoVideo.isOn;

        if (val == true)
        {
            PlayerPrefs.SetInt(OPTS_AUTO_RECORD_VIDEO, 1);
        }
        else
        {
            PlayerPrefs.SetInt(OPTS_AUTO_RECORD_VIDEO, 0);
        }
    }

    public void SetShowRollButton()
    {
        bool val = _ShowRollButton.isOn;

        if (val == true)
        {
            PlayerPrefs.SetInt(OPTS_SHOW_ROLL_BUTTON, 1);
        }
        else
        {
            PlayerPrefs.SetInt(OPTS_SHOW_ROLL_BUTTON, 0);
        }
    }

    public static bool IsSwapUpDownKeys()
    {
        int val = PlayerPrefs.GetInt(OPTS_SWAP_UP_DOWN_KEYS, 0);

        if (val == 1)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public static bool IsAutoVideoOn()
    {
        int val = PlayerPrefs.GetInt(OPTS_AUTO_RECORD_VIDEO, 0);

        if (val == 1)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public void SetTouchOn()
    {
        bool val = _TouchOn.isOn;

        // Toggle callbacks fire for both on and off. Only turning a mode on rewrites the keys, and
        // the refresh steps below run either way.
        if (val == true)
        {
            ResetInputOptions();
            PlayerPrefs.SetInt(OPTS_TOUCH_ON, 1);
        }

        AdjustJoystickSensitivity();

        if (SceneLoader.inst != null)
        {
            SceneLoader.inst.InitThrustSlider();
        }

        if (HudController.inst != null)
        {
            HudController.inst.Dim(true);
        }
    }

    /// <summary>
    /// Clears all four mode keys so that only the key the caller sets afterwards is 1.
    /// </summary>
    void ResetInputOptions()
    {
        PlayerPrefs.SetInt(OPTS_TILT_ON, 0);
        PlayerPrefs.SetInt(OPTS_JOYSTICK_ON, 0);
        PlayerPrefs.SetInt(OPTS_DPAD_ON, 0);
        PlayerPrefs.SetInt(OPTS_TOUCH_ON, 0);
    }

    public void SetDpadOn()
    {
        bool val = _DpadOn.isOn;

        if (val == true)
        {
            ResetInputOptions();
            PlayerPrefs.SetInt(OPTS_DPAD_ON, 1);
        }

        AdjustJoystickSensitivity();

        if (SceneLoader.inst != null)
        {
            SceneLoader.inst.InitThrustSlider();
        }

        if (HudController.inst != null)
        {
            HudController.inst.Dim(true);
        }
    }

    public void SetTiltOn()
    {
        bool val = _TiltOn.isOn;

        if (val == true)
        {
            ResetInputOptions();
            PlayerPrefs.SetInt(OPTS_TILT_ON, 1);
        }

        AdjustJoystickSensitivity();

        if (SceneLoader.inst != null)
        {
            SceneLoader.inst.InitThrustSlider();
        }
    }

    public void SetJoystickOn()
    {
        bool val = _JoystickOn.isOn;

        if (val == true)
        {
            ResetInputOptions();
            PlayerPrefs.SetInt(OPTS_JOYSTICK_ON, 1);
        }

        AdjustJoystickSensitivity();

        if (HudController.inst != null)
        {
            HudController.inst.UpdateJoystick();
        }

        if (SceneLoader.inst != null)
        {
            SceneLoader.inst.InitThrustSlider();
        }

        if (HudController.inst != null)
        {
            HudController.inst.Dim(true);
        }
    }

    public void AdjustJoystickSensitivity()
    {
        // The control is enabled only for joystick and tilt, read from the toggles. The slider
        // value is loaded for the stored mode, with tilt checked first. In d-pad mode a value is
        // loaded, but the control stays faded to 0.25 alpha and ignores raycasts.
        bool isSensitivityOn = (_JoystickOn.isOn || _TiltOn.isOn);
        if (IsTiltOn())
        {
            _JoystickControl.value = PlayerPrefs.GetFloat(OPTS_TILT_SENSITIVITY, 0.5f);
        }
        else if (IsJoystickOn())
        {
            _JoystickControl.value = PlayerPrefs.GetFloat(OPTS_JOYSTICK_SENSITIVITY, 1);
        }
        else if (IsDpadOn())
        {
            _JoystickControl.value = PlayerPrefs.GetFloat(OPTS_DPAD_SENSITIVITY, 1);
        }

        if (isSensitivityOn)
        {
            Utils.ChangeGameObjectAlpha(_SensitivityControl, 1f);
        }
        else
        {
            Utils.ChangeGameObjectAlpha(_SensitivityControl, 0.25f);
        }

        CanvasGroup group = _SensitivityControl.GetComponent<CanvasGroup>();
        if (group != null)
        {
            group.blocksRaycasts = isSensitivityOn;
        }
    }

    public static bool IsTouchOn()
    {
        // Touch counts as on when its key is missing, while the other modes count as off.
        int val = PlayerPrefs.GetInt(OPTS_TOUCH_ON, 1);

        if (val == 1)
        {
            return true;
        }

        return false;
    }

    public static bool IsDpadOn()
    {
        int val = PlayerPrefs.GetInt(OPTS_DPAD_ON, 0);

        if (val == 1)
        {
            return true;
        }

        return false;
    }

    public static bool IsJoystickOn()
    {
        int val = PlayerPrefs.GetInt(OPTS_JOYSTICK_ON, 0);

        if (val == 1)
        {
            return true;
        }

        return false;
    }

    public static bool IsTiltOn()
    {
        int val = PlayerPrefs.GetInt(OPTS_TILT_ON, 0);

        if (val == 1)
        {
            return true;
        }

        return false;
    }

    public static bool IsRollButtonOn()
    {
        int val = PlayerPrefs.GetInt(OPTS_SHOW_ROLL_BUTTON, 0);

        if (val == 1)
        {
            return true;
        }

        return false;
    }

    public void SetButtonSmall()
    {
        bool val = _ButtonSmall.isOn;

        // Stored as the string "small" or "large", and IsButtonsSmall treats anything but "small"
        // as large.
        if (val == true)
        {
            PlayerPrefs.SetString(OPTS_BUTTON_SIZE, "small");
        }
        else
        {
            PlayerPrefs.SetString(OPTS_BUTTON_SIZE, "large");
        }

        if (HudController.inst != null)
        {
            HudController.inst.UpdateJoystick();
        }

        if (SceneLoader.inst != null)
        {
            SceneLoader.inst.InitThrustSlider();
        }
    }

    /// <summary>
    /// Deletes any stored tilt choice. When none of the touch, d-pad and joystick keys exists, it
    /// stores touch as the mode.
    /// </summary>
    public static void InitControls()
    {
        if (PlayerPrefs.HasKey(OPTS_TILT_ON))
        {
            PlayerPrefs.DeleteKey(OPTS_TILT_ON);
        }

        if (!PlayerPrefs.HasKey(OPTS_TOUCH_ON)
            && !PlayerPrefs.HasKey(OPTS_DPAD_ON)
            && !PlayerPrefs.HasKey(OPTS_JOYSTICK_ON))
        {
            PlayerPrefs.SetInt(OPTS_TOUCH_ON, 1);
        }
    }

    /// <summary>
    /// Returns the stored size. With no stored size it picks small on tablets and large otherwise,
    /// and saves that choice.
    /// </summary>
    public static bool IsButtonsSmall()
    {
        if (PlayerPrefs.HasKey(OPTS_BUTTON_SIZE))
        {
            if (PlayerPrefs.GetString(OPTS_BUTTON_SIZE).Equals("small"))
            {
                return true;
            }

            return false;
        }

        if (Utils.IsTablet())
        {
            PlayerPrefs.SetString(OPTS_BUTTON_SIZE, "small");
            return true;
        }

        PlayerPrefs.SetString(OPTS_BUTTON_SIZE, "large");

        return false;
    }
}
