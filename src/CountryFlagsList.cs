/*
 * Loads every flag sprite under Resources/CountryFlags keyed by sprite name, adds English and
 * Russian display names from a tab-separated text asset, and maps SystemLanguage names to country
 * codes from another. Every public getter initializes on demand, so no call order is required.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class CountryFlagsList
{
    private static bool _initialized;
    private static Dictionary<string, CountryFlagInfo> _flags;
    private static Dictionary<string, string> _countryByLang;

    public static void Init()
    {
        if (_initialized)
            return;

        var icons = Resources.LoadAll<Sprite>("CountryFlags/");
        _flags = new Dictionary<string, CountryFlagInfo>();
        for (int i = 0; i < icons.Length; i++)
            _flags.Add(icons[i].name, new CountryFlagInfo { Name = icons[i].name, Icon = icons[i] });
        ParseTranslations();
        LoadCountryByLang();
        aiControlFlag = Resources.Load<Sprite>("aiControlFlag");
        _initialized = true;
    }

    private static Sprite aiControlFlag;

    public static Sprite GetFlag(string name)
    {
        if (!_initialized) Init();

        // "aicontrol" is served from a separate sprite and is checked before the dictionary, so it
        // never needs a flag entry.
        if (string.Equals(name, "aicontrol"))
            return aiControlFlag;

        if (!_flags.ContainsKey(name))
            return null;
        return _flags[name].Icon;
    }

    public static CountryFlagInfo GetFlagInfo(string name)
    {
        if (!_initialized) Init();

        if (!_flags.ContainsKey(name))
            return null;
        return _flags[name];
    }

    public static CountryFlagInfo[] GetAllFlags()
    {
        if (!_initialized) Init();

        return _flags.Values.ToArray();
    }

    public static string GetCountryByLang(SystemLanguage lang)
    {
        if (!_initialized) Init();
        string l = lang.ToString();
        // Languages missing from the mapping fall back to "us".
        return _countryByLang.ContainsKey(l) ? _countryByLang[l] : "us";
    }

    private static void ParseTranslations()
    {
        var translations = Resources.Load<TextAsset>("CountryFlags/countries_loc");
        if (translations != null)
        {
            var strings = translations.text.Split('\n');
            for (int i = 0; i < strings.Length; i++)
            {
                var s = strings[i].Split('\t');
                // Rows need a name and English text; the Russian column s[2] may be missing.
                if (s.Length <= 1) continue;
                // The first column is lowercased before lookup, so it only matches sprites whose
                // names equal the lowercased value.
                var name = s[0].ToLower();
                if (_flags.ContainsKey(name))
                {
                    _flags[name].EnName = s[1];
                    _flags[name].RuName = s.Length > 2 ? s[2] : null;
                }
            }
        }
    }

    private static void LoadCountryByLang()
    {
        _countryByLang = new Dictionary<string, string>();
        var countryByLang = Resources.Load<TextAsset>("CountryFlags/country_language");
        if (countryByLang != null)
        {
            var strings = countryByLang.text.Split('\n');
            for (int i = 0; i < strings.Length; i++)
            {
                var s = strings[i].Split('\t');
                if (s.Length <= 1) continue;
                // Only the first two columns are used, and a repeated language name makes Add
                // throw.
                _countryByLang.Add(s[0], s[1]);
            }
        }
    }

    public class CountryFlagInfo
    {
        public string Name;
        public Sprite Icon;

        public string EnName;
        public string RuName;
    }
}
