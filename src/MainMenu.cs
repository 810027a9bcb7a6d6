using UnityEngine;

public class MainMenu : MonoBehaviour {

    public bool resetCurrScene;

	// Use this for initialization
	void Start () {
        // Resetting stores 0 as the current scene index under Utils.currSceneStr before the menu
        // is used.
        if (resetCurrScene)
            PlayerPrefs.SetInt(Utils.currSceneStr, 0);
	}
	
	// Update is called once per frame
	void Update () {

	}

    public void LoadScene()
    {
        SimpleSceneFader.ChangeSceneWithFade("LevelSelect");
    }

    public void LoadBrowser()
    {
        Application.OpenURL("http://www.game-studio.example");
    }
}
