using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The missions; a mission's index in the list is its ID.
/// </summary>
[CreateAssetMenu(fileName = "Assets/Resources/MissionData", menuName = "GameConfigs/Base/MissionData", order = 1)]
public class MissionData : ScriptableObject
{
    [SerializeField]
    private List<Mission> items;

    private static MissionData _instance;

    public static List<Mission> Missions
    {
        get
        {
            if (_instance == null)
                _instance = Resources.Load<MissionData>("MissionData");
            return _instance.items;
        }
    }
}
