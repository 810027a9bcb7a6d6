// The start: builders of the scenes no scene name in the code opens, reached only with `open`
// (as the editor opens a scene): Hangar (AircraftHelper), CameraFlyThrough (CameraController),
// Loading (LoadingText) and FrameTime (fpsHUD). Not part of the game.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Registers four scene builders with StandIn under their scene names, and each builder creates
/// only the objects and field wiring that one script reads: the hangar's texts, meters and arrow
/// and select buttons, a camera controller with three cameras, a loading label, and a frame-time
/// object. They use MenuScenes.Canvas for the UI root, which also adds an EventSystem, and
/// MenuScenes.MainCamera for the master camera.
/// </summary>
static class OtherScenes
{
    public static void Register()
    {
        StandIn.RegisterScene("Hangar", BuildHangar);
        StandIn.RegisterScene("CameraFlyThrough", BuildCameraFlyThrough);
        StandIn.RegisterScene("Loading", BuildLoading);
        StandIn.RegisterScene("FrameTime", BuildFrameTime);
    }

    static void BuildHangar()
    {
        GameObject go = Build.Go("Hangar");
        AircraftHelper ah = Build.Add<AircraftHelper>(go);
        // A bare object with no components, assigned straight to the Model field.
        ah.Model = Build.Go("Model");

        GameObject c = MenuScenes.Canvas();
        ah.PlaneNameText = Build.Text("PlaneNameText", c);
        ah.PlaneDescriptionText = Build.Text("PlaneDescriptionText", c);
        ah.PlaneCost = Build.Text("PlaneCost", c);
        ah.FundsAvailable = Build.Text("FundsAvailable", c);
        ah.WeaponsValue = Build.Text("WeaponsValue", c);
        ah.FuelValue = Build.Text("FuelValue", c);
        ah.SpeedValue = Build.Text("SpeedValue", c);
        ah.AgilityValue = Build.Text("AgilityValue", c);
        ah.StealthValue = Build.Text("StealthValue", c);
        ah.ECMValue = Build.Text("ECMValue", c);
        ah.ArmourValue = Build.Text("ArmourValue", c);
        ah.WeaponsMeter = Meter("WeaponsMeter", c);
        ah.FuelMeter = Meter("FuelMeter", c);
        ah.SpeedMeter = Meter("SpeedMeter", c);
        ah.AgilityMeter = Meter("AgilityMeter", c);
        ah.StealthMeter = Meter("StealthMeter", c);
        ah.ECMMeter = Meter("ECMMeter", c);
        ah.ArmourMeter = Meter("ArmourMeter", c);

        Build.Button("LeftButton", c, ah.GoLeft);
        Build.Button("RightButton", c, ah.GoRight);
        // SelectText is made a child of the select button, so the text sits on that button.
        GameObject select = Build.Button("SelectButton", c, ah.SetSelection).gameObject;
        ah.SelectText = Build.Text("SelectText", select);
    }

    static RectTransform Meter(string name, GameObject parent)
    {
        // Returns the image's RectTransform rather than the image, since that is the type the
        // meter fields hold.
        return Build.Image(name, parent, 960, 540, 0, 20).rectTransform;
    }

    // The master camera eases between three viewpoints; OnGUI offers the "Next Camera" button.
    static void BuildCameraFlyThrough()
    {
        GameObject go = Build.Go("CameraController");
        CameraController cc = Build.Add<CameraController>(go);
        cc.MasterCamera = MenuScenes.MainCamera(new Vector3(0, 60, -150));
        cc.cameras = new Camera[3];
        // One transition time per camera, so this array and cameras both have three entries.
        cc.transitions = new float[] { 5, 5, 5 };
        for (int i = 0; i < 3; i++)
        {
            GameObject cam = Build.Go("Camera" + (i + 1));
            // Camera i sits 500 units further along x, 40 higher and turned 20 degrees more: i = 0
            // gives (0, 60, -150) facing straight ahead, the same position as the master camera,
            // and i = 2 gives (1000, 140, -150) turned 40 degrees.
            cam.transform.position = new Vector3(500 * i, 60 + 40 * i, -150);
            cam.transform.rotation = Quaternion.Euler(0, 20 * i, 0);
            cc.cameras[i] = Build.Add<Camera>(cam);
        }
    }

    static void BuildLoading()
    {
        GameObject go = Build.Go("Loading");
        LoadingText lt = Build.Add<LoadingText>(go);
        // The label goes on a fresh Canvas made by MenuScenes.Canvas.
        lt._loadingText = Build.Text("LoadingText", MenuScenes.Canvas());
    }

    static void BuildFrameTime()
    {
        Build.Add<fpsHUD>(Build.Go("FrameTime"));
    }
}
