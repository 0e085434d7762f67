/*
 * Lists the missions of the current type on cards that already exist under MissionCards. Show
 * filters MissionData.Missions by _currentType, runs the one-time Init, binds one card per mission
 * and hides the rest. It then restores the last chosen list index as StaticData.CurrentMission and
 * places a highlight for early levels. Card clicks come back through SelectMission, which stores
 * the chosen ID and list position and starts the mission. While the tutorial is active and before
 * its third step, Show loads the tutorial scene instead.
 */
using System.Collections.Generic;
using UnityEngine;
using Dordevel.UI;
using Dordevel;
using UnityEngine.UI;

public class MissionChooseWindow : AbstractScreen
{
    public Transform MissionCards;
    public MissionChooseField[] ScrollElements;
    public AnimatedButton[] Tabs;
    public GameObject QuadWaveSelect;

    public HungarController HungarController;

    [SerializeField]
    private GameObject offlineWarning;

    /// <summary>
    /// Collected once by Init from the children of MissionCards; the number of cards caps how many
    /// missions can be shown.
    /// </summary>
    private List<MissionChooseField> _missionFields;
    private List<Mission> _missions;

    /// <summary>
    /// A position in the filtered mission list, not a mission ID; it is read from SavePrefs only
    /// once in Init, so later saves by SelectMission are not reflected here until a new instance
    /// initializes.
    /// </summary>
    private int _lastMission;
    private bool _initialized;
    private Mission.MissionType _currentType;


    public override void Init()
    {
        // Later calls return at once, so the cards, the saved index and the default type are set
        // only on the first call.
        if (_initialized)
        {
            return;
        }
        _currentType = Mission.MissionType.Deathmatch;
        _missionFields = Utils.GetListOf<MissionChooseField>(MissionCards);
        _lastMission = SavePrefs.GetInt("LastMission", 1);
        _initialized = true;
        base.Init();
    }

    public void ShowDM()
    {
        _currentType = Mission.MissionType.Deathmatch;
        Show(null);
    }

    public void ShowTeamDM()
    {
        // The team mode only shows the not-available notice and keeps the deathmatch list; the
        // list is reopened only if this screen is not already active.
        NotAwaibleWindow.Show();
        _currentType = Mission.MissionType.Deathmatch;
        if (!isActiveAndEnabled)
        {
            Show(null);
        }
    }

    private void RefreshTabs()
    {
        // The pressed tab is always tab 0; every other tab is released.
        int currentTab = 0;
        for (int i = 0; i < Tabs.Length; i++)
        {
            if (i != currentTab)
            {
                Tabs[i].SetRelease();
            }
            else
            {
                Tabs[i].SetPress();
            }
        }
    }

    public override void Show(object[] args)
    {
        if (HungarTutorial.isActive && HungarTutorial.instantiate.Step < 3)
        {
            StaticData.CurrentScene = "Tutorial";
            StaticController.LoadLevel.LoadScene();
            return;
        }

        // The offline warning follows DataBasePing.IsOnline each time the screen opens.
        offlineWarning.SetActive(!DataBasePing.IsOnline);
        _missions = new List<Mission>();
        for (int i = 0; i < MissionData.Missions.Count; i++)
        {
            if (MissionData.Missions[i].Type == _currentType)
            {
                _missions.Add(MissionData.Missions[i]);
            }
        }
        // Init comes after the filtering but before the cards are used, because the card list only
        // exists after Init.
        Init();
        // The cards report clicks through this static field, so it must point at this window
        // before any card can be tapped.
        MissionChooseField.MissionWindow = this;

        for (int i = 0; i < _missionFields.Count; i++)
        {
            // Missions beyond the number of cards are not shown, and unused cards are hidden.
            if (i < _missions.Count)
            {
                _missionFields[i].Show(_missions[i]);
                _missionFields[i].gameObject.SetActive(true);
            }
            else
            {
                _missionFields[i].gameObject.SetActive(false);
            }
        }

        base.Show(null);

        // The saved index is clamped to the list: a saved 7 with 4 missions becomes 3, and a saved
        // -1 becomes 0. This assumes the current type has at least one mission.
        int currentMission = _lastMission;
        if (currentMission >= _missions.Count)
        {
            currentMission = _missions.Count - 1;
        }
        else if (currentMission < 0)
        {
            currentMission = 0;
        }

        StaticData.CurrentMission = _missions[currentMission].ID;

        // Below level 3 the highlight sits on the first card; at exactly level 5, and only until
        // the WinterLevelDone key exists, it sits on the second card. It is reparented to the card
        // and centred at a zero anchored position.
        if (StaticData.PlayerParams.Level < 3)
        {
            QuadWaveSelect.transform.parent = _missionFields[0].transform;
            QuadWaveSelect.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
            QuadWaveSelect.SetActive(true);
        }
        else if (StaticData.PlayerParams.Level == 5 && !PlayerPrefs.HasKey("WinterLevelDone"))
        {
            QuadWaveSelect.transform.parent = _missionFields[1].transform;
            QuadWaveSelect.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
            QuadWaveSelect.SetActive(true);
        }
        else
        {
            QuadWaveSelect.SetActive(false);
        }
    }

    public void Next()
    {
        Hide();
    }

    public void SelectMission(Mission mission)
    {
        StaticData.CurrentMission = mission.ID;
        // The list position is saved, not the ID, so the value read back only means the same
        // mission while the filtered order stays the same.
        SavePrefs.SetInt("LastMission", _missions.IndexOf(mission));
        HungarController.StartMission();
    }

    public void ShowQuadWaveSelect()
    {
        QuadWaveSelect.SetActive(true);
    }

    public void HideQuadWaveSelect()
    {
        QuadWaveSelect.SetActive(false);
    }
}
