/// <summary>
/// The experience curve: ExpToLevel(level) climbs from level - 1 to level, and AllExpToLevel(level) is the
/// total at which level starts (0 at level 1, negative below it).
/// </summary>
public static class Constants
{
    public static float ExpToLevel(int level)
    {
        return 50 * level + 50;
    }

    public static float AllExpToLevel(int level)
    {
        return 25f * level * level + 75f * level - 100;
    }
}
