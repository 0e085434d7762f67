/*
 * Serializable payout for reaching a level; Fuel defaults to true.
 */
using System;

[Serializable]
public class LevelUpReward
{
    public int Money;
    public int Crystals;
    public bool Fuel = true;
}
