using System;
using UnityEngine;

/// <summary>
/// JsonUtility maps only public serializable fields by name. JSON keys with no matching field are
/// ignored, and missing ones keep their defaults.
/// </summary>
[System.Serializable]
public class GameConfig {

  public int NumGuidedItems;  // # of guided items shipping with the app
  public int NumPromoBombs;   // # of promo bombs shipping with the app
  public int NumPromoRockets; // # of promo rockets shipping with the app
  public bool PromoTargetingOn; // True: display targeting reticle, 
                                // False: hide reticle for NotTargetingPeriod seconds
  public int MajorVerGooglePlay;  // Version supported on Google Play
                                  // If this is > GameVersion.majorVersion then they downloaded the 
                                  // game from Google Play
  public int PromoTargetingTime;

  public static GameConfig CreateFromJSON (string jsonString)
  {
    return JsonUtility.FromJson<GameConfig> (jsonString);
  }

}
