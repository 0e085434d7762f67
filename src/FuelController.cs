public static class FuelController
{
    public static void AddFuel(float value)
    {
        // A negative value burns fuel; the total is kept through SavePrefs.
        PlayerInfo.Add(PlayerInfo.Param.Fuel, value);
    }
}
