// Stand-in only: the host's hooks; not part of the engine. The console host (example/) and the tests
// use these to do the engine's part: register scenes and prefabs, run frames, feed input, click UI,
// fire animation events, and read what happened.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class StandIn
    {
        static CultureInfo sMachineCulture;

        static StandIn()
        {
            sMachineCulture = CultureInfo.CurrentCulture;
            // The game parses numbers such as "1.5,2,3" as the engine's players do, whatever this machine's locale.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
            string data = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
            if (string.IsNullOrEmpty(data))
                data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game-standin");
            PersistentDataPath = Path.GetFullPath(data);
            Directory.CreateDirectory(PersistentDataPath);
            string www = Environment.GetEnvironmentVariable("WWW_ROOT");
            WwwRoot = string.IsNullOrEmpty(www) ? null : Path.GetFullPath(www);
        }

#pragma warning disable CA2255 // the engine stand-in is set up as the assembly loads
        [ModuleInitializer]
        internal static void Init() { RuntimeHelpers.RunClassConstructor(typeof(StandIn).TypeHandle); }
#pragma warning restore CA2255

        // --- world ---

        // A fresh run: every object destroyed (OnDisable/OnDestroy sent), time, input, records, scene,
        // screen and the PlayerPrefs cache reset; the scene and prefab builders are kept.
        public static void Reset()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            World.Reset();
            Time.Reset();
            Input.Reset();
            GUI.Reset();
            Physics.Reset();
            RenderSettings.Reset();
            AudioListener.volume = 1f;
            Resources.ClearCache();
            PlayerPrefs.Forget();
            Screen.Set(1920, 1080);
            Event.current = null;
            Purchasing.StandInStore.sCurrent = null;
            GuiTexts.Clear();
            GuiButtons.Clear();
            OpenedUrls.Clear();
            QuitCalled = false;
        }

        public static string PersistentDataPath;
        public static string WwwRoot;

        public static void RegisterScene(string name, Action build) { World.Scenes[name] = build; }
        public static void RegisterPrefab(string path, Func<GameObject> build) { Resources.RegisterPrefab(path, build); }

        // As the editor opens a scene: loaded now, outside a frame.
        public static void OpenScene(string name) { World.LoadSceneNow(name); }

        // --- frame loop ---

        public static float FrameTime = 1f / 30f;

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++)
                World.RunFrame();
        }

        public static void Seconds(float s) { Frames((int)Math.Ceiling(s / FrameTime - 1e-4)); }

        // --- input (kept until changed) ---

        public static void SetKey(KeyCode key, bool down) { Input.SetKey(key, down); }
        public static void SetMouse(Vector3 position, bool buttonDown) { Input.SetMouse(position, buttonDown); }
        public static void SetTouch(Vector2 position, TouchPhase phase) { Input.SetTouch(position, phase); }
        public static void SetAxis(string name, float value) { Input.SetAxis(name, value); }
        public static void SetAcceleration(Vector3 a) { Input.SetAcceleration(a); }
        public static void SetGyro(Quaternion attitude) { Input.SetGyro(attitude); }
        public static void SetScreen(int width, int height) { Screen.Set(width, height); }

        // --- UI and events ---

        // A click on go: nothing if it is inactive or not interactable; else it becomes the selected
        // object and its Button's onClick runs (a Toggle flips). Exceptions are logged, as the event system does.
        public static void Click(GameObject go)
        {
            if (go == null || !go.activeInHierarchy)
                return;
            Selectable s = go.GetComponent<Selectable>();
            if (s != null && (!s.enabled || !s.IsInteractable() || !CanvasGroup.Allow(go.transform, true)))
                return;
            EventSystem es = EventSystem.current;
            if (es != null)
                es.SetSelectedGameObject(go);
            try
            {
                Button b = go.GetComponent<Button>();
                Toggle t = go.GetComponent<Toggle>();
                if (b != null)
                    b.onClick.Invoke();
                else if (t != null)
                    t.isOn = !t.isOn;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        public static void ClickGuiButton(string label) { GUI.Click(label); }

        // What a clip's event does: SendMessage(function) on the animated object.
        public static void AnimationEvent(GameObject go, string function) { go.SendMessage(function); }

        public static void ApplicationPause(bool paused) { World.ApplicationPause(paused); }

        // --- what happened ---

        public static List<GameObject> AllGameObjects() { return new List<GameObject>(World.SceneObjects()); }
        public static List<string> GuiTexts = new List<string>();
        public static List<string> GuiButtons = new List<string>();
        public static List<string> OpenedUrls = new List<string>();
        public static bool QuitCalled;

        // This machine's country as Java's Locale.getISO3Country gives it ("USA" when the locale names none).
        internal static string MachineCountry()
        {
            try
            {
                if (sMachineCulture != null && !string.IsNullOrEmpty(sMachineCulture.Name) && !sMachineCulture.IsNeutralCulture)
                    return new RegionInfo(sMachineCulture.Name).ThreeLetterISORegionName;
            }
            catch (ArgumentException)
            {
            }
            return "USA";
        }
    }
}
