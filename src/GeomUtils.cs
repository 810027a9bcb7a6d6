using UnityEngine;

/// <summary>
/// Angles in the x-y plane, the plane the aircraft and its weapons fly in; z is ignored.
/// </summary>
public static class GeomUtils
{
    /// <summary>
    /// Signed angle in degrees that turns from onto to, counter-clockwise positive, in (-180, 180].
    /// For example from (1,0,0) to (0,1,0) gives 90, and from (0,1,0) to (1,0,0) gives -90.
    /// </summary>
    public static float calcAngle(Vector3 from, Vector3 to)
    {
        float angle = (Mathf.Atan2(to.y, to.x) - Mathf.Atan2(from.y, from.x)) * Mathf.Rad2Deg;
        if (angle > 180.0f)
        {
            angle -= 360.0f;
        }
        else if (angle <= -180.0f)
        {
            angle += 360.0f;
        }
        return angle;
    }

    /// <summary>
    /// Heading of dir measured from the +x axis: (1,1,0) gives 45, (-1,0,0) gives 180 and (0,-1,0)
    /// gives -90.
    /// </summary>
    public static float calcAngle(Vector3 dir)
    {
        return calcAngle(Vector3.right, dir);
    }
}
