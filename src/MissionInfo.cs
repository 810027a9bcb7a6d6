/*
 * Fills the mission briefing screen. Start shows an ad, runs LoadPage and reloads data. LoadPage
 * maps MadLevel's current level name to MainScene.MissionSelected and to the static _CurrentLevel,
 * which the static IsDailyMission, IsPreviousMission and IsTutorial read. It then reads the scene
 * data through Utils.GetScene to set the title, objective, sky sprite and enemy list. For daily
 * and old missions it also shows the aircraft and the weapon counts. updateBombsAndRockets works
 * out the bomb and rocket counts, and it runs again whenever the upgrades panel closes.
 */
using UnityEngine;
using System;
using MadLevelManager;
using UnityEngine.UI;
using GameAnalyticsSDK;

public class MissionInfo : MonoBehaviour {
  public Text _MissionTitle, _MissionObjective;
  public Image _tod;
  
  public GameObject _ArmamentList, _Plane_OV10, _Plane_A6, _Plane_A10, _Plane_F16, _Plane_F35, _Plane_F18, _EnemyCellPrefab, _EnemyPanel, _UpgradesPanel;
  
  public Text _BombsText, _BulletsText, _RocketsText, _FlaresText;
  public Text _SmartBombsText, _SmartRocketsText;

  public GameObject _ftBombs, _ftRockets;

  /// <summary>
  /// Stays null until LoadPage runs. Of the static checks, only IsDailyMission tests for null.
  /// </summary>
  public static string _CurrentLevel = null;
  
  private Scene mScene;
  private AircraftContainer mAircraftContainer;
  
  
  void Start () {
    AdController.inst.DisplayAd(AdController.MOPUB_ON_PLAY, true);
    LoadPage();
    if (LoadData.inst != null) LoadData.inst.LoadScene();
  }

  void OnApplicationPause(bool state) {
    if(state) return;
    if (LoadData.inst != null) LoadData.inst.LoadScene();
  }
  
  void LoadPage() {
    _UpgradesPanel.SetActive (false);

    _CurrentLevel=MadLevelManager.MadLevel.currentLevelName;
    // Only DailyMission and OldMission clear this flag and show the armament list. A level name
    // with no matching case leaves MissionSelected unchanged.
    bool isSceneOnly = true;
    switch (MadLevel.currentLevelName) {
      case "DailyMission":
        MainScene.MissionSelected=MainScene.CurrentLevel.DAILYMISSION;
        isSceneOnly=false;
        break;
      case "TutorialFlight":
        MainScene.MissionSelected=MainScene.CurrentLevel.TUTORIAL_FLIGHT;
        break;
      case "TutorialBombs":
        MainScene.MissionSelected=MainScene.CurrentLevel.TUTORIAL_BOMBS;
        break;
      case "TutorialGuns":
        MainScene.MissionSelected=MainScene.CurrentLevel.TUTORIAL_GUNS;
        break;
      case "TutorialRockets":
        MainScene.MissionSelected=MainScene.CurrentLevel.TUTORIAL_ROCKETS;
        break;
      case "TutorialFlares":
        MainScene.MissionSelected=MainScene.CurrentLevel.TUTORIAL_FLARES;
        break;
      case "FreePlay":
        MainScene.MissionSelected=MainScene.CurrentLevel.FREE_PLAY;
        break;
      case "OldMission":
        MainScene.MissionSelected=MainScene.CurrentLevel.OLDMISSION;
        isSceneOnly=false;
        break;
    }

    if(isSceneOnly) {
      _ArmamentList.SetActive(false);
    } else {
      _ArmamentList.SetActive(true);
    }

    // Parsed into mAircraftContainer, which getAircraft reads. A missing asset leaves the field
    // unset.
    TextAsset txt = (TextAsset)Resources.Load("json/Aircraft", typeof(TextAsset));
    if(txt != null) {
      mAircraftContainer = AircraftContainer.CreateFromJSON(txt.text);
    }
    
    mScene = Utils.GetScene();
    if(mScene != null) {
      Scene s = mScene;
      _MissionTitle.text = s.id.ToUpper();

      // A null objective keeps whatever text the field already has.
      if(s.Objective != null)
        _MissionObjective.text = s.Objective;

      _tod.sprite = OldMissionsController.getTODSprite(mScene.SkySetting);

      if(!isSceneOnly) {
        // An aircraft string that matches none of these falls back to the OV10 model. Scene-only
        // levels also show OV10.
        if(s.Aircraft == Utils.ov10Str) {
          _Plane_OV10.SetActive(true);
        } else if(s.Aircraft == Utils.a6Str) {
          _Plane_A6.SetActive(true);
        } else if(s.Aircraft == Utils.a10Str) {
          _Plane_A10.SetActive(true);
        } else if(s.Aircraft == Utils.f16Str) {
          _Plane_F16.SetActive(true);
        } else if(s.Aircraft == Utils.f18Str) {
          _Plane_F18.SetActive(true);
        } else if(s.Aircraft == Utils.f35Str) {
          _Plane_F35.SetActive(true);
        } else {
          _Plane_OV10.SetActive(true);
        }

        updateBombsAndRockets();

        // The "000" format pads to three digits: 7 becomes "007", and 1234 stays "1234".
        _BulletsText.text = s.Canons.ToString("000");
        _FlaresText.text = s.Flares.ToString ("000");
      } else {
        _Plane_OV10.SetActive(true);
      }
      
      // The first listed enemy fills the prefab cell itself. Each later one instantiates a copy of
      // it under _EnemyPanel, with its local layout kept (worldPositionStays false).
      bool prefabCellUsed = false;
      GameObject baseCell = _EnemyCellPrefab;
      
      foreach(SceneObject obj in s.SceneObjects) {
        // Only scene objects with a null or empty Type get a row.
        if(obj.Type == null || obj.Type.Equals(string.Empty)) {
          if(prefabCellUsed) {
            baseCell = GameObject.Instantiate(_EnemyCellPrefab);
            baseCell.transform.SetParent(_EnemyPanel.transform, false);
          }
          
          GameObject enemyName = Utils.GetChildGameObject(baseCell, "EnemyName");
          Text enemyNameText = enemyName.GetComponent<Text>();
          enemyNameText.text = getEnemyName(obj.Prefab);
          
          GameObject enemyNum = Utils.GetChildGameObject(baseCell, "EnemyNum");
          Text enemyNumText = enemyNum.GetComponent<Text>();
          // FreePlay shows ∞. Other levels show the first dimension of Locations, so 3 location
          // rows give "3".
          if(_CurrentLevel.Equals("FreePlay")) {
            enemyNumText.text = "∞";
          } else {
            enemyNumText.text = obj.Locations.GetLength(0).ToString();
          }
          
          GameObject enemyIcon = Utils.GetChildGameObject(baseCell, "EnemyIcon");
          Image enemyIconImg = enemyIcon.GetComponent<Image>();
          enemyIconImg.sprite = getEnemySprite(obj.Prefab);
          
          if(!prefabCellUsed) {
            prefabCellUsed = true;
          }
        }
      }
    }
  }

