/*
 * Moves a turreted ground unit and makes it fire, unless it is passive. Each frame it slides along
 * −x at the height of the terrain, turns the turret and the barrel one fixed step toward its
 * target, and fires once the target is in range, high enough and the reload time has passed. A
 * shot takes one of three paths: an arcing shell, a guided missile that waits out a delay behind a
 * HUD warning, or a leading round aimed at the player aircraft. Every shot that leaves the barrel
 * updates the round count and the shot time that ReadyToFire checks. Hits subtract damage scaled
 * down by armour, and at zero health the unit spawns its detonator and leaves a wreck. Start
 * depends on the children that Awake cached, and it must find the ammo location before it builds
 * the smoke puff, which is parented there.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MoveTank : MonoBehaviour {
    /// <summary>
    /// Maximum firing distance, multiplied by mTargetVisibility in targetInRange, so a target with
    /// stealth 0.5 must come within 10 of the default 20.
    /// </summary>
    public float range = 20.0f;
    /// <summary>
    /// World units per second along −x in MoveIt. At 0 the unit stays put and Start hides its dust
    /// trail and mutes its engine audio.
    /// </summary>
    public float force = 7.0f;
    /// <summary>
    /// Minimum seconds between shots. Start sizes the bullet pool from this value and then jitters
    /// it by ±5%.
    /// </summary>
    public float reloadTime = 2.0f;
    public Rigidbody bulletObject;
    public bool autoFire = true;
    public bool DoLimitRounds = false;
    public GameObject smokepuffObject;
    /// <summary>
    /// Only enforced when DoLimitRounds is set, by comparing against numRounds in ReadyToFire.
    /// </summary>
    public int maxRounds = 1;
    /// <summary>
    /// Limits in degrees on the folded barrel angle in Elevate. A step that would cross a limit is
    /// skipped, so the barrel never passes it.
    /// </summary>
    public int maxElevation = 70;
    public int minElevation = 0;
    public bool isPassive = false;	// Passive means don't use automations
    public bool DoLaunchMissile = false;


    // Internal members
    private int mMaxBurst = 10;
    /// <summary>
    /// True for every unit that does not launch missiles (set in Start). It routes Update through
    /// the burst and reload counter.
    /// </summary>
    private bool burstMode = false;
    private int mBurstCount = 0;
    /// <summary>
    /// Length of the current burst. It is redrawn as an integer in [mMaxBurst/2, mMaxBurst*3/2),
    /// which is 5 to 14 for the default of 10.
    /// </summary>
    private int mCurrMaxBurst = 100;
    private bool mReloading = false;

    /// <summary>
    /// Health goes down in OnCollisionEnter and death is checked at 0 or below. With Armour 1,
    /// three hits of 35 take it from 100 to −5.
    /// </summary>
    private int mCurHealth = 100;
    /// <summary>
    /// Every damage amount is divided by this with integer division, so at Armour 3 a 50 hit costs
    /// 16 and a 5 hit costs 1.
    /// </summary>
    public int Armour = 1;  // 1=low, 2=med, 3=high

    /// <summary>
    /// Holds −1 while no missile launch is pending. Otherwise it holds the Time.time at which the
    /// missile countdown started.
    /// </summary>
    private float timeToLaunch = -1;
    /// <summary>
    /// Seconds a missile launch waits, during which a ground-targeting unit also stops moving.
    /// Start jitters it by ±25% and rounds it, so 5 becomes 4 to 6.
    /// </summary>
    public int fuseDelay = 5;

    /// <summary>
    /// Minimum height of a player target, divided by visibility in LaunchHeightOK. The default 0
    /// accepts any target above y = 0.
    /// </summary>
    public float launchHeight = 0.0f;
    private GameObject target = null;
    public GameObject Detonator;

    /// <summary>
    /// Set by Rotate and Elevate. Both must be true before Update lets the unit fire.
    /// </summary>
    private bool mRotationOK = true;
    private bool mElevationOK = true;
    /// <summary>
    /// Degrees the turret or barrel turns per frame. It also serves as the tolerance at which the
    /// aim counts as aligned.
    /// </summary>
    public float degsPer = 0.5f;

    /// <summary>
    /// Turns off permanently once stopAt is found at its 10000 value. Scud units start with it off.
    /// </summary>
    private bool checkStop = true;

    private List<GameObject> mMissileList;
    private List<GameObject> mObjectList;

    private float prevShot = 0.0f;
    private float mTargetVisibility = 1.0f;	// Represents the HB of the target while determing whether to fire
    /// <summary>
    /// Counts the rounds fired, compared against maxRounds when DoLimitRounds is set.
    /// </summary>
    private int numRounds = 0;

    /// <summary>
    /// True while this unit has raised a missile warning on the HUD, so the warning is raised once
    /// and withdrawn once.
    /// </summary>
    private bool hudUpdated = false;

    private GameObject mBarrel = null;
    private GameObject mTurret = null;
    private GameObject mAmmoLoc = null;
    private GameObject mTurretLoc = null;
    private GameObject mBarrelLoc = null;
    private GameObject mBarrelTip = null;
    private Collider mTerrainCollider = null;
    private Rigidbody mRigidbody = null;

    private SceneLoader mSceneLoader = null;
    private HudController mHudController = null;

    private int mFrameCount = 0;

    private ParticleSystem mMuzzleFlash;
    private ParticleSystem mMuzzleSmoke;
    private GameObject mMuzzleLight;

    private bool mCollisionChecked = false;

    public bool targetGround = false;
    public bool targetAircraft = false;
    public bool targetBase = false;
    public bool autoTarget = false;

    public int threatLevel = 0;

    /// <summary>
    /// Height offset added to the target's relative height in the player branch of
    /// CalculateProjectileFiringSolution.
    /// </summary>
    public float Altitude = -50.0f;
    /// <summary>
    /// Muzzle speed. It scales shell and lead velocities and is the v in the firing-angle formula.
    /// </summary>
    public float BulletSpeed = 100.0f;

    /// <summary>
    /// The z that MoveIt pins the unit to every frame. It starts at the spawn z and can be changed
    /// through SetZLocation.
    /// </summary>
    private float mZLoc;
    private float mOrigZLoc;

    private Vector3 mLocalPos = Vector3.zero;
    private Vector3 mLocalFromDir = Vector3.zero;
    private Vector3 mLocalToDir = Vector3.zero;

    /// <summary>
    /// Set once the wreck exists. It guards against a second wreck and against counting the score
    /// or loss twice.
    /// </summary>
    private bool mWreckCreated;

    private AudioClip mBoom;
    private AudioSource mAudio;

    /// <summary>
    /// When true, rounds come from ObjectPoolManager instead of being instantiated and registered
    /// with SceneLoader.
    /// </summary>
    public bool IsPooled;

    private void Awake() {
        // Scud units never stop at stopAt.
        if (gameObject.name.StartsWith("Enemy_Scud")) {
            checkStop = false;
        }

        GameObject go;
        go = Utils.GetChildGameObject(gameObject, "MuzzleFlash");
        if (go != null) {
            mMuzzleFlash = go.GetComponent<ParticleSystem>();
        }

        // On high quality the LOD switcher is disabled, so the model keeps the detail it has.
        if (GameSettings.IsHighQuality()) {
            LODSwitcher lodSwitcher = gameObject.GetComponentInChildren<LODSwitcher>();
            if (lodSwitcher != null) {
                lodSwitcher.enabled = false;
            }
        }

        go = Utils.GetChildGameObject(gameObject, "MuzzleSmoke");
        if (go != null) {
            mMuzzleSmoke = go.GetComponent<ParticleSystem>();
        }

        mMuzzleLight = Utils.GetChildGameObject(gameObject, "MuzzleLight");

        mSceneLoader = FindObjectOfType(typeof(SceneLoader)) as SceneLoader;
        mHudController = FindObjectOfType(typeof(HudController)) as HudController;

        mBoom = new AudioClip();
        mBoom = Resources.Load("audio/mbt-main-gun", typeof(AudioClip)) as AudioClip;
    }

    // Use this for initialization
    void Start() {
		// Passive units skip physics setup and terrain snapping and keep their placed position.
		if(!isPassive) { 
	        mRigidbody = GetComponent<Rigidbody>();
	        mRigidbody.useGravity = false;
	        mRigidbody.freezeRotation = true;
	        mRigidbody.isKinematic = false;
	        if(Terrain.activeTerrain != null) {
	            mTerrainCollider = Terrain.activeTerrain.GetComponent<Collider>();
	        }
	        // Rotates the unit to the terrain normal. The next block then drops it to the sampled
	        // terrain height, offset by the terrain's own y.
	        Utils.RotateNormalToTerrain(transform, mTerrainCollider);
	
	        Vector3 pos = transform.position;
	        if(Terrain.activeTerrain != null) {
	            pos.y = Terrain.activeTerrain.SampleHeight(pos) + Terrain.activeTerrain.transform.position.y;
	        }
	        transform.position = pos;
	
	        mRigidbody.AddForce(Vector3.right * force);
		}

        mTurret = Utils.GetChildGameObject(gameObject, "Turret");
        mBarrel = Utils.GetChildGameObject(gameObject, "Barrel");

        AddMissiles();
        AddObjects();

        mAmmoLoc = Utils.GetChildGameObject(gameObject, "AmmoLoc");
        mTurretLoc = Utils.GetChildGameObject(gameObject, "TurretLoc");
        mBarrelLoc = Utils.GetChildGameObject(gameObject, "BarrelLoc");
        mBarrelTip = Utils.GetChildGameObject(gameObject, "BarrelTip");
        if (mMuzzleLight != null) {
            mMuzzleLight.SetActive(false);
        }
        // Start runs after Awake, so DoLaunchMissile set in the inspector decides whether the
        // burst logic applies.
        burstMode = !DoLaunchMissile;
        // Integer Random.Range excludes its upper bound: 10/2 = 5 to 15 exclusive gives a first
        // burst of 5 to 14.
        mCurrMaxBurst = UnityEngine.Random.Range(mMaxBurst / 2, mMaxBurst * 3 / 2);

        mOrigZLoc = transform.position.z;
        mZLoc = mOrigZLoc;

        // This local hides the component's enabled property. It only carries the on/off choice for
        // the trail and audio.
        bool enabled = true;
        if (Mathf.Approximately(force, 0.0f)) // Turn off smoke trail
        {
            enabled = false;
        }
        GameObject go = Utils.GetChildGameObject(gameObject, "DustTrail");
        if (go != null) {
            go.SetActive(enabled);
        }
        AudioSource engineAudio = gameObject.GetComponent<AudioSource>();
        if (engineAudio != null) {
            engineAudio.enabled = enabled;
        }

        if (mTurret != null) {
            mAudio = mTurret.GetComponent<AudioSource>();
        }

        // This greatly reduces the number of runtime calls to Instantiate
        CreateSmokePuff();

        // Pre-load the bullets
        if (IsPooled && !ObjectPoolManager.inst.HasObject(bulletObject.gameObject.name)) {
            // Pool size is five times the shots per second, kept within 1 to 20. reloadTime 0.25
            // gives 4×5 = 20, 0.1 gives 50 capped to 20, and 2 gives RoundToInt(0.5) = 0, raised
            // to 1. It uses reloadTime before the jitter below.
            int num = Mathf.RoundToInt(1.0f / reloadTime) * 5;
            num = Mathf.Max(1, num);
            num = Mathf.Min(num, 20);
            ObjectPoolManager.inst.CreatePool(bulletObject.gameObject, num);
            ObjectPoolManager.CreateDetonatorPool(bulletObject.gameObject, num);
        }

        // Add randomness (+/- 25%) to spread them out
        fuseDelay = Mathf.RoundToInt(UnityEngine.Random.Range(0.75f, 1.25f) * fuseDelay);
        reloadTime = UnityEngine.Random.Range(0.95f, 1.05f) * reloadTime;
        prevShot = 0;

        // Add range indicator if upgrade purchased
        go = Utils.GetChildGameObject(gameObject, "avionics-2");
        // The range indicator is on when targeting was bought or promoted. When a SceneLoader
        // exists, the current aircraft overrides both flags.
        if (go != null) {
            enabled = false;

            if (GameSettings.IsProductPurchased(InAppPurchaser.IAP_Targeting)) {
                enabled = true;
            }
            if (GameSettings.GetPromoTargetingOn()) {
                enabled = true;
            }

            if (SceneLoader.inst != null) {
                FlyJet flyJet = SceneLoader.inst.GetAircraft();
                // For aircraft of this name the indicator is scaled by 2·(1 − stealth)/unit scale.
                // For example, stealth 0.5 on a unit of scale 1 gives a factor of 1.
                if (flyJet != null && flyJet.gameObject.name.StartsWith("Plane_F-35")) {
                    float stealthFactor = flyJet.GetStealthFactor();
                    float scale = 2.0f * (1.0f - stealthFactor) / transform.localScale.x;
                    go.transform.localScale *= scale;
                    enabled = true;
                }
                else {
                    enabled = false;
                }
            }

            go.SetActive(enabled);
        }
    }

    // Update is called once per frame
    void Update() {
        if (isPassive) {
            return;
        }
        // A ground-targeting unit holds still, neither moving nor aiming, while its missile
        // countdown runs.
        if (targetGround) {
            // Stop while firing scud missile
            if ((Time.time - timeToLaunch) < fuseDelay) {
                return;
            }
        }
        // Aim is advanced by one step before the fire checks, so mRotationOK and mElevationOK
        // reflect this frame's aim.
        MoveIt();
        Rotate();
        Elevate();

        mFrameCount++;

        if (autoTarget && target == null) {
            target = FindTarget();
        }

        if (!autoFire) {
            return;
        }
        // While reloading, no round is fired and prevShot stays the same, so the counter climbs
        // once per passing frame until it reaches mMaxBurst. The frame that starts reloading still
        // fires one round.
        if (targetInRange() && ReadyToFire()) {
            if (mRotationOK && mElevationOK) {
                if (burstMode) {
                    if (mReloading) {
                        if (mBurstCount >= mMaxBurst) {
                            mCurrMaxBurst = UnityEngine.Random.Range(mMaxBurst / 2, mMaxBurst * 3 / 2);
                            mBurstCount = 0;
                            mReloading = false;
                        }
                    }
                    else {
                        if (mBurstCount >= mCurrMaxBurst) {
                            mBurstCount = 0;
                            mReloading = true;
                        }
                        fireAtFighter();
                    }
                    mBurstCount++;
                }
                else {
                    fireAtFighter();
                }
            }
        }
        else {
            // Once the target leaves range, any pending launch is cancelled and the HUD warning
            // raised for it is withdrawn.
            if (hudUpdated) {
                timeToLaunch = -1;
                hudUpdated = false;
                if (mHudController != null) {
                    mHudController.DecrMissileWarning(target);
                }
            }
        }

        // The unit is removed once it crosses the world's left edge.
        if (transform.position.x <= Utils._GetWorldLL().x) {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Each check below is applied in turn, with no early exit: a target must exist, the round
    /// limit must not be reached, and reloadTime must have passed since prevShot.
    /// </summary>
    private bool ReadyToFire() {
        bool bReadyToFire = true;

        if (target == null) {
            bReadyToFire = false;
        }

        if (DoLimitRounds && numRounds >= maxRounds) {
            bReadyToFire = false;
        }
        if ((Time.time - prevShot) < reloadTime) {
            bReadyToFire = false;
        }

        return bReadyToFire;
    }

    /// <summary>
    /// A player target must fly above launchHeight / visibility. For example, launchHeight 10 at
    /// stealth 0.5 (visibility 0.5) requires y &gt; 20. Any other target passes. Callers check that
    /// target is not null first.
    /// </summary>
    private bool LaunchHeightOK() {
        if (target.tag.Equals("Player")) {
            if (target.transform.position.y > (launchHeight / mTargetVisibility)) {
                return true;
            }
            return false;
        }
        return true;
    }

    private void Rotate() {
        if (target == null) {
            return;
        }

        if (!LaunchHeightOK()) {
            return;
        }

        if (mTurret == null || target == null || mTurretLoc == null || mBarrelTip == null) {
            return;
        }

        // Stays false until the yaw gap falls under degsPer, which blocks firing while the turret
        // turns.
        mRotationOK = false;

        mLocalFromDir = (mBarrelTip.transform.position - mTurretLoc.transform.position);
        mLocalToDir = (target.transform.position - mTurretLoc.transform.position);

        // Yaw of the barrel and of the target around the turret pivot, taken as atan2(x, z) in the
        // horizontal plane. DeltaAngle gives the signed shortest gap in −180 to 180.
        mBarrelAngle = Mathf.Atan2(mLocalFromDir.x, mLocalFromDir.z) * Mathf.Rad2Deg;
        mTargetAngle = Mathf.Atan2(mLocalToDir.x, mLocalToDir.z) * Mathf.Rad2Deg;

        mAngleDiff = Mathf.DeltaAngle(mBarrelAngle, mTargetAngle);

        if (Mathf.Abs(mAngleDiff) < degsPer) {
            mRotationOK = true;
        }
        else {
            if (mAngleDiff < 0) {
                mTurret.transform.Rotate(0, -degsPer, 0, Space.World);
            }
            else {
                mTurret.transform.Rotate(0, degsPer, 0, Space.World);
            }
        }
    }

    /// <summary>
    /// Scratch angles shared by Rotate and Elevate. Each overwrites them every frame, so they carry
    /// no state between calls.
    /// </summary>
    float mBarrelAngle = 0.0f;
    float mTargetAngle = 0.0f;
    float mAngleDiff = 0.0f;

    private void Elevate() {
        if (target == null) {
            return;
        }

        if (!LaunchHeightOK()) {
            return;
        }

        if (mBarrel == null || target == null || mBarrelLoc == null || mBarrelTip == null) {
            return;
        }
        mElevationOK = false;

        mLocalFromDir = (mBarrelTip.transform.position - mBarrelLoc.transform.position);
        mLocalToDir = (target.transform.position - mBarrelLoc.transform.position);
        // Pitch is taken in the x–y plane. Ground and base targets use a ballistic angle, and air
        // targets use the straight line of sight.
        mBarrelAngle = Mathf.Atan2(mLocalFromDir.y, mLocalFromDir.x) * Mathf.Rad2Deg;
        mTargetAngle = 0.0f;
        if (targetGround || targetBase) {
            mTargetAngle = CalculateProjectileFiringSolution(mBarrelTip.transform.position, target.transform.position);
        }
        else {
            mTargetAngle = Mathf.Atan2(mLocalToDir.y, mLocalToDir.x) * Mathf.Rad2Deg;
        }

        // Convert to 90 or 180 degree dregrees
        if (mBarrelAngle > 90.0f) {
            mBarrelAngle = 180.0f - mBarrelAngle;
        }
        if (mTargetAngle > 90.0f) {
            mTargetAngle = 180.0f - mTargetAngle;
        }

        mAngleDiff = Mathf.DeltaAngle(mBarrelAngle, mTargetAngle);

        if (Mathf.Abs(mAngleDiff) < degsPer) {
            mElevationOK = true;
        }
        else {
            if (mAngleDiff < 0.0f) {
                // The barrel steps toward the target angle but skips any step that would leave the
                // range from minElevation to maxElevation.
                if ((mBarrelAngle - degsPer) > minElevation) {
                    mBarrel.transform.Rotate(0, 0, degsPer, Space.World);
                }
            }
            else {
                if ((mBarrelAngle + degsPer) < maxElevation) {
                    mBarrel.transform.Rotate(0, 0, -degsPer, Space.World);
                }
            }
        }
    }

    private bool targetInRange() {
        if (target == null) {
            return false;
        }

        if (!LaunchHeightOK()) {
            return false;
        }
        float dist = Vector3.Distance(transform.position, target.transform.position);
        // Range shrinks with stealth, and the 0.001 visibility floor keeps it above zero.
        if (dist <= (range * mTargetVisibility)) {
            return true;
        }
        return false;
    }

    void setAutoFireOn() {
        autoFire = true;
    }

    private void fireAtFighter() {
        Rigidbody objectInstance;

        // Disable arc for AA machine guns
        bool elevateWeapon = true;
        // Shells arc only against non-player targets and never for missile launchers. The player
        // gets direct lead fire instead.
        if (target.tag == "Player") {
            elevateWeapon = false;
        }
        // Disable arc for AT machine guns
        if (DoLaunchMissile) {
            elevateWeapon = false;
        }

        if (elevateWeapon) {
            // Without an ammo location, the shell starts 1.4 units above the unit's pivot.
            Vector3 pos = transform.position + (Vector3.up * 1.4f);
            if (mAmmoLoc != null) {
                pos = mAmmoLoc.transform.position;
            }
            SmokeParticlesOn();

            if (IsPooled) {
                objectInstance = ObjectPoolManager.GetObject(bulletObject, pos, Quaternion.identity);
            }
            else {
                objectInstance = Instantiate(bulletObject, pos, Quaternion.identity) as Rigidbody;
                if (SceneLoader.inst != null) {
                    objectInstance.transform.localScale *= SceneLoader.inst.GetScaleFactor();
                    SceneLoader.inst.AddObject(objectInstance.gameObject);
                }
            }

            if (mBoom != null && mAudio != null) {
                mAudio.PlayOneShot(mBoom);
            }

            // Elevation has no effect on this. Only direction matters
            Vector3 shotDir = Vector3.zero;
            if (mBarrelTip != null && mBarrelLoc != null) {
                shotDir = (mBarrelTip.transform.position - mBarrelLoc.transform.position);
            }
            else {
                shotDir = target.transform.position - mAmmoLoc.transform.position;
            }
            if (objectInstance != null) {
                // Friendly rounds get a random 0.9–1.3 speed factor.
                objectInstance.velocity = shotDir.normalized * BulletSpeed;
                if (gameObject.tag.Equals("Friendly")) {
                    objectInstance.velocity *= UnityEngine.Random.Range(0.9f, 1.3f);
                }
            }
        }
        else if (DoLaunchMissile) {
            // Need to wait until it's pointing at the target
            if (timeToLaunch < 0) {
                timeToLaunch = Time.time;
                return;
            }
            if ((Time.time - timeToLaunch) < fuseDelay) {
                // The HUD warning is raised once per launch, while the countdown runs.
                if (!hudUpdated) {
                    hudUpdated = true;
                    if (HudController.inst != null) {
                        HudController.inst.IncrMissileWarning(target);
                    }
                }
                return;
            }

            // Fallback spawn is 3 units up at z = 0, facing world forward. With ammo and barrel
            // markers the missile points along the barrel, from barrel pivot to ammo location.
            Vector3 pos = new Vector3(transform.position.x, transform.position.y + 3, 0);
            Quaternion viewRotation = Quaternion.identity;
            if (mAmmoLoc != null) {
                pos = mAmmoLoc.transform.position;
                if (mBarrelLoc != null) {
                    Vector3 barrelDir = pos - mBarrelLoc.transform.position;
                    viewRotation = Quaternion.LookRotation(barrelDir);
                }
            }

            if (IsPooled) {
                objectInstance = ObjectPoolManager.GetObject(bulletObject, pos, viewRotation);
            }
            else {
                objectInstance = Instantiate(bulletObject, pos, viewRotation) as Rigidbody;
                if (SceneLoader.inst != null) {
                    objectInstance.transform.localScale *= SceneLoader.inst.GetScaleFactor();
                }
            }
            FlyMissile fm = objectInstance.GetComponent(typeof(FlyMissile)) as FlyMissile;
            if (fm != null) {
                fm.SetTarget(target);
            }
            if (SceneLoader.inst != null) {
                SceneLoader.inst.AddObject(objectInstance.gameObject);
            }

            // Resets so the next target starts a new countdown and a new warning.
            timeToLaunch = -1;
            hudUpdated = false;

            // Hides one visible missile model per launch, in Missile_1, Missile_2 order. Launching
            // continues after the list is empty.
            if (mMissileList.Count > 0) {
                mMissileList[0].SetActive(false);
                mMissileList.RemoveAt(0);
            }
        }
        else {
            // Rounds aimed at the player start 3 units above the pivot unless CreateBullet finds
            // an ammo location.
            Vector3 pos = transform.position + ((Vector3.up) * 3);

            objectInstance = CreateBullet(pos);

            // Lead the aircraft using its velocity. The shooter is treated as stationary, so the
            // shooter velocity is zero. Only the direction is kept and scaled to BulletSpeed.
            // Without an ammo location the round leaves from pos, as CreateBullet places it.
            Vector3 from = mAmmoLoc != null ? mAmmoLoc.transform.position : pos;
            Vector3 interceptPos = PhysicsUtils.FirstOrderIntercept(from, Vector3.zero,
                                                    BulletSpeed, target.transform.position, SceneLoader.inst.GetAircraft().GetVelocity())
                                                    - from;
            interceptPos = interceptPos.normalized * BulletSpeed;
            if (objectInstance != null) {
                objectInstance.velocity = interceptPos;
            }
        }
        // Every branch that gets here has fired. The early returns in the missile branch skip
        // this, so the countdown does not restart the reload timer.
        numRounds++;
        prevShot = Time.time;
    }

    /// <summary>
    /// angle is in radians, and angles past π/2 are folded to π − angle. The horizontal distance x
    /// sets the direction's rise to x·tan(angle), and the target's height difference y adds
    /// y/tan(angle) to x. Speed comes from the range formula v = √(x·g / sin 2a). For example, x
    /// 100, y 0, a 45°, g 9.81 gives v ≈ 31.3.
    /// </summary>
    void SetBallisticVelocity(Rigidbody rb, Vector3 from, Vector3 to, float angle) {
        if (angle > 1.5708f) {
            angle = 3.14159f - angle;
        }

        Vector3 dist = to - from;
        float y = dist.y;
        dist.y = 0;
        float x = dist.magnitude;
        float tana = Mathf.Tan(angle);
        dist.y = x * tana;
        x += y / tana;

        float v = Mathf.Sqrt(x * Physics.gravity.magnitude / Mathf.Sin(2 * angle));
        if (gameObject.tag.Equals("Friendly")) {
            v *= UnityEngine.Random.Range(0.9f, 1.3f);
        }
        else {
            v *= UnityEngine.Random.Range(1.0f, 1.2f);
        }
        // A negative value under the root, or a zero-length direction, leaves the rigidbody's
        // velocity unchanged.
        if (Utils.IsValidVector(dist) && !float.IsNaN(v)) {
            rb.velocity = v * dist.normalized;
        }
    }

    /// <summary>
    /// An ammo location overrides the given position. The round takes the unit's rotation, triggers
    /// the muzzle particles and light, and is returned without a velocity for the caller to set.
    /// </summary>
    Rigidbody CreateBullet(Vector3 pos) {
        if (mAmmoLoc != null) {
            pos = mAmmoLoc.transform.position;
        }
        SmokeParticlesOn();

        Rigidbody rb = null;
        if (IsPooled) {
            rb = ObjectPoolManager.GetObject(bulletObject, pos, transform.rotation);
        }
        else {
            rb = Instantiate(bulletObject, pos, transform.rotation) as Rigidbody;
            if (SceneLoader.inst != null) {
                rb.transform.localScale *= SceneLoader.inst.GetScaleFactor();
                SceneLoader.inst.AddObject(rb.gameObject);
            }
        }

        if (mMuzzleFlash != null) {
            mMuzzleFlash.Emit(1);
        }
        if (mMuzzleSmoke != null) {
            mMuzzleSmoke.Emit(1);
        }

        StartCoroutine(FlashMuzzle());

        return rb;
    }

    /// <summary>
    /// Lights the muzzle for 0.25 s. Each shot starts its own coroutine.
    /// </summary>
    public IEnumerator FlashMuzzle() {
        if (mMuzzleLight != null) {
            mMuzzleLight.SetActive(true);
            yield return new WaitForSeconds(0.25f);
            mMuzzleLight.SetActive(false);
        }
    }

    /*
     *  Enemy targets friendly during defend mission
     */
    void OnCollisionEnter(Collision collision) {
        if (collision.gameObject.layer == 8) {  // This would be the bullet
            return;
        }

        // A passive unit reacts only to contact from an object named AnimatedComponent.
        if (isPassive) {
            if (!collision.gameObject.name.Equals("AnimatedComponent")) {
                return;
            }
        }

        if (gameObject.tag == "Friendly") {
            if (collision.gameObject.name.StartsWith("TheBase")) { // Tank made it to base
                // Only spawned clones count as reaching the base. mCollisionChecked stops a second
                // contact from counting again before Destroy takes effect.
                if (gameObject.name.EndsWith("(Clone)") && !mCollisionChecked) {
                    mCollisionChecked = true;
                    mHudController.IncrNumSafeFriendlies();
                    Destroy(gameObject);
                    return;
                }
            }
        }

        if (gameObject.tag == "Enemy") {
            // An enemy hit by a friendly tank or machine-gun round loses just 1 health and
            // returns, skipping the damage table below.
            if (collision.gameObject.name.StartsWith("weapon Friendly Tank Round") ||
                collision.gameObject.name.StartsWith("weapon Friendly 50c Bullet")) {
                mCurHealth -= 1;
                return;
            }
        }

        // Branches are tested in order and only the first match applies. Bomb, tank round, missile
        // and Hydra hits cost 1000/Armour, which kills outright from full health.
        if (collision.gameObject.name.StartsWith("Weapon_bomb_1000") || collision.gameObject.name.StartsWith("Detonator-Bomb-1000")) {
            mCurHealth -= 1000 / Armour;
        } else if (collision.gameObject.tag == "bullet") {
            if (collision.gameObject.name.StartsWith("weapon bulletObject S")) {
                mCurHealth -= 20 / Armour;
            }
            else if (collision.gameObject.name.StartsWith("weapon bulletObject M")) {
                mCurHealth -= 35 / Armour;
            }
            else if (collision.gameObject.name.StartsWith("weapon bulletObject L")) {
                mCurHealth -= 50 / Armour;
            }
            else {
                mCurHealth -= 5 / Armour;
            }

        }
        else if (collision.gameObject.tag == "schrapnel") {
            mCurHealth -= 100 / Armour;
        }
        else if (collision.gameObject.tag == "tankround" || collision.gameObject.tag == "missile" || collision.gameObject.name.StartsWith("Detonator-Hydra")) {
            mCurHealth -= 1000 / Armour;
        }
        else if (collision.gameObject.name.Equals("AnimatedComponent")) {
            if (gameObject.name.StartsWith("Waypoint")) {
                GameObject aircraft = collision.transform.parent.gameObject;
                FlyJet fj = aircraft.GetComponent<FlyJet>();
                if (fj != null && fj.IsFlightLeftToRight()) {
                    Destroy(gameObject);
                }
            }
            else {
                DestroyGo();
            }
        }
        else if (collision.gameObject.tag == "missile") {
            DestroyGo();
        }

        // Health at or below zero only destroys the unit when a Detonator prefab is assigned.
        if (mCurHealth <= 0 && this.Detonator != null) {
            GameObject go = Instantiate(this.Detonator, transform.position, Quaternion.identity);
            if (SceneLoader.inst != null) {
                SceneLoader.inst.AddObject(go);
            }
            DestroyGo();
        }
    }

    /// <summary>
    /// Spawns the detonator and removes the unit at once, with no wreck and no HUD score or loss
    /// update.
    /// </summary>
    public void DestroyAndExplode() {
        GameObject go = Instantiate(this.Detonator, transform.position, Quaternion.identity);
        if (SceneLoader.inst != null) {
            SceneLoader.inst.AddObject(go);
        }
        Destroy(gameObject);
    }

    private void DestroyGo() {
        if (mHudController != null) {
            if (hudUpdated) {
                mHudController.DecrMissileWarning(target);
            }
            // Counted once, as the wreck is, when this runs twice before the destroy takes effect.
            if (gameObject.tag == "Friendly" && !mWreckCreated) {
                mHudController.IncrNumKilledFriendlies();
            }
            else if (gameObject.tag == "Enemy" && !mWreckCreated) {
                mHudController.AddScore(Utils.EnemyScore(gameObject.name));
            }
            if (gameObject.name.StartsWith("Enemy_Scud")) {
                mHudController.StopScudCountdown(gameObject);
            }
        }

        Vector3 tempPos = gameObject.transform.position;
        // Move wreck few feet one way or the other
        if (tempPos.z < 0) {
            tempPos.z -= 2;
        }
        else {
            tempPos.z += 2;
        }

        if (!mWreckCreated) {
            string prefab = Utils.GetWreckPrefab(gameObject);
            GameObject go = Instantiate(Resources.Load(prefab, typeof(GameObject))) as GameObject;
            if (SceneLoader.inst != null) {
                go.transform.localScale *= SceneLoader.inst.GetScaleFactor();
                SceneLoader.inst.AddObject(go);
            }

            // The wreck is dropped to terrain height and tilted to the terrain normal.
            tempPos.y = Terrain.activeTerrain.SampleHeight(tempPos) + Terrain.activeTerrain.transform.position.y;
            go.transform.position = tempPos;
            Utils.RotateNormalToTerrain(go.transform, mTerrainCollider);

            if (mSceneLoader != null) {
                mSceneLoader.AddObject(go);
            }
            mWreckCreated = true;
        }
        Destroy(gameObject);
    }

    public void SetTarget(GameObject go) {
        // For a player target with a FlyJet, visibility comes from its stealth factor. Other
        // targets use full visibility (stealth 0).
        if (go != null && go.tag == "Player") {
            FlyJet flyJet = go.GetComponent<FlyJet>();
            if (flyJet != null) {
                SetTargetVisibility(flyJet.GetStealthFactor());
            }
        }
        else {
            SetTargetVisibility(0.0f);
        }
        target = go;
    }

    private void SetTargetVisibility(float stealth) {
        mTargetVisibility = 1.0f - stealth;
        // Stealth of 1 would give zero visibility. The 0.001 floor keeps the division in
        // LaunchHeightOK finite and leaves a tiny range.
        if (Mathf.Approximately(mTargetVisibility, 0.0f)) {
            mTargetVisibility = 0.001f;
        }
    }

    /// <summary>
    /// MoveIt applies this z on its next call.
    /// </summary>
    public void SetZLocation(float z) {
        mZLoc = z;
    }

    public float GetOrigZLocation() {
        return mOrigZLoc;
    }

    // Calculates a firing solution for a projectile in an arc to hit a moving target assuming a constant speed
    // Returns angle required to hit target
    float CalculateProjectileFiringSolution(Vector3 from, Vector3 to) {
        // Non-player targets use FlyCanon's angle solver and fall back to 45° when it finds no
        // solution.
        if (!target.tag.Equals("Player")) {
            float? ang = 0;
            FlyCanon.CalculateAngleToHitTarget(from, to, BulletSpeed, false, out ang);
            if (!ang.HasValue) {
                ang = 45.0f;
            }
            return ang.Value;
        }

        float v = BulletSpeed;
        float h = 0.0f;

        Vector2 from2d = new Vector2(from.x, from.z);
        Vector2 to2d = new Vector2(to.x, to.z);
        float dist = Vector2.Distance(from2d, to2d);

        // h is the target's height above the muzzle plus Altitude. It is the y in the launch-angle
        // formula θ = atan((v² ± √(v⁴ − g(g·d² + 2h·v²))) / (g·d)).
        h = -(from.y - to.y) + this.Altitude;

        float gravity = Mathf.Abs(Physics.gravity.y);

        float distSq = dist * dist;
        float vSq = v * v;
        float vSqSq = v * v * v * v;
        float secTerm;
        float radical = vSqSq - gravity * (gravity * distSq + 2 * h * vSq);
        // A negative radical means BulletSpeed cannot reach the point, so 45° is returned.
        if (radical < 0.0f) {
            return 45.0f;
        }

        // Targets farther than v/2 in 3D get the low arc. Closer ones get the high arc. For
        // example, v 100, d 500, h 0 gives a radical ≈ 8714.4 and a low arc of atan(1285.6/4905) ≈
        // 14.7°.
        if (Vector3.Distance(from, to) > (v / 2)) {
            secTerm = vSq - Mathf.Sqrt(vSqSq - gravity * (gravity * distSq + 2 * h * vSq));
        }
        else {
            secTerm = vSq + Mathf.Sqrt(vSqSq - gravity * (gravity * distSq + 2 * h * vSq));
        }
        float term1 = gravity * dist;
        float angle = Mathf.Atan(secTerm / term1);

        return angle * Mathf.Rad2Deg;
    }

    /// <summary>
    /// Collects child missile models named Missile_1, Missile_2 and so on, stopping at the first
    /// missing number.
    /// </summary>
    private void AddMissiles() {
        mMissileList = new List<GameObject>();
        int counter = 1;
        while (true) {
            string goName = "Missile_" + counter++;
            GameObject missile = Utils.GetChildGameObject(gameObject, goName);
            if (missile == null) {
                break;
            }
            mMissileList.Add(missile);
        }
    }

    /// <summary>
    /// Lists every Enemy-tagged object and then every Friendly-tagged one, skipping those whose
    /// names begin with TheBase.
    /// </summary>
    private void AddObjects() {
        mObjectList = new List<GameObject>();

        for (int i = 0; i < 2; i++) {
            string tag = "Friendly";
            if (i == 0) {
                tag = "Enemy";
            }
            GameObject[] tankGos = GameObject.FindGameObjectsWithTag(tag);
            foreach (GameObject go in tankGos) {
                if (go.name.StartsWith("TheBase")) {
                    continue;
                }
                mObjectList.Add(go);
            }
        }
    }

    private void MoveIt() {
        if (force == 0.0f) {
            return;
        }
        mLocalPos = gameObject.transform.position;
        // Positive force moves toward −x. For example, force 7 at a frame time of 0.02 s moves
        // 0.14 units.
        mLocalPos.x -= (Time.deltaTime * force);

        if (checkStop) {
            // A stopAt of 10000 switches stopping off for good. Otherwise the unit holds its
            // position once the next step would pass stopAt in its direction of travel.
            if (checkStop && Mathf.Approximately(stopAt, 10000.0f)) {
                checkStop = false;
            }
            if (force >= 0.0f && mLocalPos.x < stopAt) {
                return;
            }
            if (force <= 0.0f && mLocalPos.x > stopAt) {
                return;
            }
        }

        if (Terrain.activeTerrain != null) {
            mLocalPos.y = Terrain.activeTerrain.SampleHeight(mLocalPos) + Terrain.activeTerrain.transform.position.y;
        }

        mLocalPos.z = mZLoc;
        transform.position = mLocalPos;

        // The terrain-normal alignment runs every fifth frame only.
        if (mFrameCount % 5 == 0) {
            Utils.RotateNormalToTerrain(transform, mTerrainCollider);
        }
    }

    private GameObject FindTarget() {
        // Ground targeting picks the nearest unit by squared distance on the opposing tag. An
        // object named exactly TheBase wins at once when targetBase is set, even if a nearer unit
        // was seen first.
        if (targetGround) {
            GameObject[] opponents = null;
            if (gameObject.tag.Equals("Friendly")) {
                opponents = GameObject.FindGameObjectsWithTag("Enemy");
            }
            else {
                opponents = GameObject.FindGameObjectsWithTag("Friendly");
            }
            GameObject closest = null;
            float dist = Mathf.Infinity;
            Vector3 position = transform.position;
            foreach (GameObject go in opponents) {
                if (go.name.Equals("TheBase") && targetBase) {
                    closest = go;
                    break;
                }
                Vector3 diff = go.transform.position - position;
                float curDist = diff.sqrMagnitude;
                if (curDist < dist) {
                    closest = go;
                    dist = curDist;
                }
            }
            return closest;
        }
        else {
            return GameObject.FindGameObjectWithTag("Player");
        }
    }

    private ParticleSystem.EmissionModule mSmokeParticles;
    private ParticleSystem.EmissionModule mSmokeFireball;

    private Light mSmokeLight;

    /// <summary>
    /// These set the emission rates on the modules taken from the smoke puff's particle systems.
    /// </summary>
    private void SmokeParticlesOff() {
        mSmokeParticles.rate = new ParticleSystem.MinMaxCurve(0.0f);
        mSmokeFireball.rate = new ParticleSystem.MinMaxCurve(0.0f);
        if (mSmokeLight != null) {
            mSmokeLight.enabled = false;
        }
    }

    private void SmokeParticlesOn() {
        // Without a smoke puff there are no emission modules to set.
        if (smokepuffObject == null) {
            return;
        }
        // Opening smoke is emitted at 500 per second, then switched off after min(0.9·reloadTime,
        // 0.2) s. That is 0.2 s for reloadTime 2 and 0.09 s for 0.1.
        mSmokeParticles.rate = new ParticleSystem.MinMaxCurve(500.0f);
        mSmokeFireball.rate = new ParticleSystem.MinMaxCurve(500.0f);
        if (mSmokeLight != null) {
            mSmokeLight.gameObject.SetActive(true);
            mSmokeLight.enabled = true;
        }
        Invoke("SmokeParticlesOff", Mathf.Min(reloadTime * 0.90f, 0.2f));
    }

    /// <summary>
    /// Stop position on x used by MoveIt. The value 10000 disables stopping.
    /// </summary>
    public float stopAt = 0;

    /// <summary>
    /// Builds one smoke puff under the ammo location and reuses it for every shot. Start must have
    /// found mAmmoLoc before calling this. The smoke and fireball modules are cached, and the first
    /// light found is cached with them. The puff ends switched off, until SmokeParticlesOn fires
    /// it.
    /// </summary>
    void CreateSmokePuff() {
        if (smokepuffObject == null) {
            return;
        }

        GameObject go = GameObject.Instantiate(smokepuffObject.gameObject);
        if (go != null) {
            go.transform.parent = mAmmoLoc.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.rotation = Quaternion.identity;

            GameObject child = Utils.GetChildGameObject(go, "S-Detonator-smoke");
            if (child != null) {
                ParticleSystem ps = child.GetComponent<ParticleSystem>();
                mSmokeParticles = ps.emission;
                mSmokeParticles.enabled = true;
            }

            child = Utils.GetChildGameObject(go, "S-Detonator-fireball");
            if (child != null) {
                Debug.Log("Detonator fireball found in " + go.name);
                ParticleSystem ps = child.GetComponent<ParticleSystem>();
                mSmokeFireball = ps.emission;
                mSmokeFireball.enabled = true;
            }

            Light[] lights = go.GetComponentsInChildren<Light>(true);
            if (lights != null && lights.Length > 0) {
                mSmokeLight = lights[0];
            }
            SmokeParticlesOff();
        }
    }
}
