// The game loads its data at start-up (daily mission, ticker and news, reminders).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.SimpleAndroidNotifications;
using UnityEngine;
using Xunit;

public class LoadDataTests
{
    [Fact]
    public void DailyMission_FromServer_ThenCache_ThenBundle_AndAgainOnResumeNextDay()
    {
        using (GameRun run = new GameRun(online: true))
        {
            // Online: the server's mission, kept in the cache; the reminders cancelled and set again.
            run.AddPlayer("Ann");
            run.Run("click DailyMissionButton");
            Assert.Equal("DAILY_SERVER", run.Text("MissionTitle"));
            string cache = Path.Combine(run.DataPath, "DailyMissionCache.fc");
            Assert.True(File.Exists(cache));
            Assert.Equal(1, NotificationManager.CancelCount);
            Assert.Equal(new double[] { 1, 7, 30 }, NotificationManager.Scheduled.Select(n => n.delay.TotalDays));

            // Offline: the cached one.
            run.WwwRoot = null;
            run.Restart();
            run.Run("click DailyMissionButton");
            Assert.Equal("DAILY_SERVER", run.Text("MissionTitle"));

            // Offline with no cache: the bundled one, and the offline message in the ticker's place.
            File.Delete(cache);
            run.Restart();
            run.Run("frames 2");
            Assert.Equal("No Internet Connection. Local game only", run.Text("ErrorMsg"));
            Assert.False(run.IsShown("TickerText"));
            run.Run("click DailyMissionButton");
            Assert.Equal("DAILY_LOCAL", run.Text("MissionTitle"));

            // Back on the briefing the next day, online: coming back to the app loads the server's.
            run.WwwRoot = GameRun.Server;
            typeof(LoadData).GetField("mSceneLoadTime", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(LoadData.inst, PhysicsUtils.GetPacificTime().AddDays(-1));
            run.Run("app resume");
            Assert.Equal("DAILY_SERVER", Utils.GetDailyScene().id);
        }
    }

    [Fact]
    public void TickerAndNews_ShowTheServersStories_AndOpenTheirLinks()
    {
        using (GameRun run = new GameRun(online: true))
        {
            TickerContainer server = TickerContainer.CreateFromJSON(
                File.ReadAllText(Path.Combine(GameRun.Server, "www.game-studio.example/daily/Ticker.json")));
            run.Run("frames 2");
            Assert.Equal(server.Tickers[0].Anchor, run.Text("TickerText"));

            // The headline scrolls off and the next comes; a tap opens the link of the one shown.
            for (int i = 0; i < 60 && run.Text("TickerText") == server.Tickers[0].Anchor; i++)
                run.Run("wait 1");
            Assert.Equal(server.Tickers[1].Anchor, run.Text("TickerText"));
            run.Run("touch 960 40 began", "touch 960 40 ended");
            Assert.Equal(new[] { server.Tickers[1].url }, StandIn.OpenedUrls);

            // The briefing's news for the mission's aircraft (F16): a tap opens the story, the
            // pull-out button slides the panel out.
            run.AddPlayer("Ann");
            run.Run("click DailyMissionButton");
            Assert.Equal("Falcon keeps flying", run.Text("NewsHeading"));
            Assert.Equal("Flight Desk", run.Text("NewsSource"));
            Assert.EndsWith("...", run.Text("NewsBody"));
            run.Run("touch 1700 540 began", "touch 1700 540 ended");
            Assert.Equal("https://www.game-studio.example/news/f16", StandIn.OpenedUrls.Last());
            float x = run.Find("NewsPanel").transform.position.x;
            run.Run("click PullOutButton", "frames 20");
            Assert.True(run.Find("NewsPanel").transform.position.x <= x - 400);

            // A ticker file with no stories: the menu comes up without one, and a tap there opens
            // nothing.
            string root = run.ServerWithout("www.game-studio.example/daily/Ticker.json");
            File.WriteAllText(Path.Combine(root, "www.game-studio.example/daily/Ticker.json"), "{\"Tickers\":[]}");
            run.WwwRoot = root;
            run.Restart();
            run.Run("frames 2", "touch 960 40 began", "touch 960 40 ended", "wait 10");
            Assert.Empty(StandIn.OpenedUrls);
        }
    }
}
