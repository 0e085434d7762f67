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
}
