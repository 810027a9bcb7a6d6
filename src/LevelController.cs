/*
 * Drives the changing readouts on a level screen. Start launches two endless coroutines: one
 * redraws a three-digit angle every second, and one shows a drone status with animated dots that
 * step every 0.2 seconds. GoBack fades to the CampaignSelect scene.
 */
using UnityEngine;
using System.Collections;

public class LevelController : MonoBehaviour {

    public UnityEngine.UI.Text droneStatusTxt;
    public UnityEngine.UI.Text angleTxt;

	// Use this for initialization
	void Start () {
        StartCoroutine(ChangeDroneText(0.2f));
        StartCoroutine(ChangeAngleText(1.0f));
	}

    public void GoBack()
    {
        SimpleSceneFader.ChangeSceneWithFade("CampaignSelect");
    }

    public IEnumerator ChangeAngleText(float secs)
    {
        while (true)
        {
            // Rounding a float between 60 and 69 gives whole numbers 60 through 69, so 64.4
            // becomes 64 and is shown as "064".
            int rand = Mathf.RoundToInt(UnityEngine.Random.Range(60f, 69f));
            if (angleTxt != null)
            {
                angleTxt.text = rand.ToString("000");
            }
            yield return new WaitForSeconds(secs);
        }
    }

    public IEnumerator ChangeDroneText(float secs)
    {
        while (true)
        {
            float rand = UnityEngine.Random.value;
            string status = "Transmitting";

            // About 20% of draws give Receiving and 10% give Buffering; all others, including
            // exactly 0.2, stay Transmitting.
            if (rand < 0.2)
            {
                status = "Receiving";
            }
            else if (rand > 0.2 && rand < 0.3)
            {
                status = "Buffering";
            }

            // Each status plays its dot animation twice over eight waits, which is 1.6 seconds at
            // 0.2, before a new status is drawn.
            for (int i = 0; i < 2; i++)
            {
                yield return new WaitForSeconds(secs);
                droneStatusTxt.text = status + ".  ";
                yield return new WaitForSeconds(secs);
                droneStatusTxt.text = status + ".. ";
                yield return new WaitForSeconds(secs);
                droneStatusTxt.text = status + "...";
                yield return new WaitForSeconds(secs);
            }
        }
    }
}
