/*
 * Lazily loaded singleton exposing the MoneyIcon array from the MoneyIconsList resource.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Assets/Resources/MoneyIconsList", menuName = "GameConfigs/Base/MoneyIconsList", order = 1)]
public class MoneyIconsList : ScriptableObject
{
    public MoneyIcon[] Icons;
    private static MoneyIconsList instance;

    public static MoneyIconsList Instance
    {
        get
        {
            if (instance == null)
                instance = Resources.Load<MoneyIconsList>("MoneyIconsList");

            return instance;
        }
    }
}
