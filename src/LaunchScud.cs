/*
 * Holds a launcher in place until it reaches its stopping point, then fires it once. Awake caches
 * the Animator, the MoveTank on the same object and a HudController found in the scene. Each
 * Update before launch compares the x position with MoveTank.stopAt. Launch then warns the HUD,
 * zeroes the tank's force, enables the animator and sets mLaunched so it never repeats.
 */
using UnityEngine;

public class LaunchScud : MonoBehaviour
{

    private HudController mHudController;
    private Animator mAnimator;
    private MoveTank mMoveTank;
    private bool mLaunched;

    void Awake()
    {
        mAnimator = (Animator)gameObject.GetComponent(typeof(Animator));
        mMoveTank = (MoveTank)gameObject.GetComponent(typeof(MoveTank));
        mHudController = FindObjectOfType(typeof(HudController)) as HudController;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (mLaunched)
        {
            return;
        }
        if (ReadyToLaunch())
        {
            Launch();
        }
    }

    private bool ReadyToLaunch()
    {
        if (transform.position.x <= mMoveTank.stopAt)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    void Launch()
    {
        if (mHudController != null)
        {
            mHudController.UpdateScudWarning(gameObject);
        }
        mMoveTank.force = 0;
        mAnimator.enabled = true;
        mLaunched = true;
    }

}
