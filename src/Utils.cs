using System.Collections.Generic;
using UnityEngine;

public static class Utils
{
    /// <summary>
    /// The T of each direct child, in child order; children without one are skipped.
    /// </summary>
    public static List<T> GetListOf<T>(Transform parent) where T : Component
    {
        var list = new List<T>();
        foreach (Transform child in parent)
        {
            T item = child.GetComponent<T>();
            if (item != null)
                list.Add(item);
        }
        return list;
    }

    /// <summary>
    /// Each Euler angle wrapped into (-180, 180], so limits can be compared with it.
    /// </summary>
    public static Vector3 NormolizedAngle(Vector3 angles)
    {
        return new Vector3(Mathf.DeltaAngle(0, angles.x), Mathf.DeltaAngle(0, angles.y), Mathf.DeltaAngle(0, angles.z));
    }
}
