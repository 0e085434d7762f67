using System;

/// <summary>
/// UTC time; Initialized stays false while no server time has been taken, so the device clock is used.
/// </summary>
public static class SynchronizedTime
{
    public static bool Initialized { get; private set; }

    public static DateTime Time
    {
        get { return DateTime.UtcNow; }
    }
}
