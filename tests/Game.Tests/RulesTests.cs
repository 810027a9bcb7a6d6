// The game's rules that play rests on: stars, mission positions, the shells' firing angle,
// the same-day check, the position strings, best scores and stars, the guided-weapons split.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class RulesTests
{
    /// <summary>
    /// Builds a bare Scene with only an aircraft and one SceneObject per type string, the two
    /// inputs GetNumStars is exercised on here.
    /// </summary>
    static Scene Mission(string aircraft, params string[] friendTypes)
    {
        Scene s = new Scene();
        s.Aircraft = aircraft;
        s.SceneObjects = friendTypes.Select(t => new SceneObject { Type = t }).ToArray();
        return s;
    }

    [Fact]
    public void Stars_ThreeAbove85Percent_TwoAbove70_OneForAnyScore()
    {
        using (new GameRun(online: false))
        {
            // An OV10 with no weapons: 5000 health + 5000 + 5000 = 15000 at best.
            Scene s = Mission("OV10", "");
            // With 15000 at best, 85% is 12750 and 70% is 10500. Both limits are strict, so 12750
            // gives two stars and 10500 gives one. A score of 0 gives none.
            Assert.Equal(new[] { 3, 2, 2, 1, 1, 0 }, new[] { 12751, 12750, 10501, 10500, 1, 0 }.Select(s.GetNumStars));
            // Friendlies add 5000 (FRIEND, any case): 20000, so 17000 is only two.
            s = Mission("OV10", "", "friend");
            // 17001 is just over 85% of 20000, so it earns three stars; the lowercase "friend" is
            // enough to raise the maximum.
            Assert.Equal(new[] { 3, 2 }, new[] { 17001, 17000 }.Select(s.GetNumStars));
        }
    }

    [Fact]
    public void MissionPositions_SortByZThenX_CloseOnesPushed20Apart_WhateverTheLocale()
    {
        // Also on a machine whose locale writes a half as "0,5".
        CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        // Comma as the decimal separator and dot as the group separator, so any culture-dependent
        // number parsing would misread "0.5" and "41.5".
        comma.NumberFormat.NumberDecimalSeparator = ",";
        comma.NumberFormat.NumberGroupSeparator = ".";
        using (new GameRun(online: false))
        {
            foreach (CultureInfo culture in new[] { CultureInfo.InvariantCulture, comma })
            {
                // Only CreateFromJSON runs under the test culture. The culture is restored before
                // the assertions so that the rest of the test and later tests use the invariant
                // culture.
                CultureInfo.CurrentCulture = culture;
                SceneContainer sc = SceneContainer.CreateFromJSON("{\"Scenes\":[{\"SceneObjects\":["
                    + "{\"Locations\":[{\"Position\":\"30,0,0\"},{\"Position\":\"5,0,0\"},{\"Position\":\"-500,0,40\"}]},"
                    + "{\"Locations\":[{\"Position\":\"0.5,0,0\"},{\"Position\":\"41.5,2,0\"},{\"Position\":\"-490,0,40\"}]}]}]}");
                CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
                // Locations are grouped by z only; y plays no part, since 41.5,2,0 is pushed with
                // the z 0 group. Each object keeps its own locations in their original order, and
                // only the x values change.
                SceneObject[] so = sc.Scenes[0].SceneObjects;
                // z 0: 0.5, 5, 30, 41.5 become 0.5, 20.5, 40.5, 60.5; z 40: -500, -490 become -500, -480.
                Assert.Equal(new[] { "40.5,0,0", "20.5,0,0", "-500,0,40" }, so[0].Locations.Select(l => l.Position));
                Assert.Equal(new[] { "0.5,0,0", "60.5,2,0", "-480,0,40" }, so[1].Locations.Select(l => l.Position));
            }
        }
    }

    [Fact]
    public void ShellAngle_HitsTargetsAboveAndBelowTheGun()
    {
        // The flat arc at 60 units a second to targets 200 away, 50 higher and 50 lower: the
        // shell's height there is the target's.
        foreach (float rise in new[] { 50f, -50f })
        {
            float? theta;
            // The gun is at x 10 and the target at x 210, so the horizontal distance is 200. The
            // shell speed is 60 and false selects the flat arc; the angle comes back in degrees.
            FlyCanon.CalculateAngleToHitTarget(new Vector3(10, 5, 0), new Vector3(210, 5 + rise, 0), 60, false, out theta);
            float a = theta.Value * Mathf.Deg2Rad;
            // The projectile height at horizontal distance x is x·tanθ − g·x²/(2v²cos²θ), with g =
            // 9.81 and v = 60. It must match the target's rise within 0.1.
            float height = 200 * Mathf.Tan(a) - 9.81f * 200 * 200 / (2 * 60 * 60 * Mathf.Cos(a) * Mathf.Cos(a));
            Assert.InRange(height, rise - 0.1f, rise + 0.1f);
        }
    }

    [Fact]
    public void SameDay_ComparesTheDate_NotTheDayOfTheMonth()
    {
        using (GameRun run = new GameRun(online: false))
        {
            run.Run("frames 2");
            // The private load time is written through reflection so that IsLoadSameDay can be
            // checked against chosen times.
            FieldInfo loaded = typeof(LoadData).GetField("mSceneLoadTime", BindingFlags.NonPublic | BindingFlags.Instance);
            DateTime now = PhysicsUtils.GetPacificTime();
            Assert.True(LoadData.inst.IsLoadSameDay());
            // The same day number in an earlier month.
            DateTime other = now;
            // Steps back month by month until the day number matches in a different month. For
            // example, from the 31st of March, one month back gives the 28th or 29th of February,
            // so the loop goes on to the 31st of January.
            for (int k = 1; other.Day != now.Day || other.Month == now.Month; k++)
                other = now.AddMonths(-k);
            loaded.SetValue(LoadData.inst, other);
            Assert.False(LoadData.inst.IsLoadSameDay());
            // One minute past midnight today is the same day, while 23:00 yesterday is not, so the
            // check uses the calendar date rather than a 24-hour window.
            loaded.SetValue(LoadData.inst, now.Date.AddMinutes(1));
            Assert.True(LoadData.inst.IsLoadSameDay());
            loaded.SetValue(LoadData.inst, now.Date.AddDays(-1).AddHours(23));
            Assert.False(LoadData.inst.IsLoadSameDay());
        }
    }

    [Fact]
    public void PositionStrings_ParseThreeNumbers_EmptyIsZero_TooFewThrows()
    {
        using (new GameRun(online: false))
        {
            // Three comma-separated numbers parse with the dot as the decimal point. Null and
            // empty give Vector3.zero, and fewer than three parts throw.
            Assert.Equal(new Vector3(-1450.5f, 90, 0), Utils._StringToVector("-1450.5,90,0"));
            Assert.Equal(Vector3.zero, Utils._StringToVector(null));
            Assert.Equal(Vector3.zero, Utils._StringToVector(""));
            Assert.Throws<IndexOutOfRangeException>(() => Utils._StringToVector("1,2"));
        }
    }

    [Fact]
    public void PlayerRecords_KeepTheBestScoreAndMostStars_PerPlayer_AcrossARestart()
    {
        using (GameRun run = new GameRun(online: false))
        {
            DailyPlayerManager m = DailyPlayerManager.inst;
            // No current player is set yet, so the score is not recorded and the call returns
            // false.
            Assert.False(m.UpdateScore(7, 100, 1));
            m.SetPlayerName("Ann");
            // UpdateScore returns true only when the score beats the player's best: the first 5000
            // does, 3000 and an equal 5000 do not, and 5001 does.
            Assert.True(m.UpdateScore(7, 5000, 2));
            // The score is not beaten, but the higher star count is still kept: after the restart
            // GetStars reports 3.
            Assert.False(m.UpdateScore(7, 3000, 3));
            Assert.False(m.UpdateScore(7, 5000, 1));
            Assert.True(m.UpdateScore(7, 5001, 1));
            m.SetPlayerName("Bob");
            // Records are per player, so Bob has none for this mission.
            Assert.Equal(0, m.GetStars(7));

            run.Restart();
            m = DailyPlayerManager.inst;
            m.SetPlayerName("Ann");
            Assert.Equal(3, m.GetStars(7));
            // The best score survived the restart, so the same 5001 is not an improvement.
            Assert.False(m.UpdateScore(7, 5001, 0));
        }
    }

    [Fact]
    public void GuidedSplit_FewerWeaponsThanGuidedOnes_AreAllGuided()
    {
        using (GameRun run = new GameRun(online: true))
        {
            // The server gives 2 guided bombs and 2 guided rockets free.
            run.Run("frames 2");
            // Starting from -1 shows whether each call overwrites both outputs.
            int regular = -1, guided = -1;
            // With two guided weapons of each kind available, a count up to two is all guided and
            // zero gives none. This holds whichever value the last argument takes.
            FlyJet.GetNumGuidedWeapons(1, ref regular, ref guided, true);
            Assert.Equal((0, 1), (regular, guided));
            FlyJet.GetNumGuidedWeapons(2, ref regular, ref guided, false);
            Assert.Equal((0, 2), (regular, guided));
            FlyJet.GetNumGuidedWeapons(0, ref regular, ref guided, true);
            Assert.Equal((0, 0), (regular, guided));
        }
    }
}
