// The start's building blocks: the few calls the scene and prefab builders use to make objects
// as the editor's scenes and prefabs would hold them. Not part of the game.
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

static class Build
{
    // A plain object under parent (or a root when parent is null).
    public static GameObject Go(string name, GameObject parent = null)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent.transform, false);
        return go;
    }

    // A UI object with a RectTransform, centred at (x, y) in screen pixels with size (w, h).
    public static GameObject Ui(string name, GameObject parent, float x = 960, float y = 540, float w = 100, float h = 40)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent != null)
            go.transform.SetParent(parent.transform, false);
        RectTransform rt = go.GetComponent<RectTransform>();
        rt.position = new Vector3(x, y, 0);
        rt.sizeDelta = new Vector2(w, h);
        return go;
    }

    public static Text Text(string name, GameObject parent, string text = "")
    {
        Text t = Ui(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    public static Image Image(string name, GameObject parent, float x = 960, float y = 540, float w = 100, float h = 40)
    {
        return Ui(name, parent, x, y, w, h).AddComponent<Image>();
    }

    // A button with an Image, a listener and a child Text named "Text" holding its label.
    public static Button Button(string name, GameObject parent, UnityAction onClick, string label = null,
                                float x = 960, float y = 540, float w = 200, float h = 80)
    {
        GameObject go = Ui(name, parent, x, y, w, h);
        go.AddComponent<Image>();
        Button b = go.AddComponent<Button>();
        if (onClick != null)
            b.onClick.AddListener(onClick);
        if (label != null)
            Text("Text", go, label);
        return b;
    }

    public static Slider Slider(string name, GameObject parent, float min = 0, float max = 1, float value = 0,
                                float x = 960, float y = 540, float w = 300, float h = 40)
    {
        Slider s = Ui(name, parent, x, y, w, h).AddComponent<Slider>();
        s.minValue = min;
        s.maxValue = max;
        s.value = value;
        return s;
    }

    public static Toggle Toggle(string name, GameObject parent, bool isOn = false)
    {
        Toggle t = Ui(name, parent).AddComponent<Toggle>();
        t.isOn = isOn;
        return t;
    }

    public static T Add<T>(GameObject go) where T : Component
    {
        return go.AddComponent<T>();
    }
}
