// The host program: does Unity's part (folders, scenes, the frame loop) and takes a user's actions from standard input.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        Application.persistentDataPath = Path.Combine(AppContext.BaseDirectory, "PlayerData");
        Scenes.Register();
    }
}
