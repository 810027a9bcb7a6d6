/*
 * Launches a cannon ball at a Friendly "TheBase" object in two phases. On start it computes a
 * ballistic velocity for a 45° shot fired from 15 units above its start point. Update first lifts
 * the ball straight up, ramping thrust and tilting it 1° per frame, until it reaches that height.
 * It then sets the Rigidbody velocity once and afterwards keeps the ball's up axis along its
 * velocity. CalculateAngleToHitTarget is a separate static helper that this class does not call.
 */
using UnityEngine;

public class FlyCanon : MonoBehaviour {

    GameObject mTarget;
    Rigidbody mCanonBall;
    float mInitHeight;
    float mShootAngle = 45.0f;
    float mHeightToLaunch = 15.0f;
    float mThrust = 3.0f;
    float mRotIncr = 1.0f;
    Vector3 mLaunchVelocity;
    bool mLaunchFlag;
    float mTotRot;
    float mCurrRot;

    void Start() {
        mTarget = FindTheBase();
        if (mTarget != null)
            Debug.Log(gameObject.name + " targeting " + mTarget.name + " at " + mTarget.transform.position);
        mCanonBall = this.gameObject.GetComponent<Rigidbody>();
        mInitHeight = this.transform.position.y;

        // The tilt needed to go from vertical to the shoot angle, i.e. 45° here.
        mTotRot = 90.0f - mShootAngle;

        // Release the canon ball
        launch();
    }

    public static void CalculateAngleToHitTarget(Vector3 from, Vector3 to, float bulletSpeed, bool angleHigh, out float? theta)
    {
        theta = null;

        float v = bulletSpeed;
        // diff points from shooter to target, so y is positive when the target is higher.
        Vector3 diff = to - from;
        float y = diff.y;
        diff.y = 0;
        float x = diff.magnitude;
        float g = 9.81f;

        // This uses the projectile-angle formula tan θ = (v² ± √(v⁴ - g(gx² + 2yv²))) / (gx). A
        // negative discriminant means the target is out of reach, and theta stays null. For
        // example, v = 20, x = 40, y = 0 gives about 50.6° (high) or 39.4° (low).
        float discriminant = v * v * v * v - g * (g * x * x + 2 * y * v * v);
        if (discriminant >= 0)
        {
            float root = Mathf.Sqrt(discriminant);
            float numerator = g * x;

            if (angleHigh)
            {
                float ans1 = v * v + root;
                theta = (Mathf.Atan2(ans1, numerator) * Mathf.Rad2Deg);
            }
            else
            {
                float ans2 = v * v - root;
                theta = (Mathf.Atan2(ans2, numerator) * Mathf.Rad2Deg);
            }
        }
    }

    public static Vector3 GetCanonVelocity(Transform from, Transform to, float height, float angle)
    {
        Vector3 fromPosition = from.position;
        fromPosition.y += height;
        Vector3 target = to.position - fromPosition;

        float yOffset = target.y;
        target.y = 0f;
        float groundDistance = target.magnitude;
        float angleInRadians = angle * Mathf.Deg2Rad;
        // Setting y to distance·tan(angle) makes the normalized vector point at the requested
        // elevation.
        target.y = groundDistance * Mathf.Tan(angleInRadians);

        // Zero or infinity case
        float tangentRadians = Mathf.Tan(angleInRadians);
        if (Mathf.Approximately(tangentRadians, 0f))
        {
            groundDistance = groundDistance; // Will move forever. For debugging
        }
        else
            groundDistance += yOffset / tangentRadians;

        // Actual physics
        float v2 = groundDistance * Physics.gravity.magnitude / Mathf.Sin(2 * angleInRadians);
        float velocity = Mathf.Sqrt(v2);

        // Direction of shoot
        return velocity * target.normalized;
    }

    GameObject FindTheBase()
    {
        GameObject[] friends = GameObject.FindGameObjectsWithTag("Friendly");
        foreach (GameObject friend in friends)
        {
            if (friend.name.StartsWith("TheBase"))
            {
                return friend;
            }
        }
        return null;
    }

    public void launch() {
        if (mTarget == null)
        {
            return;
        }
        mLaunchVelocity = GetCanonVelocity(this.transform, mTarget.transform, mHeightToLaunch, mShootAngle);
    }

    void Update() {
        if (!mLaunchFlag)
        {
            if (transform.position.y < mInitHeight + mHeightToLaunch)
            {
                // Thrust grows by 2 per frame until it exceeds the launch speed.
                if (mThrust < mLaunchVelocity.magnitude)
                {
                    mThrust += 2.0f;
                }
                Vector3 move = Vector3.up * Time.deltaTime * mThrust;
                this.transform.position += move;

                // Rotate upwards
                if (mCurrRot < mTotRot)
                {
                    mCurrRot += mRotIncr;
                    transform.Rotate(new Vector3(0, 0, -mRotIncr));
                }
                return;
            }
        }
        // The launch velocity is applied only once, in the first frame above launch height, and
        // the flag then switches Update to orienting only.
        if (!mLaunchFlag)
        {
            mCanonBall.velocity = mLaunchVelocity;
            mTotRot = 90.0f - mShootAngle;
            mLaunchFlag = true;
        }
        else
        {
            transform.up = mCanonBall.velocity;
        }
    }
}