  /// <summary>
  /// FlyJet.GetNumGuidedWeapons fills both totals through ref. The "ft" marker is shown only when
  /// the scene has guided weapons of that kind that have not been purchased.
  /// </summary>
  void updateBombsAndRockets() {
    int totalBombs = 0, totalSmartBombs = 0;
    bool guidedBombPurchased = GameSettings.IsProductPurchased (InAppPurchaser.IAP_GuidedBomb);
    FlyJet.GetNumGuidedWeapons (mScene.Bombs, ref totalBombs, ref totalSmartBombs, true);
    _BombsText.text = totalBombs.ToString ("000");
    updateGuided (_SmartBombsText, totalSmartBombs, guidedBombPurchased);
    if (totalSmartBombs > 0 && !guidedBombPurchased) {
      _ftBombs.SetActive (true);
    } else {
      _ftBombs.SetActive (false);
    }

    // The rocket totals start out holding the bomb totals before they are passed by ref, and false
    // is passed as the last argument instead of true.
    int totalRockets = totalBombs, totalSmartRockets = totalSmartBombs;
    bool guidedRocketPurchased = GameSettings.IsProductPurchased (InAppPurchaser.IAP_GuidedMissile);
    FlyJet.GetNumGuidedWeapons (mScene.Rockets, ref totalRockets, ref totalSmartRockets, false);
    _RocketsText.text = totalRockets.ToString ("000");
    updateGuided (_SmartRocketsText, totalSmartRockets, guidedRocketPurchased);
    if (totalSmartRockets > 0 && !guidedRocketPurchased) {
      _ftRockets.SetActive (true);
    } else {
      _ftRockets.SetActive (false);
    }
  }
  
  /// <summary>
  /// A purchased item shows its count. An unpurchased item with zero shows "BUY" in red, and an
  /// unpurchased item with a positive count shows the count.
  /// </summary>
  void updateGuided(Text t, int num, bool purchased) {
    if (purchased) {
      t.text = num.ToString ("000");
    } else {
      if (num == 0) {
        t.text = "BUY";
        t.color = Color.red;
      } else {
        t.text = num.ToString("000");
      }
    }
  }

