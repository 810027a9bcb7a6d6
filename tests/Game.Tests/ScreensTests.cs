// The screens only `open` reaches; here the hangar.
using UnityEngine;
using Xunit;

public class ScreensTests
{
    [Fact]
    public void Hangar_ShowsEachAircraftsStats_AndKeepsTheChoice()
    {
        using (GameRun run = new GameRun(online: false))
        {
            // The saved currScore value is what the hangar shows as available funds.
            PlayerPrefs.SetInt(Utils.currScore, 1500);
            run.Run("open Hangar");
            Assert.Equal("OV-10 Bronco", run.Text("PlaneNameText"));
            Assert.Equal("Available $1500", run.Text("FundsAvailable"));
            // The OV-10's speed meter is 30 wide; the F-35's stealth of 10 fills its meter to 100.
            Assert.Equal(30f, run.Get<RectTransform>("SpeedMeter").sizeDelta.x);

            // Left of the first is the last.
            run.Run("click LeftButton");
            // Moving left from the first aircraft wraps round to the last one in the list.
            Assert.Equal("F-35 Lightning II", run.Text("PlaneNameText"));
            Assert.Equal("10", run.Text("StealthValue"));
            Assert.Equal(100f, run.Get<RectTransform>("StealthMeter").sizeDelta.x);
            Assert.Equal("Select", run.Text("SelectText"));
            run.Run("click SelectButton");
            Assert.Equal("Selected", run.Text("SelectText"));
            // Selecting saves the aircraft's code under aircraftStr.
            Assert.Equal("F35", PlayerPrefs.GetString(Utils.aircraftStr));

            run.Restart();
            run.Run("open Hangar");
            // After a restart the hangar opens on the first aircraft again. The saved choice shows
            // as Selected only on the F-35, reached by wrapping left.
            Assert.Equal("Select", run.Text("SelectText"));
            run.Run("click LeftButton");
            Assert.Equal("Selected", run.Text("SelectText"));
        }
    }
}
