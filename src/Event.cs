using System;
using System.Collections.Generic;

public class Event<T>
{
    private readonly List<Action<T>> _listeners = new List<Action<T>>();

    public void AddListener(Action<T> listener)
    {
        // A listener added twice is called twice; RemoveListener takes away one of them.
        _listeners.Add(listener);
    }

    public void RemoveListener(Action<T> listener)
    {
        _listeners.Remove(listener);
    }

    public void Invoke(T value)
    {
        // Runs over a copy, so listeners may add or remove listeners while it runs.
        foreach (var listener in _listeners.ToArray())
            listener(value);
    }
}

/// <summary>
/// An event with two values, heard as one pair.
/// </summary>
public class Event<T1, T2> : Event<(T1, T2)>
{
    public void Invoke(T1 value1, T2 value2)
    {
        Invoke((value1, value2));
    }
}
