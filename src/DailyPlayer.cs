/*
 * Tracks a named player's best score for each integer id. AddScore keeps the higher of the old and
 * new values, GetScore returns -1 for an unknown id, and ToString lists every id with its score.
 */
using System.Collections.Generic;

[System.Serializable]
public class DailyPlayer 
{
	public string name;
	Dictionary<int, int> scoreList;

	public DailyPlayer(string n)
	{
		name = n;
		scoreList = new Dictionary<int, int>();
	}

	public void AddScore(int gid, int score)
	{
		if (scoreList.ContainsKey (gid)) {
			if (score > scoreList [gid]) {
				scoreList [gid] = score;
			}
		} else {
			scoreList.Add (gid, score);
		}
	}

	public int GetScore (int gid)
	{
		if (scoreList.ContainsKey (gid))
			return scoreList [gid];
		else
			return -1;
	}

	public bool IsNewHighScore(int gid, int s)
	{
		if (scoreList.ContainsKey (gid)) {
			// A tie is not a new high score, while an id with no stored score always counts as
			// new.
			if (s > scoreList [gid])
				return true;
		} else {
			return true;
		}

		return false;
	}

	public override string ToString ()
	{
		string strOut = name + " >> ";

		foreach (int gid in scoreList.Keys) 
		{
			strOut += "(" + gid + ", " + scoreList [gid] + ") ";
		}

		return strOut;
	}
}
