/*
 * Keeps one data loader alive across scenes, gathering game content from bundled JSON resources
 * and from the network. Load runs three coroutines side by side: the daily scene download with
 * cache and bundled fallbacks, the ticker with its news and server config, and the bundled
 * tutorials and aircraft. LoadingDone turns true once the daily scene and the local data are in,
 * whether or not the ticker has arrived. The getters return whatever has arrived so far. Each Load
 * also reschedules reminder notifications, and the class holds AGS leaderboard scores delivered by
 * callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Assets.SimpleAndroidNotifications;

public class LoadData : MonoBehaviour
{

    public static LoadData inst = null;

    public bool DoLocalDaily;
    public string ServerDailyFile = "Daily.json";
    string mDailyMissionCache;

    private List<AGSScore> mAGSScoreList = new List<AGSScore>();
    private SceneContainer mTutorials;
    private SceneContainer mDailyScene;
    private int numCampaigns = 2;
    private SceneContainer[] mCampaigns;
    private AircraftContainer mAircraftContainer;
    private TickerContainer mTickerContainer;
    private bool mInternetConnection = false;
    private bool mLocalDataLoaded;
    private bool mSceneLoaded;
    private bool mAircraftNewsLoaded;
    private bool mTickerLoaded;
    private DateTime mSceneLoadTime;

    void Awake()
    {
        if (inst == null)
        {
            inst = this;
        }
        else if (inst != this)
        {
            Destroy(gameObject);
        }
        // Keeps the loader and its loaded data alive across scene changes.
        DontDestroyOnLoad(gameObject);
        mDailyMissionCache = Application.persistentDataPath + "/DailyMissionCache.fc";
        // A fixed past date keeps IsLoadSameDay false until a daily scene has been loaded.
        mSceneLoadTime = new DateTime(2008, 1, 1);
        mCampaigns = new SceneContainer[numCampaigns]; 
    }

    void Start()
    {
        // Only the instance kept in inst loads, so a destroyed duplicate starts no downloads.
        if (inst == this) Load();
    }

    // Use this for initialization
    public void Load()
    {
        StartCoroutine(LoadSceneHelper());
        StartCoroutine(LoadTicker());
        StartCoroutine(LoadLocalData());
        ProcessNotifications();
    }

    public List<AGSScore> AGSGetScores()
    {
        return mAGSScoreList;
    }

    public void AGSRequestScores()
    {
        AGSLeaderboardsClient.RequestScores(Utils.AGS_DAILY_LEADERBOARD, LeaderboardScope.GlobalDay, 0);
    }

    public void AGSLeaderboardInit()
    {
        // This must be called before AGSRequestScores for a response to reach mAGSScoreList. Each
        // call adds the handler again.
        AGSLeaderboardsClient.RequestScoresCompleted += OnRequestScoresCompleted;
    }

    void OnRequestScoresCompleted(AGSRequestScoresResponse response)
    {
        // On error the list stays empty; on success it is replaced by the response's own list.
        mAGSScoreList.Clear();
        if (!response.IsError())
            mAGSScoreList = response.scores;
    }

    public bool LoadingDone()
    {
        bool doneLoading = false;
        // The ticker is not part of this check, so callers may find GetTickers still null after
        // loading is done.
        if ((mSceneLoaded == true) && (mLocalDataLoaded == true))
            doneLoading = true;
        return doneLoading;
    }

    /// <summary>
    /// Cancelling first keeps reminders from piling up, since this runs on every Load. The three
    /// reminders then fire 24 hours, 7 days and 30 days from now.
    /// </summary>
    private void ProcessNotifications()
    {
        // cancel all
        Assets.SimpleAndroidNotifications.NotificationManager.CancelAll();
        // 1 day
        Assets.SimpleAndroidNotifications.NotificationManager.SendWithAppIcon(TimeSpan.FromHours(24), "Come back and Play!",
                            "Don't forget to play our daily mission", Color.green, "notification_icon_message");

        //7 days
        Assets.SimpleAndroidNotifications.NotificationManager.SendWithAppIcon(TimeSpan.FromDays(7), "Hey it's been a week!",
                            "Come back and try another mission", Color.red, "notification_icon_message");

        // 1 month
        Assets.SimpleAndroidNotifications.NotificationManager.SendWithAppIcon(TimeSpan.FromDays(30), "Fun awaits your!",
                            "You've missed a lot! Try today's mission!", Color.blue, "notification_icon_message");
    }

    public static void NotificationsOff()
    {
        Assets.SimpleAndroidNotifications.NotificationManager.CancelAll();
    }

    private IEnumerator LoadLocalData()
    {
        // Tutorials and aircraft load only once. The aircraft file is optional, and
        // mAircraftContainer stays null when it is missing.
        if (mTutorials == null)
        {
            // Load in main game files tutorial
            TextAsset jsonAsset = (TextAsset)Resources.Load("json/tutorials", typeof(TextAsset));
            mTutorials = SceneContainer.CreateFromJSON(jsonAsset.text);
            // Load in Aircraft files
            jsonAsset = (TextAsset)Resources.Load("json/Aircraft", typeof(TextAsset));
            if (jsonAsset != null)
            {
                mAircraftContainer = AircraftContainer.CreateFromJSON(jsonAsset.text);
            }
        }

        if (mCampaigns == null)
        {
            for (int i = 1; i <= numCampaigns; i++)
            {
                TextAsset campaignFileAsset = (TextAsset)Resources.Load("json/campaign" + (i).ToString("0"), typeof(TextAsset));
                mCampaigns[i-1] = SceneContainer.CreateFromJSON(campaignFileAsset.text);
            }
        }
        // All the loading above runs before the only yield, so this flag is already set when
        // StartCoroutine returns.
        mLocalDataLoaded = true;
        yield return null;
    }

    public Scene GetTutorial(int i)
    {
        // Throws when i is outside the tutorial array.
        return mTutorials.Scenes[i];
    }

    public SceneContainer GetDailyScene()
    {
        return mDailyScene;
    }

    public AircraftNews GetNews(string aircraft)
    {
        AircraftNews news = null;

        if (mTickerContainer == null || mTickerContainer.NewsArray == null)
        {
            return null;
        }

        // Returns the first entry whose Name matches exactly, or null when none does.
        foreach (AircraftNews newsItem in mTickerContainer.NewsArray)
        {
            if (newsItem.Name.Equals(aircraft))
            {
                news = newsItem;
                break;
            }
        }
        return news;
    }
    public GameConfig GetServerSettings()
    {
        if (mTickerContainer == null)
        {
            return null;
        }
        if (mTickerContainer.ServerConfig == null)
        {
            return null;
        }
        return mTickerContainer.ServerConfig;
    }

    public TickerContainer GetTickers()
    {
        return mTickerContainer;
    }

    public bool IsInternetAvail()
    {
        return mInternetConnection;
    }

    IEnumerator LoadTicker()
    {
        if (mTickerContainer != null) // If aircraft array has been populated then don't bother going back to server
        {
            yield break;
        }

        // Load in new aircraft news from server
        string url = "https://www.game-studio.example/daily/Ticker.json";
        WWW www = new WWW(url);
        yield return www;
        // On a download error mTickerContainer stays null and GetNews and GetServerSettings return
        // null. Both flags are still set, marking the attempt finished.
        if (www.error == null)
        {
            mTickerContainer = TickerContainer.CreateFromJSON(www.text);
        }
        mTickerLoaded = true;
        mAircraftNewsLoaded = true;
    }

    // Loads in new scene if its from a different day
    public void LoadScene()
    {
        bool loadNew = true;
        // Re-downloads only when the stored load date differs from the date given by
        // PhysicsUtils.GetPacificTime. For example, a load made yesterday evening triggers a new
        // fetch today.
        if (IsLoadSameDay() == true)
            loadNew = false;

        if (loadNew == true)
        {
            StartCoroutine(inst.LoadSceneHelper());
        }
    }

    public bool IsLoadSameDay()
    {
        DateTime pacificTime;
        pacificTime = PhysicsUtils.GetPacificTime();
        // Compares the whole date, so the same day number in another month is another day.
        if (pacificTime.Date == mSceneLoadTime.Date)
            return true;
        return false;
    }

    IEnumerator LoadSceneHelper()
    {
        string url = "https://www.game-studio.example/daily/Daily.json";
        WWW www = new WWW(url);
        yield return www;
        // A failed download falls back to the last saved cache. A successful one marks the
        // internet as available and rewrites the cache.
        if (www.error != null)
        {
            LoadCache();
        }
        else
        {
            mDailyScene = SceneContainer.CreateFromJSON(www.text);
            mInternetConnection = true;
            SaveCache();
        }

        // The bundled json/Daily is used when DoLocalDaily forces it, or when neither the network
        // nor the cache produced a scene.
        if (DoLocalDaily == true || mDailyScene == null)
        {// Don't have internet so load local version of daily
            TextAsset localFileAsset = (TextAsset)Resources.Load("json/Daily", typeof(TextAsset));
            mDailyScene = SceneContainer.CreateFromJSON(localFileAsset.text);
        }
        mSceneLoaded = true;
        // The time is recorded after all the fallbacks, so even a bundled scene counts as today's
        // load for IsLoadSameDay.
        mSceneLoadTime = PhysicsUtils.GetPacificTime();
    }

    void SaveCache()
    {
        File.WriteAllText(mDailyMissionCache, JsonUtility.ToJson(mDailyScene));
    }

    void LoadCache()
    {
        if (File.Exists(mDailyMissionCache))
        {
            try
            {
                // A cache that fails to parse becomes null, so LoadSceneHelper falls through to
                // the bundled file. A missing file leaves mDailyScene unchanged.
                mDailyScene = SceneContainer.CreateFromJSON(File.ReadAllText(mDailyMissionCache));
            }
            catch (Exception)
            {
                mDailyScene = null;
            }
        }
    }

    void SaveToJson()
    {
        string jsonString = "{\n\"Scenes\":[\n";
        string filePath = Application.persistentDataPath + "/DailyMissionCache.json";
        StreamWriter streamWriter = new StreamWriter(filePath);
        streamWriter.Write(jsonString);
        for (int i = 0; i < mDailyScene.Scenes.GetLength(0); i++)
        {
            jsonString = JsonUtility.ToJson(mDailyScene.Scenes[i], true);
            streamWriter.Write(jsonString);
            if (i != mDailyScene.Scenes.GetLength(0) - 1)
            {
                streamWriter.Write(",\n");
            }
        }
        streamWriter.Write("\n]\n}\n");
        streamWriter.Close();
    }
}
