// Stand-in for the Unity engine's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUIContent, Event):
// nothing is drawn. Label/Box texts and button labels of each OnGUI pass are kept in
// StandIn.GuiTexts and StandIn.GuiButtons, and a button returns true once on the pass after the host
// clicked its label (StandIn.ClickGuiButton).
using System;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Used = 12 }

    public class Event
    {
        public static Event current { get; internal set; }

        public EventType type { get; set; }
        public KeyCode keyCode { get; set; }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            alignment = other.alignment;
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            wordWrap = other.wordWrap;
            richText = other.richText;
            normal.textColor = other.normal.textColor;
        }

        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public bool wordWrap { get; set; }
        public bool richText { get; set; } = true;
    }

    public sealed class GUILayoutOption { }

    public class GUI
    {
        static string sClicked;
        static string sClickNext;

        internal static void Reset()
        {
            sClicked = null;
            sClickNext = null;
        }

        internal static void Click(string label) { sClickNext = label; }

        internal static void BeginPass()
        {
            StandIn.GuiTexts.Clear();
            StandIn.GuiButtons.Clear();
            sClicked = sClickNext;
            sClickNext = null;
            // Each pass gets only one Repaint event, and a clicked button returns true during it.
            // Unity instead calls OnGUI once per event (Layout, Repaint, mouse and key events),
            // and a button returns true on the mouse event.
            Event e = new Event();
            e.type = EventType.Repaint;
            Event.current = e;
        }

        internal static void EndPass()
        {
            sClicked = null;
            Event.current = null;
        }

        internal static void Record(string text)
        {
            if (!string.IsNullOrEmpty(text))
                StandIn.GuiTexts.Add(text);
        }

        internal static bool Pressed(string label)
        {
            StandIn.GuiButtons.Add(label);
            if (label == null || sClicked != label)
                return false;
            sClicked = null;
            return true;
        }

        public static void Label(Rect position, string text) { Record(text); }
        public static void Label(Rect position, string text, GUIStyle style) { Record(text); }
        public static void Box(Rect position, string text) { Record(text); }
        public static void Box(Rect position, string text, GUIStyle style) { Record(text); }
        public static bool Button(Rect position, string text) { return Pressed(text); }
        public static bool Button(Rect position, string text, GUIStyle style) { return Pressed(text); }
    }

    public class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options) { GUI.Record(text); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Record(text); }
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Pressed(text); }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Pressed(text); }
    }
}
