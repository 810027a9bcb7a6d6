// The settings screen keeps every option and reads it back, and the mission
// obeys them.
using System.Linq;
using CnControls;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Checks that the settings screen stores each option and shows it again after a restart, and that
/// a mission started afterwards uses those stored values. Each test runs offline: it changes
/// settings through named controls, calls Restart, opens the screen again and compares every
/// control with what was set. Control modes are four toggles of which only one may be on. The
/// sensitivity slider is meant to accept touches only for joystick and tilt, and it keeps a
/// separate value for each mode. ModeOn and SliderTakesTouches read this state back from the live
/// UI.
/// </summary>
public class SettingsTests
{
    /// <summary>
    /// The four mode toggles that ModeOn checks; their order here sets the order of names in its
    /// joined result.
    /// </summary>
    static readonly string[] Modes = { "TouchOn", "DpadOn", "JoystickOn", "TiltOn" };

    static string ModeOn(GameRun run)
    {
        // Joins the names of every toggle that is on, so a single expected name such as "TiltOn"
        // passes only when exactly that one mode is on.
        return string.Join(",", Modes.Where(m => run.Get<Toggle>(m).isOn));
    }

    static bool SliderTakesTouches(GameRun run)
    {
        // Reads blocksRaycasts rather than how the slider looks, so it reports whether touches
        // reach the slider at all.
        return run.Get<CanvasGroup>("SensitivityControl").blocksRaycasts;
    }

    [Fact]
    public void Options_AreKept_AndReadBackAfterARestart()
    {
        using (GameRun run = new GameRun(online: false))
        {
            run.Run("click SettingsButton");
            Assert.Equal("TouchOn", ModeOn(run));
            // The starting button size is read rather than assumed, so the test can pick the other
            // size and check the swap whichever one is the default.
            bool small = run.Get<Toggle>("ButtonSmall").isOn;

            run.Run("set VolumeControl 0.6", "set MusicVolume 0.8", "set ZoomControl 0",
                    "set " + (small ? "ButtonLarge" : "ButtonSmall") + " true", "set ShowRollButton true", "set AutoVideo true");
            Assert.Equal(0.6f, AudioListener.volume, 3);
            // With the music slider at 0.8, the Options source is expected at 0.08.
            Assert.Equal(0.08f, run.Get<AudioSource>("Options").volume, 3);
            // Zoom 0 is expected to put the camera at z -175; the second test expects zoom 1 to
            // put it at -100.
            Assert.Equal(-175f, Camera.main.transform.position.z, 2);

            run.Run("click BackButton");
            // Restarting before the checks below means every value must come from storage, not
            // from the live controls.
            run.Restart();
            run.Run("click SettingsButton");
            Assert.Equal(0.6f, run.Get<Slider>("VolumeControl").value, 3);
            Assert.Equal(0.6f, AudioListener.volume, 3);
            Assert.Equal(0.8f, run.Get<Slider>("MusicVolume").value, 3);
            Assert.Equal(0.08f, run.Get<AudioSource>("Options").volume, 3);
            Assert.Equal(0f, run.Get<Slider>("ZoomControl").value, 3);
            // Zoomed all the way out the slider doesn't move, so only Start puts the camera there.
            Assert.Equal(-175f, Camera.main.transform.position.z, 2);
            Assert.Equal(!small, run.Get<Toggle>("ButtonSmall").isOn);
            Assert.Equal(small, run.Get<Toggle>("ButtonLarge").isOn);
            Assert.True(run.Get<Toggle>("ShowRollButton").isOn);
            Assert.True(run.Get<Toggle>("AutoVideo").isOn);

            // The music plays on a loop.
            AudioSource music = run.Get<AudioSource>("Options");
            Assert.True(music.loop);
            Assert.True(music.isPlaying);

            // The mission after a restart takes them all, the joystick's sensitivity too; the
            // pause panel's options switch to the D-pad.
            run.Run("set JoystickOn true", "set JoystickControl 0.3", "click BackButton");
            run.Restart();
            run.AddPlayer("Ann");
            run.Run("click DailyMissionButton", "click PlayButton", "wait 5");
            Assert.Equal(-175f, Camera.main.transform.position.z, 2);
            Assert.Equal(0.6f, AudioListener.volume, 3);
            Assert.True(run.Get<AudioSource>("Options").isPlaying);
            // The joystick's sensitivity curve evaluated at full deflection should equal the 0.3
            // set on the slider.
            Assert.Equal(0.3f, run.Get<SensitiveJoystick>("Joystick").SensitivityCurve.Evaluate(1), 3);
            Assert.Equal("STOP", run.Text("RecText"));
            Assert.NotEqual("00:00:00", run.Text("Timer"));
            run.Run("click PauseButton", "click OptionsButton", "set DpadOn true", "click OptionsButton", "click ResumeButton");
            Assert.True(run.IsShown("Dpad"));
            Assert.False(run.IsShown("Joystick"));
        }
    }

