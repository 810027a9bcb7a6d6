// Issue 9: the settings screen keeps every option and reads it back.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsTests
{
    static readonly string[] Modes = { "TouchOn", "DpadOn", "JoystickOn", "TiltOn" };

    static string ModeOn(GameRun run)
    {
        return string.Join(",", Modes.Where(m => run.Get<Toggle>(m).isOn));
    }

    static bool SliderTakesTouches(GameRun run)
    {
        return run.Get<CanvasGroup>("SensitivityControl").blocksRaycasts;
    }

    [Fact]
    public void Options_AreKept_AndReadBackAfterARestart()
    {
        using (GameRun run = new GameRun(online: false))
        {
            run.Run("click SettingsButton");
            Assert.Equal("TouchOn", ModeOn(run));
            bool small = run.Get<Toggle>("ButtonSmall").isOn;

            run.Run("set VolumeControl 0.6", "set MusicVolume 0.8", "set ZoomControl 0",
                    "set " + (small ? "ButtonLarge" : "ButtonSmall") + " true", "set ShowRollButton true", "set AutoVideo true");
            Assert.Equal(0.6f, AudioListener.volume, 3);
            Assert.Equal(0.08f, run.Get<AudioSource>("Options").volume, 3);
            Assert.Equal(-175f, Camera.main.transform.position.z, 2);

            run.Run("click BackButton");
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
            Assert.Contains("not interactable", run.TryRun("set JoystickControl 0.3"));

            run.Run("set JoystickOn true", "set JoystickControl 0.7");
            Assert.Equal("JoystickOn", ModeOn(run));
            Assert.True(SliderTakesTouches(run));

            // Tilt shows its own value (default 0.5), and steers by what is set.
            run.Run("set TiltOn true");
            Assert.Equal("TiltOn", ModeOn(run));
            Assert.Equal(0.5f, run.Get<Slider>("JoystickControl").value, 3);
            run.Run("set JoystickControl 0.2");
            StandIn.SetAcceleration(new Vector3(0, -0.5f, 0));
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
            Assert.Equal(0.2f, run.Get<Slider>("JoystickControl").value, 3);
        }
    }
}
