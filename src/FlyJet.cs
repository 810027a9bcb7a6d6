/*
 * Flies a player aircraft in the x/y plane, with z held at 0, and handles its weapons, damage and
 * death in a Unity scene. Each physics step samples the terrain under the jet, ends the flight on
 * ground contact, burns fuel, refreshes the HUD, and then runs the first entry of a linked list of
 * flight states: turning toward a heading, rolling half a turn, user turning, or stalling.
 * Steering calls push states at the front, FlipObject appends a roll at the back, and FixedUpdate
 * removes a state once its progress fraction reaches 1. Weapon methods take pooled rigidbodies at
 * named child locators, gated by per-weapon counters and minimum intervals, while a coroutine
 * keeps a target marker aimed. Damage arrives through CollisionHelper, which lowers health and at
 * zero hands the body to gravity, and destroyJet leaves an explosion and a wreck behind.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The component looks up its children by name (BombLOC, RocketLOC1, RocketLOC2, CanonLOC,
/// FlareLOC, trail, flame, smoke and audio objects), so renaming a child in the model silently
/// disables whatever uses it.
/// </summary>
public class FlyJet : MonoBehaviour
{
    /// <summary>
    /// Fraction of a half roll added per step in the middle half of a roll; the first and last
    /// quarters use a third of it. It is static, so every jet shares it.
    /// </summary>
    private static float m_rollIncr = 0.025f;

    public enum AudioType {GARBLED, MISSILE, STALL, WEAPONLOCK};

    /// <summary>
    /// True while the jet flies belly up after an odd number of completed rolls. RotateAircraft,
    /// changeDirection and StartSlerpingByAngle mirror their angle signs on it, and FlipObject uses
    /// it to decide whether a roll is needed.
    /// </summary>
    private bool m_flipped = false;
    /// <summary>
    /// Each of these holds the Time.time of the last shot of that weapon; they start at 0 and are
    /// compared against Time.time to space shots.
    /// </summary>
    private float prevCanonTime;
    private float prevBombTime;
    private float prevRocketTime;
    private float prevFlareTime;

    /// <summary>
    /// Only the first entry of m_states decides what FixedUpdate does, except STALL, which
    /// isStalling finds anywhere in the list.
    /// </summary>
    private enum FlightState{NORMAL, SLERP, ROLL, STALL, USER};

    /// <summary>
    /// m_dir is the heading being turned toward, m_currDir the heading the model currently shows,
    /// and m_oldDir the heading a turn started from.
    /// </summary>
    private Vector3 m_dir = Vector3.right;
    private Vector3 m_currDir = Vector3.right;
    private Vector3 m_oldDir = Vector3.zero;

    /// <summary>
    /// Progress from m_oldDir to m_dir in 0..1; starting at 1 means no turn is under way.
    /// StallUpdate reuses it for its own swings.
    /// </summary>
    private float m_fracSlerped = 1f;
    /// <summary>
    /// Progress of the current half roll in 0..1; FlipObject resets it to 0 when it queues a roll.
    /// </summary>
    private float m_fracRolled = 1f;

    /// <summary>
    /// The two template trails stay disabled; the pooled clones held in the Clone fields are what
    /// actually draw during turns.
    /// </summary>
    private TrailRenderer m_trailRendRight;
    private TrailRenderer m_trailRendLeft;
    private GameObject    m_trailRendCloneRight;
    private GameObject    m_trailRendCloneLeft;
    private GameObject    m_flameRend1;
    private GameObject    m_flameRend2;
    private GameObject    mAfterBurner;
    private GameObject    mEngineFire;
    private ParticleSystem    mFluffySmokeSystem;
    private Vector3       m_initRotation;
    /// <summary>
    /// World rectangle corners, fetched once in Start; they bound the start position, the edge
    /// turns in FixedUpdate and stall targets.
    /// </summary>
    private static Vector3 m_worldLL = Vector3.zero;
    private static Vector3 m_worldUR = Vector3.zero;

    /// <summary>
    /// Divides the damage of every hit in CollisionHelper; with armour 2 a 500 missile hit costs
    /// 250 health.
    /// </summary>
    public int planeArmour = 1; // The higher the armour the lesser the health reduction on react to bullets/missiles
    /// <summary>
    /// Fuel runs from 100 down; UpdateHUD burns it by speed band and, once it reaches 0, lets
    /// gravity take the jet.
    /// </summary>
    public float planeFuel = 100f; // out of 100f
    public float MinVelocity = 4f;
    public float MaxVelocity = 15f;
    /// <summary>
    /// InitVelocity, TargetVelocity and CurrVelocity are all overwritten by SetInitialVelocity in
    /// Awake, and mStallVelocity is recomputed there as 0.95 of MinVelocity, 3.8 with the default
    /// 4.
    /// </summary>
    private float InitVelocity = 12f;
    public float Acceleration = 0.18f;
    public float DragFactor = 1.3f;
    private float TargetVelocity = 13f;
    public float CurrVelocity = 4f;
    private float mStallVelocity = 11f;

    /// <summary>
    /// Flight state queue; an empty list means plain straight flight along m_dir.
    /// </summary>
    private LinkedList<FlightState> m_states = new LinkedList<FlightState>();
    public float DegsTurnPerSec = 60f;

    /// <summary>
    /// Per-step progress for stall swings only; StallUpdate halves it, so a swing takes 1 / 0.0125
    /// = 80 physics steps.
    /// </summary>
    public float m_slerpIncr = 0.025f;

    /// <summary>
    /// Minimum seconds between rockets; both kinds share prevRocketTime, so the interval of the
    /// rocket being fired applies.
    /// </summary>
    private float RocketInterval = 0.3f;
    private float GuidedRocketInterval = 1f;
    public Rigidbody bombObject;
    public Rigidbody rocketObject;
    public Rigidbody bulletObject;
    public Rigidbody flareObject;
    /// <summary>
    /// Flips on every flare so consecutive flares leave with opposite z velocities.
    /// </summary>
    private bool    flareTowardsCamera = true;
    public GameObject detonatorObject;
    public static float RocketSpeed = 120f;
    public static float BulletSpeed = 200f;
    /// <summary>
    /// Running totals of shots; rocketsFired parity also picks which rocket locator launches next.
    /// </summary>
    public int bombsDropped;
    public int rocketsFired;
    public int canonsFired;
    public int flaresDropped;
    /// <summary>
    /// Remaining ammunition per kind; the guided and regular counts are split by
    /// GetNumGuidedWeapons.
    /// </summary>
    private int numBombs;
    private int numRockets;
    private int numCanons;
    private int numFlares;
    private int numGBombs;
    private int numGRockets;
    /// <summary>
    /// Health starts at 100 and is never clamped, so it can go negative; CollisionHelper treats 0
    /// or below as shot down.
    /// </summary>
    private float mPlaneHealth = 100;

    private HudController mHudController;
    /// <summary>
    /// Counts physics steps; UpdateHUD pushes fuel and speed to the HUD when it is 1 more than a
    /// multiple of 20.
    /// </summary>
    private int        mFrameCount = 0;
    private FlightModeManager mFlightModeManager;
    /// <summary>
    /// Set by ShowOutro once the mission-end sequence runs; from then on FixedUpdate only flies
    /// straight along m_dir.
    /// </summary>
    private bool       mFlightModeOn = false;

    private GameObject mRocketLoc1;
    private GameObject mRocketLoc2;
    private GameObject mCanonLoc;
    private GameObject mBombLoc;
    private GameObject mFlareLoc;

    private bool       mControlsOff = false;
    private Collider   mCollider;
    private Rigidbody  mRigidbody;
    private AudioSource[] mAudioArray;
    public  float      StealthFactor;

    private bool       mWreckCreated = false;
    /// <summary>
    /// Speed band thresholds between MinVelocity and MaxVelocity, used by UpdateHUD for fuel burn
    /// and the stall warning.
    /// </summary>
    private float      m75PercentSpeed;
    private	float      m50PercentSpeed;
    private	float      m25PercentSpeed;
    private	float      m10PercentSpeed;

    /// <summary>
    /// Collider position stored at the start of the latest FixedUpdate, before the jet moves, so
    /// IsFlightLeftToRight sees that step's movement.
    /// </summary>
    private Vector3    mPrevPos;

    /* Stall Parameters */
    private int        mStallStep = 0;

    private GameObject mAnim;
    private ParticleSystem.EmissionModule mSmokeParticles;
    private ParticleSystem mGroundDust;

    /// <summary>
    /// Absolute terrain height under the jet, refreshed at the start of every FixedUpdate and also
    /// read by AdjustTouchPosition.
    /// </summary>
    private float      mCurrentTerrainHeight;

    /// <summary>
    /// m_degsToSlerp is the full angle of the current turn and m_currDegsTurnPerSec its rate;
    /// SlerpObject divides one by the other to get per-step progress. m_numSlerps counts steps of
    /// the current turn and is reset when a turn starts.
    /// </summary>
    private float      m_degsToSlerp;
    private float      m_currDegsTurnPerSec;
    private int        m_numSlerps;

    /// <summary>
    /// Last adjusted steering target, stored by AdjustTouchPosition; the parameterless FlipObject
    /// rolls against its y.
    /// </summary>
    public Vector3 prevMousePos = Vector3.zero;
    private Scaler TiltScaler;

    void Awake()
    {
        // With the defaults 4 and 15 the range is 11, so SetInitialVelocity(0.3f) sets all three
        // speeds to 4 + 0.3 * 11 = 7.3, and the bands come out at 12.25, 9.5, 6.75 and 5.1.
        float range = MaxVelocity - MinVelocity;
        SetInitialVelocity(0.3f);
        m75PercentSpeed = MinVelocity + 0.75f * range;
        m50PercentSpeed = MinVelocity + 0.50f * range;
        m25PercentSpeed = MinVelocity + 0.25f * range;
        m10PercentSpeed = MinVelocity + 0.10f * range;
        mStallVelocity = 0.95f * MinVelocity;

        // In high quality the LOD switch is disabled so the model keeps the detail it starts with.
        if (GameSettings.IsHighQuality())
        {
            LODSwitcher lodSwitch = gameObject.GetComponentInChildren<LODSwitcher>();
            if (lodSwitch != null)
            {
                lodSwitch.enabled = false;
            }
        }
        // The HUD error is logged only in the level named Scene; elsewhere a missing HUD is
        // allowed, and most HUD calls below check for null.
        mHudController = GameObject.FindObjectOfType<HudController>();
        if (mHudController == null)
        {
            if (MadLevelManager.MadLevel.currentLevelName == "Scene")
            {
                Debug.LogError("HUD not available on the aircraft");
            }
        }
        mFlightModeManager = GetComponentInChildren<FlightModeManager>();
        if (mFlightModeManager == null)
        {
            Debug.LogError("Flight Mode Manager not available on the aircraft");
        }

        // A missing locator is only logged; the launch-position helpers fall back to fixed offsets
        // from the jet's position.
        mBombLoc = Utils.GetChildGameObject(gameObject, "BombLOC");
        if (mBombLoc == null)
        {
            Debug.LogError("BombLOC not available on the aircraft");
        }
        mRocketLoc1 = Utils.GetChildGameObject(gameObject, "RocketLOC1");
        if (mRocketLoc1 == null)
        {
            Debug.LogError("RocketLOC1 not available on the aircraft");
        }
        mRocketLoc2 = Utils.GetChildGameObject(gameObject, "RocketLOC2");
        if (mRocketLoc2 == null)
        {
            Debug.LogError("RocketLOC2 not available on the aircraft");
        }
        mCanonLoc = Utils.GetChildGameObject(gameObject, "CanonLOC");
        if (mCanonLoc == null)
        {
            Debug.LogError("CanonLOC not available on the aircraft");
        }
        mFlareLoc = Utils.GetChildGameObject(gameObject, "FlareLOC");
        if (mFlareLoc == null)
        {
            Debug.LogError("FlareLOC not available on the aircraft");
        }
        mCollider = gameObject.GetComponentInChildren<Collider>();
        if (mCollider == null)
        {
            Debug.LogError("Collider not found on aircraft");
        }
        // Indexed by AudioType, so the enum order must match these four slots; an entry is null
        // when its child object is missing.
        mAudioArray = new AudioSource[4];
        mAudioArray[(int)AudioType.GARBLED] = GetAudioSource("AudioGarbled");
        mAudioArray[(int)AudioType.MISSILE] = GetAudioSource("AudioMissile");
        mAudioArray[(int)AudioType.STALL] = GetAudioSource("AudioStall");
        mAudioArray[(int)AudioType.WEAPONLOCK] = GetAudioSource("AudioWeaponLock");

        GameObject smokePuffObj = Utils.GetChildGameObject(gameObject, "SmokePuff");
        if (smokePuffObj != null)
        {
            // The muzzle smoke is moved under the cannon locator so it follows the gun; FireCanon
            // turns its emission rate up and SmokeParticlesOff turns it back down.
            smokePuffObj.transform.parent = mCanonLoc.transform;
            smokePuffObj.transform.localPosition = Vector3.zero;
            smokePuffObj.transform.localRotation = Quaternion.identity;
            ParticleSystem ps = smokePuffObj.GetComponent<ParticleSystem>();
            mSmokeParticles = ps.emission;
            mSmokeParticles.enabled = true;
        }
        smokePuffObj = Utils.GetChildGameObject(gameObject, "GroundDust");
        if (smokePuffObj != null)
        {
            mGroundDust = smokePuffObj.GetComponent<ParticleSystem>();
            // The dust object is activated but held stopped; FixedUpdate plays it only while the
            // jet is within 10 units of the ground.
            smokePuffObj.SetActive(true);
            mGroundDust.Stop();
        }
        // Controls start off; StopStalling turns them on again.
        SetControlsOff(true);
    }

	// Use this for initialization
	void Start ()
    {
        mControlsOff = true;

        mWreckCreated = false;
        mRigidbody = GetComponent<Rigidbody>();
        // Kinematic and without gravity, the jet moves only by having its transform written each
        // step; CollisionHelper and UpdateHUD hand it to physics when it is shot down or out of
        // fuel.
        mRigidbody.isKinematic = true;
        mRigidbody.useGravity = false;

        mAnim = Utils.GetChildGameObject(gameObject, "AnimatedComponent");
        m_worldLL = Utils._GetWorldLL();
        m_worldUR = Utils._GetWorldUR();

        // Two pooled clones per trail template are enough, since trailRenderOn holds at most one
        // clone per side.
        int numPoolObjs = 2;
        GameObject obj = Utils.GetChildGameObject(gameObject, "TrailObject1");
        m_trailRendLeft = obj.GetComponent<TrailRenderer>();
        m_trailRendLeft.enabled = false;
        obj = Utils.GetChildGameObject(gameObject, "TrailObject2");
        m_trailRendRight = obj.GetComponent<TrailRenderer>();
        m_trailRendRight.enabled = false;
        m_flameRend1 = Utils.GetChildGameObject(gameObject, "flame1");
        m_flameRend2 = Utils.GetChildGameObject(gameObject, "flame2");
        obj = Utils.GetChildGameObject(gameObject, "FluffySmokeTrail");
        if (obj != null)
        {
            obj.SetActive(true);
            mFluffySmokeSystem = obj.GetComponent<ParticleSystem>();
            if (mFluffySmokeSystem == null)
            {
                Debug.Log("Smoke system not found!");
            }
            else
            {
                // Start size 0 hides the damage smoke; CollisionHelper grows it as health drops.
                mFluffySmokeSystem.startSize = 0f;
            }
        }
        mAfterBurner = Utils.GetChildGameObject(gameObject, "AfterBurner");
        mEngineFire = Utils.GetChildGameObject(gameObject, "EngineFire");
        if (mEngineFire != null)
        {
            mEngineFire.SetActive(false);
        }
        if (mAfterBurner != null)
        {
            mAfterBurner.SetActive(true);
        }

        Vector3 pos = transform.position;
        // A jet placed outside the world rectangle is moved a third of a screen width in from the
        // left edge and half a screen height up from the bottom.
        if ((pos.x <= m_worldLL.x) || (pos.y <= m_worldLL.y)
            ||(pos.x >= m_worldUR.x) || (pos.y >= m_worldUR.y))
        {
            Debug.Log("Aircraft outside world co-ordinates. Resetting position");
            pos.x = m_worldLL.x + 0.33f * Utils._GetScreenWidth();
            pos.y = m_worldLL.y + 0.5f * Utils._GetScreenHeight();
            pos.z = 0;
            transform.position = pos;
        }

        // Trails are drawn only while turning, while the engine flames stay on.
        trailRenderOn(false);
        flameRenderOn(true);
        if (mHudController != null)
        {
            mHudController.UpdateFuel((int)planeFuel);
            mHudController.UpdateHealth(mPlaneHealth);
            mHudController.UpdateAirSpeed(CurrVelocity);
        }
        // Seeds mPrevPos so IsFlightLeftToRight has a reference before the first physics step.
        mPrevPos = mCollider.transform.position;

        if (ObjectPoolManager.inst != null)
        {
            ObjectPoolManager.inst.CreatePool(m_trailRendLeft.gameObject, numPoolObjs);
            ObjectPoolManager.inst.CreatePool(m_trailRendRight.gameObject, numPoolObjs);
        }
        // The targeting coroutine loops for the life of this object.
        StartCoroutine(UpdateTargets());
    }

    public void trailRenderOn(bool flag)
    {
        if (flag == true)
        {
            // A clone is taken from the pool only once per side and then reused, so calling this
            // with true every step during a turn does not drain the pool.
            if (m_trailRendCloneLeft == null && ObjectPoolManager.inst != null)
            {
                m_trailRendCloneLeft = ObjectPoolManager.inst.GetObject(m_trailRendLeft.gameObject.name);
            }
            if (m_trailRendCloneLeft != null)
            {
                m_trailRendCloneLeft.GetComponent<TrailRenderer>().enabled = true;
                m_trailRendCloneLeft.transform.SetParent(mAnim.transform);
                // Each clone is parented to the animated model at its template's local position,
                // so it follows rolls and turns.
                m_trailRendCloneLeft.transform.localPosition = m_trailRendLeft.transform.localPosition;
            }
            if (m_trailRendCloneRight == null && ObjectPoolManager.inst != null)
            {
                m_trailRendCloneRight = ObjectPoolManager.inst.GetObject(m_trailRendRight.gameObject.name);
            }
            if (m_trailRendCloneRight != null)
            {
                m_trailRendCloneRight.GetComponent<TrailRenderer>().enabled = true;
                m_trailRendCloneRight.transform.SetParent(mAnim.transform);
                m_trailRendCloneRight.transform.localPosition = m_trailRendRight.transform.localPosition;
            }
        }
        if (flag == false)
        {
            // ReturnToPool gets a delay of 3 seconds and the field is cleared at once, so a new
            // turn takes a fresh clone. A clone is held only if the pool existed when it was
            // taken.
            if (m_trailRendCloneLeft != null)
            {
                ObjectPoolManager.inst.ReturnToPool(m_trailRendCloneLeft, 3f);
                m_trailRendCloneLeft = null;
            }
            if (m_trailRendCloneRight != null)
            {
                ObjectPoolManager.inst.ReturnToPool(m_trailRendCloneRight, 3f);
                m_trailRendCloneRight = null;
            }
        }
    }

    /// <summary>
    /// Enables or disables the trail renderers on the two flame children; a missing child is
    /// skipped.
    /// </summary>
    private void flameRenderOn(bool flag)
    {
        if(m_flameRend1!=null)
        {
            m_flameRend1.GetComponent<TrailRenderer>().enabled = flag;
        }
        if(m_flameRend2!=null)
        {
            m_flameRend2.GetComponent<TrailRenderer>().enabled = flag;
        }
    }

    public bool isFlipped()
    {
        return (m_flipped);
    }

    /// <summary>
    /// Expects STALL to be the first state and removes it. The restart speed is 1.1 times the
    /// initial speed, 8.03 with the default 7.3, safely above the 3.8 stall speed.
    /// </summary>
    public void StopStalling()
    {
        m_states.RemoveFirst();
        CurrVelocity = InitVelocity*1.1f;
        SetControlsOff(false);
        if (mHudController != null)
        {
            mHudController.BlinkStall(false);
        }
    }

	void FixedUpdate ()
    {
        // SampleHeight is relative to the terrain object, so its y offset is added to get a world
        // height comparable with the collider.
        mCurrentTerrainHeight = Terrain.activeTerrain.SampleHeight(transform.position) +
                Terrain.activeTerrain.transform.position.y;
        

        mPrevPos = mCollider.transform.position;
        // Touching the ground ends the flight, reported as mechanical failure when the tank is
        // empty and as a crash otherwise. Destroy is deferred by Unity, so the rest of this step
        // still runs.
        if (mCollider.gameObject.transform.position.y <= mCurrentTerrainHeight)
        {
            if (DialogManager.inst != null)
            {
                if (planeFuel <= 0)
                {
                    DialogManager.inst.SetEndType(DialogManager.EndType.MECHANICALFAILURE);
                }
                else
                {
                    DialogManager.inst.SetEndType(DialogManager.EndType.CRASHED);
                }
            }
            destroyJet();
        }

        if (mGroundDust != null)
        {
            // Within 10 units of the ground the dust emitter is dropped to ground level under the
            // jet and started; higher up it stops.
            if (mCollider.gameObject.transform.position.y <= mCurrentTerrainHeight + 10)
            {
                Vector3 myPos = mGroundDust.transform.position;
                myPos.y = mCurrentTerrainHeight;
                mGroundDust.transform.position = myPos;
                if (!mGroundDust.isEmitting)
                {
                    mGroundDust.Play();
                }
            }
            else
            {
                if (mGroundDust.isEmitting)
                {
                    mGroundDust.Stop();
                }
            }
        }

        // Fuel, speed and the stall warning are updated before the jet moves, so they use the
        // previous step's speed.
        UpdateHUD();

        mFrameCount += 1;
        // Priority order: mission-end flight, then any stall anywhere in the list, then the first
        // queued state.
        if (mFlightModeOn)
        {
            moveObject(m_dir);
            return;
        }
        else if (isStalling())
        {
            StallUpdate();
            return;
        }
        else if (m_states.Count == 0)
        {
            // Once gravity has been switched on (shot down or out of fuel), the rotation is left
            // to physics instead of being snapped to the heading.
            if (!mRigidbody.useGravity)
            {
                RotateAircraft();
            }
            trailRenderOn(false);
            moveObject(m_dir);
        }
        else if(m_states.First.Value == FlightState.SLERP)
        {
            SlerpObject();
        }
        else if (m_states.First.Value == FlightState.ROLL)
        {
            // Completion is detected on the step after the fraction reaches 1; the state is
            // removed and the belly-up flag toggled, and that step adds a further increment that
            // skips rollDirection because the fraction is then above 1.
            if (m_fracRolled >= 1)
            {
                m_states.RemoveFirst();
                if (m_flipped)
                {
                    m_flipped = false;
                }
                else
                {
                    m_flipped = true;
                }
            }
            float incr = m_rollIncr;
            // At exactly 0.25 or 0.75 the slow increment still applies, so the roll eases in and
            // out.
            if ((m_fracRolled <= 0.25f) || (m_fracRolled >= 0.75f))
            {
                incr = (m_rollIncr / 3);
            }
            else
            {
                incr = m_rollIncr;
            }
            m_fracRolled += incr;
            if (m_fracRolled <= 1)
            {
                // Each step rolls by the increment times 180 degrees. The fractions add up to 1,
                // giving a half roll: with 0.025, steps of 4.5 degrees in the middle half and of
                // 1.5 degrees in the first and last quarters.
                rollDirection(incr * 180);
            }
            // While rolling, the jet keeps flying along the heading it shows.
            moveObject(m_currDir);
            trailRenderOn(false);
        }
        else if (m_states.First.Value == FlightState.USER)
        {
            if (!mRigidbody.useGravity)
            {
                RotateAircraft();
            }
            moveObject(m_dir);
        }
        // Near the top of the world the jet turns toward the bottom edge at its own x; near the
        // left edge it heads for the top-right corner and near the right edge for the top-left
        // corner. FlipObject then queues a roll if the new heading needs one. StartSlerping is
        // ignored while another state is first, so these only start a turn when the jet is free.
        if (transform.position.y >= m_worldUR.y - (0.1f * Utils._GetScreenHeight()))
        {
            Vector3 pos = m_worldLL;
            pos.x = transform.position.x;
            StartSlerping(pos);
            FlipObject(pos.y);
        }
        else if (transform.position.x <= m_worldLL.x + (0.15f * Utils._GetScreenWidth()))
        {
            Vector3 pos = m_worldUR;
            StartSlerping(pos);
            FlipObject(pos.y);
        }
        else if (transform.position.x >= m_worldUR.x - (0.15f * Utils._GetScreenWidth()))
        {
            Vector3 pos = m_worldLL;
            pos.y = m_worldUR.y;
            StartSlerping(pos);
            FlipObject(pos.y);
        }
    }

    /// <summary>
    /// Scans the whole list rather than only its head, because a turn pushed in front of a STALL
    /// still belongs to the stall.
    /// </summary>
    public bool isStalling()
    {
        if ((m_states == null) || (m_states.First == null))
        {
            return false;
        }
        foreach (FlightState state in m_states)
        {
            if (state == FlightState.STALL)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Ignores a zero direction and one equal to the current heading. A turn starts only when no
    /// state is queued or a stall is first; during a stall the new SLERP sits in front of STALL,
    /// and SlerpObject's completion ends the stall.
    /// </summary>
    public void MoveDir(Vector3 dir)
    {
        if (dir.Equals(Vector3.zero))
        {
            return;
        }
        if (dir.Equals(m_dir))
        {
            return;
        }

        if ((m_states.Count == 0) || m_states.First.Value == FlightState.STALL)
        {
            m_oldDir = m_dir;
            m_currDir = m_dir;
            m_fracSlerped = 0;
            m_states.AddFirst(FlightState.SLERP);
            m_dir = dir.normalized;

            // The turn rate depends on the angle: with 60 degrees per second, a 10 degree change
            // turns at 7.5 per second and takes about 1.3 seconds, 20 degrees at 15 per second,
            // and 90 degrees at the full 60 per second in 1.5 seconds.
            m_degsToSlerp = Vector3.Angle(m_dir, m_oldDir);
            if (m_degsToSlerp < 15f)
            {
                m_currDegsTurnPerSec = DegsTurnPerSec/8;
            }
            else if (m_degsToSlerp < 30f)
            {
                m_currDegsTurnPerSec = DegsTurnPerSec/4;
            }
            else
            {
                m_currDegsTurnPerSec = DegsTurnPerSec;
            }
            m_numSlerps = 0;
        }
    }

    /// <summary>
    /// Builds the side of the heading that points up for a level heading: for a right heading (1,0)
    /// perpDir is (0,1), and for a left heading the other rotation is taken so it is again (0,1).
    /// </summary>
    private Vector3 AdjustTouchPosition(Vector3 newPos)
    {
        Vector3 dir = newPos - transform.position;
        Vector3 perpDir = new Vector3(-m_dir.y, m_dir.x, 0);
        if (Vector3.Dot(m_dir, Vector3.left) > 0)
        {
            perpDir = new Vector3(m_dir.y, -m_dir.x, 0);
        }
        Vector3 adjPos = newPos;
        // Within 30 units of the ground, a target both behind and below the jet is raised by its
        // distance plus 2; for a jet at (0,20) heading right over ground at 0, target (-10,10) is
        // about 14.14 away and moves to y = 26.14. Otherwise a target below the ground is raised
        // to ground height.
        if (transform.position.y < mCurrentTerrainHeight+30f &&
            (Vector3.Dot(m_dir, dir) < 0) && (Vector3.Dot(perpDir, dir) < 0))
        {
            float offset = Vector3.Distance(transform.position, newPos)+2;
            adjPos.y = adjPos.y + offset;
        }
        else if (newPos.y < mCurrentTerrainHeight)
        {
            adjPos.y = mCurrentTerrainHeight;
        }
        SetMousePos(adjPos);
        return adjPos;
    }

    private void SlerpObject()
    {
        // Progress per step is turn rate times step time over the whole angle; 90 degrees at 60
        // per second with a 0.02 step adds 1.2 / 90, about 0.0133, so about 75 steps. A zero angle
        // gives an infinite step, and Vector3.Slerp clamps the fraction, so such a turn finishes
        // at once.
        float incr = (m_currDegsTurnPerSec*Time.deltaTime)/m_degsToSlerp;
        m_fracSlerped += incr;
        m_numSlerps += 1;
        if (m_fracSlerped >= 1)
        {
            m_states.RemoveFirst();
            // A turn that was pushed in front of a stall ends the stall when it completes.
            if ((m_states.First != null) && (m_states.First.Value == FlightState.STALL))
            {
                StopStalling();
            }
        }
        Vector3 vec = Vector3.Slerp(m_oldDir, m_dir, m_fracSlerped);
        // changeDirection measures the change against m_currDir, so it must run before m_currDir
        // is updated.
        changeDirection(vec);
        m_currDir = vec;
        moveObject(vec);
        trailRenderOn(true);
    }

    /// <summary>
    /// Turns the heading immediately by f times the turn rate times the step time; f = 1 with a
    /// 0.02 step turns 1.2 degrees per call. The USER state is pushed once and kept until the
    /// parameterless FlipObject removes it.
    /// </summary>
    public void StartSlerpingByAngle(float f)
    {
        if ((m_states.Count == 0) || m_states.First.Value == FlightState.STALL
            || m_states.First.Value == FlightState.USER)
        {
            m_oldDir = m_dir;
            m_currDir = m_dir;
            m_fracSlerped = 0;
            if ((m_states.Count == 0) || m_states.First.Value != FlightState.USER)
            {
                m_states.AddFirst(FlightState.USER);
            }

            float angle = f * DegsTurnPerSec * Time.deltaTime;
            // The angle is negated when upright, so a positive f rotates the heading clockwise on
            // screen; belly up the same f rotates it counter-clockwise.
            if (!isFlipped())
            {
                angle = angle * -1;
            }
            m_dir = Quaternion.Euler(0, 0, angle) * m_dir;
            m_dir = m_dir.normalized;
            changeDirection(m_dir);
            m_currDegsTurnPerSec = DegsTurnPerSec;
            m_numSlerps = 0;
        }
    }

    /// <summary>
    /// Like MoveDir but aimed at a world point, which AdjustTouchPosition may first move away from
    /// the ground. It does not start while a USER state is first.
    /// </summary>
    public void StartSlerping(Vector3 newPos)
    {
        if ((m_states.Count == 0) || m_states.First.Value == FlightState.STALL)
        {
            newPos = AdjustTouchPosition(newPos);
            m_oldDir = m_dir;
            m_currDir = m_dir;
            m_fracSlerped = 0;
            m_states.AddFirst(FlightState.SLERP);

            Vector3 origin = transform.position;
            Vector3 dir = newPos - origin;
            m_dir = dir.normalized;
            m_degsToSlerp = Vector3.Angle(m_dir, m_oldDir);
            if (m_degsToSlerp < 15f)
            {
                m_currDegsTurnPerSec = DegsTurnPerSec/8;
            }
            else if (m_degsToSlerp < 30f)
            {
                m_currDegsTurnPerSec = DegsTurnPerSec/4;
            }
            else
            {
                m_currDegsTurnPerSec = DegsTurnPerSec;
            }
            m_numSlerps = 0;
        }
    }

    /// <summary>
    /// Sets the rotation outright from m_currDir instead of adding to it, so any drift from the
    /// relative rotations in changeDirection is cleared.
    /// </summary>
    private void RotateAircraft()
    {
        // Determine the target rotation from the angle between the current direction and the right direction.
        float angle = GeomUtils.calcAngle(m_currDir, Vector3.right);
        Quaternion targetRotation = Quaternion.Euler(0f, 0f, -angle);
        // Rotating 180 degrees about x reverses the sense of the z rotation, so the angle keeps
        // its sign here and the nose ends up on the same heading, only belly up.
        if (m_flipped)
        {
            targetRotation = Quaternion.Euler(180, 0, angle);
        }
        transform.rotation = targetRotation;
    }

    void moveObject(Vector3 dir)
    {
        // A stalled jet does not move here; StallUpdate makes it sink instead.
        if (isStalling())
        {
            return;
        }
        flameRenderOn(true);
        dir.z = 0;

        // upComponent is the sine of the climb angle: 1 straight up, 0 level, -1 straight down.
        float upComponent = Vector3.Dot(dir.normalized, Vector2.up);
        // With the defaults, climbing straight up costs 1.3 * 1 * 0.18 = 0.234 speed per step, and
        // diving straight down gains 0.75 of that, 0.1755. A negative DragFactor drops the
        // Acceleration factor.
        float drag = DragFactor * upComponent * Acceleration;

        if(DragFactor<0)
        {
            drag = DragFactor * upComponent;
        }
        if (drag < 0)
        {
            CurrVelocity -= (drag*0.75f);
        }
        else
        {
            CurrVelocity -= drag;
        }

        // Speed changes per step without scaling by step time. Climbing straight up with the
        // defaults nets -0.234 + 0.18 = -0.054 per step, so from 7.3 the jet reaches the 3.8 stall
        // speed in about 65 steps, which triggers the stall sequence.
        if (CurrVelocity <= mStallVelocity)
        {
            m_states.AddFirst(FlightState.STALL);
            stallObject();
        }
        else
        {
            // Position moves by speed per second, but the pull toward TargetVelocity is a fixed
            // Acceleration per step, so level speed swings within one Acceleration of the target.
            transform.position = transform.position + dir * Time.deltaTime * CurrVelocity;
            if (CurrVelocity < TargetVelocity)
            {
                CurrVelocity += Acceleration;
            }
            else
            {
                CurrVelocity -= Acceleration;
            }
        }
    }

    public Vector3 GetVelocity()
    {
        return m_currDir.normalized * CurrVelocity;
    }

    /// <summary>
    /// Rotates the model by the angle between the new heading and the one it currently shows,
    /// mirrored when belly up.
    /// </summary>
    public void changeDirection(Vector3 newDir)
    {
        float angle = GeomUtils.calcAngle(newDir, m_currDir);
        Quaternion deltaRot = Quaternion.identity;
        if (m_flipped)
        {
            deltaRot.eulerAngles = new Vector3(0, 0, angle);
        }
        else
        {
            deltaRot.eulerAngles = new Vector3(0, 0, -angle);
        }
        transform.rotation = transform.rotation*deltaRot;
    }

    /// <summary>
    /// Rotates about the model's local x axis, the same axis the weapon code treats as the nose
    /// direction, so this spins the jet about its own length.
    /// </summary>
    void rollDirection(float angle)
    {
        Quaternion deltaRot = Quaternion.identity;
            deltaRot.eulerAngles = new Vector3(-angle, 0, 0);
        transform.rotation = transform.rotation*deltaRot;
    }

    /// <summary>
    /// Rolls against the last stored target and drops the USER state so FixedUpdate returns to
    /// normal flight.
    /// </summary>
    public void FlipObject()
    {
        FlipObject(prevMousePos.y);
        m_states.Remove(FlightState.USER);
    }

    /// <summary>
    /// Only one roll is queued at a time. A heading with a rightward or vertical component (angle
    /// up to 90) needs the jet upright, so a roll is queued only if it is belly up; a leftward
    /// heading queues a roll only if it is upright. The roll is appended, so it runs after any turn
    /// already first in the list.
    /// </summary>
    public void FlipObject(float mouseY)
    {
        float angle = Vector3.Angle(m_dir, Vector3.right);
        float currYpos = transform.position.y;

        //If there is an existing roll command do not add to states
        foreach (FlightState state in m_states)
        {
            if (state == FlightState.ROLL)
            {
                return;
            }
        }

        if (isAcute(angle))
        {
            if (m_flipped)
            {
                m_fracRolled = 0;
                if (mouseY < currYpos)
                {
                    m_states.AddLast(FlightState.ROLL);
                }
                else
                {
                    m_states.AddLast(FlightState.ROLL);
                }
            }
        }
        else
        {
            if (!m_flipped)
            {
                m_fracRolled = 0;
                if (mouseY < currYpos)
                {
                    m_states.AddLast(FlightState.ROLL);
                }
                else
                {
                    m_states.AddLast(FlightState.ROLL);
                }
            }
        }
    }

    /// <summary>
    /// False only strictly between 90 and 270 or between -90 and -270, so exactly 90, straight up,
    /// counts as acute.
    /// </summary>
    private bool isAcute(float angle)
    {
        if (angle > 90 && angle < 270)
        {
            return false;
        }
        else if (angle < -90 && angle > -270)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Each swing turns at half of m_slerpIncr per step, 80 steps or 1.6 seconds with a 0.02 step,
    /// while the jet sinks at half the initial speed, 3.65 units per second by default. The list
    /// runs [SLERP, STALL], then a new SLERP is pushed aiming down at y 0, then StopStalling
    /// removes STALL and leaves the list empty.
    /// </summary>
    private void StallUpdate()
    {
        int slowdown = 2;
        m_fracSlerped += (m_slerpIncr / slowdown);
        if (m_fracSlerped >= 1)
        {
            m_states.RemoveFirst();
            Vector3 pos = mCollider.transform.position;
            switch (mStallStep)
            {
                case 0:
                    pos.y = 0;
                    StartSlerping(pos);
                    break;
                default:
                    StopStalling();
                    break;
            }
            mStallStep += 1;
        }
        Vector3 vec = Vector3.Slerp(m_oldDir, m_dir, m_fracSlerped);
        changeDirection(vec);
        m_currDir = vec;

        transform.position += (Vector3.down*Time.deltaTime * InitVelocity / slowdown);
    }

    /// <summary>
    /// Called right after moveObject pushes STALL, so the guard passes. The first swing aims at the
    /// world's left edge when upright or its right edge when belly up, at the jet's current height.
    /// </summary>
    void stallObject()
    {
        if (!isStalling())
        {
            return;
        }
        SetControlsOff(true);
        mStallStep = 0;
        Vector3 pos = mCollider.transform.position;
        if (m_flipped)
        {
            pos.x = m_worldUR.x;
        }
        else
        {
            pos.x = m_worldLL.x;
        }
        StartSlerping(pos);
        if (mHudController != null)
        {
            mHudController.BlinkStall(true);
        }
    }

    /// <summary>
    /// Health is not clamped; the HUD may receive negative values.
    /// </summary>
    void DecreaseHealthBy(float val)
    {
        mPlaneHealth -= val;
        if (mHudController != null)
        {
            mHudController.UpdateHealth(mPlaneHealth);
        }
    }

    private AudioSource GetAudioSource(string s)
    {
        GameObject audioGameObject = Utils.GetChildGameObject(gameObject, s);
        AudioSource ret = null;
        if (audioGameObject != null)
        {
            ret = audioGameObject.GetComponent<AudioSource>();
        }
        return ret;
    }


    /// <summary>
    /// The first chain decides fatal impacts: a Scud or any Enemy or Friendly object not named
    /// Waypoint destroys the jet at once, dirt counts as a crash, and missiles cost 375 or 500 over
    /// armour. The checks after it run for every collision, including ones that already called
    /// destroyJet, since Destroy is deferred.
    /// </summary>
    public void CollisionHelper(Collision collision)
    {
        if (collision.gameObject.name.StartsWith("weapon Scud"))
        {
            DecreaseHealthBy(5000);
            destroyJet();
        }
        else if (collision.gameObject.tag == "dirt")
        {
                if (DialogManager.inst != null)
                {
                    DialogManager.inst.SetEndType(DialogManager.EndType.CRASHED);
                }
                destroyJet();
        }
        else if (collision.gameObject.tag == "missile")
        {
            if (collision.gameObject.name.StartsWith("weapon Enemy Hellfire"))
            {
                DecreaseHealthBy(375f / planeArmour);
            }
            else
            {
                DecreaseHealthBy(500f / planeArmour);
            }
            if (mPlaneHealth <= 0)
            {
                destroyJet();
            } 
        }
        else if (collision.gameObject.tag == "Enemy" || collision.gameObject.tag == "Friendly")
        {
            if (!collision.gameObject.name.StartsWith("Waypoint"))
            {
                DecreaseHealthBy(5000);
                destroyJet();
            }
        }

            if (collision.gameObject.tag == "bullet" )
            {
                DecreaseHealthBy(25f / planeArmour);
                // Removing the projectile's rigidbody stops it from hitting again.
                Destroy(collision.rigidbody);
            }
            if (collision.gameObject.tag == "smallbullet")
            {
                DecreaseHealthBy(1f / planeArmour);
                Destroy(collision.rigidbody);
            }
            if (collision.gameObject.tag == "tankround")
            {
                DecreaseHealthBy(500f / planeArmour);
            }
            // The end-screen reason is chosen by the projectile's name prefix, then by the missile
            // tag, and otherwise defaults to shot down.
            if (mPlaneHealth <= 0)
            {
                if (DialogManager.inst != null)
                {
                    if (collision.gameObject.name.StartsWith("weapon Enemy AA"))
                    {
                        DialogManager.inst.SetEndType(DialogManager.EndType.SHOTDOWNBYAA);
                    }
                    else if(collision.gameObject.name.StartsWith("weapon Scud"))
                    {
                        DialogManager.inst.SetEndType(DialogManager.EndType.HITBYSCUD);
                    }
                    else if (collision.gameObject.name.StartsWith("weapon s300"))
                    {
                        DialogManager.inst.SetEndType(DialogManager.EndType.SHOTDOWNBYRUSSIA);
                    }
                    else if (collision.gameObject.tag.Equals("missile"))
                    {
                        DialogManager.inst.SetEndType(DialogManager.EndType.SHOTDOWNBYSAM);
                    }
                    else
                    {
                        DialogManager.inst.SetEndType(DialogManager.EndType.SHOTDOWN);
                    }
                }
                // At zero health the body goes to physics: gravity pulls it down, the torque about
                // the jet's right axis spins it, and FixedUpdate's ground check finishes it.
                mRigidbody.isKinematic = false;
                mRigidbody.useGravity = true;
                SetControlsOff(true);

                mRigidbody.AddTorque(transform.right * 10000);
                if (mAfterBurner != null)
                {
                    mAfterBurner.SetActive(false);
                }
                if (mEngineFire != null)
                {
                    mEngineFire.SetActive(true);
                }
                if (mFluffySmokeSystem != null)
                {
                    mFluffySmokeSystem.startSize = 20f;
                }
            }
            else
            {
                // Smoke size grows in steps of tens of health lost, with integer division: at
                // health 63, n = 37 / 10 = 3 and the start size is 6.
                int n = (100 - Mathf.RoundToInt(mPlaneHealth))/10;
                if (mFluffySmokeSystem != null)
                {
                    mFluffySmokeSystem.startSize = 2*n;
                }
            }
    }

    void OnCollisionEnter(Collision collision)
    {
    }

    /// <summary>
    /// Fuel burns per second by speed band: 0.3 at or above 75 percent speed, 0.1 from 50 percent,
    /// and 0.15 below that, so a full tank lasts about 667 seconds at 0.15.
    /// </summary>
    private void UpdateHUD()
    {
        if (CurrVelocity >= m75PercentSpeed)
        {
            planeFuel -= 0.3f * Time.fixedDeltaTime;
        }
        else if (CurrVelocity >= m50PercentSpeed)
        {
            planeFuel -= 0.10f * Time.fixedDeltaTime;
        }
        else if (CurrVelocity >= m25PercentSpeed)
        {
            planeFuel -= 0.15f * Time.fixedDeltaTime;
        }
        else
        {
            planeFuel -= 0.15f * Time.fixedDeltaTime;
        }

        // While not stalling, the HUD shows the stall warning at or below the 10 percent band, 5.1
        // by default; during a stall the warning is left to BlinkStall.
        if (!isStalling() && (mHudController != null))
        {
            bool showStall = false;
            if(CurrVelocity <= m10PercentSpeed)
            {
                showStall = true;
            }
            mHudController.DisplayStall(showStall);
        }

        if (mFrameCount % 20 == 1)
        {
            if (mHudController != null)
            {
                mHudController.UpdateFuel(Mathf.RoundToInt(planeFuel));
                mHudController.UpdateAirSpeed(CurrVelocity);
            }
        }
        // Runs on every step once the tank is empty: fuel stays at 0, gravity takes the jet, and
        // the ground check later reports mechanical failure.
        if (planeFuel <= 0)
        {
            planeFuel = 0;
            mRigidbody.useGravity = true;
            mRigidbody.isKinematic = false;
            SetControlsOff(true);
            if (mAfterBurner != null)
            {
                mAfterBurner.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Event.current is set only while Unity dispatches GUI events, so this returns a meaningful
    /// result only when called from OnGUI.
    /// </summary>
    private bool GUIKeyDown(KeyCode key)
    {
        if (Event.current.type == EventType.KeyDown)
            return Event.current.keyCode == key;
        return false;
    }

    public void Roll()
    {
        mFlightModeManager.Roll();
    }

    public void FireRocket()
    {
        if (rocketObject == null)
        {
            Debug.Log("Set a rigid body to Rocket Object for rockets to work!");
            return;
        }
        // The weapon mode selected in SceneLoader decides which counter and interval apply: guided
        // rockets need 1 second since the last rocket of either kind, regular rockets 0.3 seconds.
        bool isGuidedRocket = (SceneLoader.inst.GetWeaponSelected() == SceneLoader.WeaponMode.GROCKET);
        if (isGuidedRocket)
        {
            if ((numGRockets == 0) || (Time.time - prevRocketTime < GuidedRocketInterval))
            {
                return;
            }
        }
        if (!isGuidedRocket)
        {
            if ((numRockets == 0) || (Time.time - prevRocketTime < RocketInterval))
            {
                return;
            }
        }
        Vector3 launchPos = GetRocketInitPos();
        Rigidbody rocketInstance = ObjectPoolManager.GetObject(rocketObject, launchPos, transform.rotation);
        // Rockets leave 3 degrees below the nose at 120 units per second, flattened to the x/y
        // plane.
        Vector3 dir = GetBulletVelocity(3, RocketSpeed);
        dir = dir.normalized * RocketSpeed;
        dir.z = 0;
        if (isGuidedRocket)
        {
            FlyRocket flyRocket = rocketInstance.gameObject.GetComponent<FlyRocket>();
            if (flyRocket != null)
            {
                // A guided rocket gets its starting direction, the travel direction and the target
                // the coroutine last chose, and steers itself; a regular rocket just gets the
                // velocity.
                flyRocket.SetInitDir(dir, IsFlightLeftToRight());
                
            }
            GameObject tgtObject = SceneHelper.inst.GetAmmoTarget();
            if (flyRocket != null)
            {
                flyRocket.SetTarget(tgtObject);
            }
        }
        else
        {
            rocketInstance.velocity = dir;
        }

        prevRocketTime = Time.time;
        rocketsFired++;
        if (isGuidedRocket)
        {
            numGRockets--;
            mHudController.UpdateNumAmmo(numGRockets);
        }
        else
        {
            numRockets--;
            mHudController.UpdateNumAmmo(numRockets);
        }
    }

    public void DropFlare()
    {
        if (flareObject == null)
        {
            Debug.Log("Set a rigid body to Flare Object for flares to work!");
            return;
        }
        if (numFlares == 0)
        {
            return;
        }

        // Flares need more than 0.05 seconds between drops.
        if (Time.time - prevFlareTime > 0.05)
        {
            Vector3 dropPos = transform.position + new Vector3(0,-1,0);
            if (mFlareLoc != null)
            {
                dropPos = mFlareLoc.transform.position;
            }
            Rigidbody flareInstance = ObjectPoolManager.GetObject(flareObject, dropPos, this.transform.rotation);
            // A flare keeps the jet's forward speed in x but no vertical speed, and leaves at z
            // -40 and then +40 alternately, starting with -40.
            Vector3 vel = transform.TransformDirection(Vector3.right * CurrVelocity);
            vel.y = 0;
            vel.z = -40;
            if (!flareTowardsCamera)
            {
                vel.z = -vel.z;
            }
            flareTowardsCamera = !flareTowardsCamera;
            flareInstance.velocity = vel;
            prevFlareTime = Time.time;
            flaresDropped++;
            numFlares--;
            mHudController.UpdateNumFlares(numFlares);
        }
    }

    /// <summary>
    /// Called through Invoke 0.1 seconds after each cannon shot to end the muzzle smoke puff.
    /// </summary>
    private void SmokeParticlesOff()
    {
        mSmokeParticles.rate = 0;
    }
    public void FireCanon()
    {
        if (bulletObject == null)
        {
            Debug.Log("Set a rigid body to Bullet Object for bullets to work!");
            return;
        }
        if (numCanons == 0)
        {
            return;
        }
        // Shells need more than 0.1 seconds between shots; each turns the muzzle smoke rate to 50
        // for 0.1 seconds.
        if (Time.time - prevCanonTime > 0.1)
        {
            Vector3 launchPos = GetBulletInitPos();
            mSmokeParticles.rate = 50;
            Invoke("SmokeParticlesOff", 0.1f);

            Rigidbody bulletInstance = ObjectPoolManager.GetObject(bulletObject, launchPos, this.transform.rotation);
            // 3 degrees below the nose at 200, about 199.7 forward and 10.5 down in the jet's
            // local axes before conversion to world space.
            Vector3 bulletVelocity = GetBulletVelocity(3, BulletSpeed);
            bulletVelocity.z = 0;
            bulletInstance.velocity = bulletVelocity;
            prevCanonTime = Time.time;
            canonsFired++;
            numCanons--;
            mHudController.UpdateNumAmmo(numCanons);
        }
    }

    private Vector3 GetBulletInitPos()
    {
        // Fallback 1 unit to the right in world space when the cannon locator is missing.
        Vector3 launchPos = transform.position + new Vector3(1, 0, 0);
        if (mCanonLoc != null)
        {
            launchPos = mCanonLoc.transform.position;
        }
        return launchPos;
    }

    /// <summary>
    /// Alternates between the two locators: when rocketsFired is even, including the first shot,
    /// RocketLOC2 is used, and when odd, RocketLOC1.
    /// </summary>
    private Vector3 GetRocketInitPos()
    {
        Vector3 launchPos = transform.position + new Vector3(0, -1, 0);
        if (mRocketLoc1 != null)
        {
            launchPos = mRocketLoc1.transform.position;
        }
        if ((rocketsFired % 2 == 0) && (mRocketLoc2 != null))
        {
            launchPos = mRocketLoc2.transform.position;
        }
        return launchPos;
    }
    private Vector3 GetBombInitPos()
    {
        Vector3 pos = transform.position + new Vector3(0, -1, 0);
        if (mBombLoc != null)
        {
            pos = mBombLoc.transform.position;
        }
        return pos;
    }

    /// <summary>
    /// Every 0.02 seconds, when targeting is allowed by purchase, promotion, a guided weapon being
    /// selected or the scene, aims the target marker for the selected weapon. Only colliders on
    /// layers 8 and 9 are hit.
    /// </summary>
    private IEnumerator UpdateTargets()
    {        
        bool showTarget = false;
        int layerMask = (1 << 9) | (1 << 8);
        while (true)
        {
            yield return new WaitForSeconds(0.02f);
            if (SceneLoader.inst == null)
            {
                continue;
            }

            showTarget = false;
            if(GameSettings.IsProductPurchased(InAppPurchaser.IAP_Targeting))
            {
                showTarget = true;
            }
            else if (GameSettings.GetPromoTargetingOn())
            {
                showTarget = true;
            }
            else if ((SceneLoader.inst.GetWeaponSelected() == SceneLoader.WeaponMode.GROCKET) ||
                    (SceneLoader.inst.GetWeaponSelected() == SceneLoader.WeaponMode.GBOMB))
            {
                showTarget = true;
            }
            else if(SceneLoader.inst.AllowTargeting())
            {
                showTarget = true;
            }
            if (!showTarget)
            {
                continue;
            }
            // For the cannon, a straight ray of up to 500 units along the shell's launch direction
            // marks where a shell would hit, or hides the marker.
            if (SceneLoader.inst.GetWeaponSelected() == SceneLoader.WeaponMode.CANON)
            {
                Vector3 launchPos = GetBulletInitPos();
                Vector3 bulletVelocity = GetBulletVelocity(3, BulletSpeed);
                RaycastHit hit;

                if (SceneHelper.inst != null && Physics.Raycast(launchPos, bulletVelocity, out hit, 500f, layerMask))
                {
                    SceneHelper.inst.DisplayAmmoTarget(hit.point);
                }
                else if (SceneHelper.inst != null)
                {
                    SceneHelper.inst.DisplayAmmoTarget(null);
                }
            }
            else if ((SceneLoader.inst.GetWeaponSelected() == SceneLoader.WeaponMode.ROCKET ||
                        SceneLoader.inst.GetWeaponSelected() == SceneLoader.WeaponMode.GROCKET))
            {
                bool isGuided = (SceneLoader.inst.GetWeaponSelected() == SceneLoader.WeaponMode.GROCKET);
                Vector3 launchPos = GetRocketInitPos();
                Vector3 dir = Vector3.zero;
                // Guided rockets search 30 degrees below the nose and register the hit as the ammo
                // target with the value 100; FireRocket later reads that target back through
                // GetAmmoTarget.
                if (isGuided)
                {
                    dir = GetBulletVelocity(30f, RocketSpeed);
                }
                else
                {
                    dir = GetBulletVelocity(3, RocketSpeed);
                }
                RaycastHit hit;

                if (SceneHelper.inst != null && Physics.Raycast(launchPos, dir, out hit, 500f, layerMask))
                {
                    if (isGuided)
                    {
                        SceneHelper.inst.SetAmmoTarget(hit.point, launchPos, 100f);
                    }
                    else
                    {
                        SceneHelper.inst.DisplayAmmoTarget(hit.point);
                    }
                }
                else
                {
                    SceneHelper.inst.DisplayAmmoTarget(null);
                }
            }
            else if (SceneLoader.inst.GetWeaponSelected() == SceneLoader.WeaponMode.BOMB ||
                        SceneLoader.inst.GetWeaponSelected() == SceneLoader.WeaponMode.GBOMB)
            {
                bool isGuided = (SceneLoader.inst.GetWeaponSelected() == SceneLoader.WeaponMode.GBOMB);
                // Bombs are predicted from the jet's forward speed and the bomb prefab's drag, the
                // same start velocity DropBomb gives a bomb, so the marker matches an actual drop.
                Vector3 vel = transform.TransformDirection(Vector3.right.normalized * CurrVelocity);
                vel.z = 0;
                Vector3? impactPoint;
                PhysicsUtils.GetBombImpactPoint(GetBombInitPos(), vel, bombObject.drag, out impactPoint, false);
                if (isGuided && (impactPoint.HasValue))
                {
                    SceneHelper.inst.SetAmmoTarget(impactPoint.Value, GetBombInitPos(), 50f);
                }
                else
                {
                    SceneHelper.inst.DisplayAmmoTarget(impactPoint);
                }
            }
        }
    }

    /// <summary>
    /// The angle is in degrees below the jet's local x axis: 30 degrees at speed 120 gives about
    /// (103.9, -60, 0) before conversion to world space.
    /// </summary>
    private Vector3 GetBulletVelocity(float angle, float bulletSpeed)
    {
        float angleInRad = angle * Mathf.PI / 180;
        Vector3 vector = new Vector3(Mathf.Cos(angleInRad), -Mathf.Sin(angleInRad), 0);
        return transform.TransformDirection(vector * bulletSpeed);
    }

    /// <summary>
    /// Bombs need more than 0.2 seconds between drops and leave with the jet's forward speed; a
    /// guided bomb gets that speed and the coroutine's target and steers itself.
    /// </summary>
    public void DropBomb()
    {
        if (bombObject == null)
        {
            Debug.Log("Set a rigid body to Bomb Object for bombs to work!");
            return;
        }
        bool isGuidedBomb = (SceneLoader.inst.GetWeaponSelected() == SceneLoader.WeaponMode.GBOMB);
        if (isGuidedBomb && (numGBombs == 0))
        {
            return;
        }
        if (!isGuidedBomb && (numBombs == 0))
        {
            return;
        }

        if (Time.time - prevBombTime > 0.2)
        {
            Vector3 launchPos = GetBombInitPos();
            Rigidbody bombInstance = ObjectPoolManager.GetObject(bombObject, launchPos, this.transform.rotation);

            Vector3 vel = transform.TransformDirection(Vector3.right.normalized * CurrVelocity);
            vel.z = 0;
            if (isGuidedBomb)
            {
                GameObject tgtObject = SceneHelper.inst.GetAmmoTarget();
                FlyBomb flyBomb = bombInstance.gameObject.GetComponent<FlyBomb>();
                if (flyBomb != null)
                {
                    flyBomb.SetTarget(tgtObject, vel);
                }
            }
            else
            {
                bombInstance.velocity = vel;
            }
            prevBombTime = Time.time;
            bombsDropped++;
            if (isGuidedBomb)
            {
                numGBombs--;
                mHudController.UpdateNumAmmo(numGBombs);
            }
            else
            {
                numBombs--;
                mHudController.UpdateNumAmmo(numBombs);
            }
        }
    }

    /// <summary>
    /// Runs at most once. The wreck prefab is loaded from Resources by the name Utils gives for
    /// this aircraft and placed at the collider.
    /// </summary>
    public void createWreck()
    {
        if (mWreckCreated != false)
        {
            return;
        }

        string aircraftWreck = Utils.GetAircraftWreck(gameObject);
        GameObject wreck = (GameObject)Instantiate(Resources.Load(aircraftWreck, typeof(GameObject)));
        if (SceneLoader.inst != null)
        {
            wreck.transform.localScale *= SceneLoader.inst.GetScaleFactor();
        }
        mWreckCreated = true;
        if (wreck != null)
        {
            wreck.transform.position = mCollider.transform.position;
        }
        // Children are collected first because setting parent to null while looping over
        // childCount would shift the indices.
        List<Transform> toBeDestroyed = new List<Transform>();
        for (int i = 0; i < wreck.transform.childCount; i++)
        {
            toBeDestroyed.Add(wreck.transform.GetChild(i));
        }

        foreach (Transform t in toBeDestroyed)
        {
            t.parent = null;
            Rigidbody r = t.gameObject.GetComponent<Rigidbody>();
            if (r != null)
            {
                if (!t.gameObject.name.Equals("MainCamera"))
                {
                    // Each piece gets an impulse along the heading of speed times 75, 547.5 at
                    // 7.3, plus a random impulse of 5 to 50 in a random direction; a piece named
                    // MainCamera is detached but gets no impulse.
                    Vector3 extForceToBeApplied = m_dir.normalized * CurrVelocity*75f;
                    r.AddForce(extForceToBeApplied, ForceMode.Impulse);
                    extForceToBeApplied = Utils.GetRandomVector()*Random.Range(5f, 50f);
                    r.AddForce(extForceToBeApplied, ForceMode.Impulse);
                }
            }
            if (SceneLoader.inst != null)
            {
                SceneLoader.inst.AddObject(t.gameObject);
            }
        }

        if (SceneLoader.inst != null)
        {
            SceneLoader.inst.AddObject(wreck);
        }
    }

    /// <summary>
    /// The trails and smoke are detached with a 4 second lifetime so they outlive the jet. The
    /// explosion spawns at the bomb locator, or at the jet when it is missing, before the wreck is
    /// made and the jet destroyed.
    /// </summary>
    public void destroyJet()
    {
        float detachedLifetime = 4f;
        Utils.DetachAndDestroyChild(gameObject, "FluffySmokeTrail", detachedLifetime);
        Utils.DetachAndDestroyChild(gameObject, "SmokeTrail", detachedLifetime);
        Utils.DetachAndDestroyChild(gameObject, "TrailObject1", detachedLifetime);
        Utils.DetachAndDestroyChild(gameObject, "TrailObject2", detachedLifetime);
        
        Vector3 pos = transform.position;
        GameObject temp = Utils.GetChildGameObject(gameObject, "BombLOC");
        if (temp != null)
        {
            pos = temp.transform.position;
        }
        temp = Object.Instantiate(detonatorObject, pos, Quaternion.identity);
        if (SceneLoader.inst != null)
        {
            SceneLoader.inst.AddObject(temp);
        }
        createWreck();
        Destroy(gameObject);
    }

    public void ShowSuccessCutScene()
    {
        SetControlsOff(true);
        // Turns the jet level and upright in the direction it is already moving: belly up going
        // right it rolls, belly up going left it turns toward the left edge, upright going right
        // it turns toward the right edge, and upright going left it rolls.
        if (isFlipped())
        {
            if(IsFlightLeftToRight())
            {
                FlipObject(m_worldLL.y);
            }
            else
            {
                Vector3 pos = transform.position;
                if (m_flipped)
                {
                    pos.x = m_worldLL.x;
                }
                else
                {
                    pos.x = m_worldUR.x;
                }
                StartSlerping(pos);
            }
        }
        else
        {
            if (IsFlightLeftToRight())
            {
                Vector3 pos = transform.position;
                if (m_flipped)
                {
                    pos.x = m_worldLL.x;
                }
                else
                {
                    pos.x = m_worldUR.x;
                }
                StartSlerping(pos);
            }
            else
            {
                FlipObject(m_worldLL.y);
            }
        }
        // ShowOutro starts 1 second later.
        Invoke("ShowOutro", 1f); //Give the animation time to happen
    }

    /// <summary>
    /// Polls every 0.1 seconds until the flight mode manager reports the mission end has started,
    /// then switches FixedUpdate to straight flight.
    /// </summary>
    private void ShowOutro()
    {
        if (SceneLoader.inst != null)
        {
            SceneLoader.inst.StopCameraTracking(true);
        }
        if(!mFlightModeManager.RunMissionEnd())
        {
            Invoke("ShowOutro", 0.1f);
        }
        else
        {
            mFlightModeOn = true;
        }
    }

    public int GetPlaneHealth()
    {
        return Mathf.RoundToInt(mPlaneHealth);
    }

    /// <summary>
    /// Guided weapons are filled first, up to the allotment from a purchase or promotion: with 10
    /// weapons and an allotment of 3 the split is 7 regular and 3 guided, and with 2 weapons it is
    /// 0 and 2.
    /// </summary>
    public static void GetNumGuidedWeapons(int num, ref int regNum, ref int guidedNum, bool isBomb)
    {
        int num1 = 0;
        if (isBomb)
        {
            if (GameSettings.IsProductPurchased(InAppPurchaser.IAP_GuidedBomb))
            {
                num1 = GameSettings.GetNumGuidedItems();
            }
            else
            {
                num1 = GameSettings.GetNumPromoBombs();
            }
        }
        else
        {
            if (GameSettings.IsProductPurchased(InAppPurchaser.IAP_GuidedMissile))
            {
                num1 = GameSettings.GetNumGuidedItems();
            }
            else
            {
                num1 = GameSettings.GetNumPromoRockets();
            }
        }

        if (num < num1)
        {
            regNum = 0;
            guidedNum = num;
        }
        else
        {
            regNum = num - num1;
            guidedNum = num1;
        }
    }

    /// <summary>
    /// Zero or negative counts are ignored and the previous counts stay. The pool holds at most 5
    /// bombs, fewer when fewer are loaded.
    /// </summary>
    public void SetNumBombs(int n)
    {
        if (n <= 0)
        {
            return;
        }

        GetNumGuidedWeapons(n, ref numBombs, ref numGBombs, true);

        int numPoolObjs = 5;
        if (n < numPoolObjs)
        {
            numPoolObjs = n;
        }
        ObjectPoolManager.inst.CreatePool(bombObject.gameObject, numPoolObjs);
        ObjectPoolManager.CreateDetonatorPool(bombObject.gameObject, numPoolObjs);
    }

    /// <summary>
    /// Returns 0 for any mode not listed.
    /// </summary>
    public int GetNumWeapons(SceneLoader.WeaponMode wm)
    {
        if (wm == SceneLoader.WeaponMode.BOMB)
        {
            return numBombs;
        }
        if (wm == SceneLoader.WeaponMode.CANON)
        {
            return numCanons;
        }
        if (wm == SceneLoader.WeaponMode.ROCKET)
        {
            return numRockets;
        }
        if (wm == SceneLoader.WeaponMode.GBOMB)
        {
            return numGBombs;
        }
        if (wm == SceneLoader.WeaponMode.GROCKET)
        {
            return numGRockets;
        }
        return 0;
    }

    /// <summary>
    /// The shell pool holds at most 20 shells, fewer when fewer are loaded.
    /// </summary>
    public void SetNumCanons(int n)
    {
        if (n <= 0)
        {
            return;
        }

        this.numCanons = n;
        mHudController.UpdateNumAmmo(n);
        int numPoolObjs = 20;
        if (n < numPoolObjs)
        {
            numPoolObjs = n;
        }
        ObjectPoolManager.inst.CreatePool(bulletObject.gameObject, numPoolObjs);
        ObjectPoolManager.CreateDetonatorPool(bulletObject.gameObject, numPoolObjs);
    }

    public void SetNumRockets(int n)
    {
        if (n <= 0)
        {
            return;
        }

        GetNumGuidedWeapons(n, ref numRockets, ref numGRockets, false);

        int numPoolObjs = 5;
        if (n < numPoolObjs)
        {
            numPoolObjs = n;
        }
        ObjectPoolManager.inst.CreatePool(rocketObject.gameObject, numPoolObjs);
        ObjectPoolManager.CreateDetonatorPool(rocketObject.gameObject, numPoolObjs);
    }

    public void SetNumFlares(int n)
    {
        if (n <= 0)
        {
            return;
        }

        numFlares = n;
        mHudController.UpdateNumFlares(n);
        int numPoolObjs = 5;
        if(n < numPoolObjs)
        {
            numPoolObjs = n;
        }
        ObjectPoolManager.inst.CreatePool(flareObject.gameObject, numPoolObjs);
        ObjectPoolManager.CreateDetonatorPool(flareObject.gameObject, numPoolObjs);
    }

    /// <summary>
    /// Only values strictly between 0 and 100 are accepted; others leave the fuel unchanged.
    /// </summary>
    public void SetFuel(float f)
    {
        if (f <= 0f || f >= 100f)
        {
            return;
        }
        planeFuel = f;
    }

    public void SetControlsOff(bool state)
    {
        mControlsOff = state;
    }

    public bool GetControlsOff()
    {
        return mControlsOff;
    }

    public void SetTargetVelocity(float t)
    {
        TargetVelocity = t;
    }

    public float GetInitialVelocity()
    {
        return InitVelocity;
    }

    public void SetGroundDustColor(Color c)
    {
        if (mGroundDust == null)
        {
            return;
        }
        mGroundDust.startColor = c;
    }

    /// <summary>
    /// The fraction must lie strictly between 0 and 1; 0.5 with the default range sets initial,
    /// target and current speed to 9.5.
    /// </summary>
    public void SetInitialVelocity(float f)
    {
        if (f <= 0 || f >= 1)
        {
            return;
        }
        float range = MaxVelocity - MinVelocity;
        InitVelocity = MinVelocity + f * range;
        TargetVelocity = InitVelocity;
        CurrVelocity = InitVelocity;
    }

    public float GetStealthFactor()
    {
        return StealthFactor;
    }

    /// <summary>
    /// May return null when the matching audio child was missing in Awake.
    /// </summary>
    public AudioSource GetAudio(AudioType t)
    {
        return mAudioArray[(int) t];
    }

    public void SetMousePos(Vector3 v)
    {
        prevMousePos = v;
    }

    /// <summary>
    /// True when x lies within 200 units ahead of the jet on its facing side: to the right when
    /// upright, to the left when belly up.
    /// </summary>
    public bool IsPlayGarbledAudio(float x)
    {
        float dif = x - transform.position.x;
        float xOffsetForGarbledAudio = 200f;
        if (!isFlipped() && dif > 0 && dif < xOffsetForGarbledAudio)
        {
            return true;
        }
        else if (isFlipped() && dif < 0 && dif > (-xOffsetForGarbledAudio))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Compares the collider with its position at the start of the latest FixedUpdate; no
    /// horizontal movement counts as right to left.
    /// </summary>
    public bool IsFlightLeftToRight()
    {
        if (mCollider.transform.position.x - mPrevPos.x > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Logs GeomUtils.calcAngle for six directions, from up-right counter-clockwise round to
    /// straight down.
    /// </summary>
    private void testStuff()
    {
        Vector3 dir = new Vector3(1, 1, 0);
        float angle = GeomUtils.calcAngle(dir);
        Debug.Log("Angle1 = " + angle);
        dir = new Vector3(0, 1, 0);
        angle = GeomUtils.calcAngle(dir);
        Debug.Log("Angle2 = " + angle);
        dir = new Vector3(-1, 1, 0);
        angle = GeomUtils.calcAngle(dir);
        Debug.Log("Angle3 = " + angle);

        dir = new Vector3(-1, 0, 0);
        angle = GeomUtils.calcAngle(dir);
        Debug.Log("Angle4 = " + angle);

        dir = new Vector3(-1, -1, 0);
        angle = GeomUtils.calcAngle(dir);
        Debug.Log("Angle5 = " + angle);
        dir = new Vector3(0, -1, 0);
        angle = GeomUtils.calcAngle(dir);
        Debug.Log("Angle6 = " + angle);
    }
}
