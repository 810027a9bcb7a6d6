/*
 * Loads the bundled tutorials into a static field on Awake, then downloads the daily scene in the
 * Start coroutine. On a download error it shows a no-connection message and hides the ticker text.
 * On success it parses the scene only while the static _dailyScene is still empty, so the first
 * successful load is kept for later instances.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class LoadXML : MonoBehaviour
{

    public static SceneContainer _dailyScene = null;
    public static SceneContainer _tutorials;
    public Text tickerText;
    public Text errorMsg;

    void Awake()
    {
        // Load in main game files
        TextAsset tutorialAsset = (TextAsset)Resources.Load("json/tutorials", typeof(TextAsset));
        _tutorials = SceneContainer.CreateFromJSON(tutorialAsset.text);
    }

    IEnumerator Start()
    {
        string url = "http://www.game-studio.example/images/game/daily/Daily.json";
        WWW www = new WWW(url);

        yield return www;

        if (www.error != null)
        {
            string noScene = "No Internet Connection. Local game only";
            if (errorMsg != null)
            {
                errorMsg.text = noScene;
                errorMsg.gameObject.SetActive(true);
            }
            if (tickerText != null)
            {
                tickerText.gameObject.SetActive(false);
            }
        }
        else if (_dailyScene == null)
        {
            _dailyScene = SceneContainer.CreateFromJSON(www.text);
        }
    }
}
