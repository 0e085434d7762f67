// Sign-in service stand-in: signed in as the player id of the setting GAME_PLAYER_ID; not signed in when it is empty.
using System;

public static class GameCenterManager
{
    public static string PlayerID => Environment.GetEnvironmentVariable("GAME_PLAYER_ID");
    public static bool Autorized => !string.IsNullOrEmpty(PlayerID);
}
