/*
 * Serializable mission settings: display data, level to load, type, fuel cost, music and reward
 * coefficient; LevelReq defaults to 1.
 */
using System;
using UnityEngine;

[Serializable]
public class Mission
{
    public string Name;
    public Sprite Icon;
    public string Description;

    public int ID;
    public string LevelName;
    public MissionType Type;

    public float Value;

    public Texture2D ColorCorrect;

    public string StartGirlText;
    public int LevelReq = 1;

    public float FuelCost;

    public string MusicName;
    public float BonusRewardCoef;

    public enum MissionType
    {
        Deathmatch,
    }
}
