/*
 * Wraps the aircraft array in an object, because JsonUtility needs a top-level object to parse a
 * list.
 */
using UnityEngine;

[System.Serializable]
public class AircraftContainer
{
	public Aircraft[] Aircrafts;

	public static AircraftContainer CreateFromJSON(string jsonString)
	{
		return JsonUtility.FromJson<AircraftContainer> (jsonString);
	}
}
