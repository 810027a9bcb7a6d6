/*
 * Fills a leaderboard panel from one of three sources, picked one second after Start. It uses AGS
 * scores when GameSettings.IsAmazonGameCircle() is true and the local user is authenticated, Play
 * Games daily top scores when that platform is signed in, and otherwise the locally kept daily
 * players. Every source writes through UpdatePlayerCell, which overwrites the referenced prefab
 * cell for the first entry and clones it under _PlayerPanel for each later one. The first instance
 * is kept in the static inst, and later copies destroy their GameObject.
 */
using UnityEngine;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;

public class LeaderboardManager : MonoBehaviour
{
    public static LeaderboardManager inst = null;
    public GameObject _PlayerCellPrefab;
    public GameObject _PlayerPanel;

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

    // Use this for initialization
    void Start()
    {
        // Shows a placeholder in the template cell while scores are fetched; the first real entry
        // later overwrites it.
        UpdatePlayerCell("loading...", "", false);
        if (GameSettings.IsAmazonGameCircle())
        {
            // The request goes out now so that the one-second delay below gives it time to answer
            // into LoadData's score list.
            LoadData.inst.AGSRequestScores();
        }
        Invoke("DisplayScores", 1);
    }

    public void DisplayScores()
    {
        if (GameSettings.IsAmazonGameCircle() && UnityEngine.Social.localUser.authenticated)
        {
            DisplayAGSScores();
        }
        else if (PlayGamesPlatform.Instance.IsAuthenticated())
        {
            DisplayLeaderboardScores();
        }
        else
        {
            DisplayLocalScores();
        }
    }

    private void DisplayAGSScores()
    {
        List<AGSScore> scoreList = LoadData.inst.AGSGetScores();
        // An empty list leaves this prompt in the template cell and makes no clones.
        if (scoreList.Count == 0)
            UpdatePlayerCell("Be the first...", "", false);
        // The flag is false for the first score so it reuses the template cell, and true
        // afterwards so each later score gets its own clone.
        bool firstCellUsed = false;
        foreach (AGSScore score in scoreList)
        {
            UpdatePlayerCell(score.player.alias, score.scoreString, firstCellUsed);
            if (!firstCellUsed)
                firstCellUsed = true;
        }
    }

    void OnRequestScoresCompleted(AGSRequestScoresResponse response)
    {
        if (!response.IsError())
        {
            // The placeholder is reset first; a non-empty response then overwrites it with the
            // first score.
            UpdatePlayerCell("Be the first...", "", false);
            bool firstCellUsed = false;
            foreach (AGSScore score in response.scores)
            {
                UpdatePlayerCell(score.player.alias, score.scoreString, firstCellUsed);
                if (!firstCellUsed)
                    firstCellUsed = true;
            }
        }
        else
        {
            UpdatePlayerCell("Error...", "", false);
        }

    }

    private void DisplayLeaderboardScores()
    {
        // Requests the top 20 public daily scores. The result arrives in the callback, so nothing
        // is shown yet when this method returns.
        PlayGamesPlatform.Instance.LoadScores("YOUR_LEADERBOARD_ID",
                                  LeaderboardStart.TopScores,
                                  20,
                                  LeaderboardCollection.Public,
                                  LeaderboardTimeSpan.Daily,
                                  (data) =>
        {
            List<string> uids = new List<string>();
            if (data.Scores.GetLength(0) == 0)
                UpdatePlayerCell("Be the first!", "", false);
            // first get all the user ids
            foreach (IScore score in data.Scores)
            {
                uids.Add(score.userID);
            }

            // load the user profiles
            UnityEngine.Social.LoadUsers(uids.ToArray(), (users) =>
            {
                bool firstCellUsed = false;
                // iterate through the score list and
                // find the matching user in the user list
                foreach (IScore score in data.Scores)
                {
                    IUserProfile user = FindUser(users, score.userID);
                    // A score whose profile did not come back is skipped and takes no cell, so the
                    // next matched user can still use the template cell.
                    if (user == null)
                        continue;
                    UpdatePlayerCell(user.userName, score.value.ToString(), firstCellUsed);
                    if (!firstCellUsed)
                        firstCellUsed = true;
                }
            });
        });

    }

    /// <summary>
    /// Linear search by id, returning null when no profile matches.
    /// </summary>
    IUserProfile FindUser(IUserProfile[] users, string userID)
    {
        foreach (IUserProfile user in users)
        {
            if (user.id.Equals(userID))
                return user;
        }
        return null;
    }

    void UpdatePlayerCell(string playerName, string playerScore, bool duplicate)
    {
        // With duplicate false the text is written straight into the referenced prefab object;
        // with true a clone is made and attached to the panel, keeping its local layout.
        GameObject playerCell = _PlayerCellPrefab;
        if (playerCell != null && duplicate)
        {
            playerCell = GameObject.Instantiate(_PlayerCellPrefab);
            playerCell.transform.SetParent(_PlayerPanel.transform, false);
        }
        if (playerCell != null)
        {
            // Expects child objects named PlayerName and PlayerScore, each with a Text component.
            GameObject name = Utils.GetChildGameObject(playerCell, "PlayerName");
            UnityEngine.UI.Text nameText = name.GetComponent<UnityEngine.UI.Text>() ;
            nameText.text = playerName;

            GameObject score = Utils.GetChildGameObject(playerCell, "PlayerScore");
            UnityEngine.UI.Text scoreText = score.GetComponent<UnityEngine.UI.Text>();
            scoreText.text = playerScore;
        }
    }

    private void DisplayLocalScores()
    {
        List<DailyScore> scoreList = DailyPlayerManager.inst.GetDailyPlayers();
        if (scoreList.Count == 0)
            UpdatePlayerCell("Play to get score...", "", false);
        bool firstCellUsed = false;
        foreach (DailyScore score in scoreList)
        {
            UpdatePlayerCell(score.name, score.score.ToString(), firstCellUsed);
            if (!firstCellUsed)
                firstCellUsed = true;
        }

    }
}
