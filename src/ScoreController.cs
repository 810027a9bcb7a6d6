using UnityEngine;
using UnityEngine.UI;
using GooglePlayGames;

/// <summary>
/// Scores a won mission on the score panel: the kills plus the bonuses Scene counts toward its
/// best score (unused weapons, health, fuel, friendlies saved and the completion bonus), records
/// score and stars for the current player and posts the daily mission's score to the signed-in
/// leaderboard.
/// </summary>
public class ScoreController : MonoBehaviour
{
    public static ScoreController inst = null;

    public Text _ScoreText;     // mission total
    public Text _BonusText;     // one line per part of the total
    public Image[] _Stars;      // three stars, yellow as earned

    const int FuelBonus = 5000;
    const int FriendliesBonus = 5000;
    const int CompletionBonus = 5000;

    void Awake()
    {
        if (inst == null)
        {
            inst = this;
        }
        else if (inst != this)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Clears the panel; the score itself is computed afresh by UpdateScore.
    /// </summary>
    public void Reset()
    {
        if (_ScoreText != null)
        {
            _ScoreText.text = string.Empty;
        }
        if (_BonusText != null)
        {
            _BonusText.text = string.Empty;
        }
        ShowStars(0);
    }

    public void UpdateScore(int uid, int fuelPercent, int health)
    {
        Scene scene = SceneLoader.inst.GetCurrentScene();
        HudController hud = HudController.inst;

        int kills = hud.GetScore();
        int weapons = scene.CalcWeaponsBonus(SceneLoader.inst.GetNumBombsDropped(), SceneLoader.inst.GetNumCannonsFired(),
                                             SceneLoader.inst.GetNumRocketsFired(), SceneLoader.inst.GetNumFlaresDropped());
        int healthBonus = scene.CalcHealthBonus(health / 100.0f);
        int fuel = FuelBonus * Mathf.Clamp(fuelPercent, 0, 100) / 100;
        int friendlies = 0;
        if (scene.HasFriendlies())
        {
            // In proportion to the friendlies that made it, all of it when none were counted in.
            int initial = hud.NumInitialFriendlies();
            friendlies = FriendliesBonus;
            if (initial > 0)
            {
                friendlies = FriendliesBonus * hud.NumSafeFriendlies() / initial;
            }
        }
        int total = kills + weapons + healthBonus + fuel + friendlies + CompletionBonus;
        int stars = scene.GetNumStars(total);

        if (_ScoreText != null)
        {
            _ScoreText.text = total.ToString("000000");
        }
        if (_BonusText != null)
        {
            _BonusText.text = "KILLS " + kills + "\nWEAPONS " + weapons + "\nHEALTH " + healthBonus + "\nFUEL " + fuel
                + "\nFRIENDLIES " + friendlies + "\nMISSION " + CompletionBonus;
        }
        ShowStars(stars);

        if (DailyPlayerManager.inst != null)
        {
            DailyPlayerManager.inst.UpdateScore(uid, total, stars);
        }
        ReportScore(total);
    }

    void ShowStars(int stars)
    {
        if (_Stars == null)
        {
            return;
        }
        // Same colours as the previous missions list.
        for (int i = 0; i < _Stars.Length; i++)
        {
            if (_Stars[i] == null)
            {
                continue;
            }
            if (i < stars)
            {
                _Stars[i].color = Color.yellow;
            }
            else
            {
                _Stars[i].color = new Color(0.75f, 0.75f, 0.75f);
            }
        }
    }

    /// <summary>
    /// The leaderboards are daily, so only the daily mission's score goes to them.
    /// </summary>
    void ReportScore(int total)
    {
        if (!MissionInfo.IsDailyMission())
        {
            return;
        }
        if (GameSettings.IsAmazonGameCircle())
        {
            if (AGSPlayerClient.IsSignedIn())
            {
                AGSLeaderboardsClient.SubmitScore(Utils.AGS_DAILY_LEADERBOARD, total);
            }
        }
        else if (PlayGamesPlatform.Instance.localUser.authenticated)
        {
            PlayGamesPlatform.Instance.ReportScore(total, "YOUR_LEADERBOARD_ID", (bool success) =>
            {
                Debug.Log("Score " + total + " reported: " + success);
            });
        }
    }
}
