/*
 * Moves a dropped bomb in one of two modes, chosen in OnEnable from the selected weapon. Plain
 * bombs are left to Rigidbody gravity. Guided bombs are kinematic and moved by Update, which
 * explodes them at the terrain surface. While a target is set, Update steers toward it at a fixed
 * speed; otherwise it steps the velocity through PhysicsUtils. SetTarget supplies the target and
 * initial velocity, and a delayed call registers the target with SceneHelper.
 */
using UnityEngine;

public class FlyBomb : MonoBehaviour {

    Vector3 mDir = Vector3.zero;
    GameObject mTarget;
    Vector3 mCurrVel;
    
    float Damping = 4.0f;
    float mBombSpeed = 20.0f;
    bool mIsGuided;
    float mDrag;

	// Use this for initialization
	void Start () {

	}

    void OnEnable()
    {
        Rigidbody rb = this.gameObject.GetComponent<Rigidbody>();

        if (SceneLoader.inst.GetWeaponSelected() == SceneLoader.WeaponMode.GBOMB)
        {
            rb.isKinematic = true;
            mIsGuided = true;
            rb.useGravity = false;
        }
        else
        {
            rb.isKinematic = false;
            mIsGuided = false;
            rb.useGravity = true;
        }
        // Drag is cached here for the unguided velocity step used when a guided bomb has no
        // target.
        mDrag = rb.drag;
        mTarget = null;
    }

	// Update is called once per frame
	void Update () {
        if (!mIsGuided)
            return;

        // Bomb hit the ground
        float terrainH = Terrain.activeTerrain.SampleHeight(transform.position) + Terrain.activeTerrain.transform.position.y + 1.0f;
        if (transform.position.y <= terrainH)
        {
            DestroyAndExplodePO deathEvent = this.gameObject.GetComponent<DestroyAndExplodePO>();
            
            if (deathEvent != null)
            {
                Vector3 pos = transform.position;
                pos.y = terrainH;
                ResetTarget();
                deathEvent.TerrainCollision(pos);
            }
        }

        if (mTarget != null)
        {
            Vector3 nextDir = mTarget.transform.position - transform.position;
            // The slerp fraction deltaTime·4 turns the heading gradually toward the target, e.g.
            // about 6.7% of the way per frame at 60 fps.
            mDir = Vector3.Slerp(mDir, nextDir.normalized, Time.deltaTime * Damping);
            Debug.DrawRay(transform.position, nextDir, Color.cyan);
            transform.position += mDir * mBombSpeed * Time.deltaTime;
        }
        else
        {
            mCurrVel = PhysicsUtils.GetBombNextStepVelocity(mCurrVel, mDrag, Time.deltaTime);
            Vector3 newPos = transform.position;
            newPos += mCurrVel * Time.deltaTime;
            transform.position = newPos;
        }
    }

    private void OnCollisionEnter(Collision c)
    {
        ResetTarget();
    }

    void AddTarget()
    {
        if (SceneHelper.inst != null)
            SceneHelper.inst.AddAttackTarget(mTarget);
    }

    void ResetTarget()
    {
        if (SceneHelper.inst != null)
            SceneHelper.inst.RemoveAttackTarget(mTarget);
    }

    public void SetTarget(GameObject go, Vector3 vel)
    {
        BombRotation rot = this.GetComponentInChildren<BombRotation>();
        rot.target = go;
        mTarget = go;
        mCurrVel = vel;
        mDir = mCurrVel.normalized;
        // Flight speed stays fixed at the magnitude of the release velocity for the whole guided
        // flight.
        mBombSpeed = mCurrVel.magnitude;

        // Delay addition as target
        Invoke("AddTarget", 1.0f);
    }
}
