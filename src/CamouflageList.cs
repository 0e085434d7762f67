/*
 * Lazily builds a static ID-keyed lookup from the CamouflageList resource the first time either
 * static property is read, and captures the tutorial texture in the same pass.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Assets/Resources/CamouflageList", menuName = "GameConfigs/Base/CamouflageList", order = 1)]
public class CamouflageList : ScriptableObject
{
    [SerializeField]
    private Camouflage[] items;
    [SerializeField]
    private Texture tutorialCamouflage;
    public static Dictionary<int, Camouflage> Camouflages
    {
        get
        {
            // Init runs whenever the dictionary is still null, so the first reader pays the load
            // cost.
            if (camouflages == null)
                Init();
            return camouflages;
        }
    }

    private static Dictionary<int, Camouflage> camouflages;

    public static Texture TutorialCamouflage
    {
        get
        {
            // The check is on the dictionary, not the texture, so a null tutorial texture does not
            // cause a reload on every read.
            if (camouflages == null)
                Init();

            return tutorialTexture;
        }
    }
    private static Texture tutorialTexture;

    /// <summary>
    /// A duplicate ID keeps the last asset with that ID.
    /// </summary>
    private static void Init()
    {
        camouflages = new Dictionary<int, Camouflage>();
        CamouflageList list = Resources.Load<CamouflageList>("CamouflageList");
        for (int i = 0; i < list.items.Length; i++)
            camouflages[list.items[i].ID] = list.items[i];
        tutorialTexture = list.tutorialCamouflage;
    }
}
