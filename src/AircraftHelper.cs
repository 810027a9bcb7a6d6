/*
 * Runs an aircraft picker screen. Start parses the aircraft list from a JSON resource, then shows
 * the first entry and the player's funds. The left and right buttons step a wrapping index and
 * rotate the displayed model, and UpdateText refreshes every label and stat bar for that index.
 * The chosen aircraft is stored in PlayerPrefs under Utils.aircraftStr, and that stored ID decides
 * whether the button reads Selected.
 */
using UnityEngine;
using UnityEngine.UI;

public class AircraftHelper : MonoBehaviour
{
	int currAircraft = 0;
	/// <summary>
	/// This is static, so the parsed list outlives this component; Start replaces it each time a
	/// load succeeds.
	/// </summary>
	static AircraftContainer _aircraftContainer = null;

	public Text PlaneNameText;
	public Text PlaneDescriptionText;
	public Text PlaneCost;

	public Text SelectText;

	public Text FundsAvailable;

	public Text WeaponsValue;
	public Text FuelValue;
	public Text SpeedValue;
	public Text AgilityValue;
	public Text StealthValue;
	public Text ECMValue;
	public Text ArmourValue;

	public RectTransform WeaponsMeter;
	public RectTransform FuelMeter;
	public RectTransform SpeedMeter;
	public RectTransform AgilityMeter;
	public RectTransform StealthMeter;
	public RectTransform ECMMeter;
	public RectTransform ArmourMeter;


	public GameObject Model;


	// Use this for initialization
	void Start ()
	{
		// Loads the text from a Resources folder; if it is missing, Start stops before any label
		// or the funds text is set.
		TextAsset txtJSON = (TextAsset)Resources.Load ("json/Aircraft", typeof(TextAsset));
		if (txtJSON == null) {
			return;
		}

		_aircraftContainer = AircraftContainer.CreateFromJSON (txtJSON.text);

		UpdateText ();

		int coins = PlayerPrefs.GetInt (Utils.currScore, 0);
		FundsAvailable.text = "Available $" + coins;
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	void UpdateText()
	{
		// Needs a parsed container and currAircraft within its array; GoLeft and GoRight keep the
		// index in that range.
		Aircraft ac = _aircraftContainer.Aircrafts [currAircraft];

		PlaneNameText.text = ac.Name;
		PlaneDescriptionText.text = ac.Description;
		PlaneCost.text = ac.Cost;

		if (ac.ID.Equals (PlayerPrefs.GetString (Utils.aircraftStr))) 
		{
			SelectText.text = "Selected";
		}
		else if (IsAircraftAvailable (ac.ID)) 
		{
			SelectText.text = "Select";
		}
		else
		{
			SelectText.text = "Buy";
		}

		WeaponsValue.text = ac.Weapons.ToString ();
		FuelValue.text = ac.Fuel.ToString ();
		SpeedValue.text = ac.Speed.ToString ();
		AgilityValue.text = ac.Agility.ToString ();
		StealthValue.text = ac.Stealth.ToString ();
		ECMValue.text = ac.ECM.ToString ();
		ArmourValue.text = ac.Armour.ToString ();

		// Each bar is ten units wide per stat point, so Speed 7 gives a width of 70; every bar
		// reuses the weapons bar's current height.
		float height = WeaponsMeter.rect.height;
		WeaponsMeter.sizeDelta = new Vector2 (ac.Weapons * 10.0f, height);
		FuelMeter.sizeDelta = new Vector2 (ac.Fuel * 10.0f, height);
		SpeedMeter.sizeDelta = new Vector2 (ac.Speed * 10.0f, height);
		AgilityMeter.sizeDelta = new Vector2 (ac.Agility * 10.0f, height);
		StealthMeter.sizeDelta = new Vector2 (ac.Stealth * 10.0f, height);
		ECMMeter.sizeDelta = new Vector2 (ac.ECM * 10.0f, height);
		ArmourMeter.sizeDelta = new Vector2 (ac.Armour * 10.0f, height);
	}

	bool IsAircraftAvailable(string aircraftID)
	{
		return true;
	}

	public void GoLeft()
	{
		if (currAircraft > 0) 
		{
			currAircraft--;
		}
		else
		{
			// Stepping left from the first entry wraps to the last; GoRight wraps from the last
			// back to 0.
			currAircraft = _aircraftContainer.Aircrafts.Length - 1;
		}

		Vector3 rotation = new Vector3 (0, -60, 0);
		Model.transform.Rotate (rotation);

		UpdateText ();
	}

	public void GoRight()
	{
		if (currAircraft < _aircraftContainer.Aircrafts.Length-1) 
		{
			currAircraft++;
		}
		else
		{
			currAircraft = 0;
		}

		Vector3 rotation = new Vector3 (0, 60, 0);
		Model.transform.Rotate (rotation);

		UpdateText ();
	}

	public void SetSelection()
	{
		// Saves immediately rather than leaving the write until PlayerPrefs flushes on application
		// exit.
		PlayerPrefs.SetString (Utils.aircraftStr, _aircraftContainer.Aircrafts [currAircraft].ID);
		PlayerPrefs.Save ();
		SelectText.text = "Selected";
	}
}
