// Stands in for the local notifications plug-in (Assets.SimpleAndroidNotifications): there is no
// Android here; notifications are kept in Scheduled instead of being posted.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public static class NotificationManager
    {
        public class Notification
        {
            public TimeSpan delay;
            public string title;
            public string message;
            public Color color;
            public string icon;
        }

        // stand-in only: the notifications scheduled since the last CancelAll, in order.
        public static List<Notification> Scheduled = new List<Notification>();
        // stand-in only: how many times CancelAll was called.
        public static int CancelCount;

        public static void SendWithAppIcon(TimeSpan delay, string title, string message, Color color, string icon)
        {
            Scheduled.Add(new Notification { delay = delay, title = title, message = message, color = color, icon = icon });
        }

        public static void CancelAll()
        {
            Scheduled.Clear();
            CancelCount++;
        }
    }
}
