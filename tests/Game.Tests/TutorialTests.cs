// The tutorial chain and free play.
using System.Linq;
using GameAnalyticsSDK;
using MadLevelManager;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class TutorialTests
{
    // Plays the open briefing's tutorial, its targets bombed once they count; the panel's title.
    static string Win(GameRun run, params string[] units)
    {
        // Waits 5 s for the start, bombs each named unit, then waits 6 s for the end panel. A name
        // appears once for each unit to bomb, so it may repeat.
        run.Run("click PlayButton", "wait 5");
        foreach (string unit in units)
            run.Bomb(unit);
        run.Run("wait 6");
        return run.Text("TutorialMode");
    }

    [Fact]
    public void TutorialChain_EachWinUnlocksTheNext_KeptAcrossARestart_FlaresLeadsToTheDailyMission()
    {
        using (GameRun run = new GameRun(online: false))
        {
            // A fixed seed keeps the tutorial's random choices the same on every run.
            Random.InitState(1);
            run.AddPlayer("Ann");
            run.Run("click TutorialButton");
            // Bombs stays locked until Flight is won.
            Assert.False(run.Get<Button>("TutorialBombs").interactable);
            run.Run("click TutorialFlight");
            Assert.Equal("Flight Training", Win(run, "Enemy_UAZ3(Clone)", "Enemy_UAZ3(Clone)"));
            Assert.Equal("tutorial_wings_flight", run.Get<Image>("Tutorial_Art").sprite.name);
            run.Run("click NextButton");
            // Next opens the briefing of the following tutorial.
            Assert.Equal("BOMBING TRAINING", run.Text("MissionTitle"));

            // Bombs stays open after a restart; Guns is still locked.
            run.Restart();
            run.Run("click TutorialButton");
            Assert.True(run.Get<Button>("TutorialBombs").interactable);
            Assert.False(run.Get<Button>("TutorialGuns").interactable);
            run.Run("click TutorialBombs");
            Assert.Equal("Bombing Training", Win(run, "Enemy_GAZ_openbed(Clone)", "Enemy_GAZ_openbed(Clone)"));
            run.Run("click NextButton");
            Assert.Equal("Straffing Training", Win(run, "Enemy_GAZ_closedbed(Clone)", "Enemy_GAZ_closedbed(Clone)", "Enemy_Pickup(Clone)"));
            run.Run("click NextButton");
            Assert.Equal("Rockets Training", Win(run, "Enemy_BDRM(Clone)", "Enemy_T-55(Clone)"));
            run.Run("click NextButton");
            Assert.Equal("Countermeasures Training", Win(run, "Enemy_GAZ_fuel(Clone)", "Enemy_GAZ_fuel(Clone)"));
            // Each win is recorded in MadLevelProfile. Flares is checked separately because it is
            // only marked once Next is clicked.
            Assert.True(new[] { "TutorialFlight", "TutorialBombs", "TutorialGuns", "TutorialRockets" }.All(MadLevelProfile.IsCompleted));

            // After the last one, the daily mission's briefing, and its Play starts the daily.
            run.Run("click NextButton");
            Assert.True(MadLevelProfile.IsCompleted("TutorialFlares"));
            // After the last tutorial, Next goes to the daily mission's briefing instead of
            // another tutorial.
            Assert.Equal("MissionInfo", SceneManager.GetActiveScene().name);
            Assert.Equal("DAILY_LOCAL", run.Text("MissionTitle"));
            run.Run("click PlayButton");
            // Play on that briefing logs the daily-mission start event, not a tutorial one.
            Assert.Contains("Start:DailyMission", GameAnalytics.Events);
        }
    }

    [Fact]
    public void FreePlay_ShowsInfiniteCountsThroughTheHudRefresh_UnitsDriveOn_AndTheEndPanelAgainstTheTopScore()
    {
        using (GameRun run = new GameRun(online: false))
        {
            Random.InitState(1);
            run.AddPlayer("Ann");
            // Free play is started from the tutorial screen.
            run.Run("click TutorialButton", "click FreePlay", "click PlayButton", "wait 5");

            // The countdown's and the resume's button-layout refresh read the "∞" back.
            for (int i = 0; i < 2; i++)
            {
                Assert.Equal("∞", run.Text("NumAmmo"));
                Assert.Equal("∞", run.Text("NumFlares"));
                Assert.True(run.IsShown("FireButton"));
                run.Run("click PauseButton", "click ResumeButton", "wait 1");
            }

            // The units drive on toward the base.
            Transform unit = run.Find("Enemies").transform.GetChild(0);
            float x = unit.position.x;
            run.Run("wait 1");
            // In one second the first enemy must have moved more than 3 units towards negative x.
            Assert.True(unit.position.x < x - 3);

            // A kill, then into the ground: a new top score.
            run.Bomb(unit.name);
            // Leading zeros are stripped, for example "000300" becomes "300"; the result must not
            // be empty, which proves the kill scored.
            string points = run.Text("Score").TrimStart('0');
            Assert.NotEqual("", points);
            // Holding a touch at (1000, 100) for 4 s steers into the ground, and the 8 s wait
            // reaches the end panel.
            run.Run("touch 1000 100 began", "wait 4", "touch 1000 100 ended", "wait 8");
            Assert.Equal("New Top Score!", run.Text("TopScoreText"));
            Assert.Null(run.Text("TopScore"));
            Assert.Equal(points, run.Text("Points"));
            // The new top score is saved under freePlayTopScore and equals this run's points.
            Assert.Equal(points, PlayerPrefs.GetInt(Utils.freePlayTopScore).ToString());

            // Again without a kill: the top score stands.
            run.Run("click ReplayButton", "wait 5", "touch 1000 100 began", "wait 4", "touch 1000 100 ended", "wait 8");
            Assert.Equal("Top Score", run.Text("TopScoreText"));
            Assert.Equal(points, run.Text("TopScore"));
            // A run with no kills scores "0", so the saved top score is shown and kept.
            Assert.Equal("0", run.Text("Points"));
        }
    }
}