  /// <summary>
  /// Maps a prefab name's suffix to a sprite path under Resources, checking suffixes in order so
  /// the first match wins. It uses the same suffix list as getEnemyName.
  /// </summary>
  Sprite getEnemySprite (string prefab) {
    string name=null;
    if(prefab.EndsWith("AARGM")) {
      name="data/Icon_AARGM";
    } else if(prefab.EndsWith("BDRM")) { 
      name="data/Icon_BDRM";
    } else if(prefab.EndsWith("GAZ_closedbed")) {
      name="data/Icon_GAZ_Closedbed";
    } else if(prefab.EndsWith("GAZ_fuel")) {
      name="data/Icon_GAZ_Fuel";
    } else if(prefab.EndsWith("GAZ_openbed")) {
      name="data/Icon_GAZ_Openbed";
    } else if(prefab.EndsWith("PGZ-95")) {
      name="data/Icon_PGZ95";
    } else if(prefab.EndsWith("Pickup")) {
      name="data/Icon_Pickup";
    } else if(prefab.EndsWith("Scud")) {
      name="data/Icon_Scud";
    } else if(prefab.EndsWith("ShilkaAA")) {
      name="data/Icon_ShilkaAA";
    } else if(prefab.EndsWith("T-55")) {
      name="data/Icon_T55";
    } else if(prefab.EndsWith("UAZ3")) {
      name="data/Icon_UAZ3";
    } else if(prefab.EndsWith("Waypoint")) {
      name="data/Icon_Waypoint";
    }
    return Resources.Load<Sprite>(name);
  }
  
  /// <summary>
  /// Returns false when _CurrentLevel is null.
  /// </summary>
  public static bool IsDailyMission() {
    if(_CurrentLevel != null && _CurrentLevel.Equals("DailyMission")) {
      return true;
    }
    
    return false;
  }
  
  public static bool IsPreviousMission() {
    if(_CurrentLevel.Equals("OldMission")) {
      return true;
    }
    
    return false;
  }
  
  public static bool IsTutorial() {
    // Matches every level whose name starts with "Tutorial", such as TutorialFlight and
    // TutorialFlares.
    if(_CurrentLevel.StartsWith("Tutorial")) {
      return true;
    }
    
    return false;
  }
  
  string getEnemyName(string prefab) {
    // "T55" is returned when no suffix matches.
    string name = "T55";
    
    if(prefab.EndsWith("AARGM")) {
      name = "Mobile SAM";
    } else if(prefab.EndsWith("BDRM")) { 
      name = "BRDM";
    } else if(prefab.EndsWith("GAZ_closedbed")) {
      name = "Troop Truck";
    } else if(prefab.EndsWith("GAZ_fuel")) {
      name = "Fuel Truck";
    } else if(prefab.EndsWith("GAZ_openbed")) {
      name = "Flatbed";
    } else if(prefab.EndsWith("PGZ-95")) {
      name = "PGZ-95";
    } else if(prefab.EndsWith("Pickup")) {
      name = "Pickup Truck";
    } else if(prefab.EndsWith("Scud")) {
      name = "Scud";
    } else if(prefab.EndsWith("ShilkaAA")) {
      name = "Shilka AA";
    } else if(prefab.EndsWith("T-55")) {
      name = "T-55";
    } else if(prefab.EndsWith("UAZ3")) {
      name = "UAZ3";
    } else if(prefab.EndsWith("Waypoint")) {
      name = "Waypoint";
    }
    
    return name;
  }
  
  /// <summary>
  /// Linear search by ID. If no ID matches, it returns the first aircraft in the container.
  /// </summary>
  Aircraft getAircraft(string id) {
    foreach(Aircraft a in mAircraftContainer.Aircrafts) {
      if(a.ID.Equals(id)) {
        return a;
      }
    }
    return mAircraftContainer.Aircrafts[0];
  }

  public void ShowUpgradesPanel() {
    // Logs the analytics design event before the panel opens.
    GameAnalytics.NewDesignEvent(Utils.GA_WEAPON_UPGRADES);
    _UpgradesPanel.SetActive (true);
  }

  public void CloseUpgradesPanel() {
    // Counts again before hiding, so the guided-weapon texts show any purchase made while the
    // panel was open.
    updateBombsAndRockets ();
    _UpgradesPanel.SetActive (false);
  }
  
  void Update () {
  
  }
}
