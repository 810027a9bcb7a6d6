// Stands in for the GameAnalytics SDK (GameAnalyticsSDK): nothing is sent; each event is recorded
// in Events for the host and tests to read.
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Undefined, Start, Complete, Fail }

    public static class GameAnalytics
    {
        // stand-in only: the events asked for, in order: a design event as its id
        // ("WeaponUpgradesClick"), a progression event as "Status:progression" ("Start:Tutorial").
        public static List<string> Events = new List<string>();

        public static void NewDesignEvent(string eventName)
        {
            Events.Add(eventName);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
        {
            Events.Add(progressionStatus + ":" + progression01);
        }
    }
}
