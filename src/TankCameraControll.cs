using UnityEngine;

public static class TankCameraControll
{
    /// <summary>
    /// What a muzzle or hull looks at: the first thing hit straight ahead, else the point 1000 units ahead.
    /// </summary>
    public static Vector3 GetTargetPoint(Transform from)
    {
        RaycastHit hit;
        if (Physics.Raycast(from.position, from.forward, out hit, 1000f, 18433))
            return hit.point;
        return from.position + from.forward * 1000;
    }
}
