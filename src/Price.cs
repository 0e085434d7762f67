/*
 * A cost: an amount in one PlayerInfo currency or stat.
 */
using System;

[Serializable]
public class Price
{
    public PlayerInfo.Param Type;
    public float Value;
}
