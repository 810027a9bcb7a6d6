/*
 * Shows a news item for the current scene's aircraft in a side panel that slides in or out on a
 * button press. Start sizes the slide from the panel's width, fetches the item from LoadData and
 * hides the panel when there is none. Each frame, Update opens the item's link when a click lands
 * inside the news area, and advances any slide by one step while turning the main camera.
 * PullOutClicked flips the direction and starts a slide.
 */
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.UI;

public class AircraftNewsPanel : MonoBehaviour 
{
	public GameObject _NewsPanel;
	public GameObject _PullOutButton;
	public GameObject _NewsRect;
	public Text _NewsHeading;
	public Text _NewsBody;
	public Text _NewsSource;


	private bool mPullOut = false;
	private bool mAnimate = false;
	private int mPanelToMove = 400;	// default arbitrary value. Corrected in Start from the panel's width.
	private float mMovedSoFar = 0.0f;
	private int mSign = 1;
	private float mMovePerFrame = 25.0f;
	private float mAnglePerFrame = 1.0f;
	private int mNumFrames = 15;

	private GameObject mCamera = null;
	private AircraftNews mAircraftNews = null;


	// Use this for initialization
	void Start () 
	{
		mCamera = Camera.main.gameObject;

		RectTransform rectTransform = _NewsPanel.GetComponent<RectTransform>();
		if (rectTransform != null) 
		{
			Rect rect = Utils.GetWorldRect(rectTransform);
			mPanelToMove = Mathf.RoundToInt(rect.width + 10);
		}
		// This is integer division, so the step is a whole number: a distance of 400 over 15
		// frames gives 26 per step, so the slide lasts 16 frames and covers 416, slightly past the
		// distance.
		mMovePerFrame = mPanelToMove / mNumFrames;
		mAnglePerFrame = 20.0f / mNumFrames;

		Scene scene = Utils.GetScene();
		if (LoadData.inst != null && scene != null) 
		{
			mAircraftNews = LoadData.inst.GetNews(scene.Aircraft);
		}

		if (mAircraftNews != null) 
		{
			_NewsPanel.SetActive(true);
			_NewsHeading.text = mAircraftNews.Headline;
			_NewsBody.text = Utils.Excerpt(mAircraftNews.Body, 180, "...");
			_NewsSource.text = mAircraftNews.Source;
		}
		else 
		{
			_NewsPanel.SetActive(false);
		}
	}
	

	// Update is called once per frame
	void Update () 
	{
		if (mAircraftNews != null && Input.GetMouseButtonDown(0)) 
		{
			Vector3 position = Input.mousePosition;

			RectTransform rectTransform = _NewsRect.GetComponent<RectTransform>();
			if (rectTransform != null) 
			{
				Rect rect = Utils.GetWorldRect(rectTransform);
				if (rect.Contains(position)) 
				{
					string url = mAircraftNews.URL;
					if (url.StartsWith("http://") || url.StartsWith("https://")) 
					{
						Application.OpenURL(url);
					}
				}
			}
		}

		if (mAnimate) 
		{
			Vector3 position = _NewsPanel.transform.position;
			// A positive mSign moves the panel left and turns the camera one way; a negative mSign
			// reverses both.
			position.x -= mSign * mMovePerFrame;
			_NewsPanel.transform.position = position;

			mMovedSoFar += mMovePerFrame;

			Vector3 angle = Vector3.zero;
			angle.y = mSign * mAnglePerFrame;
			mCamera.transform.Rotate(angle);

			// Stops once the distance is reached or passed, and resets the counter so the next
			// slide starts from zero.
			if (mMovedSoFar >= mPanelToMove)
			{
				mMovedSoFar = 0.0f;
				mAnimate = false;
			}
		}
	}

	public void PullOutClicked()
	{
		// Clicks during a slide are ignored, so the direction and sprite cannot flip partway
		// through a slide.
		if (mAnimate) 
		{
			return;
		}

		if (mPullOut) 
		{
			GameAnalytics.NewDesignEvent(Utils.GA_NEWS_PANEL_OPENED);
			mPullOut = false;
			Utils.ChangeSprite(_PullOutButton, "data/chevron_left");
			mAnimate = true;
			mSign = -1;
		}
		else 
		{
			mPullOut = true;
			Utils.ChangeSprite(_PullOutButton, "data/chevron_right");
			mAnimate = true;
			mSign = 1;
		}
	}
}
