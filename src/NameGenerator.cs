/*
 * Builds a random name by joining a random line from the FirstNames and SecondNames text assets,
 * then appending either a two-digit number 00–99 or a four-digit number 1919–2018. Lines are split
 * only on '\n', so stray CR, tab and LF characters are stripped at the end.
 */
using System.Text;
using UnityEngine;

public static class NameGenerator
{
    public static string GetName()
    {
        StringBuilder result = new StringBuilder();

        string[] names = LoadNames("FirstNames");
        if (names != null && names.Length > 0)
            result.Append(names[Random.Range(0, names.Length)]);

        names = LoadNames("SecondNames");
        if (names != null && names.Length > 0)
            result.Append(names[Random.Range(0, names.Length)]);

        // The integer Random.Range excludes its upper bound, giving 0..99.
        int number = Random.Range(0, 100);
        if (Random.value > 0.5f)
        {
            result.Append(number.ToString("00"));
        }
        else
        {
            number += 1919;
            result.Append(number.ToString("0000"));
        }
        // Removing a character shifts the rest left, so i-- rechecks the same index.
        for (int i = 0; i < result.Length; i++)
        {
            if (result[i] == '\r' || result[i] == '\t' || result[i] == '\n')
            {
                result.Remove(i, 1);
                i--;
            }
        }
        return result.ToString();
    }

    private static string[] LoadNames(string fileName)
    {
        var names = Resources.Load<TextAsset>(fileName);
        if (names != null)
            return names.text.Split('\n');
        return null;
    }
}
