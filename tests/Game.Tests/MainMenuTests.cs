// The main menu's local players and local scoreboard.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using Xunit;

public class MainMenuTests
{
    /// <summary>
    /// The four controls that appear only once a current player exists; each test step checks all
    /// four together, hidden while the name prompt is up and shown once it closes.
    /// </summary>
    static readonly string[] MissionButtons = { "DailyMissionButton", "OldMissionsButton", "TutorialButton", "LeaderboardPanel" };

    /// <summary>
    /// Reads the dropdown's option labels in display order. Entry 0 is
    /// DailyPlayerManager.NewPlayerStr and the rest are player names in the order they were added,
    /// as the assertion at 38 shows.
    /// </summary>
    static List<string> Players(GameRun run)
    {
        return run.Get<Dropdown>("PlayerDropdown").options.Select(o => o.text).ToList();
    }

    [Fact]
    public void Players_CreatedAndPicked_SurviveARestart()
    {
        // Offline, so nothing here depends on a server.
        using (GameRun run = new GameRun(online: false))
        {
            // A first start asks for a name; one letter is refused.
            Assert.True(run.IsShown("PlayerInputField"));
            Assert.All(MissionButtons, b => Assert.False(run.IsShown(b)));
            // A one-letter name is rejected, so the prompt stays open and the buttons stay hidden.
            run.AddPlayer("A");
            Assert.True(run.IsShown("PlayerInputField"));
            Assert.All(MissionButtons, b => Assert.False(run.IsShown(b)));

            // A three-letter name is accepted: the prompt closes, the buttons appear and the label
            // shows the new player.
            run.AddPlayer("Ann");
            Assert.False(run.IsShown("PlayerInputField"));
            Assert.All(MissionButtons, b => Assert.True(run.IsShown(b)));
            Assert.Equal("Ann", run.Text("PlayerLabel"));

            // Entry 0 adds another; picking Ann from there makes her current again, the menu back.
            run.Run("set PlayerDropdown 0");
            // Selecting entry 0 reopens the name prompt instead of switching player.
            Assert.True(run.IsShown("PlayerInputField"));
            run.AddPlayer("Bob");
            Assert.Equal(new[] { DailyPlayerManager.NewPlayerStr, "Ann", "Bob" }, Players(run));
            Assert.Equal("Bob", run.Text("PlayerLabel"));
            // Index 1 is Ann because index 0 is the new-player entry and the rest keep the order
            // players were added.
            run.Run("set PlayerDropdown 0", "set PlayerDropdown 1");
            Assert.Equal("Ann", DailyPlayerManager.inst.GetPlayerName());
            Assert.False(run.IsShown("PlayerInputField"));
            Assert.All(MissionButtons, b => Assert.True(run.IsShown(b)));

            // After the restart no player is added, so the player list and the last pick (Ann, not
            // the last-added Bob) must both come back from saved data.
            run.Restart();
            Assert.Equal(new[] { DailyPlayerManager.NewPlayerStr, "Ann", "Bob" }, Players(run));
            Assert.Equal("Ann", run.Text("PlayerLabel"));
            Assert.False(run.IsShown("PlayerInputField"));
            Assert.All(MissionButtons, b => Assert.True(run.IsShown(b)));
        }
    }

    [Fact]
    public void LocalScoreboard_ListsTodaysScores_BestFirst()
    {
        using (GameRun run = new GameRun(online: false))
        {
            // Nobody is signed in: local scores, no leaderboard button.
            run.AddPlayer("Ann");
            // One frame in, the scoreboard shows a loading text; after the 1.1 s wait it shows a
            // single placeholder row because no score exists yet.
            run.Run("frames 1");
            Assert.True(run.IsShown("LocalScoresButton"));
            Assert.False(run.IsShown("LeaderboardButton"));
            Assert.Equal("loading...", run.Text("PlayerName"));
            run.Run("wait 1.1");
            Assert.Equal(new[] { "Play to get score..." }, run.Texts("PlayerName"));

            // Ann and Bob win today's mission, Bob also an old one; Cy hasn't played.
            int today = Utils.GetDailyScene().UID;
            DailyPlayerManager.inst.UpdateScore(today, 4000, 1);
            DailyPlayerManager.inst.SetPlayerName("Bob");
            DailyPlayerManager.inst.UpdateScore(today, 9000, 3);
            // This score is saved under another mission key, so it must not appear on today's
            // board: Bob's row reads 9000, not 20000.
            DailyPlayerManager.inst.UpdateScore(20250403, 20000, 3);
            // Cy becomes current but never scores, so the board lists no row for Cy.
            DailyPlayerManager.inst.SetPlayerName("Cy");

            // The restart reloads saved scores, and the rows are sorted best first: Bob's 9000
            // above Ann's 4000.
            run.Restart();
            run.Run("wait 1.1");
            Assert.Equal(new[] { "Bob", "Ann" }, run.Texts("PlayerName"));
            Assert.Equal(new[] { "9000", "4000" }, run.Texts("PlayerScore"));
        }
    }
}
