using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Texts by key from Resources/Localization (key, tab, text a line); an unknown key is shown as it is.
/// </summary>
public static class Localizator
{
    private static Dictionary<string, string> _texts;

    public static string s(string key)
    {
        if (_texts == null)
        {
            _texts = new Dictionary<string, string>();
            foreach (var line in Resources.Load<TextAsset>("Localization").text.Split('\n'))
            {
                var parts = line.TrimEnd('\r').Split('\t');
                if (parts.Length > 1)
                    _texts[parts[0]] = parts[1].Replace("\\n", "\n");
            }
        }
        string text;
        return key != null && _texts.TryGetValue(key, out text) ? text : key;
    }
}
