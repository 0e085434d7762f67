using System.Collections.Generic;

/// <summary>
/// Who last destroyed whom in the match.
/// </summary>
public static class FightMedalsCounter
{
    private static Dictionary<MapActiveObject, MapActiveObject> _killedBy = new Dictionary<MapActiveObject, MapActiveObject>();

    public static void Init(MapActiveObject[] targets)
    {
        // Each match starts with no kills recorded.
        _killedBy.Clear();
    }

    public static void AddKill(MapActiveObject killer, MapActiveObject victim)
    {
        if (victim != null)
            _killedBy[victim] = killer;
    }

    public static MapActiveObject KilledBy(MapActiveObject victim)
    {
        MapActiveObject killer;
        // A null victim, or one never destroyed, gives null.
        return victim != null && _killedBy.TryGetValue(victim, out killer) ? killer : null;
    }

    public static void Clear()
    {
        _killedBy.Clear();
    }
}
