/*
 * Flies a missile along a parabolic arc from its spawn point to a Friendly-tagged base. Start
 * fixes the endpoints and a 5000-unit apex, then scales the progress increments by the arc length.
 * Each frame, Update advances a 0-to-1 progress value, samples the parabola at that point and
 * moves there. It also turns the missile's up axis from its launch direction toward the direction
 * of travel.
 */
using UnityEngine;

public class FlyBallisticMissile : MonoBehaviour {

    GameObject mTarget;
    Rigidbody mMissile;
    float mLength;
    float mPercentFlight;
    float mFracSlerped;
    float mVerticalHeight;
    Vector3 mInitDir;

    GameObject mPointLight;
    
    bool mCameraMoved = false;

    Vector3 mStartPos = Vector3.zero;
    Vector3 mEndPos = Vector3.zero;
    float mHeight = 50.0f;
    float mPercentIncr = 0.002f;
    float mPercentMaxIncr = 5.0f;
    float mPercentFinalIncr = 0.01f;
    float mSlerpIncr = 0.005f;
    float mMaxSlerpIncr = 0.02f;
    float mInitIncr = 12.0f;

    void Start() {
        mTarget = FindTheBase();
        if (mTarget == null)
        {
            Debug.LogError("Unable to find base. Scud won't fire");
        }
		mMissile = this.gameObject.GetComponent<Rigidbody>();
        mMissile.useGravity = false;
        mMissile.isKinematic = false;

        mStartPos = mMissile.position;
        mStartPos.y += mVerticalHeight;
        mEndPos = mTarget.transform.position;

        mInitDir = this.transform.up;

        float total = Vector3.Distance(mStartPos, mEndPos);
        mHeight = 5000.0f;
        mLength = Utils.CalcParabolaLength(total, mHeight);
        // All three increments scale with path length, e.g. a length of 20000 doubles them (0.004,
        // 10, 0.02), so longer flights advance progress faster.
        mPercentIncr *= mLength / 10000.0f;
        mPercentMaxIncr *= mLength / 10000.0f;
        mPercentFinalIncr *= mLength / 10000.0f;        
        mPointLight = Utils.GetChildGameObject(this.gameObject, "PointLight");

        if (SceneHelper.inst != null)
            SceneHelper.inst.AddEnemy(this.gameObject);
    }

    void Update() {

        // velocity increases over time
        if (mPercentIncr < mPercentMaxIncr)
            mPercentIncr *= 1.005f;
        else if (mPercentIncr > mPercentMaxIncr)
            mPercentIncr = mPercentMaxIncr;

        // Past 98% of the arc, a small fixed increment slows the final approach, and the camera
        // moves to the base exactly once.
        if (mPercentFlight > 0.98f) {
            mPercentFlight += mPercentFinalIncr * Time.deltaTime;
            if (!mCameraMoved) {
                mCameraMoved = true;
                SceneHelper.inst.MoveCameraToBase();
            }
        } else
            mPercentFlight += mPercentIncr * Time.deltaTime;

        // Find direction
        Vector3 sampled = SampleParabola(mStartPos, mEndPos, mHeight, mPercentFlight);
        Vector3 dir = sampled - transform.position;

        // The blend fraction's step grows 5% per frame up to 0.02, so the turn starts slowly. Once
        // the fraction reaches 1, the nose follows the path direction directly.
        if (mFracSlerped < 1.0f) {
            mFracSlerped += mSlerpIncr;
            if (mSlerpIncr < mMaxSlerpIncr)
                mSlerpIncr = 1.05f * mSlerpIncr;
            transform.up = Vector3.Slerp(mInitDir, dir, mFracSlerped);
        } else
            transform.up = dir;

        transform.position = sampled;
    }

    public void SetTarget(GameObject go) {
        mTarget = go;
    }

    /// <summary>
    /// Prefers a Friendly object whose name starts with "TheBase", falls back to the first Friendly
    /// object, and returns null only when none exist.
    /// </summary>
    public static GameObject FindTheBase()
    {
        GameObject[] friends = GameObject.FindGameObjectsWithTag("Friendly");
        foreach (GameObject friend in friends)
        {
            if (friend.name.StartsWith("TheBase"))
            {
                return friend;
            }
        }
        if (friends.Length > 0)
        {
            return friends[0];
        }
        return null;
    }

    Vector3 SampleParabola(Vector3 start, Vector3 end, float height, float t) {
        // Maps t from [0,1] to [-1,1], so the bump (1 - p²)·height is 0 at both ends and full
        // height at t = 0.5. For example, t = 0.25 gives p = -0.5 and 0.75·height.
        float parabolicT = t * 2 - 1;
        if (Mathf.Abs(start.y - end.y) < 0.1f) {
            //start and end are roughly level, pretend they are - simpler solution with less steps
            Vector3 travelDirection = end - start;
            Vector3 result = start + t * travelDirection;
            result.y += (-parabolicT * parabolicT + 1) * height;
            return result;
        } else {
            //start and end are not level, gets more complicated
            Vector3 travelDirection = end - start;
            Vector3 levelDirection = end - new Vector3(start.x, end.y, start.z);
            // Two cross products give a vector perpendicular to the straight line within its
            // vertical plane. Its sign is flipped when the end is higher.
            Vector3 right = Vector3.Cross(travelDirection, levelDirection);
            Vector3 up = Vector3.Cross(right, travelDirection);
            if (end.y > start.y) up = -up;
            Vector3 result = start + t * travelDirection;
            result += ((-parabolicT * parabolicT + 1) * height) * up.normalized;
            return result;
        }
    }
}
