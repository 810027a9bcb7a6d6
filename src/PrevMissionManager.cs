using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PrevMissionManager : MonoBehaviour 
{
	public static PrevMissionManager inst;

	// pm stands for previous missions
	public static string PrevMetaURL = "https://www.gamestudio.example/daily/backup/prev_meta.json";
	public static string LocalMetaDir = "json/previous/";

	public bool OverwritePrevMissions;
	public int PrevMonthSelection;

	private List<Scene> mPrevMissions;
	private string mPrevMissionsFile;
	private bool mLoadingDone;
	private int mMaxSize = 20;


	private PrevMissionsMetaContainer mPmContainer;
	private Scene mPrevMission;
	private bool mLocalFile;
	private bool mPMConnectionError;

	void Awake ()
	{	
		if (inst == null) 
		{
			inst = this;
		} 
		else if (inst != this) 
		{
			Destroy(gameObject);
		}

		// Keeps the single instance alive across scene loads.
		DontDestroyOnLoad(gameObject);
	}

	// Use this for initialization
	void Start () 
	{
		StartCoroutine(Load());
	}

	// caller can check this as well as GetNumOldMissions and GetPrevMissionMeta
	public bool LoadingDone()
	{
		return mLoadingDone;
	}

	// load the meta-data about what missions + files are available 
	private IEnumerator Load()
	{
		// The list is fetched only once; later calls reuse it.
		if (mPmContainer == null)
		{
			// load the whole set of meta files first...
			WWW www = new WWW(PrevMetaURL);
			yield return www;

			if (www.error == null)
			{
				// online www file load success
				mPmContainer = PrevMissionsMetaContainer.CreateFromJSON(www.text);
			}
			else
			{
				// online file load failure
				string str = LocalMetaDir + "prev_meta";
				TextAsset ta = (TextAsset) Resources.Load(str, typeof(TextAsset));
				mPmContainer = PrevMissionsMetaContainer.CreateFromJSON(ta.text);
				// Once the list comes from bundled copies, every later mission load also reads
				// bundled files instead of going online.
				mLocalFile = true;
			}
		}

		// Set after the bundled fallback too, so callers polling LoadingDone can move on.
		mLoadingDone = true;

		yield return null;
	}

	private IEnumerator LoadPrevMissionHelper(int i, int j)
	{
		// Cleared first so GetPrevMission returns null until this load finishes, even if a
		// previous mission is still held.
		mLoadingDone = false;

		mPrevMission = null;

		// When the list came from bundled copies, the mission files are read from the same bundled
		// folder.
		if (!mLocalFile &&
			mPmContainer != null && 
			mPmContainer.PMissions != null &&
			mPmContainer.PMissions.Length > i) 
		{
			if (mPmContainer.PMissions[i].Files != null && 
				mPmContainer.PMissions[i].Files.Length > j)
			{
				// File names in the list are relative to the backup folder.
				string url = "https://www.gamestudio.example/daily/backup/" + mPmContainer.PMissions[i].Files[j].FileName;

				// load online www
				WWW www = new WWW(url);
				yield return www;

				if (www.error == null)
				{
					// online file load success
					SceneContainer sc = SceneContainer.CreateFromJSON(www.text);
					// Only the first scene in the fetched file is used.
					mPrevMission = sc.Scenes[0];

					mPMConnectionError = false;
				}
				else
				{
					// online file load failure

					// note just create something really simple, this
					// can be considered a default mission
					mPrevMission = Utils.GetDailyScene();

					// This flag stays set until a later online load succeeds; IsLoadSuccess
					// reports it.
					mPMConnectionError = true;
				}
			}
		}
		else if (mLocalFile)
		{
			// load a local file
			string str = LocalMetaDir + mPmContainer.PMissions[i].Files[j].FileName;
			TextAsset ta = (TextAsset) Resources.Load(str, typeof(TextAsset));
			SceneContainer sc = SceneContainer.CreateFromJSON(ta.text);
			mPrevMission = sc.Scenes[0];
		}

		mLoadingDone = true;

		yield return null;
	}

	// return the number of old missions in the given group
	public int GetNumOldMissions(int i)
	{
		if (mPmContainer != null && mPmContainer.PMissions.Length > i)
		{
			return mPmContainer.PMissions[i].Files.Length;
		}
		return 0;
	}

	// get an old scene from the list of previous records
	public Scene GetMission(int i)
	{
		Scene scene = null;

		if (mPrevMissions == null)
			return scene;

		if (i >= mPrevMissions.Count)
			return scene;

		return mPrevMissions[i];
	}

	public PrevMissionMeta[] GetPrevMissionMeta()
	{
		if (mPmContainer != null)
		{
			return mPmContainer.PMissions;
		}
		return null;
	}

	public PrevMissionMetaFile GetPrevMissionMetaFile(int i, int j)
	{
		if (mPmContainer != null && mPmContainer.PMissions.Length > i && 
			mPmContainer.PMissions[i].Files.Length > j)
		{
			return mPmContainer.PMissions[i].Files [j];
		}
		return null;
	}

	// can use GetPrevMissionMeta in specific codes snippets to get meta data but that's optional
	public void LoadPrevMission(int i, int j)
	{
		StartCoroutine(LoadPrevMissionHelper(i, j));
	}

	public bool IsLoadSuccess()
	{
		return !mPMConnectionError;
	}

	// check LoadingDone to see if it's ok to load
	public Scene GetPrevMission()
	{
		if (mLoadingDone)
		{
			return mPrevMission;
		}

		return null;
	}
}
