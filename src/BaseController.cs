/*
 * Models the player's base. Awake picks a flag texture from the country code and places the base.
 * Start gathers ten damage-effect children. Each collision changes a 0–1000 health value according
 * to the colliding object's name or tag. Health changes go to the HUD as a percentage, the damage
 * effects track the remaining health, and reaching zero hides the flag, sets the base-destroyed
 * end type and tells the scene loader. Reset restores full health and hides every effect.
 */
using UnityEngine;

public class BaseController : MonoBehaviour
{
	public Material _FlagShader;
	public Texture _FlagCAN;
	public Texture _FlagUSA;
	public Texture _FlagTrump;
	public Texture _FlagHill;
	public Texture _FlagUK;
	public Texture _FlagAus;
	public Texture _FlagFra;
	public Texture _FlagGer;
	public Texture _FlagIta;
	public Texture _FlagSpa;
	public Texture _FlagNZ;

	public Texture _FlagAlb;
	public Texture _FlagBgr;
	public Texture _FlagHrv;
	public Texture _FlagCze;
	public Texture _FlagDnk;
	public Texture _FlagGce;
	public Texture _FlagHun;
	public Texture _FlagIsl;
	public Texture _FlagLva;
	public Texture _FlagLtu;
	public Texture _FlagLux;
	public Texture _FlagNor;
	public Texture _FlagPol;
	public Texture _FlagRou;
	public Texture _FlagKor;
	public Texture _FlagSwe;
	public Texture _FlagTur;

	public Texture _FlagEditor;

	SceneLoader mSceneLoader;
	HudController mHudController;
	GameObject mFlagObject;

	int mHealth = 1000;	// health is max 1000, and dmg taken from that is a percentage of 1000.

	GameObject[] DamageArray;

	void Awake()
	{
		mSceneLoader = FindObjectOfType<SceneLoader> ();
		mHudController = FindObjectOfType<HudController>();
		mFlagObject = Utils.GetChildGameObject(gameObject, "TheBaseFlag");

		SetFlag ();

		gameObject.transform.position = new Vector3 (-1615.0f, 0, 4.0f);
	}

	// Use this for initialization
	void Start ()
	{
		DamageArray = new GameObject[10];
		for (int i = 0; i < DamageArray.Length; i++) 
		{
			// Finds the children named BaseDamage0 through BaseDamage9; any that is missing stays
			// null and is skipped later.
			string name = "BaseDamage" + i.ToString("0");
			DamageArray [i] = Utils.GetChildGameObject (gameObject, name);
		}
	}

	public void Reset()
	{
		// Relies on Start having created DamageArray. The HUD gets health divided by ten, so 1000
		// shows as 100.
		mHealth = 1000;

		if (mHudController != null)
			mHudController.UpdateBaseHealth (mHealth/10);

		for (int i = 0; i < DamageArray.Length; i++) 
		{
			if (DamageArray [i] != null)
				DamageArray [i].SetActive (false);
		}
	}

	void SetFlag()
	{
		string countryCode = Utils.GetCountryCode ();

		Texture flagTexture = _FlagUSA;
		if (countryCode.Equals ("CAN"))
			flagTexture = _FlagCAN;
		else if (countryCode.Equals ("AUS"))
			flagTexture = _FlagAus;
		else if (countryCode.Equals ("GBR"))
			flagTexture = _FlagUK;
		else if (countryCode.Equals ("FRA"))
			flagTexture = _FlagFra;
		else if (countryCode.Equals ("DEU"))
			flagTexture = _FlagGer;
		else if (countryCode.Equals ("ITA"))
			flagTexture = _FlagIta;
		else if (countryCode.Equals ("ESP"))
			flagTexture = _FlagSpa;
		else if (countryCode.Equals ("NZL"))
			flagTexture = _FlagNZ;

		else if (countryCode.Equals ("ALB"))
			flagTexture = _FlagAlb;
		else if (countryCode.Equals ("BGR"))
			flagTexture = _FlagBgr;
		else if (countryCode.Equals ("HRV"))
			flagTexture = _FlagHrv;
		else if (countryCode.Equals ("CZE"))
			flagTexture = _FlagCze;
		else if (countryCode.Equals ("DNK"))
			flagTexture = _FlagDnk;
		else if (countryCode.Equals ("GRC"))
			flagTexture = _FlagGce;
		else if (countryCode.Equals ("HUN"))
			flagTexture = _FlagHun;
		else if (countryCode.Equals ("ISL"))
			flagTexture = _FlagIsl;
		else if (countryCode.Equals ("LVA"))
			flagTexture = _FlagLva;
		else if (countryCode.Equals ("LTU"))
			flagTexture = _FlagLtu;
		else if (countryCode.Equals ("LUX"))
			flagTexture = _FlagLux;
		else if (countryCode.Equals ("NOR"))
			flagTexture = _FlagNor;
		else if (countryCode.Equals ("POL"))
			flagTexture = _FlagPol;
		else if (countryCode.Equals ("ROU"))
			flagTexture = _FlagRou;
		else if (countryCode.Equals ("KOR"))
			flagTexture = _FlagKor;
		else if (countryCode.Equals ("SWE"))
			flagTexture = _FlagSwe;
		else if (countryCode.Equals ("TUR"))
			flagTexture = _FlagTur;
		else
		{
			// For an unlisted code, one of two textures is picked at random; Random.Range with int
			// bounds excludes the upper bound, so the result is 0 or 1.
			int flagRand = Random.Range(0, 2);
			switch (flagRand)
			{
			case 0: flagTexture = _FlagUSA;		break;
			case 1: flagTexture = _FlagTrump;	break;
			}
		}

		// Writes to the material itself, so every renderer sharing this material shows the chosen
		// flag.
		_FlagShader.mainTexture = flagTexture;
	}

