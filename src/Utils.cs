/*
 * A static toolbox for a Unity game. It converts between screen, viewport and world space using
 * the main camera and the active terrain, and parses comma-separated strings into colors, vectors
 * and rotations. It looks up wreck prefab paths and scores from a GameObject's name prefix, picks
 * the current Scene from the selected mission, fades UI alpha, plays sound effects, and holds
 * shared string constants. Every member is static and reads engine state (Camera.main, Screen,
 * Terrain.activeTerrain) at call time, so results change as the camera or screen changes.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.IO;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public static class Utils
{
  // Specifies amount of the world horizontal to lose on left and right
  static float ClipSides = 0.2F; // 20% on left and 20% on right

  /// <summary>
  /// Sets z to the negated camera z, which is the distance to the z = 0 plane for a camera at
  /// negative z looking along +z, so the screen point lands on that plane.
  /// </summary>
  public static Vector3 _ScreenToWorld(Vector3 screenPos)
  {
    float pos_z = (Camera.main.transform.position.z);
    screenPos.z = -pos_z;
    return Camera.main.ScreenToWorldPoint (screenPos);
  }

  public static Vector3 _GetScreenLL(){
    float pos_z = (Camera.main.transform.position.z);
    Vector3 screenPos = new Vector3(0.0F, 0.0F, -pos_z);
    return Camera.main.ScreenToWorldPoint (screenPos);
  }

  /// <summary>
  /// Returns Vector3.zero when there is no main camera; otherwise it gives the world point under
  /// the top-right screen pixel on the z = 0 plane.
  /// </summary>
  public static Vector3 _GetScreenUR(){
    Vector3 worldPos = Vector3.zero;
    if (Camera.main != null) {
      float pos_z = (Camera.main.transform.position.z);
      Vector3 screenPos = new Vector3 (Screen.width, Screen.height, -pos_z);
      worldPos = Camera.main.ScreenToWorldPoint (screenPos);
    }
    return worldPos;
  }

  public static float _GetScreenWidth(){
    // Both corners are recomputed on each call, so this follows live camera moves and resolution
    // changes.
    return (_GetScreenUR().x - _GetScreenLL().x);
  }

  public static float _GetScreenHeight(){
    return (_GetScreenUR().y - _GetScreenLL().y);
  }

  /// <summary>
  /// Left bound of the playable area. For a terrain at x = 0 with width 1000, x is 0 + 1000 * 0.2 /
  /// 2 = 100. With no active terrain it returns zero.
  /// </summary>
  public static Vector3 _GetWorldLL(){
    Vector3 worldPos = Vector3.zero;
    Terrain terrain = Terrain.activeTerrain;
    if (terrain != null) {
      worldPos.x = terrain.transform.position.x + terrain.terrainData.size.x*ClipSides/2.0F;
      worldPos.y = terrain.transform.position.y;
      worldPos.z = 0.0F; 
    }
    return worldPos;
  }

  /// <summary>
  /// For the same 1000-wide terrain at x = 0, x is 1000 * (1 - 0.1) = 900, so _GetWorldWidth gives
  /// 800. Height is five times the visible screen height in world units, not the terrain height.
  /// </summary>
  public static Vector3 _GetWorldUR(){
    float pos_z = (Camera.main.transform.position.z);
    Vector3 screenPos = new Vector3(Screen.width, Screen.height, -pos_z);	
    Vector3 screenLL = new Vector3(0.0F, 0.0F, -pos_z);
    screenPos = Camera.main.ScreenToWorldPoint (screenPos);	
    screenLL = Camera.main.ScreenToWorldPoint (screenLL);
    Vector3 worldPos = Vector3.zero;
    Terrain terrain = Terrain.activeTerrain;
    worldPos.x = terrain.transform.position.x + terrain.terrainData.size.x*(1.0F-ClipSides/2.0F);
    worldPos.y = 5.0F*(screenPos.y - screenLL.y); // roughly visisble terrain is 5 times screen
    worldPos.z = 0.0F; 
    return worldPos;
  }

  public static float _GetWorldWidth(){
    return (_GetWorldUR ().x - _GetWorldLL ().x);
  }

  public static float _GetWorldHeight(){
    return (_GetWorldUR ().y - _GetWorldLL ().y);
  }

  /// <summary>
  /// Expects four comma-separated 0–255 values in r,g,b,a order; "255,0,0,255" gives opaque red (1,
  /// 0, 0, 1). Fewer than four parts throws, and extra parts are ignored.
  /// </summary>
  public static Color _StringToColor(string col){
    Color ret = Color.white;
    string[] colors = col.Split (',');
    for (int i = 0; i < 4; i++) {
      ret [i] = float.Parse (colors [i]) / 255.0f;
    }
    return ret;
  }

  /// <summary>
  /// "1,2.5,-3" gives (1, 2.5, -3). A null or empty string gives Vector3.zero, and fewer than three
  /// parts throws. Invariant culture keeps '.' as the decimal separator on every device locale.
  /// </summary>
  public static Vector3 _StringToVector(string vec){
    Vector3 ret = Vector3.zero;
    // Handle 1 2 3
    // Handle 1 null null and similarly for other two elements
    if (vec != null && !vec.Equals (string.Empty)) {
      string[] values = vec.Split (',');
      for (int i = 0; i < 3; i++) {
        ret [i] = float.Parse (values [i], CultureInfo.InvariantCulture);
      }
    }
    return ret;
  }

  /// <summary>
  /// The three parsed values are Euler angles in degrees, applied in Unity's Euler order.
  /// </summary>
  public static Quaternion _StringToQuaternion(string vec){
    Vector3 v = _StringToVector (vec);
    return Quaternion.Euler (v);
  }

  /// <summary>
  /// Treats the transform's position as the rect's center, so the result matches the real bounds
  /// only when the pivot is (0.5, 0.5).
  /// </summary>
  public static Rect GetScreenRect(RectTransform rectTransform)
  {
    Vector2 size = Vector2.Scale(rectTransform.rect.size, rectTransform.lossyScale);

    float x = rectTransform.position.x - size.x / 2.0F;
    float y = rectTransform.position.y - size.y / 2.0F;

    return new Rect(x, y, size.x, size.y);
  }

  /// <summary>
  /// Viewport coordinates run 0 to 1 across the screen, and delta widens that on every side; with
  /// delta 0.7 any point whose x and y fall within (-0.7, 1.7) counts as visible.
  /// </summary>
  public static bool IsObjectVisible(GameObject go, float delta)
  {
    var viewPos = Camera.main.WorldToViewportPoint (go.transform.position);
    if (viewPos.x > -(delta) && viewPos.y > -(delta) && viewPos.x < 1.0F+(delta) && viewPos.y < 1.0F+(delta))
      return true;
    else
      return false;
  }

  /// <summary>
  /// Flips y so the origin is at the top-left, then shifts by the pivot. A 100x50 rect with pivot
  /// (0.5, 0.5) at (300, 200) on an 800-high screen gives x = 250 and y = 600 - 25 = 575.
  /// </summary>
  public static Rect RectTransformToScreenSpace(RectTransform transform)
  {
    Vector2 size = Vector2.Scale(transform.rect.size, transform.lossyScale);
    Rect rect = new Rect(transform.position.x, Screen.height - transform.position.y, size.x, size.y);
    rect.x -= (transform.pivot.x * size.x);
    rect.y -= ((1.0f - transform.pivot.y) * size.y);
    return rect;
  }

  /// <summary>
  /// Builds the screen-space bounding box of the four corners by tracking min and max x and y.
  /// </summary>
  public static Rect GetWorldRect(RectTransform rectTransform)
  {
    Vector3[] corners = new Vector3[4];
    rectTransform.GetWorldCorners(corners);

    float xMin = Mathf.Infinity, xMax = Mathf.NegativeInfinity, yMin = Mathf.Infinity, yMax = Mathf.NegativeInfinity;

    for (int i = 0; i < 4; i++)
    {
      // For Overlay mode, do not set the camera.
      // For Screen Space Camera mode, set the appropriate camera
      // For World Space mode, set the world camera
      Vector3 screenCoord = RectTransformUtility.WorldToScreenPoint(null, corners[i]);

      if (screenCoord.x < xMin)
        xMin = screenCoord.x;
      if (screenCoord.x > xMax)
        xMax = screenCoord.x;
      if (screenCoord.y < yMin)
        yMin = screenCoord.y;
      if (screenCoord.y > yMax)
        yMax = screenCoord.y;

      corners[i] = screenCoord;
    }

    return Rect.MinMaxRect(xMin, yMin, xMax, yMax);
  }

  // Get signed angle between other and obj
  // It's center to center angle
  // When this object faces other object head on, angle is 0
  // If other object is on body's right, angle is positive
  // If other object is on body's left, angle is negative
  public static float GetAngleBetween(Transform obj, Transform other){
    Vector3 delta = other.position - obj.position; 
    // The offset is expressed in obj's local axes, and Atan2 measures it from obj's local +x
    // in its x-y plane, within [-180, 180] degrees.
    delta = obj.InverseTransformDirection (delta);
    return Mathf.Atan2(delta.y,delta.x)*Mathf.Rad2Deg; // in Degrees
  }

  // For inactive objects, we go overboard
  public static GameObject GetChildGameObject (GameObject go, string name){
    if (go == null)
      return null;
    Transform[] allChildren = go.transform.GetComponentsInChildren<Transform>(true);
    foreach(Transform child in allChildren){
      if (child.gameObject.name == name)
      {
        return child.gameObject;
      }
    }

    return null;
  }

  public static Text GetChildTextObject(GameObject go, string name){
    // Without includeInactive, Text components on inactive objects are not searched.
    Text[] comp = go.GetComponentsInChildren<Text>();
    foreach(Text c in comp){
      if (c.name.Equals (name))
        return c;
    }
    return null;
  }

  /// <summary>
  /// Each component lies in [0, 1], so the direction always points into the positive octant; the
  /// rare all-zero draw stays zero after normalizing.
  /// </summary>
  public static Vector3 GetRandomVector(){
    Vector3 v = new Vector3 (UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value);
    return v.normalized;
  }

  /// <summary>
  /// Reads the three-letter country from the default Java Locale through the Android bridge; the
  /// "USA" start value is always replaced when the calls succeed.
  /// </summary>
  public static string GetCountryCode(){
    string iso3Country = "USA";
    AndroidJavaClass localeClass = new AndroidJavaClass("java.util.Locale");
    AndroidJavaObject defaultLocale = localeClass.CallStatic<AndroidJavaObject>("getDefault");
    iso3Country = defaultLocale.Call<string>("getISO3Country");
    return iso3Country;
  }

  // Detach the object and destroy after a delay
  public static void DetachAndDestroyChild(GameObject go, string child, float delay)
  {
    GameObject childGo = GetChildGameObject (go, child);
    if (childGo == null)
      return;
    // Detaching first keeps the child alive for the delay even if the old parent is destroyed
    // sooner.
    childGo.transform.parent = null; // detach
    GameObject.Destroy (childGo, delay);
  }

  // Return the angle in the range (-180,180)
  // Outside of this nothing should fire
  public static float GetAngle180(float angle){
    // C# % keeps the sign of the dividend. For example, 450 gives 90, 270 gives -90 and -370 gives
    // -10.
    float mod = angle%360.0f; // We can never pass 360
    if (mod > 0 && mod <= 180.0f)
      return mod;
    if (mod < 0 && mod > -180.0f)
      return mod;
    if (mod > 180.0f && mod < 360.0f)
      return mod - 360.0f;
    if (mod <= -180.0f)
      return mod + 360.0f;
    if (mod == 360)
      return 0.0f;
    return 0.0f;
  }

  /// <summary>
  /// Casts down up to 1000 units against the given collider only. On a hit it adds the rotation
  /// that takes the current up to the surface normal, so heading is kept while the object tilts to
  /// the slope; with no hit the rotation is unchanged.
  /// </summary>
  public static void RotateNormalToTerrain(Transform trans, Collider c){
    Ray ray = new Ray (trans.position, Vector3.down);
    RaycastHit hit = new RaycastHit ();
    if (c != null && c.Raycast (ray, out hit, 1000.0f))
      trans.rotation = Quaternion.FromToRotation (trans.up, hit.normal) * trans.rotation;
  }

  /// <summary>
  /// Compares squared distances to avoid square roots. It returns null when nothing has the tag or
  /// every tagged object sits exactly at pos, and on ties keeps the first found.
  /// </summary>
  public static GameObject FindFarthestWithTag(string name, Vector3 pos){
    GameObject[] tagged;
    GameObject far = null;
    tagged = GameObject.FindGameObjectsWithTag (name); 
    float sqrDist = 0.0f;
    foreach (GameObject go in tagged) {
      Vector3 diff = go.transform.position - pos;
      float goSqrDist = diff.sqrMagnitude;
      if (goSqrDist > sqrDist) {
        far = go;
        sqrDist = goSqrDist;
      }
    }
    return far;
  }

  /// <summary>
  /// Uses the first scene of the daily container when one loaded, else falls back to mission 0 from
  /// PrevMissionManager.
  /// </summary>
  public static Scene GetDailyScene(){
    SceneContainer dailyContainer = LoadData.inst.GetDailyScene();
    if (dailyContainer != null)
      return dailyContainer.Scenes[0];
    return PrevMissionManager.inst.GetMission(0);
  }

  public static Scene GetScene(){
    // The five tutorials map to tutorial indices 0 to 4, and free play is the tutorial at index 5.
    switch (MainScene.MissionSelected) {
    case MainScene.CurrentLevel.DAILYMISSION: 
      {
        return GetDailyScene();
      } 
    case MainScene.CurrentLevel.TUTORIAL_FLIGHT:
      {
        return LoadData.inst.GetTutorial(0);
      }
    case MainScene.CurrentLevel.TUTORIAL_BOMBS:
      {
        return LoadData.inst.GetTutorial(1);
      }
    case MainScene.CurrentLevel.TUTORIAL_GUNS:
      {
        return LoadData.inst.GetTutorial(2);
      }
    case MainScene.CurrentLevel.TUTORIAL_ROCKETS:
      {
        return LoadData.inst.GetTutorial(3);
      }
    case MainScene.CurrentLevel.TUTORIAL_FLARES:
      {
        return LoadData.inst.GetTutorial(4);
      }
    case MainScene.CurrentLevel.FREE_PLAY:
      {
        return LoadData.inst.GetTutorial(5);
      }
    case MainScene.CurrentLevel.OLDMISSION: 
      {
        return PrevMissionManager.inst.GetPrevMission();
      }
    default:
      {
        // Returns null only when LoadData has no instance yet.
        if(LoadData.inst != null)
          return GetDailyScene();
        return null;
      }
    }
  }

  /// <summary>
  /// StartsWith lets instance names such as "Plane_F-16(Clone)" still match. An unknown name logs
  /// an error and falls back to the A6 wreck.
  /// </summary>
  public static string GetAircraftWreck(GameObject go){
    string loc = "aircraft/aircraft_destroyed/A6_destroyed";
    string name = go.name;
    if (name.StartsWith ("Plane_A-10"))
      loc = "aircraft/aircraft_destroyed/A10_destroyed";
    else if (name.StartsWith ("Plane_A-6"))
      loc = "aircraft/aircraft_destroyed/A6_destroyed";
    else if (name.StartsWith ("Plane_F-16"))
      loc = "aircraft/aircraft_destroyed/F16_destroyed";
    else if (name.StartsWith ("Plane_F-18"))
      loc = "aircraft/aircraft_destroyed/F18_destroyed";
    else if (name.StartsWith ("Plane_F-35"))
      loc = "aircraft/aircraft_destroyed/F35_destroyed";
    else if (name.StartsWith ("Plane_OV-10"))
      loc = "aircraft/aircraft_destroyed/OV10_destroyed";
    else 
      Debug.LogError ("Unknown aircraft " + name);
    return loc;
  }

  /// <summary>
  /// Same prefix lookup as GetAircraftWreck for ground units, including friendly ones. Unknown
  /// names fall back to the AARGM wreck without logging.
  /// </summary>
  public static string GetWreckPrefab(GameObject go){
    string loc = "enemies/Enemy_AARGM_destroyed";
    string name = go.name;
    if (name.StartsWith ("Enemy_AARGM"))
      loc = "enemies/Enemy_AARGM_destroyed";
    else if (name.StartsWith ("Enemy_BDRM"))
      loc = "enemies/Enemy_BDRM_destroyed";
    else if (name.StartsWith ("Enemy_GAZ_closedbed"))
      loc = "enemies/Enemy_GAZ_closedbed_destroyed";
    else if (name.StartsWith ("Enemy_GAZ_fuel"))
      loc = "enemies/Enemy_GAZ_fuel_destroyed";
    else if (name.StartsWith ("Enemy_GAZ_openbed"))
      loc = "enemies/Enemy_GAZ_openbed_destroyed";
    else if (name.StartsWith ("Enemy_PGZ-95"))
      loc = "enemies/Enemy_PGZ-95_destroyed";
    else if (name.StartsWith ("Enemy_Pickup"))
      loc = "enemies/Enemy_Pickup_destroyed";
    else if (name.StartsWith ("Enemy_Scud"))
      loc = "enemies/Enemy_Scud_destroyed";
    else if (name.StartsWith ("Enemy_ShilkaAA"))
      loc = "enemies/Enemy_ShilkaAA_destroyed";
    else if (name.StartsWith ("Enemy_T-55"))
      loc = "enemies/Enemy_T-55_destroyed";
    else if (name.StartsWith ("Enemy_UAZ3"))
      loc = "enemies/Enemy_UAZ3_destroyed";
    else if (name.StartsWith ("Friendly_Abrams"))
      loc = "friendly/Friendly_Abrams_destroyed";
    else if (name.StartsWith ("Friendly_Humvee"))
      loc = "friendly/Friendly_Humvee_destroyed";
    return loc;
  }

  /// <summary>
  /// Clamps alpha into [0, 1] and keeps the RGB channels; 1.5 becomes 1 and -0.2 becomes 0.
  /// </summary>
  public static void ChangeTextAlpha(Text t, float alpha){
    if (t == null)
      return; 
    Color c = t.color;
    if (alpha < 0.0f)
      c.a = 0.0f;
    else if (alpha > 1.0f)
      c.a = 1.0f;
    else
      c.a = alpha;
    t.color = c;
  }

  /// <summary>
  /// dim true makes the text fully transparent, false fully opaque.
  /// </summary>
  public static void ChangeTextAlpha(Text t, bool dim){
    if (dim) {
      ChangeTextAlpha (t, 0.0f);
    } else {
      ChangeTextAlpha (t, 1.0f);
    }
  }

  public static void ChangeImageAlpha(Image im, float alpha){
    if (im == null)
      return; 
    Color c = im.color;
    if (alpha < 0.0f)
      c.a = 0.0f;
    else if (alpha > 1.0f)
      c.a = 1.0f;
    else
      c.a = alpha;
    im.color = c;
  }

  public static void ChangeImageAlpha(Image im, bool dim){
    if (dim) {
      ChangeImageAlpha (im, 0.0f);
    } else {
      ChangeImageAlpha (im, 1.0f);
    }
  }

  public static void ChangeImageAlpha(GameObject go, float alpha){
    // Only active children are found here, so inactive UI keeps its old alpha until this is called
    // again after it is enabled.
    Image[] comp = go.GetComponentsInChildren<Image>();
    foreach (Image c in comp) {
      ChangeImageAlpha (c, alpha);
    }
  }
  public static void ChangeTextAlpha(GameObject go, float alpha){
    Text[] comp = go.GetComponentsInChildren<Text>();
    foreach (Text c in comp) {
      ChangeTextAlpha (c, alpha);
    }
  }

  public static void ChangeTextAlpha(GameObject go, bool dim){
    if (dim) {
      ChangeTextAlpha (go, 0.0f);
    } else {
      ChangeTextAlpha (go, 1.0f);
    }
  }

  /// <summary>
  /// Fades images and texts together, so a panel with both kinds fades as one.
  /// </summary>
  public static void ChangeGameObjectAlpha(GameObject go, float alpha){
    ChangeImageAlpha (go, alpha);
    ChangeTextAlpha (go, alpha);
  }

  public static void ChangeGameObjectAlpha(GameObject go, bool dim){
    if (dim) {
      ChangeGameObjectAlpha (go, 0.0f);
    } else {
      ChangeGameObjectAlpha (go, 1.0f);
    }
  }

  public static void ChangeSprite(GameObject go, string spriteLoc){
      // Resources.Load returns null for a path that does not exist, and that null is then assigned
      // as the sprite.
      Sprite s = Resources.Load <Sprite> (spriteLoc);	
      Image i = go.GetComponent<Image> ();
      if (i != null) {
        i.sprite = s;
      }
  }

  public static void ChangeGameObjectColor(GameObject go, Color c){
    Image i = go.GetComponent<Image> ();
    if (i != null) {
      i.color = c;
    }
  }

  /// <summary>
  /// Points by name prefix; friendly units and unknown names get 10 and an error in the log.
  /// </summary>
  public static int EnemyScore(string name){
    if (name.StartsWith ("Enemy_GAZ_openbed"))
      return 100;
    if (name.StartsWith ("Enemy_GAZ_closedbed"))
      return 150;
    if (name.StartsWith ("Enemy_GAZ_fuel"))
      return 200;
    if (name.StartsWith ("Enemy_UAZ3"))
      return 300;
    if (name.StartsWith ("Enemy_T-55"))
      return 500;
    if (name.StartsWith ("Enemy_ShilkaAA"))
      return 700;
    if (name.StartsWith ("Enemy_PGZ-95"))
      return 800;
    if (name.StartsWith ("Enemy_BDRM"))
      return 1000;
    if (name.StartsWith ("Enemy_Pickup"))
      return 1000;
    if (name.StartsWith ("Enemy_AARGM"))
      return 1200;
    if (name.StartsWith ("Enemy_Scud"))
      return 1500;
    Debug.LogError ("Cannot score for unknown enemy " + name);
    return 10;
  }

  /// <summary>
  /// Returns null when the file is missing. The 2x2 texture is only a placeholder that LoadImage
  /// resizes to the decoded image, and the file name becomes the texture name.
  /// </summary>
  public static Texture2D LoadImage(string filePath) {
    Texture2D tex = null;
    if (File.Exists (filePath)) {
      byte[] fileData = File.ReadAllBytes (filePath);
      if (fileData != null) {
        tex = new Texture2D (2, 2);
        tex.LoadImage (fileData); //..this will auto-resize the texture dimensions.
        tex.name = Path.GetFileName (filePath);
      }
    }
    return tex;
  }

  // Input is a string - use it like this: string.Excerpt(10)
  public static string Excerpt(this string input, int length, string ommission = "...")
  {
    if (input == null || input.Length < length)
    {
      return input;
    }
    int index = input.LastIndexOf(" ", length);
    if(index < 0)
    {
      index = length;
    }
    return string.Format("{0}" + ommission, input.Substring(0, index).Trim());
  }

  public static void PlaySound(AudioSource fxSource, AudioClip clip, bool loop){
      if (fxSource == null)
        return;
      // Loop and clip are set before Play so the new settings apply to this playback.
      fxSource.loop = loop;
      fxSource.clip = clip;
      fxSource.Play ();
  }
  /// <summary>
  /// Only NaN is rejected; infinite components still count as valid.
  /// </summary>
  public static bool IsValidVector(Vector3 v){
    if (float.IsNaN (v.x) || float.IsNaN (v.y) || float.IsNaN (v.z))
      return false;
    return true;
  }

  /// <summary>
  /// 3725 seconds gives "01:" for one hour, 125 left gives "02:" for two minutes, and 5 left gives
  /// "05", so "01:02:05". Past 99 hours the hour field grows.
  /// </summary>
  public static string TimeToText(int secs){
    string ret = (secs / 3600).ToString("00:"); // Hours
    secs = secs % 3600; // Remainder
    ret += (secs / 60).ToString ("00:"); // Minutes
    secs = secs % 60;
    ret += (secs).ToString ("00"); // Secs
    return ret;
  }

  // Vary pitch by [0.95-1.05] range to add some variation
  public static float RandomizeFx(AudioSource fxSource, params AudioClip[] clips){
    // A null source or array returns 0 seconds without playing.
    if (fxSource == null)
      return 0.0f;

    if (clips == null)
      return 0.0f;

    // Pick a sound from the array that we were provided
    int idx = UnityEngine.Random.Range (0, clips.Length);

    // Vary the pitch
    float minPitch = 0.95f;
    float maxPitch = 1.05f;
    // The float overload of Random.Range includes both ends, so pitch can be exactly 0.95 or 1.05.
    fxSource.pitch = UnityEngine.Random.Range(minPitch,maxPitch);

    fxSource.clip = clips [idx];
    fxSource.Play ();

    // Returns the chosen clip's length in seconds.
    return fxSource.clip.length;
  }

  /// <summary>
  /// Shared key strings. They are plain static fields rather than constants, so an assignment
  /// anywhere changes them for every reader.
  /// </summary>
  public static string aircraftStr = "Aircraft";
  public static string currSceneStr = "CurrScene";
  public static string currScore = "CurrScore";
  public static string playerNameStr = "PlayerName";
  public static string dailyGameID = "DailyGameID";
  public static string screenShotSuffixStr = "ScreenShotSuffix";
  public static string freePlayTopScore = "FreePlayTopScore";

  // Aircraft
  public static string ov10Str = "OV10";
  public static string a6Str = "A6";
  public static string a10Str = "A10"; 
  public static string f18Str = "F18";
  public static string f35Str = "F35"; 
  public static string f16Str = "F16";
  /// <summary>
  /// Resource paths whose last parts use the same name prefixes that GetAircraftWreck matches.
  /// </summary>
  public static string ov10Loc = "aircraft/Plane_OV-10";
  public static string a6Loc = "aircraft/Plane_A-6";
  public static string a10Loc = "aircraft/Plane_A-10"; 
  public static string f18Loc = "aircraft/Plane_F-18";
  public static string f35Loc = "aircraft/Plane_F-35"; 
  public static string f16Loc = "aircraft/Plane_F-16";

  // GA events
  public static string GA_VIDEO_RECORDING = "VideoRecorded";
  public static string GA_NEWS_PANEL_OPENED = "NewsPanelOpen";
  public static string GA_SOCIAL_SHARE = "SocialShare";
  public static string GA_VIDEO_REPLAYED = "VideoReplayed";
  public static string GA_TUTORIAL = "Tutorial";
  public static string GA_WEAPON_UPGRADES = "WeaponUpgradesClick";
  public static string GA_ROLL_BUTTON_ENABLED = "RollButton.On";
  public static string GA_ROLL_BUTTON_DISABLED = "RollButton.Off";
  public static string GA_CONTROL_JOYSTICK = "Control.Joystick";
  public static string GA_CONTROL_TOUCH = "Control.Touch";
  public static string GA_CONTROL_TILT = "Control.Tilt";
  public static string GA_CONTROL_DPAD = "Control.DPad";

  // Leaderboards
  public static string AGS_DAILY_LEADERBOARD = "CAS_HEROES_DAILY";
  public static string GAMECENTER_DAILY_LEADERBOARD = "DAILY_HERO";

  /// <summary>
  /// Screen.dpi is 0 when the device does not report it, which gives false.
  /// </summary>
  public static bool IsHighDensityDevice(){
    if (Screen.dpi > 350)
      return true;
    return false;
  }

  /// <summary>
  /// Diagonal in inches from the physical dpi; a 1080x1920 screen at 400 dpi is 2.7 by 4.8 inches,
  /// about 5.5 diagonal, so not a tablet. Any exception, such as from the Android bridge off
  /// Android, falls back to the dpi test.
  /// </summary>
  public static bool IsTablet(){
    try {
    AndroidJavaClass uc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
    AndroidJavaClass dm = new AndroidJavaClass("android.util.DisplayMetrics");
    AndroidJavaObject metrics = new AndroidJavaObject("android.util.DisplayMetrics");
    uc.GetStatic<AndroidJavaObject>("currentActivity").Call<AndroidJavaObject>("getWindowManager").Call<AndroidJavaObject>("getDefaultDisplay").Call("getMetrics", metrics);
    float xdpi = metrics.Get<float>("xdpi");
    float ydpi = metrics.Get<float>("ydpi");
    float xInches = Screen.width/xdpi;
    float yInches = Screen.height/ydpi;
    float size = Mathf.Sqrt(Mathf.Pow(xInches,2) + Mathf.Pow(yInches,2));
    return size >= 6;
    } catch {
    // Err on the safe side, we'll use HD models for 2GB phones too
    return IsHighDensityDevice();
    }
  }

    // For debugging only
  public static void DrawPoint(Vector3 pos, Color color, float delta = 1.0f, float dur = 1.0f){
    // Draws a plus sign whose arms reach delta on each side of pos in x and y, visible for dur
    // seconds in the editor.
    Vector3 p1 = pos; 
    Vector3 p2 = pos;
    p1.x -= delta;
    p2.x += delta;
    Debug.DrawLine (p1, p2, color, dur);
    p1 = pos; 
    p2 = pos;
    p1.y -= delta;
    p2.y += delta;
    Debug.DrawLine (p1, p2, color, dur);
  }

  /// <summary>
  /// Returns the smallest rect covering both; (0,0,2,2) and (1,1,3,3) give (0,0,4,4).
  /// </summary>
  public static Rect AddRects(Rect r1, Rect r2){
    float xmin = Mathf.Min (r1.xMin, r2.xMin);
    float ymin = Mathf.Min (r1.yMin, r2.yMin);
    float width = Mathf.Max (r1.xMax, r2.xMax) - xmin;
    float height = Mathf.Max (r1.yMax, r2.yMax) - ymin;
    return new Rect (xmin, ymin, width, height);
  }

  // Calculate length of parabola from x = [0,b] and y = [0,h]
  // where the shape adheres to y^2 = 4hx
  // returns -1 if error in values
  public static float CalcParabolaLength(float b, float h) {
    if (h < 0.0F || b < 0.0F)
      return -1.0F;
    // Arc length of a parabolic arch with base b and height h. For b = 4 and h = 1, a is about
    // 5.657, and the result is about 2.828 + 2 * ln(2.414), or about 4.59. Negative inputs return
    // -1.
    float a = Mathf.Sqrt(b * b + 16.0F * h * h);
    return 0.50F * a + (b * b / (8.0F * h)) * Mathf.Log((4.0F * h + a) / b);
  }

  /// <summary>
  /// Logs the world and screen bounds for a manual check of the camera and terrain setup.
  /// </summary>
  public static void RunTests(){
    Debug.Log ("Terrain LL = " + Utils._GetWorldLL ());
    Debug.Log ("Terrain UR = " + Utils._GetWorldUR ());
    Debug.Log ("World width = " + Utils._GetWorldWidth ());
    Debug.Log ("World height = " + Utils._GetWorldHeight ());
    Debug.Log ("Screen LL = " + Utils._GetScreenLL ());
    Debug.Log ("Screen UR = " + Utils._GetScreenUR ());
    Debug.Log ("Screen width = "+Utils._GetScreenWidth ());
    Debug.Log ("Screenheight = " + Utils._GetScreenHeight ());
  }
}
