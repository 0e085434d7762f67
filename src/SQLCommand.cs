using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;


public class SQLCommandGetValues : SQLCommand
{
    public SQLCommandGetValues(string command, Action<string[], List<string[]>> onReadOver = null, bool usePost = false) : base(command, onReadOver, usePost)
    {
    }

    protected override void RequestHandle(UnityWebRequest request)
    {
        string[] response = request.downloadHandler.text.Split('\n');
        if (response.Length < 1)
        {
            Debug.Log("SQL ERROR: data is empty");
            return;
        }
        columns = response[0].Split('\t');
        if (response.Length > 1)
        {
            data = new List<string[]>(response.Length - 1);
            for (int i = 1; i < response.Length; i++)
            {
                data.Add(response[i].Split('\t'));
            }
        }
    }
}


public class SQLCommandSendOnly : SQLCommand
{
    public SQLCommandSendOnly(string command, Action<string[], List<string[]>> onReadOver = null, bool usePost = false) : base(command, onReadOver, usePost)
    {
    }

    protected override void RequestHandle(UnityWebRequest request)
    {

    }
}

public class EmptyBehaviour : MonoBehaviour
{
}
