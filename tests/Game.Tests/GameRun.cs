// The tests' fixture: one run of the game as the README's start command runs it, driven through
// the host (example/Host.cs) as a player would type the commands.
//
//   using (GameRun run = new GameRun())          // fresh data folder, online (stubs/server), Host.Start()
//   {
//       run.Run("type PlayerInputField Ann", "click DailyMissionButton");   // fails on an "error:" line
//       Assert.Equal("DAILY_SERVER", run.Text("MissionTitle"));
//       run.WwwRoot = null;                      // offline from the next download on
//       run.Restart();                           // Host.Start() again: PlayerPrefs and files kept
//       run.Bomb("Enemy_UAZ3(Clone)");           // in a mission: that unit bombed, as by the aircraft
//   }
//
// Names are object names, or the end of a path ("Upgrade1/UpgradePrice"), as the host's commands
// take them; only active objects count, the last created when several match.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The game and the stand-in keep static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class GameRun : IDisposable
{
    // The repo's content server, stubs/server beside Game.sln.
    public static readonly string Server = FindServer();

    // This run's persistent data folder (PlayerPrefs, DailyMissionCache.fc).
    public readonly string DataPath;

    List<string> mFolders = new List<string>();

    public GameRun(bool online = true) : this(online ? Server : null) { }

    public GameRun(string wwwRoot)
    {
        DataPath = NewFolder();
        StandIn.PersistentDataPath = DataPath;
        StandIn.WwwRoot = wwwRoot;
        Host.Start();
    }

    // The folder the WWW stand-in answers from; null is no network.
    public string WwwRoot
    {
        get { return StandIn.WwwRoot; }
        set { StandIn.WwwRoot = value; }
    }

    // A new start of the app with the same data folder.
    public void Restart()
    {
        StandIn.PersistentDataPath = DataPath;
        Host.Start();
    }

    // Runs the commands in order and returns what they printed; fails on any error line.
    public string Run(params string[] commands)
    {
        string output = "";
        foreach (string c in commands)
        {
            string o = Host.Run(c);
            output += o;
            Assert.False(o.Contains("error:"), "> " + c + "\n" + o);
        }
        return output;
    }

    // One command, errors and all.
    public string TryRun(string command)
    {
        return Host.Run(command);
    }

    // A first start asks for a name; this gives it, so the menu's mission buttons show.
    public void AddPlayer(string name)
    {
        Run("type PlayerInputField " + name);
    }

    public GameObject Find(string name)
    {
        GameObject found = null;
        foreach (GameObject go in Matches(name))
            found = go;
        return found;
    }

    // Every active object of that name, in creation order.
    public List<GameObject> FindAll(string name)
    {
        return new List<GameObject>(Matches(name));
    }

    public bool IsShown(string name)
    {
        return Find(name) != null;
    }

    public T Get<T>(string name) where T : Component
    {
        GameObject go = Find(name);
        Assert.True(go != null, "nothing active is named " + name);
        return go.GetComponent<T>();
    }

    // The text an active Text of that name shows; null when none is shown.
    public string Text(string name)
    {
        List<string> texts = Texts(name);
        return texts.Count > 0 ? texts[texts.Count - 1] : null;
    }

    // The texts of every active, enabled Text of that name, in creation order.
    public List<string> Texts(string name)
    {
        List<string> texts = new List<string>();
        foreach (GameObject go in Matches(name))
        {
            Text t = go.GetComponent<Text>();
            if (t != null && t.enabled)
                texts.Add(t.text);
        }
        return texts;
    }

    // A unit destroyed on cue through the game's own path: a bomb set down on the named active
    // unit goes off against it on the next physics step, as one the aircraft dropped would.
    public void Bomb(string name)
    {
        GameObject unit = Find(name);
        Assert.True(unit != null, "nothing active is named " + name);
        UnityEngine.Object.Instantiate(Resources.Load<GameObject>("weapons/Weapon_bomb_1000"),
            unit.transform.position + Vector3.up * 2, Quaternion.identity);
        Run("frames 2");
    }

    // A copy of the content server without one file (a path under stubs/server).
    public string ServerWithout(string file)
    {
        string copy = NewFolder();
        foreach (string f in Directory.GetFiles(Server, "*", SearchOption.AllDirectories))
        {
            string rel = Path.GetRelativePath(Server, f);
            if (rel == file.Replace('/', Path.DirectorySeparatorChar))
                continue;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(copy, rel)));
            File.Copy(f, Path.Combine(copy, rel));
        }
        return copy;
    }

    public void Dispose()
    {
        foreach (string f in mFolders)
        {
            try { Directory.Delete(f, true); } catch (IOException) { }
        }
    }

    IEnumerable<GameObject> Matches(string name)
    {
        foreach (GameObject go in StandIn.AllGameObjects())
        {
            if (go.activeInHierarchy && (go.name == name || (name.Contains("/") && ("/" + PathOf(go)).EndsWith("/" + name))))
                yield return go;
        }
    }

    static string PathOf(GameObject go)
    {
        string path = go.name;
        for (Transform t = go.transform.parent; t != null; t = t.parent)
            path = t.name + "/" + path;
        return path;
    }

    string NewFolder()
    {
        string f = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(f);
        mFolders.Add(f);
        return f;
    }

    // Up from the test's folder; from this file's folder when the build went elsewhere
    // (dotnet test --artifacts-path).
    static string FindServer([CallerFilePath] string source = "")
    {
        foreach (string start in new string[] { AppContext.BaseDirectory, Path.GetDirectoryName(source) })
        {
            for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
            {
                if (File.Exists(Path.Combine(d.FullName, "Game.sln")))
                    return Path.Combine(d.FullName, "stubs", "server");
            }
        }
        throw new InvalidOperationException("no Game.sln above " + AppContext.BaseDirectory);
    }
}
