/*
 * Keeps translated strings in a serializable string-to-string dictionary inside a Unity asset,
 * behind a static instance that Init sets and Clear resets to null. GetApplicationSystemLanguage
 * reduces the device language to one of the two codes in AVAILABLE_LANGUAGES.
 */
using UnityEngine;
using System.Collections.Generic;
using LocalizationDict;

/// <summary>
/// Localization library.
/// </summary>
[System.Serializable]
public class LocalizationLibrary : ScriptableObject
{
    private static LocalizationLibrary _instance;

    public static LocalizationLibrary instance
    {
        get { return _instance; }
    }

    [SerializeField]
    public int version;

    [SerializeField]
    public StringStringDict dict = new StringStringDict();

    public static string DEFAULT_LANGUAGE = "en";

    public static List<string> AVAILABLE_LANGUAGES = new List<string>() { "ru", "en" };

    public void Init()
    {
        _instance = this;
    }

    public void Clear()
    {
        _instance = null;
    }

    public static string GetApplicationSystemLanguage()
    {
        // Russian, Belarusian and Ukrainian map to ru; every other system language, including
        // unknown, falls back to en.
        switch(Application.systemLanguage)
        {
            case SystemLanguage.Russian:
            case SystemLanguage.Belarusian:
            case SystemLanguage.Ukrainian:
                return "ru";
            default:
                return "en";
        }
    }
    
}

namespace LocalizationDict
{
    /// <summary>
    /// A closed subclass gives Unity a concrete generic type to serialize; Set wraps the key and
    /// value in a pair and passes it to the base Set.
    /// </summary>
    [System.Serializable]
    public class StringStringDict : SerializeDictionary<string, string, StringStringPair>
    {
        public void Set(string key, string value)
        {
            Set(new StringStringPair(key, value));
        }
    }

    [System.Serializable]
    public class StringStringPair : SerializeKeyAndValue<string, string>
    {
        public StringStringPair(string key, string value) : base(key, value) { }
    }
}
