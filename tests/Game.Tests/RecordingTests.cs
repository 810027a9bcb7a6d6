// Recording (ViewFinderController) as the game scene starts and stops it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RecordingTests
{
    [Fact]
    public void Recording_StartsWithTheMission_StopsAndStartsOnTheButton_AndStartsAfreshOnAStartOver()
    {
        using (GameRun run = new GameRun(online: false))
        {
            Random.InitState(1);
            run.AddPlayer("Ann");
            run.Run("click SettingsButton", "set AutoVideo true", "click BackButton");
            run.Run("click DailyMissionButton", "click PlayButton");
            Assert.Equal("REC", run.Text("RecText"));

            // The start cutscene over, with auto-record on: recording, the light blinking, the timer
            // running.
            run.Run("wait 5");
            Assert.Equal("STOP", run.Text("RecText"));
            HashSet<bool> light = new HashSet<bool>();
            for (int i = 0; i < 30; i++)
            {
                light.Add(run.IsShown("RecordLight"));
                run.Run("frames 1");
            }
            Assert.Equal(2, light.Count);
            string timer = run.Text("Timer");
            run.Run("wait 1");
            Assert.NotEqual(timer, run.Text("Timer"));

            // Stopped: the light off, the timer held, a thumbnail of the screen, replay possible.
            run.Run("click VideoRec");
            Assert.Equal("REC", run.Text("RecText"));
            timer = run.Text("Timer");
            run.Run("wait 2");
            Assert.False(run.IsShown("RecordLight"));
            Assert.Equal(timer, run.Text("Timer"));
            Assert.True(ViewFinderController.inst.IsVideoRecordingAvailable());
            Assert.Equal(1920, ViewFinderController.inst.GetThumbnail().width);

            // Started again from nothing.
            run.Run("click VideoRec");
            Assert.Equal("STOP", run.Text("RecText"));
            Assert.Equal("00:00:00", run.Text("Timer"));
            Assert.False(ViewFinderController.inst.IsVideoRecordingAvailable());

            // Started over while recording: a new recording with the new run, its timer alone
            // counting from nothing.
            run.Run("wait 3", "click PauseButton", "click StartOverButton");
            Assert.Equal("REC", run.Text("RecText"));
            run.Run("wait 4");
            Assert.Equal("STOP", run.Text("RecText"));
            List<string> shown = new List<string>();
            for (int i = 0; i < 75; i++)
            {
                run.Run("frames 1");
                shown.Add(run.Text("Timer"));
            }
            Assert.Equal(new[] { "00:00:01", "00:00:02", "00:00:03" }, shown.Distinct());
        }
    }
}
