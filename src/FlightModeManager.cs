/*
 * Drives the aircraft's scripted flight animations through the child Animator's integer
 * "flight_mode" parameter. Awake finds the child Animator and parent FlyJet, then requests the
 * mission-start mode (1). The public triggers (mission end, roll, end of world, stall) act only
 * while layer 0 is in the normal_flight state; each takes controls away and picks a mode. Timed
 * Invoke calls then disable the jet or raise flags. The reset methods set the mode back to 0,
 * restore animator speed and hand controls back.
 */
using UnityEngine;

public class FlightModeManager : MonoBehaviour {

    Animator mAnim;
    FlyJet mAircraft;

    bool mIsEOW = false;
    bool mIsStall = false;
    Vector3 mAnimLoc;
    int mFlightModeHash = Animator.StringToHash("flight_mode");
    int mMissionStartHash = Animator.StringToHash("Base Layer.cutscene_mission_start_1");
    int mMissionEndHash = Animator.StringToHash("Base Layer.cutscene_mission_end_1");
    int mNormalFlightHash = Animator.StringToHash("Base Layer.normal_flight");
    int mEowFlightHash = Animator.StringToHash("Base Layer.cutscene_eow_reversal");

	// Use this for initialization
	void Awake () {
        mAnim = GetComponentInChildren<Animator>();
        if (mAnim == null) {
            Debug.LogError("Animator not found");
        }

        mAircraft = GetComponentInParent<FlyJet>();
        if (mAircraft == null) {
            Debug.LogError("FlyJet not found for aircraft");
        }

        RunMissionStart();
	}

    void RunMissionStart()
    {
        mAnim.SetInteger(mFlightModeHash, 1);
    }

    bool isNormalFlight()
    {
        if (mAnim == null)
            return false;

        // Only layer 0 is checked, so a cutscene state in any other layer still counts as normal
        // flight.
        if (mAnim.GetCurrentAnimatorStateInfo(0).nameHash == mNormalFlightHash)
            return true;
        return false;
    }

    public bool RunMissionEnd()
    {
        if (!isNormalFlight())
            return false;

        // Speed is multiplied, not set, so it compounds with whatever speed the animator already
        // has.
        mAnim.speed *= 1.5f;
        Invoke("ControlsOff", 3.0f);
        // Mode 3 or 8 selects the mission-end cutscene for the direction the jet is flying.
        if (mAircraft.IsFlightLeftToRight())            
            mAnim.SetInteger(mFlightModeHash, 3);
        else
            mAnim.SetInteger(mFlightModeHash, 8);
        return true;
    }

    void ControlsOff()
    {
        mAircraft.SetControlsOff(true);
        mAircraft.gameObject.SetActive(false);
    }

	public void Roll() {
        if (!isNormalFlight()) 
            return;

        mAircraft.SetControlsOff(true);
        mAnim.SetInteger(mFlightModeHash, 4);
	}

	public void EndOfWorld() {
        if (!isNormalFlight())
            return;

        mAircraft.SetControlsOff(true);
        mAnim.SetInteger(mFlightModeHash, 6);
        Invoke("SetEndOfWorld", 0.5f);
        // Animation speed scales with aircraft velocity, e.g. CurrVelocity 80 gives 1 + 80/40 =
        // 3x.
        mAnim.speed = 1 + (mAircraft.CurrVelocity / 40);
	}

    void SetEndOfWorld()
    {
        mIsEOW = true;
    }

    public void Stall() {
        if (!isNormalFlight()) 
            return;

        mAircraft.SetControlsOff(true);
        mAnim.SetInteger(mFlightModeHash, 9);
        Invoke("SetIsStall", 2.0f);
    }

    void SetIsStall()
    {
        mIsStall = true; 
    }

	void resetFlightMode() {
        // flight_mode 1 means the mission-start cutscene just finished, so the countdown stops and
        // recording starts only then, when auto-record is on.
        if (mAnim.GetInteger(mFlightModeHash) == 1)
        {
            if (HudController.inst != null)
                HudController.inst.StopGameCountDown();
            if (ViewFinderController.inst != null && OptionsControl.IsAutoVideoOn())
                ViewFinderController.inst.StartRecording();
        }
		// Mode 0 leaves the cutscene, and speed is restored because RunMissionEnd and EndOfWorld
		// change it.
		mAnim.SetInteger(mFlightModeHash, 0);
        mAnim.speed = 1.0f;
        if (SceneLoader.inst != null)
            SceneLoader.inst.StopCameraTracking(false);
        mAircraft.SetControlsOff(false);
	}

	void resetFlightAtEOW() {
        mAnim.speed = 1.0f;
		mAnim.SetInteger(mFlightModeHash, 0);
        // The root must take the child's world position before the child's local offset is zeroed,
        // or the animated displacement would be lost.
        mAircraft.gameObject.transform.position = this.transform.position;
        this.transform.localPosition = new Vector3(0, 0, 0);
        // Controls return 0.3 seconds later rather than immediately.
        Invoke("ControlsHelper", 0.3f);
	}

    void ControlsHelper()
    {
        mAircraft.SetControlsOff(false);
    }

    void resetFlightStall()
    {
        mAnim.SetInteger(mFlightModeHash, 0);
        Invoke("ControlsHelper", 0.3f);
        // Moves the aircraft root to where the animated child ended up, as after the reversal.
        mAnimLoc = this.transform.position;
        mAircraft.gameObject.transform.position = mAnimLoc;
        mAircraft.StopStalling();
        // Zeroing happens after the copy above, so the visible aircraft stays where the animation
        // left it.
        this.transform.localPosition = new Vector3(0, 0, 0);
    }
}
