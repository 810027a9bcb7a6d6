// Stands in for the Mad Level Manager plug-in (MadLevelManager): a small working replacement of
// its level configuration and player profile. The configuration, which the plug-in keeps in an
// asset, is set by the host through MadLevel.Configure; the profile's flags live in PlayerPrefs.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MadLevelManager
{
    // stand-in only: the level configuration, levels in order.
    public class MadLevelConfiguration
    {
        public class Level
        {
            public string name;
            public string sceneName;
            public string group;
            public bool lockedByDefault;
        }

        public List<Level> levels = new List<Level>();

        public MadLevelConfiguration Add(string name, string sceneName, string group, bool lockedByDefault)
        {
            levels.Add(new Level { name = name, sceneName = sceneName, group = group, lockedByDefault = lockedByDefault });
            return this;
        }

        public Level Find(string levelName)
        {
            foreach (Level level in levels)
            {
                if (level.name == levelName)
                    return level;
            }
            return null;
        }
    }

    public static class MadLevel
    {
        static MadLevelConfiguration mConfiguration = new MadLevelConfiguration();

        // stand-in only: the host sets the levels.
        public static void Configure(MadLevelConfiguration configuration)
        {
            mConfiguration = configuration;
        }

        public static MadLevelConfiguration configuration
        {
            get { return mConfiguration; }
        }

        // The first level whose scene is the active scene, null when none is.
        public static string currentLevelName
        {
            get
            {
                string scene = SceneManager.GetActiveScene().name;
                foreach (MadLevelConfiguration.Level level in mConfiguration.levels)
                {
                    if (level.sceneName == scene)
                        return level.name;
                }
                return null;
            }
        }

        // The next level in the same group, null after the last one or for an unknown level.
        public static string GetNextLevelNameTo(string levelName)
        {
            MadLevelConfiguration.Level current = mConfiguration.Find(levelName);
            if (current == null)
                return null;
            List<MadLevelConfiguration.Level> levels = mConfiguration.levels;
            for (int i = levels.IndexOf(current) + 1; i < levels.Count; i++)
            {
                if (levels[i].group == current.group)
                    return levels[i].name;
            }
            return null;
        }
    }

    // The player's progress: flags kept in PlayerPrefs; an unset lock flag is the level's default.
    public static class MadLevelProfile
    {
        const string KEY = "MadLevel.";

        public static bool IsLocked(string levelName)
        {
            string key = KEY + levelName + ".locked";
            if (PlayerPrefs.HasKey(key))
                return PlayerPrefs.GetInt(key) != 0;
            MadLevelConfiguration.Level level = MadLevel.configuration.Find(levelName);
            return level != null && level.lockedByDefault;
        }

        public static void SetLocked(string levelName, bool locked)
        {
            PlayerPrefs.SetInt(KEY + levelName + ".locked", locked ? 1 : 0);
        }

        public static bool IsCompleted(string levelName)
        {
            return PlayerPrefs.GetInt(KEY + levelName + ".completed", 0) != 0;
        }

        public static void SetCompleted(string levelName, bool completed)
        {
            PlayerPrefs.SetInt(KEY + levelName + ".completed", completed ? 1 : 0);
        }

        // Clears the profile, so every level is back to its configured default.
        public static void Reset()
        {
            foreach (MadLevelConfiguration.Level level in MadLevel.configuration.levels)
            {
                PlayerPrefs.DeleteKey(KEY + level.name + ".locked");
                PlayerPrefs.DeleteKey(KEY + level.name + ".completed");
            }
        }

        public static void Save()
        {
            PlayerPrefs.Save();
        }
    }

    // A query over the configured levels; this game only sets the lock of all of them.
    public class MadLevelQuery
    {
        public void SetLocked(bool locked)
        {
            foreach (MadLevelConfiguration.Level level in MadLevel.configuration.levels)
                MadLevelProfile.SetLocked(level.name, locked);
        }
    }
}
