/*
 * Translates the Polish text written in the code into the current language through the Lang
 * tables: a text that is a value of the Polish table (or one of its keys) stands for that key,
 * and the current language's text for the key is returned. Text that is in no table comes back
 * unchanged. The Polish table is read from the copy Lang keeps under Languages.
 */
using System.Collections.Generic;
using System.IO;
using PELVIREX;
using UnityEngine;

public static class TextTranslationModule
{
    const string sourceLanguage = "Polish";

    /// <summary>
    /// Polish text (a value, or a key itself) to its key; null until the table is read.
    /// </summary>
    static Dictionary<string, string> keys;

    /// <summary>
    /// Tables read from those copies, by language; emptied with keys.
    /// </summary>
    static Dictionary<string, Language> tables = new Dictionary<string, Language>();

    public static string GetWord(string text)
    {
        if (Lang.self == null)
            return text;
        return GetWordInLanguage(text, Lang.GetCurrentLanguage());
    }

    public static string GetWordInLanguage(string text, string language)
    {
        if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(language) || Lang.self == null)
            return text;
        string key = FindKey(text);
        if (key == null || !Lang.GetAvailableLanguages().Contains(language))
            return text;
        string translated = Lang.GetFromOldDictionary(key, Lang.CaseType.original, language);
        // A table without the key gives the key back: the text is then kept.
        if (translated == key && key != text && !Table(language).HasKey(key))
            return text;
        return translated;
    }

    /// <summary>
    /// Called after the language or the tables changed: the Polish table is read again.
    /// </summary>
    public static void ChangeLanguage()
    {
        keys = null;
        tables.Clear();
    }

    static Language Table(string language)
    {
        Language table;
        if (!tables.TryGetValue(language, out table))
        {
            string path = Path.Combine(Application.persistentDataPath, "Languages", language);
            if (!File.Exists(path))
                return null;
            table = tables[language] = new Language(path);
        }
        return table;
    }

    static string FindKey(string text)
    {
        if (keys == null)
        {
            Language source = Table(sourceLanguage);
            if (source == null)
                return null;
            Dictionary<string, string> sentences = source.GetAll();
            keys = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> item in sentences)
                if (!string.IsNullOrEmpty(item.Value) && !keys.ContainsKey(item.Value))
                    keys.Add(item.Value, item.Key);
            foreach (KeyValuePair<string, string> item in sentences)
                if (!keys.ContainsKey(item.Key))
                    keys.Add(item.Key, item.Key);
        }
        string key;
        return keys.TryGetValue(text, out key) ? key : null;
    }
}
