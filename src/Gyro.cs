using UnityEngine;

/// <summary>
/// The device's attitude from the gyroscope as Euler angles in degrees, each in (-180, 180].
/// The gyroscope is switched on at the first read.
/// </summary>
public static class Gyro
{
    public static float GetPitch()
    {
        return GetAngles().x;
    }

    public static float GetYaw()
    {
        return GetAngles().y;
    }

    public static float GetRoll()
    {
        return GetAngles().z;
    }

    static Vector3 GetAngles()
    {
        if (!Input.gyro.enabled)
        {
            Input.gyro.enabled = true;
        }
        Vector3 angles = Input.gyro.attitude.eulerAngles;
        // eulerAngles come back in 0..360, so 350 reads as -10; -0 reads as 0.
        for (int i = 0; i < 3; i++)
        {
            if (angles[i] > 180.0f)
            {
                angles[i] -= 360.0f;
            }
            else if (angles[i] == 0.0f)
            {
                angles[i] = 0.0f;
            }
        }
        return angles;
    }
}
