/*
 * Shows a scrolling ticker of headlines taken from a JSON-backed container that LoadData.inst
 * supplies. Start either shows a status message or calls Setup, and Update keeps asking for the
 * data while it is null. Once entries exist, Update waits, then slides the text left until it has
 * moved its own width, and then swaps in the next entry. A click inside the text's rectangle opens
 * the current entry's url. Ticker and TickerContainer are plain serializable holders that
 * JsonUtility fills.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class Ticker {
    public string Anchor;
    public string url;

    /// <summary>
    /// JsonUtility maps JSON keys onto public fields by exact name, so the source must use "Anchor"
    /// and "url".
    /// </summary>
    public static Ticker CreateFromJSON (string jsonString) {
        return JsonUtility.FromJson<Ticker> (jsonString);
    }
}

[System.Serializable]
public class TickerContainer {
    public Ticker [] Tickers;
    public AircraftNews [] NewsArray;
    public GameConfig ServerConfig;

    public static TickerContainer CreateFromJSON (string jsonString) {
        return JsonUtility.FromJson<TickerContainer> (jsonString);
    }
}

public class TickerTape : MonoBehaviour {

    public Text tickerText;
    public Text errorMsg;
    private Rect tickerArea;
    /// <summary>
    /// Index of the entry on screen; wraps to 0 after the last entry.
    /// </summary>
    private int tickerPtr;
    private Vector3 initPos;
    private float tickerTextLength;
    /// <summary>
    /// Frames to wait before an entry starts scrolling; pause counts up toward it.
    /// </summary>
    private int maxPause;
    private int pause;
    private TickerContainer _tickerContainer;

    void Start () {
        if(!LoadData.inst.IsInternetAvail()){
            errorMsg.enabled = true;
            errorMsg.text = "No Internet Connection. Previous Missions Only.";
            tickerText.enabled = false;
            return;
        }
        _tickerContainer = LoadData.inst.GetTickers();

        // A null result means the tickers are not loaded yet; Update retries and calls Setup when
        // they arrive.
        if(_tickerContainer == null){
            errorMsg.enabled = true;
            errorMsg.text = "Loading ticker tape...";
            tickerText.enabled = false;
            return;
        }
        Setup();
    }

    void Setup(){
        // Update can call this every frame while data is missing, so it returns quietly and leaves
        // the status message showing.
        if(_tickerContainer == null || _tickerContainer.Tickers == null || _tickerContainer.Tickers.Length == 0)
            return;

        errorMsg.enabled = false;
        tickerText.enabled = true;

        RectTransform rTrans = tickerText.GetComponent<RectTransform>();
        if (rTrans != null) {
            // The click rectangle is captured once here, from where the text sits before any
            // scrolling.
            tickerArea = Utils.GetWorldRect (rTrans);
        }
        tickerPtr = 0;
        string tickerStr= _tickerContainer.Tickers [tickerPtr].Anchor;
        tickerText.text = tickerStr;

        initPos = tickerText.transform.position;
        tickerTextLength = LayoutUtility.GetPreferredWidth(tickerText.rectTransform);
        pause = 0;
        // At 60 fps, deltaTime is about 0.0167, so maxPause is about 480 frames, roughly 8
        // seconds; the count depends on the frame rate of this one frame.
        maxPause = (int) (8f * (1f / Time.deltaTime));
    }

    void Update () {
        if(tickerText == null)
            return;

        if(_tickerContainer == null){
            // Setup is called even if this is still null; its guard makes that harmless.
            _tickerContainer = LoadData.inst.GetTickers();
            Setup();
        }

        if(_tickerContainer == null || _tickerContainer.Tickers == null || _tickerContainer.Tickers.Length == 0)
            return;
        pause++;
        // pause is not reset while scrolling, so once it passes maxPause the text moves 1.4 units
        // every frame until it wraps.
        if (pause > maxPause) {
            Vector3 pos = tickerText.transform.position;
            pos.x = pos.x - 1.4f;
            tickerText.transform.position = pos;
            // With initPos.x = 100 and a width of 300, the entry wraps once x reaches -200, about
            // 215 frames later.
            if (pos.x <= initPos.x - tickerTextLength) {
                tickerPtr++;
                if (tickerPtr == _tickerContainer.Tickers.Length)
                    tickerPtr = 0;
                string tickerStr = _tickerContainer.Tickers [tickerPtr].Anchor;
                tickerText.text = tickerStr;
                tickerText.transform.position = initPos;
                tickerTextLength = LayoutUtility.GetPreferredWidth (tickerText.rectTransform);
                // Resetting pause gives each new entry the same wait before it scrolls.
                pause = 0;
            }

        }

        if (Input.GetMouseButtonDown (0)) {
            Vector2 pt = Input.mousePosition;		
            if (tickerArea.Contains (pt)) {
                string linkStr = _tickerContainer.Tickers [tickerPtr].url;
                if (linkStr.StartsWith ("http://") || linkStr.StartsWith ("https://")) {
                    Application.OpenURL (linkStr);
                }
            }
        }
    }
}
