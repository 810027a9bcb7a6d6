using UnityEngine;
using System;

[Serializable]
public class _LightContainer
{
	public string Type; 
	public string Position;
	public string Rotation;
	public string AColor;
	public float Intensity;

    public _LightContainer(){}

	// Given a valid JSON string, returns and instantiates a new _LightContainer class.
	public static _LightContainer CreateFromJSON(string jsonString){
		return JsonUtility.FromJson<_LightContainer>(jsonString);
	}
}

[Serializable]
public class SceneObject
{
	public string Type;
	public string Prefab;
	public Location[] Locations;

	public SceneObject(){
	
	}

	// Given a valid JSON string, returns and instantiates a new SceneObject class.
	public static SceneObject CreateFromJSON(string jsonString){
		return JsonUtility.FromJson<SceneObject>(jsonString);
	}
}

/// <summary>
/// Ordered by position, first Z and then X. Z values that are nearly equal count as the same row.
/// </summary>
[Serializable]
public class Location : IComparable<Location>
{
	public string Position;
	public string Rotation;
	public int fTime;
	public float Force;
	/// <summary>
	/// This default applies only when the JSON leaves the field out, because JsonUtility keeps
	/// field initialisers.
	/// </summary>
	public float StopAt = 10000;

	public Location(){}

	// Given a valid JSON string, returns and instantiates a new Location class.
	public static Location CreateFromJSON(string jsonString){
		return JsonUtility.FromJson<Location>(jsonString);
	}

	// This is all about the sorting...
	public int CompareTo(Location other)
	{
		if (other == null) 
		{
			// Any instance sorts after null.
			return 1;
		}

		// Sorting order is Z, then X.
		Vector3 thisLoc = Utils._StringToVector(Position);
		Vector3 thatLoc = Utils._StringToVector(other.Position);
		if (Mathf.Approximately(thisLoc.z, thatLoc.z)) 
		{
			return thisLoc.x.CompareTo(thatLoc.x);
		}
		return thisLoc.z.CompareTo(thatLoc.z);
	}
}

[Serializable]
public class SceneContainer
{
	public Scene[] Scenes;

	public SceneContainer(){}

	// Given a valid JSON string, returns and instantiates a new SceneContainer class.
	public static SceneContainer CreateFromJSON(string jsonString){
		// Each scene is cleaned once at load, so positions are already spaced apart when first
		// read.
		SceneContainer sc = JsonUtility.FromJson<SceneContainer>(jsonString);
		foreach(Scene s in sc.Scenes) {
			s.Clean();
		}
		return sc;
	}
}
