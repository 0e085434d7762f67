using System.Text;
using UnityEngine;

public static class NameGenerator
{
    /// <summary>
    /// First name + second name + either a two-digit number or a year 1919..2018; stray CR, LF and
    /// tab left by line splitting are removed.
    /// </summary>
    public static string GetName()
    {
        StringBuilder result = new StringBuilder();

        string[] f = LoadNames("FirstNames");
        if (f != null && f.Length > 0)
            result.Append(f[Random.Range(0, f.Length)]);

        f = LoadNames("SecondNames");
        if (f != null && f.Length > 0)
            result.Append(f[Random.Range(0, f.Length)]);

        int z = Random.Range(0, 100);
        if (Random.value > 0.5f)
        {
            result.Append(z.ToString("00"));
        }
        else
        {
            z += 1919;
            result.Append(z.ToString("0000"));
        }
        for (int i = 0; i < result.Length; i++)
        {
            if (result[i] == '\r' || result[i] == '\t' || result[i] == '\n')
            {
                result.Remove(i, 1);
                // Steps back so the character shifted into this slot is checked.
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
