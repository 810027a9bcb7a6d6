/*
 * Holds one mission loaded from JSON and derives gameplay values from it. It spreads out crowded
 * spawn positions, picks a dust color from the sky setting and scores a run. GetNumStars compares
 * a score against GetMaxScore, which adds the bonuses for an untouched loadout, full health and
 * flat amounts, so star thresholds depend on the aircraft and the ammunition counts.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Collections.Generic;

[Serializable]
public class Scene
{
	public string id;
	public int UID;
	public string Objective;
	public string Aircraft;
	public string SkySetting;
	public string Skybox;
	public string Fog;
	public string FogColor;
	public string AmbientLight;
	public _LightContainer LightContainer;
	public string AircraftPos;
	public int Bombs;
	public int Flares;
	public int Canons;
	public int Rockets;
	public string InitWeapon;
	public int Star_3;
	public int Star_2;
	public int Star_1;
	public float Scale;
	public float InitSpeed;
	public float Fuel;
	public SceneObject[] SceneObjects;

    public Scene(){

    }

	// Given a valid JSON string, returns and instantiates a new Scene class.
	public static Scene CreateFromJSON(string jsonString){
		return JsonUtility.FromJson<Scene>(jsonString);
	}

	/// <summary>
	/// Gathers every location, sorts them by Z then X, and pushes each one at least 20 units in X
	/// past its predecessor when both share a Z; the Location objects are the ones held by
	/// SceneObjects, so the scene itself changes.
	/// </summary>
	public void Clean()
	{
		List <Location> loc_list = new List<Location>();

		foreach(SceneObject so in SceneObjects){
			foreach (Location l in so.Locations) {
				loc_list.Add(l);
			}
		}

		loc_list.Sort();

		// Fix up any conflicts. I think we can ignore Y and only use X and Z.
		Vector3 prev = Vector3.zero;
		for (int i=0; i<loc_list.Count; i++) {
			Vector3 cur = Utils._StringToVector(loc_list[i].Position);
			if (i > 0) {
				if (Mathf.Approximately(cur.z, prev.z) && (cur.x -prev.x) < 20) {
					cur.x = prev.x + 20;
					loc_list[i].Position = cur.x.ToString(CultureInfo.InvariantCulture)+","+cur.y.ToString(CultureInfo.InvariantCulture)+","+cur.z.ToString(CultureInfo.InvariantCulture);
				}
			}
			// prev takes the adjusted value, so locations at X 0, 5 and 10 on one Z become 0, 20
			// and 40.
			prev = cur;
		}
	}

	public Color GetDustColor()
	{
		Color col = Color.white;
		if (SkySetting.ToUpper().StartsWith("DAWN")) ColorUtility.TryParseHtmlString("#E5DCC5D3", out col);
		else if (SkySetting.ToUpper().StartsWith("MIDDAY")) ColorUtility.TryParseHtmlString("#E5DCC5D3", out col);
		else if (SkySetting.ToUpper().StartsWith("DUSK")) ColorUtility.TryParseHtmlString("#FFD763FF", out col);
		else ColorUtility.TryParseHtmlString("#6DA98AFF", out col);

		return col;
	}

	public bool HasFriendlies()
	{
		foreach (SceneObject so in SceneObjects)
		{
			if (so == null || so.Type == null) continue;
			if (so.Type.ToUpper().StartsWith("FRIEND")) return true;
		}
		return false;
	}

	public int GetNumStars(int score) {
		int maxScore = GetMaxScore();
		// Thresholds are strict and rounded: with a max score of 20000, more than 17000 earns
		// three stars and more than 14000 two.
		if (score > Mathf.RoundToInt( maxScore * 0.85f)) return 3;
		if (score > Mathf.RoundToInt( maxScore * 0.7f)) return 2;
		if (score > 0) return 1;
		return 0;
	}

	private int GetMaxScore()
	{
		int ret = 0;

		// Zero usage and full health give the highest bonuses a run can reach.
		ret += CalcWeaponsBonus(0, 0,0,0);

		ret += CalcHealthBonus(1.0f);

		ret += 5000;

		if (HasFriendlies()) ret += 5000;

		ret += 5000;

		return ret;
	}

	public int CalcHealthBonus(float f)
	{
		if (f > 1) f = 1;
		if (f < 0) f = 0;
		int healthBonus = 5000;
		// Matching is exact and case-sensitive; unlisted aircraft keep 5000.
		switch(Aircraft){
		case "A6":
			healthBonus = 8000;
			break;
		case "A10":
			healthBonus = 10000;
			break;
		case "F16":
			healthBonus = 10000;
			break;
		case "F18":
			healthBonus = 10000;
			break;
		case "F35":
			healthBonus = 10000;
			break;
		default:
			healthBonus = 5000;
			break;
		}

		return Mathf.RoundToInt(healthBonus * f);
	}

	public int CalcWeaponsBonus(int bombsUsed, int bulletsUsed, int rocketsUsed, int flaresUsed)
	{
		int ret = 0;
		int bombValue = 3000;
		int bulletValue = 10;
		int rocketValue = 1500;
		int flareValue = 10;
		
		// A10 is tested first, so only other names starting with F get the bullet value 30.
		if (Aircraft.Equals("A10")) 
		{
			bombValue = 4000;
			bulletValue = 100;
		} else if (Aircraft.StartsWith("F"))
		{
			bombValue = 3000;
			bulletValue = 30;
		}
		
		// A pool counts only when the scene issues it; e.g. an F16 with 4 bombs using 1 earns 9000
		// for bombs.
		if (Bombs > 0) ret += (Bombs - bombsUsed) * bombValue;
		if (Canons > 0) ret += (Canons - bulletsUsed) * bulletValue;
		if (Rockets > 0) ret += (Rockets - rocketsUsed) * rocketValue;
		if (Flares > 0) ret += (Flares - flaresUsed) * flareValue;
		
		return ret;
	}
}
