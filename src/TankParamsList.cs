/*
 * Loads the TankParamsList asset from Resources on first use and keeps it; tanks are looked up by
 * their position in the array.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "Assets/Resources/TankParamsList", menuName = "GameConfigs/Base/TankParamsList", order = 1)]
public class TankParamsList : ScriptableObject
{
    public TankParams[] TankParams;

    private static TankParamsList _instant;

    public static TankParamsList Instant
    {
        get
        {
            if (_instant == null)
                _instant = Resources.Load<TankParamsList>("TankParamsList");
            return _instant;
        }
    }

    public static TankParams GetTank(int id)
    {
        // id is an array index, not the ID field; outside 0 to Length - 1 it throws
        // IndexOutOfRangeException.
        return Instant.TankParams[id];
    }
}

[Serializable]
public class TankParams
{
    public string Name;
    public int ID;
    public RequirementType Requirements;
    public GameObject Prefab;
    public float Acceleration;
    public float MaxSpeed;
    /// <summary>
    /// Hull turn, in radians per second.
    /// </summary>
    public float RotateSpeed;
}
