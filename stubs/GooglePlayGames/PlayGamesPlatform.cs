// Stands in for the Google Play Games plug-in (GooglePlayGames, GooglePlayGames.BasicApi):
// there is no Play Games service here, so nobody is signed in and score requests answer empty.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static PlayGamesPlatform mInstance;

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (mInstance == null)
                    mInstance = new PlayGamesPlatform();
                return mInstance;
            }
        }

        // Nobody signed in, as the engine's own Social user.
        public ILocalUser localUser
        {
            get { return Social.localUser; }
        }

        public bool IsAuthenticated()
        {
            return false;
        }

        // Not signed in: the score is not sent.
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (callback != null)
                callback(false);
        }

        // Answers an empty score list.
        public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount,
                               LeaderboardCollection collection, LeaderboardTimeSpan timeSpan,
                               Action<LeaderboardScoreData> callback)
        {
            if (callback != null)
                callback(new LeaderboardScoreData());
        }

        // Shows nothing; a callback hears that it was not shown.
        public void ShowLeaderboardUI(string leaderboardId, LeaderboardTimeSpan span, Action<bool> callback)
        {
            if (callback != null)
                callback(false);
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum LeaderboardStart { TopScores }

    public enum LeaderboardCollection { Public }

    public enum LeaderboardTimeSpan { Daily }

    public class LeaderboardScoreData
    {
        public IScore[] Scores = new IScore[0];
    }
}
