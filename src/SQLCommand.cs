/*
 * Runs one statement against the game server as a UnityWebRequest on a coroutine hosted by a
 * shared hidden object, and reports the reply through the callback given at construction. The
 * statement and its security hash travel in the query, by GET or POST; subclasses decide how the
 * reply fills columns and data. After every reply, failed or not, Send tells DataBaseManager the
 * command is over, so its queue moves on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;


/// <summary>
/// One statement for the game server, run through DataBaseManager's queue. The setting GAME_SERVER, when
/// given, replaces DataBaseManager.ServerAdress.
/// </summary>
public abstract class SQLCommand
{
    /// <summary>
    /// One GameObject, created on first use and kept across scene loads, runs every command's
    /// coroutine.
    /// </summary>
    private static EmptyBehaviour _host;

    protected string[] columns;
    protected List<string[]> data;

    private readonly string _command;
    private readonly Action<string[], List<string[]>> _onReadOver;
    private readonly bool _usePost;

    protected SQLCommand(string command, Action<string[], List<string[]>> onReadOver, bool usePost)
    {
        _command = command;
        _onReadOver = onReadOver;
        _usePost = usePost;
    }

    protected abstract void RequestHandle(UnityWebRequest request);

    public void Execute()
    {
        if (_host == null)
        {
            _host = new GameObject("SQLCommand").AddComponent<EmptyBehaviour>();
            UnityEngine.Object.DontDestroyOnLoad(_host.gameObject);
        }
        _host.StartCoroutine(Send());
    }

    private IEnumerator Send()
    {
        string address = Environment.GetEnvironmentVariable("GAME_SERVER");
        if (string.IsNullOrEmpty(address))
            address = DataBaseManager.ServerAdress;
        string query = DataBaseManager.HttpRequestPrefix + Uri.EscapeDataString(_command) + DataBaseManager.GetSecurityPrefix(_command);
        using (UnityWebRequest request = _usePost ? UnityWebRequest.Post(address, query) : UnityWebRequest.Get(address + query))
        {
            yield return request.SendWebRequest();
            // On a network or HTTP error, columns and data stay null, and the callback still runs
            // with nulls.
            if (request.isNetworkError || request.isHttpError)
            {
                Debug.Log("SQL request error: " + request.error);
            }
            else
            {
                try
                {
                    RequestHandle(request);
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                    columns = null;
                    data = null;
                }
            }
        }
        try
        {
            _onReadOver?.Invoke(columns, data);
        }
        finally
        {
            // Sits in a finally block, so a throwing callback cannot stall the queue.
            DataBaseManager.SQLCommandOver(this);
        }
    }
}

public class SQLCommandGetValues : SQLCommand
{
    public SQLCommandGetValues(string command, Action<string[], List<string[]>> onReadOver = null, bool usePost = false) : base(command, onReadOver, usePost)
    {
    }

    /// <summary>
    /// The first line gives the column names and each later line one row, both split on tabs. A
    /// reply with only a header line leaves data null, which callers treat as no rows.
    /// </summary>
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
