/*
 * Button handlers that load the level-select scene or the main scene through SimpleSceneFader's
 * fading scene change.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CampaignManager : MonoBehaviour {

	public CampaignManager() 
	{
		
	}

	public void LoadLevelSelect()
	{
		SimpleSceneFader.ChangeSceneWithFade("LevelSelect");
	}

	public void GoBack()
	{
		SimpleSceneFader.ChangeSceneWithFade("MainScene");
	}

}
