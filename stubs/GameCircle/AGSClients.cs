// Stands in for the Amazon GameCircle plug-in (the AGS* classes, global namespace): there is no
// GameCircle service here, so nobody is signed in, sign-in fails and score requests answer empty.
// The answers come back at once, through the same events the service would raise.
using System;
using System.Collections.Generic;

public enum LeaderboardScope { GlobalDay }

public class AGSPlayer
{
    public string alias = "";
}

public class AGSScore
{
    public AGSPlayer player = new AGSPlayer();
    public string scoreString = "";
}

public class AGSRequestResponse
{
    public string error;

    public bool IsError()
    {
        return !string.IsNullOrEmpty(error);
    }
}

public class AGSRequestPlayerResponse : AGSRequestResponse
{
    public AGSPlayer player = new AGSPlayer();
}

public class AGSRequestScoresResponse : AGSRequestResponse
{
    public List<AGSScore> scores = new List<AGSScore>();
}

public class AGSSubmitScoreResponse : AGSRequestResponse
{
}

public static class AGSPlayerClient
{
    public static event Action<AGSRequestPlayerResponse> RequestLocalPlayerCompleted;

    public static bool IsSignedIn()
    {
        return false;
    }

    public static void RequestLocalPlayer()
    {
        if (RequestLocalPlayerCompleted != null)
            RequestLocalPlayerCompleted(new AGSRequestPlayerResponse { error = "not signed in" });
    }
}

public static class AGSLeaderboardsClient
{
    public static event Action<AGSRequestScoresResponse> RequestScoresCompleted;
    public static event Action<AGSSubmitScoreResponse> SubmitScoreCompleted;

    public static void RequestScores(string leaderboardId, LeaderboardScope scope, int userData)
    {
        if (RequestScoresCompleted != null)
            RequestScoresCompleted(new AGSRequestScoresResponse { error = "not signed in" });
    }

    public static void SubmitScore(string leaderboardId, long score)
    {
        if (SubmitScoreCompleted != null)
            SubmitScoreCompleted(new AGSSubmitScoreResponse { error = "not signed in" });
    }

    // Shows nothing.
    public static void ShowLeaderboardsOverlay()
    {
    }
}
