using UnityEngine;
using System.Collections;

public class CrashCamController : MonoBehaviour 
{
	Transform		mTarget = null;
	GameObject		mDebris = null;

	void Awake ()
	{
		// Must be placed as a child of the crashed object, which is the look target.
		mTarget = transform.parent;

		Camera camera = gameObject.GetComponent<Camera> ();
		if (camera != null) 
		{
			camera.fieldOfView = 60.0f;
			camera.farClipPlane = 2200.0f;
		}

		if (mTarget != null) 
		{
			mDebris = Utils.GetChildGameObject (mTarget.gameObject, "main_debris");
		}

		// Disables the main camera so this one renders; fog is still enabled on the main camera's
		// component, found before it is disabled.
		Camera mainCamera = Camera.main;
		mainCamera.enabled = false;

		if (GameSettings.IsHighQuality ()) 
		{
			UnityStandardAssets.ImageEffects.GlobalFog fog = mainCamera.GetComponent<UnityStandardAssets.ImageEffects.GlobalFog> ();
			if (fog != null)
				fog.enabled = true;
		}
	}
	
	// Use this for initialization
	void Start () 
	{
		Vector3 targetPos = transform.position;

		Vector3 pos = targetPos;
		pos.x = targetPos.x + Random.Range (-25.0f, 25.0f);
		// Z is absolute, not relative to the target, so the camera sits in a fixed band.
		pos.z = Random.Range (-75.0f, -25.0f);

		// Ten units above the terrain height under the target; needs an active terrain.
		pos.y = Terrain.activeTerrain.SampleHeight (targetPos) + Terrain.activeTerrain.transform.position.y + 10;
		transform.position = pos;

		transform.LookAt (mTarget);

		StartCoroutine(TakeScreenShot(1.0f, 3.0f));
	}
	
	// Update is called once per frame
	void Update () 
	{
		transform.LookAt (mDebris.transform);
	}

	IEnumerator TakeScreenShot(float minSeconds, float maxSeconds)
	{
		// Random wait between 1 and 3 seconds so the wreck has time to settle.
		yield return new WaitForSeconds( Random.Range(minSeconds, maxSeconds) );

		if (HudController.inst != null) {
			HudController.inst.ScreenShot(0, 0, Screen.width, Screen.height);
		}
	}
}
