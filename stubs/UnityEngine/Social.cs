// Stand-in for the Unity engine's UnityEngine.Social and UnityEngine.SocialPlatforms: nobody is signed
// in here, sign-in fails, user lookups answer empty and score reports fail. The GameCenter namespace
// exists for the game's using directive; there is no Game Center here.
using System;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// Answers the game's social-platform calls as if nobody were signed in: Authenticate and
    /// ReportScore call back false, LoadUsers calls back an empty array, and a null callback is
    /// skipped; Social passes each call on to one LocalPlatform made once.
    /// </summary>
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
        Texture2D image { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IScore
    {
        string userID { get; }
        long value { get; }
        int rank { get; }
        string formattedValue { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback);
        void ReportScore(long score, string board, Action<bool> callback);
    }

    // The platform the engine falls back on: no one signed in.
    internal class LocalPlatform : ISocialPlatform
    {
        class NobodyUser : ILocalUser
        {
            public string userName { get { return ""; } }
            public string id { get { return "0"; } }
            public Texture2D image { get { return null; } }
            public bool authenticated { get { return false; } }
            public void Authenticate(Action<bool> callback)
            {
                if (callback != null)
                    callback(false);
            }
        }

        ILocalUser mUser = new NobodyUser();

        public ILocalUser localUser { get { return mUser; } }
        public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
        {
            if (callback != null)
                callback(new IUserProfile[0]);
        }
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (callback != null)
                callback(false);
        }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    public class GameCenterPlatform
    {
        public static void ShowDefaultAchievementCompletionBanner(bool value) { }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        static ISocialPlatform sActive = new LocalPlatform();

        public static ILocalUser localUser { get { return sActive.localUser; } }
        public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) { sActive.LoadUsers(userIDs, callback); }
        public static void ReportScore(long score, string board, Action<bool> callback) { sActive.ReportScore(score, board, callback); }
    }
}
