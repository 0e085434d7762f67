// Analytics service stand-in: logEvent prints the event and its properties.
using System;
using System.Collections.Generic;
using System.Linq;

public class Amplitude
{
    public static Amplitude Instance { get; } = new Amplitude();

    public void logEvent(string eventName) => logEvent(eventName, null);

    public void logEvent(string eventName, IDictionary<string, object> properties) =>
        Console.WriteLine("Analytics: " + eventName + (properties == null ? "" : " " + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value))));
}
