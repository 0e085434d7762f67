/*
 * Serializable rank entry: name, starting level and icon.
 */
using System;
using UnityEngine;

[Serializable]
public class RankInfo
{
    public string Name;
    public int Level;
    public Sprite Icon;
}
