// Stand-in for the Unity engine's Camera (a real perspective projection from its transform), Screen
// and Input (keys, mouse, one touch, axes, acceleration, gyro), all set by the host through StandIn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public class Gyroscope
    {
        internal Quaternion mAttitude = Quaternion.identity;

        public bool enabled { get; set; }
        public Quaternion attitude { get { return mAttitude; } }
    }

    public static class Input
    {
        static HashSet<KeyCode> sHeld = new HashSet<KeyCode>();
        static HashSet<KeyCode> sDownPending = new HashSet<KeyCode>();
        static HashSet<KeyCode> sUpPending = new HashSet<KeyCode>();
        static HashSet<KeyCode> sDown = new HashSet<KeyCode>();
        static HashSet<KeyCode> sUp = new HashSet<KeyCode>();
        static Dictionary<string, float> sAxes = new Dictionary<string, float>();
        static Vector3 sMousePosition;
        static bool sTouching;
        static Touch sTouch;
        static Vector3 sAcceleration;
        static Gyroscope sGyro = new Gyroscope();

        public static bool simulateMouseWithTouches { get; set; } = true;

        internal static void Reset()
        {
            sHeld.Clear();
            sDownPending.Clear();
            sUpPending.Clear();
            sDown.Clear();
            sUp.Clear();
            sAxes.Clear();
            sMousePosition = Vector3.zero;
            sTouching = false;
            sAcceleration = Vector3.zero;
            sGyro = new Gyroscope();
            simulateMouseWithTouches = true;
        }

        // Key and button presses show as down/up on the next frame only.
        internal static void BeginFrame()
        {
            sDown = sDownPending;
            sUp = sUpPending;
            sDownPending = new HashSet<KeyCode>();
            sUpPending = new HashSet<KeyCode>();
        }

        // A touch that began moves on; one that ended is gone after its frame.
        internal static void EndFrame()
        {
            if (!sTouching)
                return;
            Touch t = sTouch;
            t.deltaPosition = Vector2.zero;
            // A touch that began becomes Moved on later frames even when it does not move. Unity
            // reports Stationary for a finger that stays put.
            if (t.phase == TouchPhase.Began)
                t.phase = TouchPhase.Moved;
            else if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
                sTouching = false;
            sTouch = t;
        }

        internal static void SetKey(KeyCode key, bool down)
        {
            if (down == sHeld.Contains(key))
                return;
            if (down)
            {
                sHeld.Add(key);
                sDownPending.Add(key);
            }
            else
            {
                sHeld.Remove(key);
                sUpPending.Add(key);
            }
        }

        internal static void SetMouse(Vector3 position, bool buttonDown)
        {
            sMousePosition = position;
            SetKey(KeyCode.Mouse0, buttonDown);
        }

        internal static void SetTouch(Vector2 position, TouchPhase phase)
        {
            Touch t = sTouch;
            t.deltaPosition = sTouching && phase != TouchPhase.Began ? position - t.position : Vector2.zero;
            t.fingerId = 0;
            t.position = position;
            t.phase = phase;
            sTouch = t;
            sTouching = true;
            if (simulateMouseWithTouches)
                SetMouse(position, phase != TouchPhase.Ended && phase != TouchPhase.Canceled);
        }

        internal static void SetAxis(string name, float value) { sAxes[name] = value; }
        internal static void SetAcceleration(Vector3 a) { sAcceleration = a; }
        internal static void SetGyro(Quaternion attitude) { sGyro.mAttitude = attitude; }

        public static bool GetKey(KeyCode key) { return sHeld.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return sDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return sUp.Contains(key); }
        public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
        public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
        public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }

        /// <summary>
        /// Names other than those listed go through Enum.TryParse with case ignored, so KeyCode
        /// member names such as "space" or "mouse0" work here. Unity's spaced names such as "left
        /// ctrl" throw in this stub.
        /// </summary>
        static KeyCode KeyFromName(string name)
        {
            switch (name)
            {
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "enter":
                case "return": return KeyCode.Return;
                case "left shift": return KeyCode.LeftShift;
                case "right shift": return KeyCode.RightShift;
            }
            if (name.Length == 1 && char.IsDigit(name[0]))
                return KeyCode.Alpha0 + (name[0] - '0');
            KeyCode k;
            if (Enum.TryParse(name, true, out k))
                return k;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static Vector3 mousePosition { get { return sMousePosition; } }

        public static int touchCount { get { return sTouching ? 1 : 0; } }
        public static Touch[] touches { get { return sTouching ? new Touch[] { sTouch } : new Touch[0]; } }

        /// <summary>
        /// An axis the host never set gives 0 here. Unity throws an ArgumentException for an axis
        /// name that is not set up in its input settings.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            float v;
            return sAxes.TryGetValue(axisName, out v) ? v : 0f;
        }

        public static Vector3 acceleration { get { return sAcceleration; } }
        public static Gyroscope gyro { get { return sGyro; } }
    }


    public static class Screen
    {
        static int sWidth = 1920;
        static int sHeight = 1080;

        internal static void Set(int width, int height)
        {
            sWidth = width;
            sHeight = height;
        }

        public static int width { get { return sWidth; } }
        public static int height { get { return sHeight; } }
        // Unknown here, as on a device that doesn't report it.
        public static float dpi { get { return 0f; } }
    }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float farClipPlane = 1000f;
        public float depth;

        internal override void OnRegister(bool add) { World.Track<Camera>(this, add); }

        // The first enabled camera on an active object tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (Component c in World.Tracked<Camera>())
                {
                    Camera cam = (Camera)c;
                    if (cam.isActiveAndEnabled && cam.gameObject.tag == "MainCamera")
                        return cam;
                }
                return null;
            }
        }
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        float TanHalf { get { return (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

        // Viewport: (0,0) bottom left to (1,1) top right; z is the distance along the camera's forward axis.
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float z = local.z;
            if (Math.Abs(z) < 1e-6f)
                z = 1e-6f;
            float h = z * TanHalf;
            return new Vector3(0.5f + local.x / (h * aspect) * 0.5f, 0.5f + local.y / h * 0.5f, local.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = v.z * TanHalf;
            Vector3 local = new Vector3((v.x * 2 - 1) * h * aspect, (v.y * 2 - 1) * h, v.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            return ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z));
        }
    }
}
