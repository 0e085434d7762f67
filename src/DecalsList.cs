/*
 * Lazily builds a static ID-keyed decal lookup from the DecalsList resource on first read of
 * Decals.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Assets/Resources/DecalsList", menuName = "GameConfigs/Base/DecalsList", order = 1)]
public class DecalsList : ScriptableObject
{
    [SerializeField]
    private Decal[] items;

    public static Dictionary<int, Decal> Decals
    {
        get
        {
            if (decals == null)
                Init();

            return decals;
        }
    }

    private static Dictionary<int, Decal> decals;

    private static void Init()
    {
        decals = new Dictionary<int, Decal>();
        DecalsList list = Resources.Load<DecalsList>("DecalsList");
        for (int i = 0; i < list.items.Length; i++)
            decals.Add(list.items[i].ID, list.items[i]);
    }
}
