// A mission played from the briefing's Play button to a win or a loss, and the rules the
// outcome rests on: timed spawns, kills scoring, blinking units, the base's health, the Scud
// countdown, weapon cycling.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MissionTests
{
    // A range as a day's mission kept from the server: a jeep at the start, then trucks due at 8, 2
    // and 4 seconds, listed out of order, and a Humvee of ours far off at 1 second; two bombs and
    // the cannon.
    static readonly string RangeMission = Range(Unit("enemies/Enemy_UAZ3", -300, 0) + "," + Unit("enemies/Enemy_GAZ_fuel", 300, 8) + ","
        + Unit("enemies/Enemy_GAZ_openbed", 100, 2) + "," + Unit("enemies/Enemy_GAZ_closedbed", 200, 4) + ","
        + Unit("friendly/Friendly_Humvee", 1500, 1, "FRIEND"));

    static string Range(string units)
    {
        return "{\"Scenes\":[{\"id\":\"RANGE\",\"UID\":3000,\"Aircraft\":\"A10\",\"SkySetting\":\"MIDDAY\","
            + "\"AircraftPos\":\"-1450,90,0\",\"Bombs\":2,\"Canons\":50,\"InitWeapon\":\"Bombs\",\"InitSpeed\":0.5,\"Fuel\":100,"
            + "\"SceneObjects\":[" + units + "]}]}";
    }

    static string Unit(string prefab, int x, int time, string type = "", int stopAt = 10000)
    {
        return "{\"Type\":\"" + type + "\",\"Prefab\":\"" + prefab + "\",\"Locations\":[{\"Position\":\"" + x
            + ",0,0\",\"Rotation\":\"0,-90,0\",\"fTime\":" + time + ",\"StopAt\":" + stopAt + "}]}";
    }

    // Offline, with the range (or another mission) as the cached daily mission; played from its
    // briefing.
    static void PlayRange(GameRun run, string mission = null)
    {
        File.WriteAllText(Path.Combine(run.DataPath, "DailyMissionCache.fc"), mission ?? RangeMission);
        run.Restart();
        Random.InitState(1);
        run.AddPlayer("Ann");
        run.Run("click DailyMissionButton", "click PlayButton");
    }

    [Fact]
    public void DailyMission_WonWithBombs_ShowsTheScore_AndKeepsItForTheCurrentPlayer()
    {
        using (GameRun run = new GameRun(online: false))
        {
            // The bundled mission: two flatbeds, a T-55 and a Shilka, a fuel truck at 30 s, and a
            // Humvee to keep. Bob is the current player.
            Random.InitState(1);
            run.AddPlayer("Ann");
            run.Run("set PlayerDropdown 0");
            run.AddPlayer("Bob");
            run.Run("click DailyMissionButton", "click PlayButton", "wait 4");
            Assert.Equal("000000", run.Text("Score"));
            Assert.Equal("600", run.Text("NumAmmo"));

            // Bombs, each as targets pass under the aircraft.
            run.Run("key W down", "key W up");
            Assert.Equal("006", run.Text("NumAmmo"));
            foreach (string secs in new[] { "12.3", "1.4", "6.5", "12.4", "6" })
                run.Run("wait " + secs, "click FireButton");
            Assert.Equal("001", run.Text("NumAmmo"));
            run.Run("wait 12");

            // Kills 100 + 100 + 500 + 700 + 200, then the bonuses for what is left.
            Assert.Equal("001600", run.Text("Score"));
            Assert.Equal("Mission DAILY_LOCAL accomplished!", run.Text("SocialText"));
            Assert.Equal("101200", run.Text("TotalScore"));
            Assert.Equal("KILLS 1600\nWEAPONS 76100\nHEALTH 8800\nFUEL 4700\nFRIENDLIES 5000\nMISSION 5000", run.Text("Bonus"));
            // Best 121100: above 70% is two stars.
            Color grey = new Color(0.75f, 0.75f, 0.75f);
            Assert.Equal(new[] { Color.yellow, Color.yellow, grey },
                new[] { "Star1", "Star2", "Star3" }.Select(s => run.Get<Image>(s).color));
            Assert.Equal(2, DailyPlayerManager.inst.GetStars(Utils.GetDailyScene().UID));

            run.Run("click HomeButton", "wait 1.1");
            Assert.Equal(new[] { "Bob" }, run.Texts("PlayerName"));
            Assert.Equal(new[] { "101200" }, run.Texts("PlayerScore"));
        }
    }

    [Fact]
    public void DailyMission_Lost_ShowsWhyOnTheReplayPanel_EachRunItsOwnReason()
    {
        using (GameRun run = new GameRun(online: false))
        {
            Random.InitState(1);
            run.AddPlayer("Ann");
            run.Run("click DailyMissionButton", "click PlayButton", "wait 5");

            // Steered into the ground: the panel comes after the 5 s wait.
            run.Run("touch 1000 100 began", "wait 4", "touch 1000 100 ended", "wait 1");
            Assert.False(run.IsShown("ReplayPanel"));
            run.Run("wait 5");
            Assert.Equal("CRASHED", run.Text("ReplayReason"));

            // Replayed: a fresh run; this time the Humvee is lost to a bomb.
            run.Run("click ReplayButton");
            Assert.False(run.IsShown("ReplayPanel"));
            Assert.Equal("HEALTH  100%", run.Text("Health"));
            run.Run("wait 5");
            run.Bomb("Friendly_Humvee(Clone)");
            Assert.Equal("FRIENDLIES 0/1", run.Text("Friendlies"));
            run.Run("wait 6");
            Assert.Equal("ALL FRIENDLIES WERE LOST", run.Text("ReplayReason"));
            Assert.Equal(0, DailyPlayerManager.inst.GetStars(Utils.GetDailyScene().UID));
        }
    }

    [Fact]
    public void TimedUnitsSpawnInTimeOrder_AFriendCountsAsOurs_KillsScore_AndOnlyTheLastBlinkEndingLetsTheWinCome()
    {
        using (GameRun run = new GameRun(online: false))
        {
            PlayRange(run);
            // Every half second, the units that have come (blinking or not), in order.
            List<string> came = new List<string>();
            run.Run("wait 0.25");
            for (int i = 0; i < 12; i++)
            {
                foreach (GameObject go in StandIn.AllGameObjects())
                {
                    if (go.GetComponent<MoveTank>() != null && !came.Any(c => c.EndsWith(" " + go.name)))
                        came.Add((0.25 + 0.5 * i) + " " + go.name);
                }
                run.Run("wait 0.5");
            }
            Assert.Equal(new[] { "0.25 Enemy_UAZ3(Clone)", "1.25 Friendly_Humvee(Clone)", "2.25 Enemy_GAZ_openbed(Clone)",
                "4.25 Enemy_GAZ_closedbed(Clone)" }, came);
            Assert.Equal("FRIENDLIES 1/1", run.Text("Friendlies"));

            // The three bombed: 300 + 100 + 150.
            foreach (string unit in new[] { "Enemy_UAZ3(Clone)", "Enemy_GAZ_openbed(Clone)", "Enemy_GAZ_closedbed(Clone)" })
                run.Bomb(unit);
            Assert.Equal("000550", run.Text("Score"));

            // The fuel truck, due at 8 s, blinks in: not yet a win. Destroyed in its blink, before
            // it counts, it lets the win come.
            for (int i = 0; i < 90 && !run.IsShown("Enemy_GAZ_fuel(Clone)"); i++)
                run.Run("frames 1");
            Assert.False(run.IsShown("Enemies/Enemy_GAZ_fuel(Clone)"));
            Assert.True(run.IsShown("WeaponModeButton"), "the win began while a unit was still blinking in");
            run.Bomb("Enemy_GAZ_fuel(Clone)");
            Assert.Equal("000750", run.Text("Score"));
            run.Run("wait 6");
            Assert.True(run.IsShown("NextPanel"));
            Assert.StartsWith("KILLS 750\n", run.Text("Bonus"));
        }
    }

    [Fact]
    public void Base_HealedByAFriendNoFurtherThanFull_AndASecondScudGetsItsOwnCountdown()
    {
        using (GameRun run = new GameRun(online: false))
        {
            // A Scud launching at once, and another due at 38 s, both past their stop lines.
            PlayRange(run, Range(Unit("enemies/Enemy_Scud", 1500, 0, "", 2000) + "," + Unit("enemies/Enemy_Scud", 1400, 38, "", 2000)));
            run.Run("wait 1");
            Assert.Equal("035", run.Text("ScudTime"));

            // A shell on the base, a Humvee of ours reaching it, another shell: 990, 1000, 990.
            GameObject theBase = run.Find("TheBase(Clone)");
            foreach (string arrival in new[] { "weapons/weapon Enemy Mortar", "friendly/Friendly_Humvee", "weapons/weapon Enemy Mortar" })
            {
                Object.Instantiate(Resources.Load<GameObject>(arrival), theBase.transform.position + Vector3.up * 10, Quaternion.identity);
                run.Run("frames 2");
            }
            Assert.Equal("BASE 99%", run.Text("BaseHealth"));

            // The first countdown runs out; the second launch shows its own.
            run.Run("wait 36");
            Assert.Null(run.Text("ScudTime"));
            run.Run("wait 2");
            Assert.Equal("035", run.Text("ScudTime"));
        }
    }

    [Fact]
    public void WeaponChange_CyclesTheLoadedWeapons_SkippingEmptyAndSpentOnes()
    {
        using (GameRun run = new GameRun(online: false))
        {
            PlayRange(run);
            run.Run("wait 4");
            Assert.True(run.IsShown("BombIcon"));
            Assert.Equal("002", run.Text("NumAmmo"));

            // Past the empty rockets and guided weapons back round to the cannon, and on to bombs.
            run.Run("key W down", "key W up");
            Assert.True(run.IsShown("CannonIcon"));
            Assert.Equal("050", run.Text("NumAmmo"));
            run.Run("click WeaponModeButton");
            Assert.True(run.IsShown("BombIcon"));

            // Both bombs dropped: the cannon, which then stays.
            run.Run("click FireButton", "wait 1", "click FireButton", "wait 1");
            Assert.Equal("000", run.Text("NumAmmo"));
            run.Run("key W down", "key W up", "key W down", "key W up");
            Assert.True(run.IsShown("CannonIcon"));
            Assert.False(run.IsShown("BombIcon"));
            run.Run("key Space down", "key Space up");
            Assert.Equal("049", run.Text("NumAmmo"));
        }
    }
}
