using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// A row of the local scoreboard.
/// </summary>
[Serializable]
public class DailyScore
{
    public string name;
    public int score;

    public DailyScore(string n, int s)
    {
        name = n;
        score = s;
    }
}

/// <summary>
/// Persistent singleton for the players of this device: who is playing, and each player's best
/// score and stars per mission UID. Kept in PlayerPrefs: the current name under
/// Utils.playerNameStr, the records under Utils.dailyGameID, one line per player:
/// name TAB uid,score,stars TAB uid,score,stars ...
/// </summary>
public class DailyPlayerManager : MonoBehaviour
{
    public static DailyPlayerManager inst = null;

    /// <summary>
    /// Entry 0 of the player list; MainScene offers it to create a new player.
    /// </summary>
    public static string NewPlayerStr = "New Player...";

    private List<DailyPlayer> mPlayers = new List<DailyPlayer>();
    // Every UID any player has a score for, so the records can be written back.
    private HashSet<int> mUids = new HashSet<int>();
    // Best stars keyed by name and UID.
    private Dictionary<string, int> mStars = new Dictionary<string, int>();
    private string mPlayerName = string.Empty;

    void Awake()
    {
        if (inst == null)
        {
            inst = this;
        }
        else if (inst != this)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        Load();
    }

    public List<string> GetLocalPlayers()
    {
        List<string> names = new List<string>();
        names.Add(NewPlayerStr);
        foreach (DailyPlayer p in mPlayers)
        {
            names.Add(p.name);
        }
        return names;
    }

    /// <summary>
    /// Empty until a player is created or picked.
    /// </summary>
    public string GetPlayerName()
    {
        return mPlayerName;
    }

    /// <summary>
    /// Makes the named player current, creating the player if the name is new.
    /// </summary>
    public void SetPlayerName(string name)
    {
        if (name == null)
        {
            return;
        }
        // Tabs and line breaks would split the saved record.
        name = name.Replace('\t', ' ').Replace('\n', ' ').Replace('\r', ' ').Trim();
        if (name.Equals(string.Empty))
        {
            return;
        }
        if (FindPlayer(name) == null)
        {
            mPlayers.Add(new DailyPlayer(name));
        }
        mPlayerName = name;
        Save();
    }

    /// <summary>
    /// 0 to 3: the best the current player earned on that mission, 0 if never won.
    /// </summary>
    public int GetStars(int uid)
    {
        int stars;
        if (mStars.TryGetValue(StarsKey(mPlayerName, uid), out stars))
        {
            return stars;
        }
        return 0;
    }

    /// <summary>
    /// The local scoreboard for today's daily mission: every player with a score on it, best first.
    /// </summary>
    public List<DailyScore> GetDailyPlayers()
    {
        List<DailyScore> rows = new List<DailyScore>();
        if (LoadData.inst == null || LoadData.inst.GetDailyScene() == null)
        {
            return rows;
        }
        int uid = Utils.GetDailyScene().UID;
        foreach (DailyPlayer p in mPlayers)
        {
            int score = p.GetScore(uid);
            if (score >= 0)
            {
                rows.Add(new DailyScore(p.name, score));
            }
        }
        // OrderByDescending keeps the player order for equal scores.
        return rows.OrderByDescending(r => r.score).ToList();
    }

    /// <summary>
    /// Records a won mission for the current player, keeping the best score and the most stars.
    /// Returns true for a new best. Nothing is recorded while no player is set.
    /// </summary>
    public bool UpdateScore(int uid, int score, int stars)
    {
        DailyPlayer p = FindPlayer(mPlayerName);
        if (p == null)
        {
            return false;
        }
        bool isNewHighScore = p.IsNewHighScore(uid, score);
        p.AddScore(uid, score);
        mUids.Add(uid);
        if (stars > GetStars(uid))
        {
            mStars[StarsKey(mPlayerName, uid)] = stars;
        }
        Save();
        return isNewHighScore;
    }

    /// <summary>
    /// On Amazon, a signed-in GameCircle player plays under the GameCircle alias.
    /// </summary>
    public void AGSRequestPlayer()
    {
        if (!AGSPlayerClient.IsSignedIn())
        {
            return;
        }
        AGSPlayerClient.RequestLocalPlayerCompleted += OnRequestLocalPlayerCompleted;
        AGSPlayerClient.RequestLocalPlayer();
    }

    void OnRequestLocalPlayerCompleted(AGSRequestPlayerResponse response)
    {
        AGSPlayerClient.RequestLocalPlayerCompleted -= OnRequestLocalPlayerCompleted;
        if (!response.IsError() && response.player != null)
        {
            SetPlayerName(response.player.alias);
        }
    }

    DailyPlayer FindPlayer(string name)
    {
        foreach (DailyPlayer p in mPlayers)
        {
            if (p.name.Equals(name))
            {
                return p;
            }
        }
        return null;
    }

    static string StarsKey(string name, int uid)
    {
        return name + "\t" + uid;
    }

    void Load()
    {
        mPlayerName = PlayerPrefs.GetString(Utils.playerNameStr, string.Empty);
        string records = PlayerPrefs.GetString(Utils.dailyGameID, string.Empty);
        foreach (string line in records.Split('\n'))
        {
            string[] fields = line.Split('\t');
            if (fields[0].Equals(string.Empty))
            {
                continue;
            }
            DailyPlayer p = new DailyPlayer(fields[0]);
            for (int i = 1; i < fields.Length; i++)
            {
                string[] values = fields[i].Split(',');
                if (values.Length < 3)
                {
                    continue;
                }
                int uid = int.Parse(values[0]);
                p.AddScore(uid, int.Parse(values[1]));
                mStars[StarsKey(p.name, uid)] = int.Parse(values[2]);
                mUids.Add(uid);
            }
            mPlayers.Add(p);
        }
    }

    void Save()
    {
        StringBuilder sb = new StringBuilder();
        foreach (DailyPlayer p in mPlayers)
        {
            sb.Append(p.name);
            foreach (int uid in mUids)
            {
                int score = p.GetScore(uid);
                if (score < 0)
                {
                    continue;
                }
                int stars;
                mStars.TryGetValue(StarsKey(p.name, uid), out stars);
                sb.Append('\t').Append(uid).Append(',').Append(score).Append(',').Append(stars);
            }
            sb.Append('\n');
        }
        PlayerPrefs.SetString(Utils.dailyGameID, sb.ToString());
        PlayerPrefs.SetString(Utils.playerNameStr, mPlayerName);
        PlayerPrefs.Save();
    }
}
