/*
 * Drives the main menu scene. Start shows and requests ads, reloads saved data, applies the
 * inspector level flags, and hides menu buttons based on the level profile and on whether a game
 * service user is signed in. When that user is not signed in, it fills a local player dropdown.
 * Index 0 of the dropdown switches the menu into name-entry mode (GetPlayerName), and choosing or
 * creating a player leaves it (LeavePlayerName). The static MissionSelected value outlives scene
 * loads and is set here before the menu fades to a mission or tutorial scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using UnityEngine.UI;

public class MainScene : MonoBehaviour {
  public enum CurrentLevel {NONE, TUTORIAL_FLIGHT, TUTORIAL_BOMBS, TUTORIAL_GUNS, TUTORIAL_ROCKETS, TUTORIAL_FLARES, FREE_PLAY, DAILYMISSION, OLDMISSION};
  /// <summary>
  /// Static, so it keeps its value across scene loads. LoadMissionInfo, LoadTutorial and
  /// MissionInfo.LoadPage write it.
  /// </summary>
  public static CurrentLevel MissionSelected = CurrentLevel.NONE;

  public GameObject DailyMissionButton, OldMissionsButton, LeaderboardButton, LocalScoresButton, TutorialButton;

  public GameObject LeaderboardPanel;
  public Dropdown PlayerDropdown;
  public InputField PlayerInputField;
  public Text PlayerLabel;
  public GameObject PlayerArrow;
  public Text DebugMsg;

  /// <summary>
  /// Checked on each Start. The profile reset and save run before the unlock, so with both flags
  /// set the reset profile is then unlocked.
  /// </summary>
  public bool ResetLevels;
  public bool UnlockAllLevels;

  /// <summary>
  /// Gyro angles recorded once, at the end of Start.
  /// </summary>
  float InitPitch, InitYaw, InitRoll;

  void Start () {
    AdController.inst.DisplayAd(AdController.MOPUB_HOUSE_AD, false);
    StartCoroutine(RequestAd());
    
    if (LoadData.inst != null) LoadData.inst.LoadScene();
    if (ResetLevels) {
      MadLevelManager.MadLevelProfile.Reset ();
      MadLevelManager.MadLevelProfile.Save ();
    }
    
    if (UnlockAllLevels)
      new MadLevelManager.MadLevelQuery ().SetLocked (false);
    
    // A locked DailyMission level hides both the daily and the old-missions buttons.
    bool isLocked = MadLevelManager.MadLevelProfile.IsLocked("DailyMission");
    if(isLocked) {
      DailyMissionButton.SetActive(false);
      OldMissionsButton.SetActive(false);
    }
    
    bool isGameServiceAuthenticated = false;
    
    // The sign-in check depends on the service: Social.localUser when
    // GameSettings.IsAmazonGameCircle() is true, PlayGamesPlatform otherwise.
    if(GameSettings.IsAmazonGameCircle()) {
      if (Social.localUser.authenticated) {
        isGameServiceAuthenticated = true;
      }
      // Called whether or not the user is signed in.
      DailyPlayerManager.inst.AGSRequestPlayer();
    } else {
      if (PlayGamesPlatform.Instance.localUser.authenticated) {
        isGameServiceAuthenticated = true;
      }
    }
    
    // The leaderboard and local-scores buttons are always in opposite states.
    LeaderboardButton.SetActive(isGameServiceAuthenticated);
    
    LocalScoresButton.SetActive(!isGameServiceAuthenticated);
    
    UpdateDebugMsg();

    // The listener is attached only after the first fill, so setting the value inside this first
    // UpdatePlayerDropdown call does not run PlayerDropdownHandler. Later refills from
    // CreateNewPlayer can run it.
    if (DailyPlayerManager.inst != null && LocalScoresButton.activeSelf) {
      UpdatePlayerDropdown();
      PlayerDropdown.onValueChanged.AddListener(a => PlayerDropdownHandler(PlayerDropdown));
    }
    PaperPlaneTools.RateBox.Instance.Show();

    InitPitch = Gyro.GetPitch();
    InitYaw = Gyro.GetYaw();
    InitRoll = Gyro.GetRoll();
  }

  void OnApplicationPause(bool state) {
    // Runs only on resume (state false). Pausing does nothing.
    if(state) return;
    if(LoadData.inst != null) LoadData.inst.LoadScene();
  }
  
  /// <summary>
  /// Refreshed every frame from Update, with one decimal per angle.
  /// </summary>
  void UpdateDebugMsg() {
    DebugMsg.text = "p = " + Gyro.GetPitch().ToString("0.0")
      + " y = " + Gyro.GetYaw().ToString("0.0")
      + " r = " + Gyro.GetRoll().ToString("0.0");
  }
  
  IEnumerator RequestAd() {
    // StartCoroutine runs this line at once, during Start. The yield only ends the coroutine a
    // frame later.
    AdController.inst.RequestAd(AdController.MOPUB_ON_PLAY, true);
    yield return null;
  }

  /// <summary>
  /// Rebuilds the options from the local players and selects the current one. Index 0 means "type a
  /// new name" to PlayerDropdownHandler, so a single-option list goes straight to name entry.
  /// Example: options ["new", "p1", "p2"] with current name "p2" gives index 2. Entries with null
  /// text are skipped without being counted.
  /// </summary>
  void UpdatePlayerDropdown() {
    PlayerDropdown.ClearOptions ();
    PlayerDropdown.AddOptions (DailyPlayerManager.inst.GetLocalPlayers ());

    if (PlayerDropdown.options.Count == 1) {
      GetPlayerName ();
    } else {
      string playerName = DailyPlayerManager.inst.GetPlayerName ();
      int index = 0;
      foreach (Dropdown.OptionData option in PlayerDropdown.options) {
        if (option == null || option.text == null)
          continue;

        if (option.text.Equals (playerName))
          break;

        index++;
      }
      PlayerDropdown.value = index;
    }
  }

  /// <summary>
  /// Enters name-entry mode. It shows the input field, hides the label, sets the arrow to no
  /// rotation, and hides the mission buttons, the tutorial button and the leaderboard panel until
  /// LeavePlayerName runs.
  /// </summary>
  void GetPlayerName() {
    PlayerInputField.gameObject.SetActive (true);
    PlayerLabel.enabled = false;
    PlayerArrow.transform.rotation = Quaternion.Euler (Vector3.zero);

    DailyMissionButton.SetActive (false);
    OldMissionsButton.SetActive (false);
    TutorialButton.SetActive (false);
    LeaderboardPanel.SetActive (false);
  }

  /// <summary>
  /// Leaves name-entry mode: hides the input, shows the label and mission buttons again.
  /// </summary>
  void LeavePlayerName() {
    PlayerInputField.gameObject.SetActive (false);
    PlayerLabel.enabled = true;
    // The arrow turns 90 degrees about z, the opposite of the zero rotation set in GetPlayerName.
    PlayerArrow.transform.rotation = Quaternion.Euler (new Vector3 (0, 0, 90));

    DailyMissionButton.SetActive (true);
    OldMissionsButton.SetActive (true);
    TutorialButton.SetActive (true);
    LeaderboardPanel.SetActive (true);
  }

  void PlayerDropdownHandler(Dropdown target) {
    int val = target.value;

    // Index 0 opens name entry. Any other index selects that option's text as the current player.
    if (val == 0) {
      GetPlayerName ();
    } else {
      DailyPlayerManager.inst.SetPlayerName (target.options [val].text);
      LeavePlayerName ();
    }
  }

  public void CreateNewPlayer() {
    string name = PlayerInputField.text;
    // Names shorter than 2 characters are ignored, so "A" is rejected and "Al" is accepted.
    if (name == null || name.Equals (string.Empty) || name.Length < 2)
      return;

    DailyPlayerManager.inst.SetPlayerName (name);
    LeavePlayerName ();

    // The refill puts the new name in the list and selects it by matching the stored player name.
    UpdatePlayerDropdown ();
  }

  void serviceNotReadyHandler(string error) {
    Debug.Log("Service is not ready");
  }

  void serviceReadyHandler() {
    Debug.Log("Service is ready");
  }

  void Update() {
    UpdateDebugMsg ();
  }

  // levels
  public void LoadMissionInfo(){
    // LoadPage in MissionInfo sets MissionSelected again from the loaded level name.
    MissionSelected = CurrentLevel.DAILYMISSION;
    SimpleSceneFader.ChangeSceneWithFade("MissionInfo");
  }
  
  public void LoadScene (string name){
    GameObject sceneObjectsGO=GameObject.Find("SceneObjects");
    // Deactivates the SceneObjects object, if one exists, before the fade starts.
    if(sceneObjectsGO!=null) sceneObjectsGO.SetActive(false);
    
    SimpleSceneFader.ChangeSceneWithFade(name);
  }
  
  public void LoadLeaderboard(){
    if(GameSettings.IsAmazonGameCircle()) {
      AGSLeaderboardsClient.ShowLeaderboardsOverlay();
    } else {
      if (PlayGamesPlatform.Instance.localUser.authenticated) {
        PlayGamesPlatform.Instance.ShowLeaderboardUI("YOUR_LEADERBOARD_ID", GooglePlayGames.BasicApi.LeaderboardTimeSpan.Daily, null);
      } else {
        // When no user is signed in, this only tries to sign in and shows no leaderboard. A
        // successful sign-in stores the service user name as the player name.
        Social.localUser.Authenticate((bool success) =>
          {
            if(success && DailyPlayerManager.inst != null && !GameSettings.IsAmazonGameCircle()) {
              DailyPlayerManager.inst.SetPlayerName(Social.localUser.userName);
            }
          });
      }
    }
  }
  
  public void LoadMain(){
    SimpleSceneFader.ChangeSceneWithFade("MainScene");
  }
  
  public void LoadSettings(){
    SimpleSceneFader.ChangeSceneWithFade("Settings");
  }
  
  public void Quit(){
    Application.Quit();
  }
  
  /// <summary>
  /// Known tutorial types set MissionSelected and open that level; any other string opens
  /// MissionInfo.
  /// </summary>
  public static void LoadTutorial(string type) {
    if(type == "Flight") {
      MissionSelected = CurrentLevel.TUTORIAL_FLIGHT;
    } else if(type == "Bombs") {
      MissionSelected = CurrentLevel.TUTORIAL_BOMBS;
    } else if(type == "Guns") {
      MissionSelected = CurrentLevel.TUTORIAL_GUNS;
    } else if(type == "Rockets") {
      MissionSelected = CurrentLevel.TUTORIAL_ROCKETS;
    } else if(type == "Flares") {
      MissionSelected = CurrentLevel.TUTORIAL_FLARES;
    } else if(type == "FreePlay") {
      MissionSelected = CurrentLevel.FREE_PLAY;
    } else {
      SimpleSceneFader.ChangeSceneWithFade("MissionInfo");
      return;
    }
    // Example: "FreePlay" loads the scene FreePlay, and "Bombs" loads TutorialBombs, which matches
    // a case name in MissionInfo.LoadPage.
    SimpleSceneFader.ChangeSceneWithFade(type == "FreePlay" ? type : "Tutorial" + type);
  }
}
