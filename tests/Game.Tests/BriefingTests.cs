// The mission briefing and the weapon upgrades shop.
using System.Linq;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class BriefingTests
{
    [Fact]
    public void Briefing_ShowsThePage_FromTheMissionsData()
    {
        using (GameRun run = new GameRun(online: true))
        {
            // The server's daily mission: 4 bombs and 10 rockets, of which the server's promotion
            // makes 2 each guided; five enemy kinds, the friendly not listed.
            run.AddPlayer("Ann");
            run.Run("click DailyMissionButton");
            Assert.Equal("DAILY_SERVER", run.Text("MissionTitle"));
            Assert.Equal("Knock out the air defences, then stop the troop truck.", run.Text("MissionObjective"));
            Assert.Equal("dusk-icon", run.Get<Image>("tod").sprite.name);
            Assert.True(run.IsShown("Plane_F16"));
            Assert.False(run.IsShown("Plane_OV10"));
            string[] counts = { "BombsText", "SmartBombsText", "RocketsText", "SmartRocketsText", "BulletsText", "FlaresText" };
            Assert.Equal(new[] { "002", "002", "008", "002", "400", "015" }, counts.Select(run.Text));
            Assert.Equal(new[] { "Shilka AA", "PGZ-95", "Troop Truck", "Mobile SAM", "BRDM" }, run.Texts("EnemyName"));
            Assert.Equal(new[] { "1", "1", "1", "1", "1" }, run.Texts("EnemyNum"));

            // A tutorial: no armament list, the trainer aircraft.
            run.Run("click BackButton", "click TutorialButton", "click TutorialFlight");
            Assert.Equal("FLIGHT TRAINING", run.Text("MissionTitle"));
            Assert.False(run.IsShown("ArmamentList"));
            Assert.True(run.IsShown("Plane_OV10"));

            // Free play: no fixed number of enemies.
            run.Run("click BackButton", "click TutorialButton", "click FreePlay");
            Assert.NotEmpty(run.Texts("EnemyNum"));
            Assert.All(run.Texts("EnemyNum"), n => Assert.Equal("∞", n));
        }
    }

    [Fact]
    public void Shop_RefusedPurchase_ChangesNothing_ApprovedOneLastsAcrossARestart()
    {
        using (GameRun run = new GameRun(online: false))
        {
            // Offline, the bundled numbers: no free guided bombs, so BUY in red.
            run.AddPlayer("Ann");
            run.Run("click DailyMissionButton");
            Assert.Equal("006", run.Text("BombsText"));
            Assert.Equal("BUY", run.Text("SmartBombsText"));
            Assert.Equal(Color.red, run.Get<Text>("SmartBombsText").color);

            run.Run("click UpgradesButton", "frames 10");
            Assert.Contains(Utils.GA_WEAPON_UPGRADES, GameAnalytics.Events);
            Assert.Equal("$0.99", run.Text("Upgrade1/UpgradePrice"));
            Assert.Equal("BUY", run.Text("Upgrade1/UpgradeButton/Text"));

            // The store answers unpaid.
            run.Run("click Upgrade1/UpgradeButton", "frames 10");
            Assert.Equal("BUY", run.Text("Upgrade1/UpgradeButton/Text"));
            Assert.False(GameSettings.IsProductPurchased(InAppPurchaser.IAP_GuidedBomb));

            // The test's own approval: the slot is enabled, and three of the bombs are guided.
            StandInStore.Approve(InAppPurchaser.IAP_GuidedBomb);
            run.Run("frames 10");
            Assert.Equal(UpgradeController.PurchasedStr, run.Text("Upgrade1/UpgradeButton/Text"));
            run.Run("click CloseButton");
            Assert.Equal("003", run.Text("BombsText"));
            Assert.Equal("003", run.Text("SmartBombsText"));

            run.Restart();
            run.Run("click DailyMissionButton");
            Assert.Equal("003", run.Text("SmartBombsText"));
            Assert.Equal("BUY", run.Text("SmartRocketsText"));
        }
    }
}
