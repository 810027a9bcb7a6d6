/*
 * Holds one aircraft's name, ID, description, cost text and integer stats, filled from JSON by
 * Unity's JsonUtility into these public fields.
 */
using UnityEngine;

[System.Serializable]
public class Aircraft
{
	public string Name;
	public string ID;
	public string Description;
	public string Cost;
	public int Weapons;
	public int Fuel;
	public int Speed;
	public int Agility;
	public int Stealth;
	public int ECM;
	public int Armour;

	public static Aircraft CreateFromJSON(string jsonString)
	{
		return JsonUtility.FromJson<Aircraft> (jsonString);
	}
}
