/*
 * Flies a rocket along an externally set heading, steering the transform by hand each frame only
 * in guided mode, which is chosen from the selected weapon on every enable. With a target from
 * SetTarget the heading bends toward it; without one it curves steadily up to a 45-degree limit.
 */
using UnityEngine;

public class FlyRocket : MonoBehaviour {
 private float mWaitTime = 0.5f;

  // Variables associated with guidance
  private bool mIsGuided;
  private bool mInitFlightDone;
  private float mElapsedTime;
  private Vector3 mDir = Vector3.zero;
  private float DegsPerSec = 30f;
  private float mMaxRot = 45f;
  private float mTotalRot;
  private bool mIsLeftToRight;
  private GameObject mTarget;

  private float Damping = 4.0f;
 
  // Use this for initialization
  void Start () {
  }

  void OnEnable() {
    mTarget = null;
    Reset();

    Rigidbody rb = gameObject.GetComponent<Rigidbody>();

    // Guided rockets are kinematic so physics leaves the transform moves in Update alone.
    if (SceneLoader.inst.GetWeaponSelected() == SceneLoader.WeaponMode.GROCKET) {
      rb.isKinematic = true;
      mIsGuided = true;
    } else {
      rb.isKinematic = false;
      mIsGuided = false;
    }
    rb.useGravity = false;
  }

  // Update is called once per frame
  void Update () {
    
    if (!mIsGuided) {
      return;
    }

    // Terrain check
    float terrainHeight = UnityEngine.Terrain.activeTerrain.SampleHeight(transform.position) +
		UnityEngine.Terrain.activeTerrain.transform.position.y + 1.0f;
		// Within one unit above the sampled terrain, the explosion fires at terrain height; the
		// rest of Update still runs this frame.
		if (transform.position.y <= terrainHeight) 
		{
			// explode
       DestroyAndExplodePO destroyAndExplode = gameObject.GetComponent<DestroyAndExplodePO>();
       if (destroyAndExplode != null) {
        ResetTarget();
        Vector3 colPos = transform.position;
        colPos.y = terrainHeight;
        destroyAndExplode.TerrainCollision(colPos);
       }
		}	

    // Before the wait time this falls through to steering; on the single frame the flag flips, the
    // rocket does not turn.
    if (!mInitFlightDone && mElapsedTime >= mWaitTime) {
      mInitFlightDone = true;
    }
    else if (mTarget != null) {
      if (mTotalRot < mMaxRot) {
        Vector3 v = mTarget.transform.position - transform.position;
        // Damping 4 at 60 fps closes about 7% of the heading gap per frame; this branch never
        // raises mTotalRot.
        mDir = Vector3.Slerp(mDir, v.normalized, Time.deltaTime * Damping);
        Debug.DrawRay(transform.position, v, Color.cyan);
        RotateRocket();
      }
    }
    else {
      // We need to rotate the rocket incrementally, but not exceed a max of 45 degrees on either side (to ensure contours are appropriately followed)
      if (mTotalRot < mMaxRot) {
        float rot = 0;
        if (mIsLeftToRight) {
          // At 30 degrees per second the 45-degree limit is reached after 1.5 seconds;
          // left-to-right turns the negative way about Z.
          rot = -DegsPerSec * Time.deltaTime;
        }
        else rot = DegsPerSec * Time.deltaTime;

        Quaternion additionalRotation;
        additionalRotation = Quaternion.Euler(0, 0, rot);

        mDir = additionalRotation * mDir;
        mTotalRot += Mathf.Abs(rot);
        RotateRocket();
      }
    }

    // mDir starts at zero, so the rocket stays put until SetInitDir gives it a heading.
    transform.position += mDir * FlyJet.RocketSpeed * Time.deltaTime;
    mElapsedTime += Time.deltaTime;
  }

  void RotateRocket() {
    float dirAngle = GeomUtils.calcAngle(mDir, Vector3.right);
    Quaternion quat = Quaternion.Euler(0, 0, -dirAngle);
    if (!mIsLeftToRight) {
      quat = Quaternion.Euler(180,0,dirAngle);
    }
    transform.rotation = quat;
  }

  void OnCollisionEnter(Collision c) {
    ResetTarget();
  }

  void Reset() {
    mInitFlightDone = false;
    mElapsedTime = 0;
    mTotalRot = 0;
  }

  public void SetTarget(GameObject go) {
    Reset();
    mTarget = go;
    Invoke("AddTarget", 1);
  }

  public void SetInitDir(Vector3 v, bool leftToRight) {  
    mDir = v.normalized;
    mIsLeftToRight = leftToRight;
  }

  void AddTarget() {
    if (SceneHelper.inst != null) {
      SceneHelper.inst.AddAttackTarget(mTarget);
    }
  }

  void ResetTarget() {
    if (SceneHelper.inst != null) {
      SceneHelper.inst.RemoveAttackTarget(mTarget);
    }
  }
}
