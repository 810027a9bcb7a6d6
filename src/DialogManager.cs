using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The end-of-mission dialogs: why the mission was lost (the replay panel's picture and text) and
/// the line offered for sharing. The first cause set in a run is kept, so an aircraft shot down
/// still reads as shot down when it then hits the ground.
/// </summary>
public class DialogManager : MonoBehaviour
{
    public enum EndType {NONE, CRASHED, MECHANICALFAILURE, SHOTDOWN, SHOTDOWNBYAA, SHOTDOWNBYSAM, SHOTDOWNBYRUSSIA,
                         HITBYSCUD, BASEDESTROYED, FRIENDLIESDESTROYED, TERRORISTSESCAPE};

    public static DialogManager inst = null;

    public Image _ReplayImage;      // replay panel picture: the screenshot of the loss, else the art for the cause
    public Text _ReplayText;        // replay panel text: the cause
    public Text _SocialText;        // the line offered for sharing

    private EndType mEndType = EndType.NONE;
    // The aircraft of the run the cause belongs to; a new run brings a new aircraft.
    private FlyJet mEndAircraft;
    private Texture2D mScreenShot;

    void Awake()
    {
        if (inst == null)
        {
            inst = this;
        }
        else if (inst != this)
        {
            Destroy(gameObject);
        }
    }

    public void SetEndType(EndType et)
    {
        FlyJet aircraft = GetAircraft();
        if (mEndType == EndType.NONE || !ReferenceEquals(aircraft, mEndAircraft))
        {
            mEndType = et;
            mEndAircraft = aircraft;
        }
    }

    /// <summary>
    /// NONE until something ends this run; a cause left from an earlier run does not count.
    /// </summary>
    public EndType GetEndType()
    {
        if (!ReferenceEquals(GetAircraft(), mEndAircraft))
        {
            return EndType.NONE;
        }
        return mEndType;
    }

    public void SetScreenShot(Texture2D tex)
    {
        mScreenShot = tex;
    }

    /// <summary>
    /// Fills the replay panel for the cause. The screenshot is used once, so a later run without one
    /// shows the art.
    /// </summary>
    public void UpdateReplaySprite()
    {
        EndType et = GetEndType();
        if (_ReplayText != null)
        {
            _ReplayText.text = GetEndText(et);
        }
        if (_ReplayImage != null)
        {
            if (mScreenShot != null)
            {
                _ReplayImage.sprite = Sprite.Create(mScreenShot, new Rect(0, 0, mScreenShot.width, mScreenShot.height), new Vector2(0.5f, 0.5f));
            }
            else
            {
                _ReplayImage.sprite = Resources.Load<Sprite>(GetEndArt(et));
            }
        }
        mScreenShot = null;
        UpdateSocialMessage(false);
    }

    public void UpdateSocialMessage(bool success)
    {
        if (_SocialText == null)
        {
            return;
        }
        string mission = "Mission";
        if (SceneLoader.inst != null && SceneLoader.inst.GetCurrentScene() != null)
        {
            mission += " " + SceneLoader.inst.GetCurrentScene().id.ToUpper();
        }
        if (success)
        {
            _SocialText.text = mission + " accomplished!";
        }
        else
        {
            _SocialText.text = mission + " failed: " + GetEndText(GetEndType());
        }
    }

    FlyJet GetAircraft()
    {
        if (SceneLoader.inst == null)
        {
            return null;
        }
        return SceneLoader.inst.GetAircraft();
    }

    static string GetEndText(EndType et)
    {
        switch (et)
        {
            case EndType.CRASHED:
                return "CRASHED";
            case EndType.MECHANICALFAILURE:
                return "OUT OF FUEL";
            case EndType.SHOTDOWN:
                return "SHOT DOWN";
            case EndType.SHOTDOWNBYAA:
                return "SHOT DOWN BY ANTI-AIRCRAFT FIRE";
            case EndType.SHOTDOWNBYSAM:
                return "SHOT DOWN BY A SAM";
            case EndType.SHOTDOWNBYRUSSIA:
                return "SHOT DOWN BY AN S-300";
            case EndType.HITBYSCUD:
                return "HIT BY A SCUD";
            case EndType.BASEDESTROYED:
                return "YOUR BASE WAS DESTROYED";
            case EndType.FRIENDLIESDESTROYED:
                return "ALL FRIENDLIES WERE LOST";
            case EndType.TERRORISTSESCAPE:
                return "THE ENEMY ESCAPED";
            default:
                return "MISSION FAILED";
        }
    }

    static string GetEndArt(EndType et)
    {
        switch (et)
        {
            case EndType.SHOTDOWN:
            case EndType.SHOTDOWNBYAA:
            case EndType.SHOTDOWNBYSAM:
            case EndType.SHOTDOWNBYRUSSIA:
            case EndType.HITBYSCUD:
                return "images/fail_shotdown";
            case EndType.BASEDESTROYED:
                return "images/fail_base";
            case EndType.FRIENDLIESDESTROYED:
                return "images/fail_friendlies";
            case EndType.TERRORISTSESCAPE:
                return "images/fail_escape";
            default:
                return "images/fail_crash";
        }
    }
}
