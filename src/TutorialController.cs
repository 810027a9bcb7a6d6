using UnityEngine;
using UnityEngine.UI;

public class TutorialController : MonoBehaviour {

	public TutorialController()
	{
	}

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}

    /// <summary>
    /// Passes the type string unchanged to MainScene.LoadTutorial.
    /// </summary>
    public void LoadTutorial(string type)
    {
        MainScene.LoadTutorial(type);
    }
}
