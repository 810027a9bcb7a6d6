/*
 * Builds the previous-missions screen: a dropdown of months from PrevMissionManager and a list of
 * mission cells for the chosen month. Each cell shows the objective, id, aircraft icon,
 * time-of-day icon and star rating. Cells are cloned from the first, template cell on demand and
 * reused later, and unused ones are hidden. Pressing a cell's button loads that mission. A
 * coroutine then polls until the manager has it and either fades to the "OldMission" scene or
 * shows the error panel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class OldMissionsController : MonoBehaviour
{
    public GameObject _MissionCell;
    public GameObject _MissionPanel;
    public GameObject _BackPanel;
    public GameObject _ErrorPanel;
    public Dropdown _pmDropDown;
    public GameObject _ProgressCircle;

    /// <summary>
    /// Index of the month chosen in the dropdown, set in DropdownCallback and passed to
    /// LoadPrevMission.
    /// </summary>
    int mCurrSel;
    GameObject[] mCellArray;
    int mNumCells;

    // Use this for initialization
    void Start ()
    {
        _ErrorPanel.SetActive(false);
        _BackPanel.SetActive(true);
        _ProgressCircle.SetActive(false);
        // Holds at most 35 cells, and slot 0 is the template cell itself.
        mCellArray = new GameObject[35];
        mCellArray[0] = _MissionCell;
        mNumCells = 1;
        DropDownInit();
        int key = 0;
        // Restores the month chosen on the last visit, and otherwise starts at the first month.
        if (PrevMissionManager.inst != null)
        {
            key = PrevMissionManager.inst.PrevMonthSelection;
        }
        UpdateMissionList(key);
    }

    void DropDownInit()
    {
        _pmDropDown.options.Clear();

        foreach (PrevMissionMeta meta in PrevMissionManager.inst.GetPrevMissionMeta())
        {
            Dropdown.OptionData newOption = new Dropdown.OptionData();
            newOption.text = meta.Month;
            _pmDropDown.options.Add(newOption);
        }

        _pmDropDown.value = PrevMissionManager.inst.PrevMonthSelection;
        _pmDropDown.RefreshShownValue();
    }

    void UpdateMissionList(int key)
    {
        int num = PrevMissionManager.inst.GetNumOldMissions(key);
        // With no missions every cell is hidden, including the template.
        if (num < 1)
        {
            foreach (GameObject go in mCellArray)
            {
                if (go != null)
                {
                    go.SetActive(false);
                }
            }
            return;
        }

        // Hides cells left over from a month with more missions. For example, 5 existing cells and
        // 3 missions hide indices 3 and 4.
        for (int i = num; i < mNumCells; i++)
        {
            mCellArray[i].SetActive(false);
        }

        GameObject goCell = mCellArray[0];
        for (int i = 0; i < num; i ++)
        {
            PrevMissionMetaFile metaFile = PrevMissionManager.inst.GetPrevMissionMetaFile(key, i);
            // An index past the cells created so far gets a new clone under the panel, and lower
            // indices reuse and re-show the existing cell.
            if (i >= mNumCells)
            {
                goCell = GameObject.Instantiate(_MissionCell);
                goCell.transform.SetParent(_MissionPanel.transform, false);
                mCellArray[i] = goCell;
                mNumCells++;
            }
            else
            {
                goCell = mCellArray[i];
                goCell.SetActive(true);
            }

            GameObject go = Utils.GetChildGameObject(goCell, "MissionDesc");
            Text txt = go.GetComponent<Text>();
            txt.text = metaFile.Objective;

            go = Utils.GetChildGameObject(goCell, "MissionDate");
            txt = go.GetComponent<Text>();
            txt.text = metaFile.id;

            go = Utils.GetChildGameObject(goCell, "MissionAircraft");
            Image img = go.GetComponent<Image>();
            img.sprite = getAircraftSprite(metaFile.Aircraft);

            go = Utils.GetChildGameObject(goCell, "tod_icon");
            img = go.GetComponent<Image>();
            img.sprite = getTODSprite(metaFile.SkySetting);

            // The first `stars` images turn yellow and the rest grey. For example, 2 stars colour
            // star_1 and star_2 yellow and star_3 grey.
            int stars = DailyPlayerManager.inst.GetStars(metaFile.UID);
            for (int j = 0; j < 3; j ++)
            {
                string name = "star_1";
                switch (j)
                {
                    case 0:
                        name = "star_1";
                        break;
                    case 1:
                        name = "star_2";
                        break;
                    case 2:
                        name = "star_3";
                        break;
                }

                go = Utils.GetChildGameObject(goCell, name);
                Image star = go.GetComponent<Image>();
                if (j < stars)
                {
                    star.color = Color.yellow;
                }
                else
                {
                    star.color = new Color(0.75f, 0.75f, 0.75f);
                }
            }

            // Setting a component's name renames its GameObject, so each clone's button is named
            // after its index for LoadOldMission to parse. The template keeps "MissionButton",
            // which means index 0.
            if (i > 0)
            {
                go = Utils.GetChildGameObject(goCell, "MissionButton");
                if (go != null)
                {
                    Button btn = go.GetComponent<Button>();
                    btn.name = i.ToString();
                }
            }
        }
    }

    public void LoadOldMission()
    {
        // The mission index comes from the clicked button's name. A name that is neither
        // "MissionButton" nor a number makes int.Parse throw.
        string s = EventSystem.current.currentSelectedGameObject.name;
        int num = 0;
        if (s.Equals("MissionButton"))
        {
            num = 0;
        }
        else
        {
            num = int.Parse(s);
        }

        PrevMissionManager.inst.LoadPrevMission(mCurrSel, num);
        StartCoroutine(CheckAndLoad());
    }

    IEnumerator CheckAndLoad()
    {
        _ProgressCircle.SetActive(true);
        // Polls every half second until the manager returns a mission, and the progress circle
        // stays visible until then.
        while (PrevMissionManager.inst.GetPrevMission() == null)
            yield return new WaitForSeconds(0.5f);

        _ProgressCircle.SetActive(false);
        if (PrevMissionManager.inst.IsLoadSuccess())
        {
            SimpleSceneFader.ChangeSceneWithFade("OldMission");
        }
        else
        {
            // show error message about not being able to load previous mission
            _ErrorPanel.SetActive(true);
            _BackPanel.SetActive(false);
        }
    }

    Sprite getAircraftSprite(string aircraft)
    {
        // An unknown aircraft logs an error and falls back to the OV10 icon.
        string path = "data/Icon_OV10";
        if (aircraft.Equals("A10"))
        {
            path = "data/Icon_A10";
        }
        else if (aircraft.Equals("A6"))
        {
            path = "data/Icon_A6";
        }
        else if (aircraft.Equals("OV10"))
        {
            path = "data/Icon_OV10";
        }
        else if (aircraft.Equals("F16"))
        {
            path = "data/Icon_F16";
        }
        else if (aircraft.Equals("F18"))
        {
            path = "data/Icon_F18";
        }
        else if (aircraft.Equals("F35"))
        {
            path = "data/Icon_F35";
        }
        else
        {
            Debug.LogError("Icon not found for " + aircraft + " in Previous Missions scene.");
        }
        return Resources.Load<Sprite>(path);
    }

    public static Sprite getTODSprite(string skysetting)
    {
        // Matching ignores case through ToUpper, and an unknown setting logs an error and uses the
        // sun icon.
        string path = "data/sun-icon";
        if (skysetting.ToUpper().Equals("DUSK"))
        {
            path = "data/dusk-icon";
        }
        else if (skysetting.ToUpper().Equals("DAWN"))
        {
            path = "data/dawn-icon";
        }
        else if (skysetting.ToUpper().Equals("NIGHT"))
        {
            path = "data/moon-icon";
        }
        else if (skysetting.ToUpper().Equals("MIDDAY"))
        {
            path = "data/sun-icon";
        }
        else
        {
            Debug.LogError("Icon not found for " + skysetting + " in Previous Missions scene.");
        }

        return Resources.Load<Sprite>(path);
    }

    /// <summary>
    /// Dropdown callback that rebuilds the list for the new month and stores the month in
    /// PrevMissionManager for the next visit.
    /// </summary>
    public void DropdownCallback(Dropdown target)
    {
        mCurrSel = target.value;
        _pmDropDown.RefreshShownValue();
        UpdateMissionList(mCurrSel);

        if (PrevMissionManager.inst != null)
        {
            PrevMissionManager.inst.PrevMonthSelection = mCurrSel;
        }
    }

    public void ErrorPanelOk()
    {
        _ErrorPanel.SetActive(false);
        _BackPanel.SetActive(true);
    }
}