    [Fact]
    public void ControlModes_AreExclusive_SensitivityOnlyForJoystickAndTilt_KeptPerMode()
    {
        using (GameRun run = new GameRun(online: false))
        {
            // Touch: the slider is dimmed and takes no touches.
            run.Run("click SettingsButton");
            Assert.False(SliderTakesTouches(run));
            // TryRun returns the failure text instead of throwing, so the refused set on the
            // untouchable slider can be checked.
            Assert.Contains("not interactable", run.TryRun("set JoystickControl 0.3"));

            run.Run("set JoystickOn true", "set JoystickControl 0.7");
            Assert.Equal("JoystickOn", ModeOn(run));
            Assert.True(SliderTakesTouches(run));

            // Tilt shows its own value (default 0.5), and steers by what is set.
            run.Run("set TiltOn true");
            Assert.Equal("TiltOn", ModeOn(run));
            // Tilt shows 0.5 and not the joystick's 0.7, which shows that each mode keeps its own
            // value.
            Assert.Equal(0.5f, run.Get<Slider>("JoystickControl").value, 3);
            run.Run("set JoystickControl 0.2");
            StandIn.SetAcceleration(new Vector3(0, -0.5f, 0));
            // With the device tipped to y -0.5, the tilt read back should equal the 0.2
            // sensitivity just set.
            Assert.Equal(0.2f, MouseController.GetTilt(), 3);

            run.Run("set DpadOn true");
            Assert.Equal("DpadOn", ModeOn(run));
            Assert.False(SliderTakesTouches(run));

            run.Run("set JoystickOn true");
            Assert.Equal(0.7f, run.Get<Slider>("JoystickControl").value, 3);

            run.Run("click BackButton");
            run.Restart();
            run.Run("click SettingsButton");
            Assert.Equal("JoystickOn", ModeOn(run));
            Assert.Equal(0.7f, run.Get<Slider>("JoystickControl").value, 3);

            // Tilt's value outlives the D-pad's turn.
            run.Run("set TiltOn true");
            // Tilt's 0.2 has survived the D-pad's turn, the joystick's turn and a restart.
            Assert.Equal(0.2f, run.Get<Slider>("JoystickControl").value, 3);

            // Tilt stays tilt after a restart, and steers the mission; its camera at the zoom
            // chosen, and no recording without auto-record.
            run.Run("set ZoomControl 1", "click BackButton");
            run.Restart();
            run.AddPlayer("Ann");
            run.Run("click SettingsButton");
            Assert.Equal("TiltOn", ModeOn(run));
            run.Run("click BackButton", "click DailyMissionButton", "click PlayButton", "wait 5");
            Assert.StartsWith("tilt", run.Text("FPS"));
            Assert.Equal(-100f, Camera.main.transform.position.z, 2);
            Assert.Equal("REC", run.Text("RecText"));
            Assert.Equal("00:00:00", run.Text("Timer"));
        }
    }
}
