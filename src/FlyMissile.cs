using UnityEngine;

public class FlyMissile : MonoBehaviour {

  public float Velocity = 75;
  public float Torque = 90;        // Number of degrees to rotate per second
  public bool LaunchUp;            // Launch vertical and then chase
  public GameObject detonatorObject;

  public float FlareSearchRadius = 10; // The radius within which the missile can seek a flare
  public float FuseDelay = 5;
  private GameObject mTarget;
  private float mInitHeight;
  private float mThrust;
  private Rigidbody mRigidbody;
  private int mFrameCount;
  private float mFlareRadSqr;
  private bool mTargetSet;
  private bool mTargetPlayer;

  // Use this for initialization
  void Start () {
      mInitHeight = transform.position.y;
      mRigidbody = GetComponent<Rigidbody>();
      mRigidbody.isKinematic = false; 
      // Squared once so the flare checks can compare sqrMagnitude directly. Later changes to
      // FlareSearchRadius are not picked up.
      mFlareRadSqr = FlareSearchRadius * FlareSearchRadius;
  }
	
  public void SetTarget(GameObject go) {
    if (go == null) {
      mTarget = null;
      return;
    }

    // Aims at the first collider found on go or its children. If there is none, the earlier target
    // is kept.
    Collider col = go.GetComponentInChildren<Collider>();
    if (col != null) {
      mTarget = col.gameObject;
    }
    if (go.tag.Equals("Player")) {
      mTargetPlayer = true;
    }
    if (HudController.inst != null && mTargetPlayer) {
      HudController.inst.IncrMissileLaunch();
    }
    mTargetSet = true;
  }


  void OnCollisionEnter(Collision col) {
    if (col.gameObject.name.StartsWith("Waypoint")) {
      // This can occur since FlyMissile doesn't change its tag or layer
      // so it can destroy arbitrary Waypoints. There is no way for
      // Unity or the scripting system to treat FlyMissile and
      // WindZone (for example) differently (i.e. remove FlyMissile
      // from mask for raycast or collider). Since
      // we've added a plugin which coerces both yo fixedUpdate, let's 
      // just ignore the collisions/triggers here.
      return;
    }
    GameObject go = Utils.GetChildGameObject(gameObject, "Smoke Trail");
    if (go == null) return;

    ParticleSystem particleSys = (ParticleSystem)go.GetComponent("ParticleSystem");
    if (particleSys != null)
    {
        particleSys.Stop();
        // Detached so the trail can fade out after the missile is gone.
        particleSys.gameObject.transform.parent = null;
        Destroy(particleSys.gameObject, 5);
    }
  }

  void OnDestroy() {
    if (HudController.inst != null && mTargetPlayer) {
      HudController.inst.DecrMissileLaunch();
    }
  }

  // Update is called once per frame
  void Update () {
    // Idle until SetTarget gets a non-null object.
    if (!mTargetSet) return;

    mFrameCount++;
    if (LaunchUp) {
        // Climb phase: each frame the missile moves 1.5 up and 0.15 sideways toward the target,
        // until it is 20 above its launch height.
        if (transform.position.y - mInitHeight < 20) {
            if (mTarget != null) {
                mThrust = 1.5f;
                Vector3 targetPos = mTarget.transform.position;
                Vector3 myPos = this.transform.position;
                if (targetPos.x < myPos.x) {  // so it is facing the dude
                    myPos.x = myPos.x - mThrust / 10;
                }
                else {
                    myPos.x = myPos.x + mThrust / 10;
                }
                myPos.y += mThrust;
                this.transform.position = myPos;
                return;
            }
        }
        else {
            LaunchUp = false;
        }
    }

    GameObject currentTarget = mTarget;

    if (mTarget != null) {
      float sqrCenterDist = (transform.position - mTarget.transform.position).sqrMagnitude;
      // Flares count only once the missile is within FlareSearchRadius of its target. Then the
      // flare nearest the missile wins, however far away it is.
      if (sqrCenterDist < mFlareRadSqr) {
        GameObject[] flareObjArray = GameObject.FindGameObjectsWithTag("Flare");
        if (flareObjArray != null) {
          GameObject flareObjToChase = null;
          sqrCenterDist = Mathf.Infinity;
          foreach (GameObject flareObj in flareObjArray) {
            float flareSqrDist = (transform.position - flareObj.transform.position).sqrMagnitude;
            if (flareSqrDist < sqrCenterDist) {
              sqrCenterDist = flareSqrDist;
              flareObjToChase = flareObj;
            }
          }
          if (flareObjToChase != null) {
            currentTarget = flareObjToChase;
          }
        }
      }
    }

    if (currentTarget != null && mRigidbody != null) {

      Vector3 dirToTarget = currentTarget.transform.position - transform.position;
      Quaternion targetRotation = Quaternion.LookRotation(dirToTarget);
      // The turn is capped at Torque degrees per second, so 90 at 60 fps gives 1.5 degrees per
      // frame.
      mRigidbody.MoveRotation(Quaternion.RotateTowards(transform.rotation,targetRotation,Torque * Time.deltaTime));
    }

    if (mRigidbody != null) {
      // Speed is reapplied along the nose every frame, so it stays at Velocity.
      mRigidbody.velocity = transform.forward * Velocity;
    }
  }

}
