// The start: the Mad Level Manager level configuration (what the plug-in keeps in its configuration
// asset in the editor), set through the MadLevelManager stand-in. Not part of the game.
using MadLevelManager;

static class Levels
{
    // The tutorials' group.
    public const string TRAINING = "Training";

    // The briefing scenes: every level but DailyMission has one of its own name (DailyMission's is
    // MissionInfo).
    public static readonly string[] Briefings = {
        "TutorialFlight", "TutorialBombs", "TutorialGuns", "TutorialRockets", "TutorialFlares", "OldMission", "FreePlay"
    };

    public static void Configure()
    {
        MadLevel.Configure(new MadLevelConfiguration()
            .Add("TutorialFlight", "TutorialFlight", TRAINING, false)
            .Add("TutorialBombs", "TutorialBombs", TRAINING, true)
            .Add("TutorialGuns", "TutorialGuns", TRAINING, true)
            .Add("TutorialRockets", "TutorialRockets", TRAINING, true)
            .Add("TutorialFlares", "TutorialFlares", TRAINING, true)
            .Add("DailyMission", "MissionInfo", TRAINING, false)
            .Add("OldMission", "OldMission", "OldMission", false)
            .Add("FreePlay", "FreePlay", "FreePlay", false));
    }
}
