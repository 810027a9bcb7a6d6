/*
 * Tracks every registered ground vehicle and other marked objects, drives the radar, the
 * left/right off-screen indicators and the weapon reticles, and manages vehicle targeting and
 * depth lanes. Each object is wrapped in an ActiveGo that holds its radar blip and MoveTank. Start
 * launches UpdateHUD, which loops every mWaitTime. Each pass prunes inactive vehicles, keeps
 * mVehicleList close to ascending x order, places blips, counts off-screen enemies, periodically
 * retargets vehicles and steps them between lanes. Aiming code calls SetAmmoTarget, which locks
 * the highest-threat enemy near the predicted hit point, skipping anything in the attack list, and
 * then moves and blinks the reticle for the selected weapon. mScreenLL and mScreenUR are refreshed
 * by each HUD pass and read by IsPointInRange, so range tests use the bounds from the latest pass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SceneHelper : MonoBehaviour {
    public Image _radarEnemy;
    public Image _radarFriendly;
    public Image _radarPlayer;
    public GameObject _radarPanel;
    public Text _leftText;
    public Text _rightText;
    public Image _leftArrow;
    public Image _rightArrow;
    public GameObject _friendlies;
    public GameObject _enemies;
    public GameObject _bulletTarget;
    public GameObject _bombTarget;
    public GameObject _rocketTarget;

    /// <summary>
    /// Singleton set in Awake; a later instance destroys its own GameObject.
    /// </summary>
    public static SceneHelper inst = null;

    private FlyJet mFlyJet;

    private int numEnemies;
    private int numFriendlies;
    private int numEnemiesAlive;
    private int numFriendliesAlive;

    /// <summary>
    /// Kept in ascending x order by AddActiveGo and by one adjacent swap per HUD pass. SetTarget
    /// and CheckSlowVehicleAhead walk neighbouring indices and rely on that order.
    /// </summary>
    private List<ActiveGo> mVehicleList = new List<ActiveGo>();
    /// <summary>
    /// Objects from AddOther: drawn on the radar and pruned when destroyed, but never counted,
    /// targeted or moved between lanes.
    /// </summary>
    private List<ActiveGo> mOtherList = new List<ActiveGo>();

    private Vector3 mWorldUR;
    private Vector3 mWorldLL;
    /// <summary>
    /// Inverse extents let the radar mapping multiply instead of divide. mWorldHeightInv spans from
    /// the bottom bound up to mWorldHeightMaxY, while mWorldHeightActualInv spans the full world
    /// height.
    /// </summary>
    private float mWorldWidthInv;
    private float mWorldHeightInv;
    private float mWorldHeightActualInv;
    private float mWorldHeightMaxY = 100; // worldHeight / mWorldHeightMaxY determines the altitude to band movement on radar
    private RectTransform mRectRadarPanel;

    /// <summary>
    /// mFrameCount advances once per HUD pass. SetTarget only acts when mFrameCount % 100 equals
    /// mFrameCountMod, a random offset from 0 to 99, so retargeting happens once every 100 passes.
    /// </summary>
    private int mFrameCount;
    private int mFrameCountMod;

    private float mWaitTime = .1f;

    /// <summary>
    /// Spacing unit for lane logic: vehicles within 1.5 * 20 = 30 units may trigger overtaking, and
    /// an overtake ends once the gap reaches 0.5 * 20 = 10 units.
    /// </summary>
    private float mCheckDist = 20;

    private GameObject mBase;

    /// <summary>
    /// GameObjects skipped by SetAmmoTarget; AddAttackTarget keeps them unique.
    /// </summary>
    private List<GameObject> mTargetAttackList = new List<GameObject>();

    private bool mDimmed;

    /// <summary>
    /// A new garbled clip is only triggered once mGarbledLength seconds have passed since
    /// mGarbledStart.
    /// </summary>
    private float mGarbledLength;
    private float mGarbledStart;

    /// <summary>
    /// Rest positions and scale of the reticles, captured in Awake and restored by ResetTargets and
    /// ResetBlinkTarget.
    /// </summary>
    private Vector3 mBombTargetOrigPos;
    private Vector3 mBulletTargetOrigPos;
    private Vector3 mRocketTargetOrigPos;
    private Vector3 mTargetOrigScale;
    /// <summary>
    /// Currently locked enemy. SetAmmoTarget drops it when its object is gone, already attacked, or
    /// out of range.
    /// </summary>
    private ActiveGo mAmmoTarget;
    private Vector3 mScreenUR = Vector3.zero;
    private Vector3 mScreenLL = Vector3.zero;

    private GameObject mTargetToBlink;
    /// <summary>
    /// Non-null while a BlinkTarget loop runs, so DisplayAmmoTarget never starts a second one.
    /// </summary>
    private Coroutine mBlinkCoroutine;

    /// <summary>
    /// Destroy only takes effect at the end of the frame, so a duplicate instance still runs the
    /// reticle captures below.
    /// </summary>
    void Awake() {
        if( inst == null ) {
            inst = this;
        } else
        if( inst != null ) {
            Destroy( gameObject );
        }

        // These must be read before anything moves or scales the reticles, because ResetTargets
        // restores exactly these values.
        mBombTargetOrigPos = _bombTarget.transform.position;
        mRocketTargetOrigPos = _rocketTarget.transform.position;
        mBulletTargetOrigPos = _bulletTarget.transform.position;
        mTargetOrigScale = _bombTarget.transform.localScale;
    }

    void Start () {
        mRectRadarPanel = _radarPanel.GetComponent<RectTransform>();

        mWorldUR = Utils._GetWorldUR();
        mWorldUR.x += 50; // to spill beyond right edge of radar
        mWorldLL = Utils._GetWorldLL();
        mWorldLL.x -= 50; // to spill beyond left edge of radar

        // Example: with widened bounds running from -550 to 550, mWorldWidthInv is 1/1100, so x =
        // 0 maps to 0.5 of the radar width.
        mWorldWidthInv = 1f / (mWorldUR.x - mWorldLL.x);
        mWorldHeightInv = 1f / (mWorldHeightMaxY - mWorldLL.y);
        mWorldHeightActualInv = 1f / (mWorldUR.y - mWorldLL.y);

        // Random phase spreads the periodic retarget pass away from a fixed frame.
        mFrameCountMod = UnityEngine.Random.Range( 0, 100 );

        Scene scene = Utils.GetScene();
        if( scene != null ) {
            // Both settings are compared upper-cased, so "Midday" also matches; under these skies
            // all three reticles are recoloured white.
            if( scene.SkySetting.ToUpper().Equals("MIDDAY") || scene.SkySetting.ToUpper().Equals("DAWN") ) {
                Utils.ChangeGameObjectColor( _bulletTarget, Color.white );
                Utils.ChangeGameObjectColor( _bombTarget, Color.white );
                Utils.ChangeGameObjectColor( _rocketTarget, Color.white );
            }
        }

        StartCoroutine( UpdateHUD() );
    }

    /// <summary>
    /// Loops forever. StartCoroutine runs each child body up to its first yield immediately, so the
    /// radar, indicator and audio updates all happen inside this pass, and their trailing waits
    /// delay nothing here.
    /// </summary>
    IEnumerator UpdateHUD() {

        while( true ) {
            // Aircraft and other blips are placed before the vehicle loop; vehicle blips are
            // placed inside it.
            StartCoroutine( UpdateRadar() );

            mFrameCount++;

            int numRight = 0;
            int numLeft = 0;

            int ne = 0;
            int nf = 0;

            mScreenUR = Utils._GetScreenUR();
            mScreenLL = Utils._GetScreenLL();

            int numJetNearFriendlies = 0;

            // The list is modified while it is walked: removals step i back, and swaps move the
            // current element left.
            for( int i=0; i<mVehicleList.Count; i++ ) {
                ActiveGo ago = mVehicleList[i];
                MoveTank mt = null;
                float x = ago.GetX();
                if( ago != null && ago.GetGo() != null ) {
                    mt = ago.GetMoveTank();
                    x = ago.GetX();
                }

                // An enemy with negative force past the widened right bound sets the
                // TERRORISTSESCAPE end type and calls SetBaseDestroyed. This check runs on every
                // pass for as long as the vehicle stays listed.
                if( ago.IsEnemy() && mt != null && mt.force < 0 && x >= mWorldUR.x  ) { // terrorist escaped
                    if( DialogManager.inst != null ) {
                        DialogManager.inst.SetEndType( DialogManager.EndType.TERRORISTSESCAPE );
                    }
                    if( SceneLoader.inst != null ) {
                        SceneLoader.inst.SetBaseDestroyed();
                    }
                }

                // After RemoveAt, i-- makes the element that slid into slot i get visited next.
                if( ago.GetGo() == null || ago.GetGo().activeSelf == false ) {
                    ago.EnableBlip( false );
                    mVehicleList.RemoveAt(i--);
                }
                else {
                    // One bubble step per pass: a vehicle that passes several others climbs only
                    // one slot per pass, so the ordering is eventually sorted rather than exact.
                    Swap( i );

                    if( ago.IsEnemy() ) {
                        ne++;
                    }
                    else
                    if( ago.IsFriendly() ) {
                        nf++;
                    }

                    // Friendlies near the jet are only counted while no garbled clip is still
                    // playing.
                    if( ago.IsFriendly() && mFlyJet != null && Time.time - mGarbledStart >= mGarbledLength &&
                        mFlyJet.IsPlayGarbledAudio( ago.GetX() ) ) {
                        numJetNearFriendlies++;
                    }

                    if( ago.GetGo() == null ) {
                        ago.EnableBlip( false );
                    } else {
                        UpdateVehicleInRadar( ago );
                    }

                    // Enemies right of the visible screen feed the right indicator and those left
                    // of it feed the left one; enemies on screen count toward neither.
                    if( ago.GetGo()!=null && ago.IsEnemy() && ago.GetX() > mScreenUR.x ) {
                        numRight++;
                    }
                    if( ago.GetGo()!=null && ago.IsEnemy() && ago.GetX() < mScreenLL.x ) {
                        numLeft++;
                    }

                    // SetTarget returns early except on the periodic pass, while lane handling
                    // runs on every pass.
                    SetTarget( i );
                    SetZLocation( i );
                }
            }

            // Alive counts are replaced by this pass's tally, overriding the increments done in
            // AddEnemy and AddFriendly.
            numEnemiesAlive = ne;
            numFriendliesAlive = nf;

            StartCoroutine( UpdateCASIndicator( numLeft, numRight ) );

            StartCoroutine( PlayGarbledAudio( numJetNearFriendlies ) );

            yield return new WaitForSeconds( mWaitTime );
        }
    }

    /// <summary>
    /// The value returned by RandomizeFx is stored as the clip length that gates the next trigger
    /// in UpdateHUD.
    /// </summary>
    IEnumerator PlayGarbledAudio(int num) {

        if( num > 0 ) {
            mGarbledStart = Time.time;
            mGarbledLength = Utils.RandomizeFx( mFlyJet.GetAudio( FlyJet.AudioType.GARBLED ),
                                                SoundController.inst.GarbledAudio_1, SoundController.inst.GarbledAudio_2, SoundController.inst.GarbledAudio_3 );
        }
        yield return new WaitForSeconds( mWaitTime );
    }

    /// <summary>
    /// Hides the player blip when no aircraft is set; other objects are updated either way.
    /// </summary>
    IEnumerator UpdateRadar() {
        if( mFlyJet == null && _radarPlayer != null ) {
            _radarPlayer.gameObject.SetActive( false );
        }
        else {
            UpdateAircraftInRadar();
        }

        UpdateOtherInRadar();

        yield return new WaitForSeconds( mWaitTime );
    }


    /// <summary>
    /// Pulses the reticle: i steps 0, 3, ..., 27 and back by 3, so scale = 1 + i * 0.013 ranges
    /// from 1.0 to 1.351. Each step takes 0.04 s, so one full 18-step cycle lasts about 0.72 s. tb
    /// is captured once, so a later change to mTargetToBlink does not move the pulse. The loop runs
    /// until ResetBlinkTarget stops it.
    /// </summary>
    IEnumerator BlinkTarget() {
        float fTime = .04f;
        float scale;

        GameObject tb = mTargetToBlink;

        int i=0;
        int incr = 1;

        // The lock sound starts once, when blinking begins.
        Utils.PlaySound( mFlyJet.GetAudio( FlyJet.AudioType.WEAPONLOCK ), SoundController.inst.WeaponLock, true );

        while( true ) {

            if( i==27 ) {
                incr = -3;
            }

            if( i==0 ) {
                incr = 3;
            }

            i += incr;

            scale = 1 + i*1.3f/100f;

            if( tb != null ) {
                tb.transform.localScale = mTargetOrigScale * scale;
            }

            yield return new WaitForSeconds( fTime );
        }
    }

    /// <summary>
    /// While dimmed, the radar is hidden and UpdateCASIndicator skips its work, so the arrow alpha
    /// set here is not overwritten. Dimming also drops the lock and returns the reticles to rest.
    /// </summary>
    public void Dim( bool flag ) {
        mDimmed = flag;

        _radarPanel.SetActive( !mDimmed );

        Utils.ChangeImageAlpha( _leftArrow, flag );
        Utils.ChangeTextAlpha( _leftText, flag );
        Utils.ChangeImageAlpha( _rightArrow, flag );
        Utils.ChangeTextAlpha( _rightText, flag );

        if( flag == true ) {
            ResetTargets();
        }
    }

    public void SetAircraft( FlyJet j ) {
        mFlyJet = j;
    }

    /// <summary>
    /// A null object is ignored. Total and alive counts both increase, although the next HUD pass
    /// recomputes the alive count.
    /// </summary>
    public void AddEnemy( GameObject go ) {
        if( go == null ) {
            return;
        }

        AddActiveGo( go, false );
        numEnemies++;
        numEnemiesAlive++;
        go.transform.parent = _enemies.transform;
    }

    public void AddFriendly( GameObject go ) {
        AddActiveGo( go, true );
        numFriendlies++;
        numFriendliesAlive++;
        go.transform.parent = _friendlies.transform;
    }

    public int GetTotalEnemies() {
        return numEnemies;
    }

    public int GetTotalFriends() {
        return numFriendlies;
    }

    public int GetNumEnemiesAlive() {
        return numEnemiesAlive;
    }
    public int GetNumFriendsAlive() {
        return numFriendliesAlive;
    }

    /// <summary>
    /// Chooses the reticle from the selected weapon; any other weapon mode returns without changes.
    /// A given world position is converted to a screen point for the reticle, and null returns all
    /// reticles to rest. Blinking starts only while a locked target exists and stops otherwise.
    /// </summary>
    public void DisplayAmmoTarget( Vector3? pos ) {
        if( SceneLoader.inst.GetWeaponSelected() == SceneLoader.WeaponMode.GBOMB ||
            SceneLoader.inst.GetWeaponSelected() == SceneLoader.WeaponMode.BOMB ) {
            mTargetToBlink = _bombTarget;
        } else
        if( SceneLoader.inst.GetWeaponSelected() == SceneLoader.WeaponMode.CANON ) {
            mTargetToBlink = _bulletTarget;
        } else
        if( SceneLoader.inst.GetWeaponSelected() == SceneLoader.WeaponMode.GROCKET ||
            SceneLoader.inst.GetWeaponSelected() == SceneLoader.WeaponMode.ROCKET ) {
            mTargetToBlink = _rocketTarget;
        } else {
            return;
        }

        if( pos != null ) {
            mTargetToBlink.transform.position = Camera.main.WorldToScreenPoint( (Vector3) pos );
        } else {
            ResetTargets();
        }

        if( mAmmoTarget != null && mAmmoTarget.GetGo() != null ) {
            if( mBlinkCoroutine == null ) {
                mBlinkCoroutine = StartCoroutine( BlinkTarget() );
            }
        } else {
            if( mBlinkCoroutine != null ) {
                ResetBlinkTarget();
            }
        }
    }

    /// <summary>
    /// Callers check that mBlinkCoroutine is non-null before calling; the reticle is then returned
    /// to its original scale.
    /// </summary>
    private void ResetBlinkTarget() {
        StopCoroutine( mBlinkCoroutine );
        mBlinkCoroutine = null;
        mTargetToBlink.transform.localScale = mTargetOrigScale;
        Utils.PlaySound( mFlyJet.GetAudio( FlyJet.AudioType.WEAPONLOCK ), null, true );
    }

    /// <summary>
    /// Keeps the current lock while it stays valid; otherwise scans enemies in range. The highest
    /// threat level wins, and ties go to the smallest x distance from initPos. Example: A has
    /// threat 2 and is 40 away, B has threat 2 and is 25 away, C has threat 1 and is 5 away, so B
    /// wins. Because dist starts at delta, a threat-0 enemy only wins if it is within delta of
    /// initPos, and negative threat levels are never picked.
    /// </summary>
    public void SetAmmoTarget( Vector3 hitPt, Vector3 initPos, float delta ) {
        if( mAmmoTarget != null ) {
            if( mAmmoTarget.GetGo() == null ) {
                mAmmoTarget = null;
            } else {
                Vector3 pt = mAmmoTarget.GetBullsEye();
                if( isTargetAlreadyAttacked(mAmmoTarget.GetGo()) ) {
                    mAmmoTarget = null;
                } else
                if( IsPointInRange( pt, hitPt, initPos, delta ) == false ) {
                    mAmmoTarget = null;
                }
            }
        }

        if( mAmmoTarget == null ) {

            float dist = delta;
            int threatLevel = 0;
            for( int i=0; i<mVehicleList.Count; i++ ) {
                if( mVehicleList[i] == null || !mVehicleList[i].IsEnemy() ) {
                    continue;
                }
                if( mVehicleList[i].GetGo()==null || isTargetAlreadyAttacked(mVehicleList[i].GetGo())) {
                    continue;
                }
                Vector3 pt = mVehicleList[i].GetBullsEye();
                if( IsPointInRange( pt, hitPt, initPos, delta ) ) {
                    if( mVehicleList[i].GetThreatLevel() > threatLevel ) {
                        threatLevel = mVehicleList[i].GetThreatLevel();
                        mAmmoTarget = mVehicleList[i];
                        dist = Mathf.Abs( pt.x - initPos.x );
                    } else
                    if( mVehicleList[i].GetThreatLevel() == threatLevel ) {
                        float d = Mathf.Abs( pt.x - initPos.x );
                        if( d < dist ) {
                            dist = d;
                            mAmmoTarget = mVehicleList[i];
                        }
                    }
                }
            }
        }

        // The reticle goes to the target's TargetLoc child when one is locked, otherwise to the
        // raw hit point.
        if( mAmmoTarget != null ) {
            DisplayAmmoTarget( mAmmoTarget.GetAmmoTargetLoc() );
        } else {
            DisplayAmmoTarget( hitPt );
        }
    }

    /// <summary>
    /// A point passes if it is on screen, within delta of the hit point in x, and at least 10 units
    /// past initPt toward the hit. Example: with initPt.x = 0, hitPt.x = 50 and delta = 45, a point
    /// at x 8 is within delta but fails the 10-unit test. When hitPt.x equals initPt.x, only the
    /// screen test applies.
    /// </summary>
    bool IsPointInRange( Vector3 testPt, Vector3 hitPt, Vector3 initPt, float delta ) {
        bool b = true;

        if( testPt.x < mScreenLL.x || testPt.x > mScreenUR.x ) {
            return false;
        }

        if( hitPt.x > initPt.x ) {
            if( Mathf.Abs( testPt.x - hitPt.x ) > delta || testPt.x < initPt.x + 10 ) {
                b = false;
            }
        }
        else
        if( hitPt.x < initPt.x ) {
            if( Mathf.Abs( testPt.x - hitPt.x ) > delta || testPt.x > initPt.x - 10 ) {
                b = false;
            }
        }

        return b;
    }

    /// <summary>
    /// Drops the lock and restores the reticle positions; a running blink is not stopped here.
    /// </summary>
    public void ResetTargets() {
        mAmmoTarget = null;
        _bombTarget.transform.position = mBombTargetOrigPos;
        _bulletTarget.transform.position = mBulletTargetOrigPos;
        _rocketTarget.transform.position = mRocketTargetOrigPos;
    }

    public GameObject GetAmmoTarget() {
        if( mAmmoTarget == null ) {
            return null;
        }

        return mAmmoTarget.GetGo();
    }

    /// <summary>
    /// pos stays null when nothing is locked or the locked object is gone.
    /// </summary>
    public void GetAmmoTarget( out Vector3? pos ) {
        pos = null;
        if( mAmmoTarget != null && mAmmoTarget.GetGo() != null ) {
            pos = mAmmoTarget.GetBullsEye();
        }
    }

    /// <summary>
    /// Picks the enemy nearest pt in x only, within delta. Ties keep the earlier, lower-x entry,
    /// and the method returns null when none qualify.
    /// </summary>
    public GameObject GetEnemyAt( Vector3 pt, float delta ) {
        GameObject go = null;

        float dist = System.Single.PositiveInfinity;
        int idx = -1;
        for( int i=0; i<mVehicleList.Count; i++ ) {
            if( mVehicleList[i] == null || mVehicleList[i].GetGo() == null ) {
                continue;
            }
            if( !mVehicleList[i].IsEnemy() ) {
                continue;
            }
            float x = mVehicleList[i].GetX();
            float d = Mathf.Abs( pt.x - x );
            if( d <= delta && d < dist ) {
                dist = d;
                idx = i;
            }
        }

        if( idx >= 0 ) {
            return mVehicleList[idx].GetGo();
        }

        return go;
    }

    public void GetEnemyAt( Vector3 pt, Vector3 lo, Vector3 hi, out Vector3? pos ) {
        pos = null;

        float dist = System.Single.PositiveInfinity;
        // The window is symmetric around pt and wide enough to reach both lo and hi. Example: pt.x
        // = 10, lo.x = 0, hi.x = 30 gives delta = 20, so the window covers -10 to 30.
        float delta = Mathf.Max( Mathf.Abs( pt.x - lo.x ), Mathf.Abs( pt.x - hi.x ) );
        int idx = -1;
        for( int i=0; i<mVehicleList.Count; i++ ) {
            if( mVehicleList[i] == null || mVehicleList[i].GetGo() == null ) {
                continue;
            }
            if( !mVehicleList[i].IsEnemy() ) {
                continue;
            }
            float x = mVehicleList[i].GetX();
            float d = Mathf.Abs( pt.x - x );
            if( d <= delta && d < dist ) {
                dist = d;
                idx = i;
            }
        }

        if( idx >= 0 ) {
            pos = mVehicleList[idx].GetPos();
        }
    }

    /// <summary>
    /// Destroys vehicle blips and resets the vehicle list and all four counters; mOtherList and
    /// mTargetAttackList keep their entries.
    /// </summary>
    public void Clear() {
        foreach( ActiveGo ago in mVehicleList ) {
            Destroy( ago.GetBlip().gameObject );
        }

        mVehicleList.Clear();

        numEnemies = 0;
        numFriendlies = 0;

        numEnemiesAlive = 0;
        numFriendliesAlive = 0;
    }

    /// <summary>
    /// Swaps entry i with i-1 when it has a smaller x; index 0 has no left neighbour.
    /// </summary>
    void Swap( int i ) {

        if( i<1 ) {
            return;
        }

        if( i > mVehicleList.Count ) {
            return;
        }

        if( mVehicleList[i].GetX() < mVehicleList[i-1].GetX() ) {
            ActiveGo a = mVehicleList[i];
            mVehicleList[i] = mVehicleList[i-1];
            mVehicleList[i-1] = a;
        }
    }

    /// <summary>
    /// The blip is a red clone of the enemy template. SetParent with false keeps its local layout
    /// under the template's parent.
    /// </summary>
    public void AddOther( GameObject go ) {
        Image clone = Instantiate( _radarEnemy );
        clone.color = Color.red;
        clone.transform.SetParent( _radarEnemy.transform.parent, false );

        ActiveGo ago = new ActiveGo( go, clone, true );
        ago.EnableBlip( true );
        mOtherList.Add( ago );
    }

    public Image AddBlip( GameObject go, bool isFriendly ) {
        Image clone;

        if( isFriendly ) {
            clone = Instantiate( _radarFriendly );
            clone.transform.SetParent( _radarFriendly.transform.parent, false );
        } else {
            clone = Instantiate( _radarEnemy );
            clone.transform.SetParent( _radarEnemy.transform.parent, false );
            if( go != null ) {
                // Enemy blips for objects whose names start with these prefixes are recoloured
                // red.
                if(go.name.StartsWith("Enemy_Scud") || go.name.StartsWith("weapon Scud")) {
                    clone.color = Color.red;
                }
            }
        }

        return clone;
    }

    /// <summary>
    /// Inserts before the first entry with a larger x, so equal x values go after existing ones.
    /// Example: with list x values [10, 30, 50], a new vehicle at 30 lands at index 2.
    /// </summary>
    void AddActiveGo( GameObject go, bool isFriendly ) {

        Image clone = AddBlip( go, isFriendly );

        ActiveGo ago = new ActiveGo( go, clone, !isFriendly );

        ago.EnableBlip( true );

        // insert in asc order
        bool added = false;
        for( int i=0; i<mVehicleList.Count; i++ ) {
            ActiveGo a = mVehicleList[i];
            if( a.GetX() > go.transform.position.x ) { // insert
                mVehicleList.Insert( i, ago );
                added = true;
                break;
            }
        }
        if( !added ) {
            mVehicleList.Insert( mVehicleList.Count, ago );
        }
    }

    /// <summary>
    /// Writes the x values of the list to the debug log.
    /// </summary>
    void PrintVehicleList() {
        string s = "mVehicleList[" + mVehicleList.Count + "] = (";
        foreach( ActiveGo ago in mVehicleList ) {
            s += "[";
            s += ago.GetX();
            s += "] ";
        }
        s += ")";
        Debug.Log(s);
    }

    void UpdateOtherInRadar() {
        for( int i=0; i<mOtherList.Count; i++ ) {

            ActiveGo ago = mOtherList[i];

            if( ago.GetGo() == null ) {
                ago.EnableBlip( false );
                mOtherList.RemoveAt(i--);
            } else {
                // Both values are fractions of the world extent; only y is clamped to the 0.2 to
                // 0.8 band, so x may fall outside the panel.
                float xp = (ago.GetPos().x - mWorldLL.x) * mWorldWidthInv;
                float yp = (ago.GetPos().y - mWorldLL.y) * mWorldHeightActualInv;
                if( yp > .8f ) {
                    yp = .8f;
                }
                if( yp < .2f ) {
                    yp = .2f;
                }

                Vector3 vpos = ago.GetBlip().transform.localPosition;
                // rect.x is the panel's left edge in local space. Example: with rect.x = -100,
                // width = 200 and xp = 0.25, the blip sits at -50.
                vpos.x = mRectRadarPanel.rect.x + mRectRadarPanel.rect.width * xp;
                vpos.y = mRectRadarPanel.rect.y + mRectRadarPanel.rect.height * yp;

                ago.GetBlip().transform.localPosition = vpos;
            }
        }
    }

    /// <summary>
    /// Above mWorldHeightMaxY the blip is pinned at 0.8. Below it, height is scaled from the bottom
    /// bound and clamped to 0.3 to 0.8, which keeps the jet above the 0.2 floor used for vehicles.
    /// </summary>
    void UpdateAircraftInRadar() {
        if( _radarPlayer == null ) {
            return;
        }

        _radarPlayer.gameObject.SetActive( true );

        Vector3 pos = mFlyJet.gameObject.transform.position;
        float x = (pos.x - mWorldLL.x) * mWorldWidthInv;
        float y = .8f;
        if( pos.y < mWorldHeightMaxY ) {
            y = (pos.y - mWorldLL.y) * mWorldHeightInv; // because it won't reach 1 altitude
        }

        if( y > .8f ) {
            y = .8f;
        } else
        if( y < .3f  ) {
            y = .3f;
        }

        Vector3 vpos = _radarPlayer.transform.localPosition;
        vpos.x = mRectRadarPanel.rect.x + mRectRadarPanel.rect.width * x;
        vpos.y = mRectRadarPanel.rect.y + mRectRadarPanel.rect.height * y;
        _radarPlayer.transform.localPosition = vpos;
    }

    void UpdateVehicleInRadar( ActiveGo ago ) {
        float x = (ago.GetPos().x - mWorldLL.x) * mWorldWidthInv;
        // Uses raw pos.y without subtracting mWorldLL.y. Example: with mWorldLL.y at 0, pos.y = 30
        // maps to 0.3 of the panel height.
        float y = ago.GetPos().y * mWorldHeightInv; // because it won't reach 1 altitude
        if( y > .8f ) {
            y = .8f;
        } else
        if( y < .2f  ) {
            y = .2f;
        }

        Vector3 vpos = ago.GetBlip().transform.localPosition;
        vpos.x = mRectRadarPanel.rect.x + mRectRadarPanel.rect.width * x;
        vpos.y = mRectRadarPanel.rect.y + mRectRadarPanel.rect.height * y;

        // Blips beyond the widened world bounds are pinned to the panel edge rather than drawn
        // outside it.
        if( vpos.x > mRectRadarPanel.rect.xMax ) {
            vpos.x = mRectRadarPanel.rect.xMax;
        } else
        if( vpos.x < mRectRadarPanel.rect.xMin ) {
            vpos.x = mRectRadarPanel.rect.xMin;
        }

        ago.GetBlip().transform.localPosition = vpos;
    }

    /// <summary>
    /// Each side is lit only when an aircraft exists and that side's count is above 0. Passing true
    /// fades the element, matching Dim. Counts are formatted with two digits, so 3 shows as "03".
    /// </summary>
    IEnumerator UpdateCASIndicator( int numLeft, int numRight ) {
        if( !mDimmed ) {
            int rightNum = 0;
            int leftNum = 0;

            bool turnOffRight = true;
            bool turnOffLeft = true;

            if( mFlyJet != null ) {
                if( numLeft > 0 ) {
                    leftNum = numLeft;
                    turnOffLeft = false;
                }
                if( numRight > 0 ) {
                    rightNum = numRight;
                    turnOffRight = false;
                }
            }

            Utils.ChangeTextAlpha( _leftText, turnOffLeft );
            Utils.ChangeImageAlpha( _leftArrow, turnOffLeft );
            _leftText.text = leftNum.ToString( "00" );

            Utils.ChangeTextAlpha( _rightText, turnOffRight );
            Utils.ChangeImageAlpha( _rightArrow, turnOffRight );
            _rightText.text = rightNum.ToString( "00" );
        }

        yield return new WaitForSeconds( mWaitTime );
    }

    /// <summary>
    /// Priority order: the aircraft within 4 times range gets threat 10, then the base within
    /// range. When the vehicle also targets ground, the base is only considered on a 50% roll. If a
    /// priority target was found, or the vehicle does not target ground, the target is set
    /// directly, possibly to null. Otherwise the nearest opposing vehicles in range are scanned,
    /// and a random pick among those with the highest threat level wins. If no candidate exists,
    /// the current target is left unchanged.
    /// </summary>
    void SetTarget( int idx ) {
        if( mFrameCount % 100 != mFrameCountMod ) {
            return;
        }

        ActiveGo ago = mVehicleList[idx];
        GameObject targetGo = null;
        int threatLevel = 0;

        MoveTank mt = ago.GetMoveTank();
        if( mt == null ) {
            return;
        }

        if( mt.targetAircraft && mFlyJet != null ) {
            float dist = ago.Dist( mFlyJet.gameObject );
            if( dist < 4 * mt.range ) {
                targetGo = mFlyJet.gameObject;
                threatLevel = 10;
            }
        }

        if( mt.targetBase ) {
            if( !mt.targetGround || UnityEngine.Random.value < .5f ) {
                float dist = ago.Dist( mBase );
                if( dist < mt.range && threatLevel != 10 ) {
                    targetGo = mBase;
                    threatLevel = 10;
                }
            }
        }

        // For vehicles that don't target ground, a null targetGo still gets passed, which clears
        // their target when nothing is in priority range.
        if( !mt.targetGround || threatLevel == 10 ) {
            mt.SetTarget( targetGo );
            return;
        }

        List<MoveTank> pickList = new List<MoveTank>();

        // look at vehicles that have less index
        for( int i=idx-1; i>=0; i-- ) {
            ActiveGo v = mVehicleList[i];
            if( v.GetGo() == null ) {
                continue;
            }
            if( ago.IsFriendly() && v.IsFriendly() || ago.IsEnemy() && v.IsEnemy() ) { // don't shoot at own side
                continue;
            }
            float dist = ago.Dist( v.GetGo() );
            if( dist < mt.range ) {
                MoveTank mt2 = v.GetMoveTank();
                if( mt2 == null ) {
                    continue;
                }
                // Candidates need at least the current threat level, which starts at 0, so lower
                // levels are never collected.
                if( mt2.threatLevel > threatLevel ) {
                    pickList.Clear();
                    pickList.Add( mt2 );
                    threatLevel = mt2.threatLevel;
                } else if( mt2.threatLevel == threatLevel ) {
                    pickList.Add( mt2 );
                }
            }
        }

        // look at vehicles that have greater index
        for( int i=idx+1; i<mVehicleList.Count; i++ ) {
            ActiveGo v = mVehicleList[i];
            if( v.GetGo() == null ) {
                continue;
            }
            if( ago.IsFriendly() && v.IsFriendly() || ago.IsEnemy() && v.IsEnemy() ) { // don't shoot at own side
                continue;
            }
            float dist = ago.Dist( v.GetGo() );
            if( dist < mt.range ) {
                if( v == null ) {
                    continue;
                }
                MoveTank mt2 = v.GetMoveTank();
                if( mt2 == null ) {
                    continue;
                }
                if( mt2.threatLevel > threatLevel ) {
                    pickList.Clear();
                    pickList.Add( mt2 );
                    threatLevel = mt2.threatLevel;
                } else if( mt2.threatLevel == threatLevel ) {
                    pickList.Add( mt2 );
                }
            }
        }

        if( pickList.Count > 0 ) {
            // Random choice breaks ties among equally threatening candidates.
            int i = UnityEngine.Random.Range( 0, pickList.Count );
            mt.SetTarget( pickList[i].gameObject );
        }
    }

    /// <summary>
    /// Walks toward lower x until the gap exceeds 30 units, which relies on the list order. The
    /// first vehicle in the same lane with a smaller force becomes the one to overtake, moving this
    /// vehicle to that lane + 1.
    /// </summary>
    void CheckSlowVehicleAhead( int idx ) {
        ActiveGo ago = mVehicleList[idx];
        Vector3 pos = ago.GetPos();

        for( int i=idx-1; i>= 0; i-- ) {

            ActiveGo a = mVehicleList[i];
            Vector3 pos0 = a.GetPos();

            if( pos.x - pos0.x > 1.5f * mCheckDist ) {
                break;
            }

            if( ago.GetLane() != a.GetLane() ) {
                continue;
            }

            if( a.GetMoveTank() == null ) {
                continue;
            }

            if( ago.GetMoveTank() == null ) {
                continue;
            }

            if( pos.x - pos0.x < 1.5 * mCheckDist && a.GetMoveTank().force < ago.GetMoveTank().force ) {
                ago.SetOvertaking( a );
                break;
            }
        }
    }

    /// <summary>
    /// Lane 0 is the resting lane. While the overtaken vehicle exists and its x is less than 10
    /// units beyond this vehicle's x, the lane is kept. After that, SetOvertaking(null) drops one
    /// lane. With no live overtaken vehicle, the vehicle drops one lane per pass until it reaches
    /// 0.
    /// </summary>
    void CheckReturnToLane( int idx ) {

        ActiveGo ago = mVehicleList[idx];
        if( ago.GetGo() == null ) {
            return;
        }

        if( ago.GetLane() == 0  ) {
            return;
        }

        Vector3 pos = ago.GetPos();

        ActiveGo overtakeGo = ago.GetOvertakeGo();
        if( overtakeGo != null && overtakeGo.GetGo() != null ) {
            if( overtakeGo.GetX() - pos.x < .5f * mCheckDist ) {
                return; // not overtake car ahead yet
            }
            ago.SetOvertaking( null );
        }
        else
        if( ago.GetLane() != 0 ) {
            ago.GoToLane( ago.GetLane() - 1 );
        }
    }

    /// <summary>
    /// Order matters: the lane is decided first, then ChangeLane moves the z position one step
    /// toward it.
    /// </summary>
    void SetZLocation( int idx ) {
        if( idx >= mVehicleList.Count ) {
            return;
        }
        ActiveGo ago = mVehicleList[idx];

        CheckSlowVehicleAhead( idx );
        CheckReturnToLane( idx );
        ago.ChangeLane();
    }

    /// <summary>
    /// Read by SetTarget for base attacks and by MoveCameraToBase.
    /// </summary>
    public void SetBase( GameObject go ) {
        mBase = go;
    }

    /// <summary>
    /// Stops tracking before placing the camera 85 units right of the base at y 20, z -150. The
    /// vector is then reused as Euler angles of 4.3 and 333 degrees.
    /// </summary>
    public void MoveCameraToBase() {
        SceneLoader.inst.StopCameraTracking( true );

        Vector3 cameraPosition = Camera.main.transform.position;

        cameraPosition.x = mBase.transform.position.x + 85;
        cameraPosition.y = 20f;
        cameraPosition.z = -150;

        Camera.main.transform.position = cameraPosition;

        cameraPosition.x = 4.3f;
        cameraPosition.y = 333f;
        cameraPosition.z = 0f;
        Camera.main.transform.rotation = Quaternion.Euler( cameraPosition );
    }

    public void RemoveAttackTarget( GameObject go ) {
        mTargetAttackList.Remove( go );
    }

    /// <summary>
    /// Duplicate adds are ignored; the comparison uses Unity's GameObject equality.
    /// </summary>
    public void AddAttackTarget( GameObject go ) {
        foreach( GameObject g in mTargetAttackList ) {
            if( g == go ) {
                return;
            }
        }
        mTargetAttackList.Add( go );
    }

    private bool isTargetAlreadyAttacked( GameObject go ) {
        foreach( GameObject g in mTargetAttackList ) {
            if( g == go ) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Applies the sky setting's alpha to all three reticles.
    /// </summary>
    public void UpdateTargetingAlpha( SkySetting s ) {
        s.UpdateTargetingAlpha( _bulletTarget );
        s.UpdateTargetingAlpha( _bombTarget );
        s.UpdateTargetingAlpha( _rocketTarget );
    }

    /// <summary>
    /// Per-object record: the GameObject, its blip, cached MoveTank and child markers, side, and
    /// lane and overtaking state.
    /// </summary>
    class ActiveGo {
        GameObject mGo;
        Image mBlip;
        MoveTank mMoveTank;
        bool mIsEnemy;
        ActiveGo mOvertakeGo;
        int mLane;
        /// <summary>
        /// Each ChangeLane call moves z by 0.4, and gaps within ±0.004 cause no step.
        /// </summary>
        float mMoveZ = .2f * 2;
        float mMoveDeltaPos = .004f * 1;
        float mMoveDeltaNeg = -.004f * 1;

        GameObject mAmmoTargetLoc;
        GameObject mBullsEye;

        /// <summary>
        /// MoveTank and the child markers are looked up once here; either may be null.
        /// </summary>
        public ActiveGo( GameObject go, Image blip, bool isEnemy ) {
            mMoveTank = (MoveTank) go.GetComponent(typeof(MoveTank));
            mGo = go;
            mBlip = blip;
            mIsEnemy = isEnemy;
            // TargetLoc positions the reticle and BullsEye is used for range tests; both fall back
            // to the root position when the child is missing.
            mAmmoTargetLoc = Utils.GetChildGameObject( go, "TargetLoc" );
            mBullsEye = Utils.GetChildGameObject( go, "BullsEye" );
        }

        public Vector3 GetBullsEye() {
            if( mBullsEye != null ) {
                return mBullsEye.transform.position;
            } else {
                return GetPos();
            }
        }

        public Vector3 GetAmmoTargetLoc() {
            if( mAmmoTargetLoc != null ) {
                return mAmmoTargetLoc.transform.position;
            } else {
                return GetPos();
            }
        }

        public Vector3 GetPos() {
            return mGo.transform.position;
        }

        public bool IsFriendly() {
            if( !mIsEnemy ) {
                return true;
            }
            return false;
        }

        public bool IsEnemy() {
            if( mIsEnemy ) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns 0 once the object is destroyed, so such an entry sorts as if it sat at x 0.
        /// </summary>
        public float GetX() {
            if( mGo == null ) {
                return 0f;
            }
            return mGo.transform.position.x;
        }

        public GameObject GetGo() {
            return mGo;
        }

        public Image GetBlip() {
            return mBlip;
        }

        public void EnableBlip( bool f ) {
            mBlip.gameObject.SetActive( f );
        }

        public void SetTarget( GameObject go ) {
            if( mMoveTank == null ) {
                return;
            }
            mMoveTank.SetTarget( go );
        }

        public MoveTank GetMoveTank() {
            return mMoveTank;
        }

        public int GetThreatLevel() {
            if( mMoveTank == null ) {
                return 0;
            }
            return mMoveTank.threatLevel;
        }

        public float Dist( GameObject other ) {
            return Vector3.Distance( GetPos(), other.transform.position );
        }

        public bool IsOvertaking() {
            if( mOvertakeGo != null ) {
                return true;
            }
            return false;
        }

        public void GoToLane( int i ) {
            mLane = i;
        }

        public int GetLane() {
            return mLane;
        }

        /// <summary>
        /// Passing another vehicle moves one lane beyond it; passing null drops one lane.
        /// </summary>
        public void SetOvertaking( ActiveGo otherAgo ) {
            mOvertakeGo = otherAgo;

            if( otherAgo != null ) {
                GoToLane( otherAgo.GetLane() + 1);
            }
            else {
                mLane--;
            }
        }

        /// <summary>
        /// The target z is the original z minus 5 per lane, approached by 0.4 per call and snapped
        /// once within 0.4. Example: from z 0 toward lane 1 (-5), the 12th call steps to -4.8 and
        /// then snaps to -5. The new z is applied through MoveTank, not the transform.
        /// </summary>
        public void ChangeLane() {
            Vector3 pos = GetPos();

            if( mMoveTank == null ) {
                return;
            }
            float newZ = mMoveTank.GetOrigZLocation() + mLane * -5;

            if( Mathf.Approximately( pos.z, newZ ) ) {
                return;
            }

            if( newZ - pos.z < mMoveDeltaNeg ) {
                pos.z -= mMoveZ;
            }

            if( newZ - pos.z > mMoveDeltaPos ) {
                pos.z += mMoveZ;
            }

            if( Mathf.Abs( newZ - pos.z ) < mMoveZ ) {
                pos.z = newZ;
            }

            mMoveTank.SetZLocation( pos.z );
        }

        public ActiveGo GetOvertakeGo() {
            return mOvertakeGo;
        }
    }
}
