/*
 * Holds wave data that can be edited in the inspector. Each SurvivalWave lists spawn entries, each
 * with a MinCount–MaxCount range, a vehicle object and spawn points, plus a Time value.
 */
using DG.Tweening;
using UnityEngine;

public class EnemyRespController : MonoBehaviour
{
    

    [System.Serializable]
    public class SurvivalWave
    {
        public EnemyRespCount[] EnemyResp;
        public float Time;
    }

    [System.Serializable]
    public class EnemyRespCount
    {
        public int MinCount;
        public int MaxCount;
        public GameObject Vehicles;
        public EnemyRespPoint[] RespPoints;
    }
}
