using UnityEngine;
using System;

/// <summary>
/// Top-level record of past missions as read from JSON; JsonUtility fills the public fields by
/// name, so renaming a field breaks loading.
/// </summary>
[Serializable]
public class PrevMissionMeta
{
	public string Month;
	public PrevMissionMetaFile[] Files;

	public PrevMissionMeta(){}

	// Given a valid JSON string, returns and instantiates a new PrevMissionMeta class.
	public static PrevMissionMeta CreateFromJSON(string jsonString){
		return JsonUtility.FromJson<PrevMissionMeta>(jsonString);
	}
}

[Serializable]
public class PrevMissionMetaFile
{
	public string FileName;
	public int UID;
	public string id;
	public string Objective;
	public string SkySetting;
	public string Aircraft;

	public PrevMissionMetaFile(){}

	/// <summary>
	/// JsonUtility ignores constructors, so fields absent from the JSON keep their default values.
	/// </summary>
	public static PrevMissionMetaFile CreateFromJSON(string jsonString){
		return JsonUtility.FromJson<PrevMissionMetaFile>(jsonString);
	}

	/// <summary>
	/// Any negative value gives zero stars and every other value gives one, with no look at a score
	/// table.
	/// </summary>
	public int GetNumStars(int i) {
		if (i < 0) return 0;
		return 1;
	}
}

[Serializable]
public class PrevMissionsMetaContainer
{
	public PrevMissionMeta[] PMissions;

	public PrevMissionsMetaContainer(){}

	// Given a valid JSON string, returns and instantiates a new PrevMissionsMetaContainer class.
	 public static PrevMissionsMetaContainer CreateFromJSON(string jsonString){
		return JsonUtility.FromJson<PrevMissionsMetaContainer>(jsonString);
	}
}
