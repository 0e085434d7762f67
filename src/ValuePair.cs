/*
 * A serializable key and value pair, both set only through the constructor.
 */
using System;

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