	void SetBaseOnFire()
	{
		if (DamageArray == null) 
		{
			return;
		}

		for (int i = 0; i < DamageArray.Length; i++) 
		{
			if (DamageArray [i] == null) 
				continue;

			// Effect i turns on when health drops below 950 minus 100 times i. For example, health
			// 700 lights effects 0 to 2 (thresholds 950, 850 and 750) and hides the rest.
			if (mHealth < 950-100*i)
			{
				DamageArray [i].SetActive (true);
			}
			else
			{
				DamageArray [i].SetActive (false);
			}
		}
	}

	public GameObject GetBase()
	{
		return gameObject;
	}

	void OnCollisionEnter (Collision col)
	{
		// we have buildings with colliders, so there shouldn't ever be a collision on the spot where the base is.
		if (col.gameObject.name.StartsWith ("Block"))
			return;

		// Once health reaches zero, later collisions are ignored, so the destruction steps below
		// run only once.
		if (mHealth <= 0)
		{
			return;
		}

		int initHealth = mHealth;

		// adjust values of health loss based on different type of projectile and vehicles
		if (col.gameObject.name.StartsWith ("weapon Scud")) 
		{
			mHealth -= 1000;
		}
		else if (col.gameObject.name.StartsWith ("TheBomb"))
		{
			mHealth -= 1000;
		}
		else if (col.gameObject.name.StartsWith("Enemy_GAZ_fuel"))
		{
			mHealth -= 50;
		}
		else if (col.gameObject.name.StartsWith ("Enemy_GAZ_openbed"))
		{
			mHealth -= 50;
		}
		else if (col.gameObject.name.StartsWith("Enemy_GAZ_closedbed"))
		{
			mHealth -= 200;
		}
		else if (col.gameObject.name.StartsWith("Enemy_T-55"))
		{
			mHealth -= 100;
		}
		else if (col.gameObject.name.StartsWith("weapon Enemy Hellfire"))
		{
			mHealth -= 25;
		}
		else if (col.gameObject.name.StartsWith("weapon Enemy"))
		{
			mHealth -= 10;
		}
		else if (col.gameObject.name.StartsWith("Friendly_Abrams") && mHealth < 1000)
		{
			// Healing applies only below full health and is capped at 1000; at full health the
			// object falls through to the later checks instead.
			mHealth = Mathf.Min (mHealth + 100, 1000);	// friendlies healing the base
		}
		else if (col.gameObject.name.StartsWith ("Friendly_Humvee") && mHealth < 1000) 
		{
			mHealth = Mathf.Min (mHealth + 50, 1000);	// friendlies healing the base
		}
		else if (col.gameObject.tag.Equals ("Player"))	// player hit this base
		{
			mHealth -= 150;
		}

		// This deduction is added to the first chain: a Player-tagged object whose name matched
		// nothing above costs 150 and then 100 more, 250 in all, and is destroyed.
		if (col.gameObject.tag.Equals ("Player"))
		{
			mHealth -= 100;
			Destroy(col.gameObject);
		}
		else if (col.gameObject.name.StartsWith("Enemy"))
		{
			// Names starting with Enemy cost 100 more here, so a GAZ fuel truck costs 150 in all;
			// projectile names start with "weapon", so they skip this branch.
			MoveTank enemy = col.gameObject.GetComponent<MoveTank>();
			mHealth -= 100;	// toll for destroying friendly vehicle; prevent erroneous counting
			if (enemy != null)
				enemy.DestroyAndExplode ();
		}

		// The HUD is updated only when health changed; for example, 1000 minus 150 leaves 850,
		// shown as 85.
		if (mHealth != initHealth && mHudController != null) 
		{
			mHudController.UpdateBaseHealth (mHealth/10);
		}

		if (col.gameObject.name.StartsWith ("weapon Scud")) 
		{
			// A Scud hit waits five seconds before the fire effects update; any other hit updates
			// them at once.
			Invoke ("SetBaseOnFire", 5.0f);
		}
		else
		{
			SetBaseOnFire ();
		}

		// mSceneLoader is tested with Unity's object-to-bool conversion, so a destroyed loader
		// also skips this block.
		if (mHealth <= 0 && mSceneLoader)
		{
			if (mFlagObject != null)
				mFlagObject.SetActive (false);

			if (DialogManager.inst != null)
			{
				DialogManager.inst.SetEndType (DialogManager.EndType.BASEDESTROYED);
			}

			mSceneLoader.SetBaseDestroyed ();
		}
	}
}
