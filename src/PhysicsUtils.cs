using UnityEngine;

public class PhysicsUtils
{
    /// <summary>
    /// Step length for the impact prediction. 0.02 s equals Unity's default fixed timestep.
    /// </summary>
    public static float TimeStep = 0.02f;

    public static Vector3 GetBombNextStepVelocity(Vector3 v, float drag, float timeDelta)
    {
        Vector3 newVelocity = v + Physics.gravity * timeDelta;

        // Linear drag is applied per step. Clamping to 0 makes a large drag × timeDelta stop the
        // bomb rather than reverse it.
        newVelocity *= Mathf.Clamp01(1f - drag * timeDelta);

        return newVelocity;
    }

    public static void GetBombImpactPoint(Vector3 dropPoint, Vector3 vel, float drag, out Vector3? impactPt, bool drawPath = false)
    {
        Vector3 stepStartPoint = dropPoint;
        Vector3 currVelocity = vel;

        impactPt = null;

        // At most 499 steps, about 10 seconds of fall. If no "dirt" collider is crossed in that
        // time, impactPt stays null.
        for (int i = 1; i < 500; ++i)
        {
            currVelocity = GetBombNextStepVelocity(currVelocity, drag, TimeStep);
            Vector3 stepEndPoint = stepStartPoint + currVelocity * TimeStep;

            RaycastHit rayHit;
            // Only colliders tagged "dirt" end the path. Other hits are ignored and the path
            // continues.
            if (Physics.Linecast(stepStartPoint, stepEndPoint, out rayHit) && rayHit.collider.tag.Equals("dirt"))
            {
                impactPt = rayHit.point;

                if (drawPath)
                {
                    Debug.DrawLine(stepStartPoint, impactPt.Value, Color.red, 3);
                }
                break;
            }
            else
            {
                if (drawPath)
                {
                    Debug.DrawLine(stepStartPoint, stepEndPoint, Color.yellow, 3);
                }
            }
            stepStartPoint = stepEndPoint;
        }
    }

    public static float GetBombVelocityToHitTarget(Vector3 start, Vector3 end, Vector3 currVel)
    {
        float height = (start.y - end.y);
        // Downward speed, as the height is measured downward.
        float initialVelocity = -currVel.y;
        // Distance = Velocity * t + .5f * gravity * t * t
        float gravity = Physics.gravity.magnitude;

        // solve for t using quadratic formula
        float timeToImpact = (-initialVelocity + Mathf.Sqrt(initialVelocity * initialVelocity + 2 * gravity * height)) / gravity;

        // Uses the x distance only and ignores drag. A drop from 20 m with zero vertical speed
        // takes about 2.02 s, so a 100 m gap needs about 49.5 m/s.
        return Mathf.Abs(end.x - start.x) / timeToImpact;
    }

    public static System.DateTime GetPacificTime()
    {
        // Fixed UTC-8, plus one hour on DST dates. DST is decided by date only, not by the
        // change-over hour.
        System.DateTime now = new System.DateTime(System.DateTime.UtcNow.AddHours(-8).Ticks);
        if (IsDST(now.Day, now.Month, (int)now.DayOfWeek))
        {
            now = now.AddHours(1);
        }

        return now;
    }

    // https://stackoverflow.com/questions/26420976/how-to-find-day-light-saving-time
    public static bool IsDST(int day, int month, int dow)
    {
        //January, february, and december are out.
        if (month < 3 || month > 11)
        {
            return false;
        }

        //April to October are in
        if (month > 3 && month < 11)
        {
            return true;
        }

        // Day of the most recent Sunday, which can be zero or negative early in the month. For
        // example, Wednesday the 10th (dow 3) gives 7, so March is not yet DST.
        int previousSunday = day - dow;

        //In march, we are DST if our previous sunday was on or after the 8th.
        if (month == 3)
        {
            return previousSunday >= 8;
        }

        //In November we must be before the first sunday to be dst.
        //That means the previous sunday must be before the 1st.
        return previousSunday <= 0;
    }

    /// <summary>
    /// Returns the point to aim at so that a shot at shotSpeed meets a target moving at constant
    /// velocity.
    /// </summary>
    public static Vector3 FirstOrderIntercept
    (
        Vector3 shooterPosition,
        Vector3 shooterVelocity,
        float shotSpeed,
        Vector3 targetPosition,
        Vector3 targetVelocity
    )
    {
        Vector3 targetRelativePosition = targetPosition - shooterPosition;
        // Working in the shooter's frame makes the shooter's own velocity count toward the shot.
        Vector3 targetRelativeVelocity = targetVelocity - shooterVelocity;
        float t = FirstOrderInterceptTime
        (
            shotSpeed,
            targetRelativePosition,
            targetRelativeVelocity
        );
        // Get target position
        return targetPosition + t * (targetRelativeVelocity);
    }

    public static float FirstOrderInterceptTime
    (
        float shotSpeed,
        Vector3 targetRelativePosition,
        Vector3 targetRelativeVelocity
    )
    {
        float velocitySquared = targetRelativeVelocity.sqrMagnitude;
        // A target with almost no relative motion gives time 0, so the aim point is its current
        // position.
        if (velocitySquared < 0.001f)
            return 0f;

        // Solves |P + V t| = s t, which expands to (V·V − s²)t² + 2(V·P)t + P·P = 0.
        float a = velocitySquared - shotSpeed * shotSpeed;

        // When the shot speed equals the relative target speed, the quadratic term vanishes and
        // the equation becomes linear in t.
        if (Mathf.Abs(a) < 0.001f)
        {
            float t = -targetRelativePosition.sqrMagnitude
            /
            (
                2f * Vector3.Dot
                (
                    targetRelativeVelocity,
                    targetRelativePosition
                )
            );
            return Mathf.Max(t, 0f); //don't shoot back in time
        }

        float b = 2f * Vector3.Dot(targetRelativeVelocity, targetRelativePosition);
        float c = targetRelativePosition.sqrMagnitude;
        float determinant = b * b - 4f * a * c;

        // Every case without a positive root returns 0, so FirstOrderIntercept then aims at the
        // target's current position.
        if (determinant > 0f)
        { //determinant > 0; two intercept paths (most common)
            float t1 = (-b + Mathf.Sqrt(determinant)) / (2f * a),
                    t2 = (-b - Mathf.Sqrt(determinant)) / (2f * a);
            if (t1 > 0f)
            {
                if (t2 > 0f)
                    return Mathf.Min(t1, t2); //both are positive
                else
                    return t1; //only t1 is positive
            }
            else
                return Mathf.Max(t2, 0f); //don't shoot back in time
        }
        else if (determinant < 0f) //determinant < 0; no intercept path
            return 0f;
        else //determinant = 0; one intercept path, pretty much never happens
            return Mathf.Max(-b / (2f * a), 0f); //don't shoot back in time
    }
}
