using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Where the bots go: points at the distances asked, towards a direction, on the navigation ground and inside the
/// map border that RandomNavigation describes. With no such point found, the map's center.
/// </summary>
public class StaticNavigation : MonoBehaviour
{
    public Transform Center;

    /// <summary>
    /// A point whose direction lies within (1 - koef) * 180 degrees of the one given.
    /// </summary>
    public Vector3 GetFreePoint(Vector3 from, float minDistance, float maxDistance, Vector3 direction, float koef)
    {
        return GetPoint(from, minDistance, maxDistance, direction, 0, (1 - koef) * 180);
    }

    /// <summary>
    /// A point to go round by: the direction given turned koef * 90 degrees to a random side.
    /// </summary>
    public Vector3 GetRound(Vector3 from, float minDistance, float maxDistance, Vector3 direction, float koef)
    {
        return GetPoint(from, minDistance, maxDistance, direction, (Random.value < 0.5f ? -90 : 90) * koef, 10);
    }

    private Vector3 GetPoint(Vector3 from, float minDistance, float maxDistance, Vector3 direction, float turn, float spread)
    {
        direction.y = 0;
        for (int i = 0; i < 20; i++)
        {
            Vector3 point = from + Quaternion.AngleAxis(turn + Random.Range(-spread, spread), Vector3.up) * direction.normalized * Random.Range(minDistance, maxDistance);
            NavMeshHit hit;
            if (RandomNavigation.CheckBorder(point) && NavMesh.SamplePosition(point, out hit, 2f, 1))
                return hit.position;
        }
        return Center.position;
    }
}
