using System;

/// <summary>
/// A key and its value, saved together.
/// </summary>
[Serializable]
public class ValuePair<TKey, TValue>
{
    public TKey Key;
    public TValue Value;

    public ValuePair(TKey key, TValue value)
    {
        Key = key;
        Value = value;
    }
}
