/*
 * Serializable unlock condition: Avaible compares Value against the player's level or league, and
 * ToString gives its localized label.
 */
using System;

[Serializable]
public class RequirementType
{
    public bool Avaible
    {
        get
        {
            switch (Type)
            {
                case ReqType.Level:
                    return StaticData.PlayerParams.Level >= Value;
                case ReqType.League:
                    return StaticData.PlayerParams.League >= Value;
            }
            // Any other type counts as not available.
            return false;
        }
    }

    public override string ToString()
    {
        switch (Type)
        {
            case ReqType.Level:
                return Value.ToString("F0") + " " + Localizator.s("level");
            case ReqType.League:
                // Value is truncated to an int league ID, and that league's name is localized.
                return Localizator.s(LeagueList.GetLeague((int)Value).Name);
        }
        return string.Empty;
    }

    public enum ReqType
    {
        Level,
        League,
    }

    public ReqType Type;
    public float Value;
}
