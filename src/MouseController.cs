using UnityEngine;

/// <summary>
/// Tilt steering. The device is held in landscape and turned like a steering wheel: right side
/// down reads as a negative Input.acceleration.y and gives a positive tilt, which pitches an
/// upright aircraft's nose down.
/// </summary>
public static class MouseController
{
    // Same key and default as the Settings screen, so a saved sensitivity applies after a restart.
    const string OPTS_TILT_SENSITIVITY = "Options.TiltSensitivity";

    static float mSensitivity = 0.5f;
    static float mDeadZone = 0.1f;

    public static void Init()
    {
        mSensitivity = PlayerPrefs.GetFloat(OPTS_TILT_SENSITIVITY, 0.5f);
    }

    /// <summary>
    /// -1 to 1. At the default sensitivity 0.5 the tilt equals -acceleration.y, so a quarter turn
    /// of the device gives the full turn rate; sensitivity 1 reaches it at half that.
    /// </summary>
    public static float GetTilt()
    {
        float tilt = -Input.acceleration.y * mSensitivity * 2.0f;
        return Mathf.Clamp(tilt, -1.0f, 1.0f);
    }

    public static float GetDeadZone()
    {
        return mDeadZone;
    }

    public static void SetTiltSensitivity(float f)
    {
        mSensitivity = f;
    }
}
