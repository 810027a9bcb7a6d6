/*
 * Holds one news item (headline, body, source, link and a new flag), filled from JSON through
 * JsonUtility.
 */
using UnityEngine;

[System.Serializable]
public class AircraftNews
{
	public string Name;
	public string Headline;
	public string Body;
	public string Source;
	public string URL;

	public bool IsNew;


	public static AircraftNews CreateFromJSON(string jsonStr)
	{
		return JsonUtility.FromJson<AircraftNews> (jsonStr);
	}
}
