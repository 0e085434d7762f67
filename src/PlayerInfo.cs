/*
 * Reads and writes each Param as a JSON float under PlayerInfo_ followed by its name, and falls
 * back to a start value until the first write. The sprite for each Param is gathered lazily from
 * MoneyIconsList.
 */
using System.Collections.Generic;
using Dordevel;

/// <summary>
/// The player's currencies, fuel and experience inside the current level, kept through SavePrefs.
/// </summary>
public static class PlayerInfo
{
    public enum Param
    {
        Money,
        PremiumMoney,
        Experience,
        Fuel
    }

    private static readonly Dictionary<Param, float> _startValues = new Dictionary<Param, float>
    {
        { Param.Money, 500 },
        { Param.PremiumMoney, 5 },
        { Param.Experience, 0 },
        { Param.Fuel, 30 }
    };

    private static Dictionary<Param, UnityEngine.Sprite> _paramIcon;

    public static Dictionary<Param, UnityEngine.Sprite> ParamIcon
    {
        get
        {
            if (_paramIcon == null)
            {
                _paramIcon = new Dictionary<Param, UnityEngine.Sprite>();
                // A later entry with the same Type replaces an earlier one.
                foreach (var icon in MoneyIconsList.Instance.Icons)
                    _paramIcon[icon.Type] = icon.Icon;
            }
            return _paramIcon;
        }
    }

    public static float Get(Param param)
    {
        return SavePrefs.Get("PlayerInfo_" + param, _startValues[param]);
    }

    /// <summary>
    /// A negative value takes the amount away.
    /// </summary>
    public static void Add(Param param, float value)
    {
        // Reads and then writes, so a first Add of 100 money stores 600, and each call raises the
        // save version.
        SavePrefs.Set("PlayerInfo_" + param, Get(param) + value);
    }

    public static bool Check(Param param, float value)
    {
        return Get(param) >= value;
    }
}
