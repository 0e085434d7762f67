/*
 * Serializable data for one league: name, ID and icon.
 */
using System;
using UnityEngine;

[Serializable]
public class LeagueInfo
{
    public string Name;
    public int ID;
    public Sprite Icon;
}
