// The start: the host that does the engine's part. Start registers the scene and prefab builders
// and the level configuration and opens MainScene; Run takes one command line (DESIGN.md) and
// returns what it printed; Show prints what is on screen. Not part of the game.
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using GameAnalyticsSDK;
using PaperPlaneTools;
using Assets.SimpleAndroidNotifications;

public static class Host
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    // What was on screen: each live object's own active flag and shown value (null when it shows
    // none or is hidden), the GUI texts and how many records there were.
    class Snapshot
    {
        public string scene;
        public Dictionary<GameObject, bool> self = new Dictionary<GameObject, bool>();
        public HashSet<GameObject> active = new HashSet<GameObject>();
        public Dictionary<GameObject, string> shown = new Dictionary<GameObject, string>();
        public List<string> gui;
        public int urls, ads, events, rates, notes, cancels;
        public bool quit;
    }

    // A fresh run: the world, the game's statics and the stand-ins' records as a new process has
    // them; PlayerPrefs and files under PERSISTENT_DATA_PATH stay.
    public static void Start()
    {
        StandIn.Reset();
        ResetStatics();
        AdController.Asked.Clear();
        GameAnalytics.Events.Clear();
        RateBox.Shown.Clear();
        NotificationManager.Scheduled.Clear();
        NotificationManager.CancelCount = 0;

        Levels.Configure();
        MenuScenes.Register();
        OtherScenes.Register();
        GameScene.Register();
        Prefabs.Register();
        GameObject host = new GameObject("Host");
        host.AddComponent<HostEvents>();
        UnityEngine.Object.DontDestroyOnLoad(host);
        HostEvents.Pending = null;
        StandIn.OpenScene("MainScene");
        // A few frames, so the start's downloads have answered on the first screen.
        StandIn.Frames(3);
    }

    // Scenes loaded so far.
    static int sLoads;

    static Host()
    {
        SceneManager.sceneLoaded += (scene, mode) => sLoads++;
    }

    // The game's static fields as the process began with them (read on the first Start, before
    // the game has run), put back on each restart.
    static Dictionary<FieldInfo, object> sStatics;

    static void ResetStatics()
    {
        bool first = sStatics == null;
        if (first)
            sStatics = new Dictionary<FieldInfo, object>();
        foreach (Type t in typeof(MainScene).Assembly.GetTypes())
        {
            if (t.Name.StartsWith("<") || t.ContainsGenericParameters)
                continue;
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsLiteral || f.IsInitOnly)
                    continue;
                if (first)
                    sStatics[f] = f.GetValue(null);
                else
                    f.SetValue(null, sStatics[f]);
            }
        }
    }

    public static string Run(string command)
    {
        string line = command.Trim();
        if (line == "" || line.StartsWith("#") || line == "quit")
            return "";
        int sp = line.IndexOf(' ');
        string verb = sp < 0 ? line : line.Substring(0, sp);
        string rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
        if (verb == "show")
            return Show(rest == "" ? null : rest);

        Snapshot before = Take();
        StringBuilder sb = new StringBuilder();
        // The stand-in logs the game's exceptions and errors to the error stream, as the engine's
        // console does; here they become error lines of the command.
        TextWriter console = Console.Error;
        StringWriter log = new StringWriter();
        Console.SetError(log);
        try
        {
            string error = Do(verb, rest);
            if (error != null)
                sb.Append("error: ").Append(error).Append('\n');
        }
        catch (Exception e)
        {
            sb.Append("error: ").Append(Describe(e)).Append('\n');
        }
        finally
        {
            Console.SetError(console);
        }
        Logged(log.ToString(), sb);
        Diff(before, Take(), sb);
        return sb.ToString();
    }

    // An exception as one line: type, message and where in the game it was thrown.
    static string Describe(Exception e)
    {
        while (e is TargetInvocationException && e.InnerException != null)
            e = e.InnerException;
        // A fault in the game or a builder with its place; a bad command or name with its message.
        string trace = e.ToString();
        return Regex.IsMatch(trace, @"/src/|/example/(?!Host)") ? Summary(trace) : e.GetType().Name + ": " + e.Message;
    }

    static string Summary(string trace)
    {
        string[] lines = trace.Split('\n');
        string at = null;
        foreach (string l in lines)
        {
            string t = l.Trim();
            if (t.StartsWith("at ") && (at == null || (t.Contains("/src/") && !at.Contains("/src/"))))
                at = t;
        }
        string msg = lines[0].Trim();
        if (at != null)
            msg += " (" + Regex.Replace(at, @" in \S*/", " in ") + ")";
        return msg;
    }

    // The logged exceptions (their first line starts a new entry; "at" lines follow) and errors.
    static void Logged(string log, StringBuilder sb)
    {
        List<string> entries = new List<string>();
        foreach (string l in log.Split('\n'))
        {
            if (l.Trim() == "")
                continue;
            if (l.StartsWith(" ") && entries.Count > 0)
                entries[entries.Count - 1] += "\n" + l;
            else
                entries.Add(l);
        }
        foreach (string e in entries)
            sb.Append("error: ").Append(Summary(e.StartsWith("Error: ") ? e.Substring(7) : e)).Append('\n');
    }

    static readonly Dictionary<string, string> Usage = new Dictionary<string, string> {
        { "open", "SCENE" }, { "frames", "N" }, { "wait", "SECONDS" }, { "click", "NAME" }, { "type", "NAME TEXT" },
        { "set", "NAME VALUE" }, { "key", "KEY" }, { "touch", "X Y began|moved|ended" }, { "axis", "NAME VALUE" },
        { "event", "NAME" }, { "app", "pause|resume" }
    };

    // Carries out one command; returns an error text, or null. A click, an edit or an animation
    // event happens during the next frame's Update, as the engine's event system and animator do
    // it; input is set before the frame.
    static string Do(string verb, string rest)
    {
        string[] a = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string name = a.Length > 0 ? a[0] : "";
        string value = a.Length > 1 ? rest.Substring(name.Length).Trim() : "";
        GameObject go = verb == "click" ? Find(rest) : Find(name);
        int loads = sLoads;
        string usage;
        if (Usage.TryGetValue(verb, out usage) && a.Length < usage.Split(' ').Length)
            return "usage: " + verb + " " + usage;
        switch (verb)
        {
            case "open":
                StandIn.OpenScene(rest);
                break;
            case "frames":
                StandIn.Frames(int.Parse(rest, Inv));
                return null;
            case "wait":
                StandIn.Seconds(float.Parse(rest, Inv));
                return null;
            case "click":
                if (go == null)
                {
                    // A GUI button of the last OnGUI pass, by its label.
                    if (!StandIn.GuiButtons.Contains(rest))
                        return "nothing active is named " + rest;
                    StandIn.ClickGuiButton(rest);
                }
                else if (go.GetComponent<Selectable>() == null)
                    return rest + " is not a button";
                else if (!Touchable(go))
                    return rest + " is not interactable now";
                else
                    HostEvents.Pending = () => StandIn.Click(go);
                break;
            case "type":
            {
                InputField f = go != null ? go.GetComponent<InputField>() : null;
                if (f == null)
                    return "no input field " + name;
                if (!Touchable(go))
                    return name + " is not interactable now";
                // Typed, then the edit ends.
                HostEvents.Pending = () => { f.text = value; f.onEndEdit.Invoke(value); };
                break;
            }
            case "set":
                if (go == null)
                    return "nothing active is named " + name;
                if (go.GetComponent<Selectable>() != null && !Touchable(go))
                    return name + " is not interactable now";
                if (go.GetComponent<Slider>() != null)
                    HostEvents.Pending = () => go.GetComponent<Slider>().value = float.Parse(value, Inv);
                else if (go.GetComponent<Toggle>() != null)
                    HostEvents.Pending = () => go.GetComponent<Toggle>().isOn = bool.Parse(value);
                else if (go.GetComponent<Dropdown>() != null)
                    HostEvents.Pending = () => go.GetComponent<Dropdown>().value = int.Parse(value, Inv);
                else
                    return name + " is not a slider, toggle or dropdown";
                break;
            case "key":
                StandIn.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), name, true), value != "up");
                break;
            case "touch":
                StandIn.SetTouch(new Vector2(float.Parse(a[0], Inv), float.Parse(a[1], Inv)),
                                 (TouchPhase)Enum.Parse(typeof(TouchPhase), a[2], true));
                break;
            case "axis":
                StandIn.SetAxis(name, float.Parse(value, Inv));
                break;
            case "event":
                go = FindWithMethod(rest);
                if (go == null)
                    return "nothing active has " + rest;
                HostEvents.Pending = () => StandIn.AnimationEvent(go, rest);
                break;
            case "app":
                if (rest != "pause" && rest != "resume")
                    return "usage: app pause|resume";
                StandIn.ApplicationPause(rest == "pause");
                break;
            default:
                return "unknown command " + verb;
        }
        // One frame so the game reacts; when it went to another scene, one more so that scene starts.
        StandIn.Frames(1);
        if (sLoads != loads)
            StandIn.Frames(1);
        return null;
    }

    // Whether a player could use the control: interactable, and no canvas group over it that
    // blocks touches.
    static bool Touchable(GameObject go)
    {
        if (!go.GetComponent<Selectable>().IsInteractable())
            return false;
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            CanvasGroup g = t.GetComponent<CanvasGroup>();
            if (g != null && g.enabled && !g.blocksRaycasts)
                return false;
            if (g != null && g.enabled && g.ignoreParentGroups)
                break;
        }
        return true;
    }

    // The active object of that name (or the end of its path, "Upgrade2/UpgradeButton"); the last
    // created if several.
    static GameObject Find(string name)
    {
        GameObject found = null;
        foreach (GameObject go in StandIn.AllGameObjects())
        {
            if (go.activeInHierarchy && (go.name == name || (name.Contains("/") && ("/" + Path(go)).EndsWith("/" + name))))
                found = go;
        }
        return found;
    }

    // The active object with a script that has this method, as a clip's event would call it.
    static GameObject FindWithMethod(string method)
    {
        GameObject found = null;
        foreach (GameObject go in StandIn.AllGameObjects())
        {
            if (!go.activeInHierarchy)
                continue;
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            {
                for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    if (t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) != null)
                        found = go;
                }
            }
        }
        return found;
    }

    // --- what is on screen ---

    // The value an object shows: a text, an input, a control's setting; null for none.
    static string Value(GameObject go)
    {
        Text text = go.GetComponent<Text>();
        if (text != null)
            return text.enabled ? OneLine(text.text) : null;
        InputField f = go.GetComponent<InputField>();
        if (f != null)
            return "[" + f.text + "]";
        Dropdown d = go.GetComponent<Dropdown>();
        if (d != null)
        {
            List<string> opts = new List<string>();
            foreach (Dropdown.OptionData o in d.options)
                opts.Add(o.text);
            string sel = d.value >= 0 && d.value < opts.Count ? opts[d.value] : "";
            return sel + " (" + string.Join(" | ", opts) + ")";
        }
        Slider s = go.GetComponent<Slider>();
        if (s != null)
            return s.value.ToString("0.###", Inv);
        Toggle t = go.GetComponent<Toggle>();
        if (t != null)
            return t.isOn ? "on" : "off";
        return null;
    }

    static bool HasValue(GameObject go)
    {
        return go.GetComponent<Text>() != null || go.GetComponent<InputField>() != null || go.GetComponent<Dropdown>() != null
            || go.GetComponent<Slider>() != null || go.GetComponent<Toggle>() != null;
    }

    static string OneLine(string s)
    {
        return s == null ? "" : s.Replace("\r", "").Replace("\n", " / ");
    }

    static Snapshot Take()
    {
        Snapshot s = new Snapshot();
        s.scene = SceneManager.GetActiveScene().name;
        foreach (GameObject go in StandIn.AllGameObjects())
        {
            s.self[go] = go.activeSelf;
            if (go.activeInHierarchy)
                s.active.Add(go);
            s.shown[go] = go.activeInHierarchy ? Value(go) : null;
        }
        s.gui = new List<string>(StandIn.GuiTexts);
        s.urls = StandIn.OpenedUrls.Count;
        s.quit = StandIn.QuitCalled;
        s.ads = AdController.Asked.Count;
        s.events = GameAnalytics.Events.Count;
        s.rates = RateBox.Shown.Count;
        s.notes = NotificationManager.Scheduled.Count;
        s.cancels = NotificationManager.CancelCount;
        return s;
    }

    // The path of an object, without the Canvas it sits in.
    static string Path(GameObject go)
    {
        string path = go.name;
        for (Transform t = go.transform.parent; t != null; t = t.parent)
        {
            if (t.parent != null || t.name != "Canvas")
                path = t.name + "/" + path;
        }
        return path;
    }

    // Prints the scene if it changed, the values that changed or came into view, the panels shown
    // or hidden, the GUI texts if they changed, and the new records.
    static void Diff(Snapshot b, Snapshot a, StringBuilder sb)
    {
        if (a.scene != b.scene)
            sb.Append("scene: ").Append(a.scene).Append('\n');
        foreach (KeyValuePair<GameObject, string> kv in a.shown)
        {
            GameObject go = kv.Key;
            string now = kv.Value;
            string was = null;
            bool had = b.shown.TryGetValue(go, out was);
            // Whether the object's place was on screen before and after (else its parent's line tells).
            Transform parent = go.transform.parent;
            bool parentShown = parent == null || (parent.gameObject.activeInHierarchy && b.active.Contains(parent.gameObject));
            if (!HasValue(go))
            {
                // Only the object that was itself shown or hidden, not everything under it.
                if (had && b.self[go] != a.self[go] && parentShown)
                    sb.Append(a.self[go] ? "+ " : "- ").Append(Path(go)).Append('\n');
            }
            else if (now != null && now != was && !(was == null && now == ""))
                sb.Append(Path(go)).Append(": ").Append(now).Append('\n');
            else if (now == null && was != null && parentShown)
                sb.Append("- ").Append(Path(go)).Append('\n');
        }
        if (string.Join("\n", a.gui) != string.Join("\n", b.gui))
        {
            foreach (string g in a.gui)
                sb.Append("gui: ").Append(OneLine(g)).Append('\n');
        }
        Records(b, a, sb);
    }

    // What the start itself asked for (ads, analytics, notifications...), printed with the first
    // screen.
    public static string Started()
    {
        StringBuilder sb = new StringBuilder();
        Records(new Snapshot(), Take(), sb);
        return sb.ToString();
    }

    // The records made between two snapshots: opened links, quit, ads, analytics, rate box,
    // notifications.
    static void Records(Snapshot b, Snapshot a, StringBuilder sb)
    {
        for (int i = b.urls; i < a.urls; i++)
            sb.Append("url opened: ").Append(StandIn.OpenedUrls[i]).Append('\n');
        if (a.quit && !b.quit)
            sb.Append("quit\n");
        for (int i = b.ads; i < a.ads; i++)
            sb.Append("ad: ").Append(AdController.Asked[i]).Append('\n');
        for (int i = b.events; i < a.events; i++)
            sb.Append("analytics: ").Append(GameAnalytics.Events[i]).Append('\n');
        if (a.rates > b.rates)
            sb.Append("rate box asked\n");
        if (a.cancels > b.cancels)
            sb.Append("notifications cancelled\n");
        for (int i = a.cancels > b.cancels ? 0 : b.notes; i < a.notes; i++)
        {
            NotificationManager.Notification n = NotificationManager.Scheduled[i];
            sb.Append("notification in ").Append(n.delay.TotalDays.ToString("0.#", Inv)).Append(" days: ").Append(n.title).Append('\n');
        }
    }

    // The scene name, then the active objects' tree (one line each, indented) and the GUI texts;
    // or the subtree of the named object.
    public static string Show(string name = null)
    {
        StringBuilder sb = new StringBuilder();
        if (name != null)
        {
            GameObject go = Find(name);
            if (go == null)
                return "error: nothing active is named " + name + "\n";
            Tree(go, 0, sb);
            return sb.ToString();
        }
        sb.Append("scene: ").Append(SceneManager.GetActiveScene().name).Append('\n');
        foreach (GameObject go in StandIn.AllGameObjects())
        {
            if (go.transform.parent == null && go.activeSelf && go.GetComponent<HostEvents>() == null)
                Tree(go, 1, sb);
        }
        foreach (string g in StandIn.GuiTexts)
            sb.Append("  gui: ").Append(OneLine(g)).Append('\n');
        return sb.ToString();
    }

    static void Tree(GameObject go, int depth, StringBuilder sb)
    {
        sb.Append(' ', depth * 2).Append(go.name);
        string v = Value(go);
        if (v != null)
            sb.Append(": ").Append(v);
        if (go.GetComponent<Button>() != null)
            sb.Append(go.GetComponent<Button>().interactable ? " [button]" : " [button, off]");
        Image image = go.GetComponent<Image>();
        if (image != null && image.sprite != null)
            sb.Append(" [sprite ").Append(image.sprite.name).Append(']');
        if (image != null && image.color != Color.white)
            sb.Append(" [").Append(image.color).Append(']');
        Camera cam = go.GetComponent<Camera>();
        if (cam != null)
        {
            Vector3 p = go.transform.position;
            sb.Append(string.Format(Inv, " [camera at {0:0.#}, {1:0.#}, {2:0.#}]", p.x, p.y, p.z));
        }
        sb.Append('\n');
        for (int i = 0; i < go.transform.childCount; i++)
        {
            GameObject child = go.transform.GetChild(i).gameObject;
            if (child.activeSelf)
                Tree(child, depth + 1, sb);
        }
    }
}

// The host's part of the engine's event system: the pending click or edit happens in this
// object's Update, during a frame.
class HostEvents : MonoBehaviour
{
    public static Action Pending;

    void Update()
    {
        Action a = Pending;
        Pending = null;
        if (a != null)
            a();
    }
}
