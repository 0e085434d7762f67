using System;
using System.Collections.Generic;

/// <summary>
/// What the server and the bots know of a player.
/// </summary>
[Serializable]
public class PlayerParams
{
    public string Name;
    public int Level = 1;
    public string Region = "us";
    public List<int> EquipedCards = new List<int>();
    public int TankID;
    public int League;
}
