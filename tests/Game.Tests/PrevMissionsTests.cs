// Previous missions, listed by month and started from the list.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class PrevMissionsTests
{
    [Fact]
    public void PrevMissions_ListByMonth_AndLoadThePickedOne()
    {
        // Online, so the month list and the mission files come from the run's server until WwwRoot
        // is cleared at 330.
        using (GameRun run = new GameRun(online: true))
        {
            // Ann has won 2025-04-17 with two stars.
            run.AddPlayer("Ann");
            // The mission key is the date as a number, so this record belongs to the 2025-04-17
            // cell shown later.
            DailyPlayerManager.inst.UpdateScore(20250417, 5000, 2);
            run.Run("click OldMissionsButton");
            // Months are listed newest first, and the dropdown opens on the newest.
            Assert.Equal(new[] { "May 2025", "April 2025" }, run.Get<Dropdown>("pmDropDown").options.Select(o => o.text));
            Assert.Equal(new[] { "2025-05-02", "2025-05-19", "2025-05-27" }, run.Texts("MissionDate"));

            // Index 1 picks April 2025.
            run.Run("set pmDropDown 1");
            Assert.Equal(new[] { "2025-04-03", "2025-04-17" }, run.Texts("MissionDate"));
            Color grey = new Color(0.75f, 0.75f, 0.75f);
            // FindAll(s)[1] reads the second cell (2025-04-17), whose two saved stars give yellow,
            // yellow and grey.
            Assert.Equal(new[] { Color.yellow, Color.yellow, grey },
                new[] { "star_1", "star_2", "star_3" }.Select(s => run.FindAll(s)[1].GetComponent<Image>().color));

            // The second cell's button, named by its index.
            run.Run("click 1", "wait 1");
            // Clicking the cell loads the OldMission scene with that date's mission and its
            // aircraft.
            Assert.Equal("OldMission", SceneManager.GetActiveScene().name);
            Assert.Equal("2025-04-17", run.Text("MissionTitle"));
            Assert.True(run.IsShown("Plane_A6"));

            // The list opens again on the month last picked.
            run.Run("click BackButton", "click OldMissionsButton");
            // The dropdown reopens on April (index 1), not on the newest month.
            Assert.Equal(1, run.Get<Dropdown>("pmDropDown").value);
            Assert.Equal(new[] { "2025-04-03", "2025-04-17" }, run.Texts("MissionDate"));

            // Offline: the bundled list and mission files.
            run.WwwRoot = null;
            // With no server root, the restart uses the bundled list. It holds only two May
            // missions, and the first one loads without a download.
            run.Restart();
            run.Run("click OldMissionsButton");
            Assert.Equal(new[] { "2025-05-02", "2025-05-19" }, run.Texts("MissionDate"));
            run.Run("click MissionButton", "wait 1");
            Assert.Equal("2025-05-02", run.Text("MissionTitle"));
        }
    }

    [Fact]
    public void PrevMissions_FailedDownload_ShowsTheErrorPanel_OkGoesBackToTheList()
    {
        using (GameRun run = new GameRun(online: true))
        {
            // The server answers everything except this one mission file, so loading 2025-05-02
            // fails.
            run.WwwRoot = run.ServerWithout("www.gamestudio.example/daily/backup/2025-05-02.json");
            run.AddPlayer("Ann");
            run.Run("click OldMissionsButton", "click MissionButton", "wait 1");
            // The failed load leaves the app on PrevMissions, with the error panel in place of the
            // list's back panel.
            Assert.Equal("PrevMissions", SceneManager.GetActiveScene().name);
            Assert.True(run.IsShown("ErrorPanel"));
            Assert.False(run.IsShown("BackPanel"));

            // OK swaps the panels back.
            run.Run("click ErrorOk");
            Assert.False(run.IsShown("ErrorPanel"));
            Assert.True(run.IsShown("BackPanel"));

            // A mission the server has still loads.
            run.Run("click 1", "wait 1");
            // Other downloads still work after a failure: the second cell loads normally.
            Assert.Equal("2025-05-19", run.Text("MissionTitle"));
        }
    }
}
