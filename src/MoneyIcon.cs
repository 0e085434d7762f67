/*
 * Pairs a player currency or stat with the sprite that shows it.
 */
using System;
using UnityEngine;

[Serializable]
public class MoneyIcon
{
    public PlayerInfo.Param Type;
    public Sprite Icon;
}
