/*
 * Keeps an online flag and a new-version flag by sending a version query through DataBaseManager's
 * shared queue when the component wakes, and then every ten seconds while the player is
 * authorized. Each reply updates both flags and raises OnCheck with IsOnline.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DataBasePing : MonoBehaviour
{
    #region Fields
    private const string commandText = "select GetVersion();";

    public static Event<bool> OnCheck = new Event<bool>();

    private static DataBasePing instance;
    private static bool isOnline = false;
    private static bool newVersionAvaible = false;
    private WaitForSeconds checkDelay;
    #endregion

    #region Getters
    /// <summary>
    /// True only while authorization and the last ping both hold.
    /// </summary>
    public static bool IsOnline
    {
        get
        {
            return GameCenterManager.Autorized && isOnline;
        }
    }
    public static bool NewVersionAvaible
    {
        get
        {
            return newVersionAvaible;
        }
    }
    #endregion

    /// <summary>
    /// Copies the authorization state into the flag at once, before the next ping confirms it.
    /// </summary>
    public static void GameCenterAutorized()
    {
        isOnline = GameCenterManager.Autorized;
    }

    private void Awake()
    {
        isOnline = GameCenterManager.Autorized;
        checkDelay = new WaitForSeconds(10);
        StartCoroutine(CheckCoroutine());
    }

    private IEnumerator CheckCoroutine()
    {
        DataBaseManager.ExecuteSQLCommand(new SQLCommandGetValues(commandText, HandleCheck, false));
        while (true)
        {
            yield return checkDelay;
            if (GameCenterManager.Autorized)
            {
                DataBaseManager.ExecuteSQLCommand(new SQLCommandGetValues(commandText, HandleCheck, false));
            }
        }
    }

    /// <summary>
    /// Starts from offline, so an empty reply or a parse error reports false. newVersionAvaible
    /// only ever turns true here and is never reset. The comparison matches CheckVersionHandler,
    /// but this ping does not open DataBaseManager's gate.
    /// </summary>
    private void HandleCheck(string[] columns, List<string[]> data)
    {
        isOnline = false;
        if (columns != null && data != null && data.Count > 0)
        {
            int currentVersion = 0;
            try
            {
                for (int i = 0; i < data.Count; i++)
                {
                    int serverVersion = DataBaseManager.VersionToInt(data[i][0]);
                    if (currentVersion < serverVersion)
                    {
                        currentVersion = serverVersion;
                    }
                }
                int gameVersion = DataBaseManager.VersionToInt(Application.version);

                if (gameVersion < currentVersion)
                {
                    newVersionAvaible = true;
                }
                isOnline = true;
            }
            catch (System.Exception e)
            {
                Debug.Log("SQL Check Version error");
                Debug.Log(e);
            }
        }
        OnCheck.Invoke(IsOnline);
    }
}
