using System;
using System.Collections.Generic;
using System.IO;
using PELVIREX;
using UnityEngine;

// Official pictograms, their language data and the user's custom data (CustomData) with its views.
public class Data : MonoBehaviour
{
    public static Data self;

    public static Dictionary<int, Pictogram> pictograms = new Dictionary<int, Pictogram>();
    public static Dictionary<string, PicLanguage> pLanguage = new Dictionary<string, PicLanguage>();
    public static bool hideInvisible;

    public string serverURL = "https://app-server.example/wim";
    public string actualizationURL = "https://www.app.example/";

    private const string defaultLang = "Polish";
    private static CustomData _customData;
    private static bool loaded;
    private static bool saving;

    // Created on first use: UserConfig.Start adds view categories before AppStart runs.
    public static CustomData customData
    {
        get
        {
            if (_customData == null)
                _customData = new CustomData("CustomAppStruct");
            return _customData;
        }
    }

    public static string CurrentLang
    {
        get
        {
            string lang = PlayerPrefs.GetString("Lang");
            return pLanguage.ContainsKey(lang) ? lang : defaultLang;
        }
    }

    public static string CurrentView => customData.CurrentView;

    void Awake()
    {
        self = this;
        // A reloaded scene reads everything from disk again.
        _customData = null;
        loaded = false;
        saving = false;
    }

    public void DownloadActualization()
    {
        Application.OpenURL(actualizationURL);
    }

    #region Start

    public static void AppStart(BoolMethod callback)
    {
        try
        {
            LoadOfficial();
            customData.Load();
            loaded = true;
            customData.MergeCustomData();
            customData.CombineWithChanges();
            customData.SetCustomOrder();
            customData.PrepareStandard();
            UserConfig.LoadSuggestions();
            UserConfig.LoadVisibles();
            PrepareImages();
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
            callback(false);
            return;
        }
        callback(true);
    }

    static void LoadOfficial()
    {
        pictograms = new Dictionary<int, Pictogram>();
        JSONObject json = new JSONObject(Resources.Load("Pictograms").ToString());
        foreach (JSONObject p in json["Pictograms"].list)
        {
            ConnectPictogram(new Pictogram(p));
        }

        pLanguage = new Dictionary<string, PicLanguage>();
        foreach (UnityEngine.Object item in Resources.LoadAll("PictogramLanguages"))
        {
            pLanguage.Add(item.name, LoadLanguage(new JSONObject(item.ToString())));
        }
    }

    static PicLanguage LoadLanguage(JSONObject json)
    {
        PicLanguage language = new PicLanguage();

        foreach (JSONObject n in json["Names"].list)
            language.Names[(int)n["id"].f] = n["name"].str;

        foreach (JSONObject s in json["Synonyms"].list)
        {
            List<string> synonyms = new List<string>();
            foreach (JSONObject synonym in s["synonyms"].list)
                synonyms.Add(synonym.str);
            language.Synonyms[(int)s["id"].f] = synonyms;
        }

        foreach (JSONObject v in json["Verbs"].list)
            language.Verbs[(int)v["id"].f] = new Verb(v["forms"]);

        foreach (JSONObject n in json["Nouns"].list)
            language.Nouns[(int)n["id"].f] = new Noun(n);

        foreach (JSONObject a in json["Adjectives"].list)
            language.Adjectives[(int)a["id"].f] = new Adjective(a["forms"]);

        return language;
    }

    // Official images are not shipped: each one missing gets the blank placeholder.
    static void PrepareImages()
    {
        byte[] blank = Resources.Load<Texture2D>("Images/blank").EncodeToPNG();
        foreach (Pictogram p in pictograms.Values)
        {
            if (p.IsCustom() || string.IsNullOrEmpty(p.image))
                continue;

            for (int i = 0; i < ImageUtility.ImageSizesPaths.Length; i++)
            {
                string path = ImageUtility.GetServerImagePath(p.image, (ImageUtility.ImageSize)i);
                if (!File.Exists(path))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllBytes(path, blank);
                }
            }
        }
    }

    #endregion

    #region Pictograms

    public static void Save()
    {
        // Nothing is written before AppStart has loaded the saved data, so it cannot be overwritten.
        if (loaded && !saving)
        {
            saving = true;
            CommonManager.Coroutine(() =>
            {
                saving = false;
                customData.SaveNow();
            }, 1);
        }
    }

    public static bool IsCustom(int id)
    {
        return id < 0;
    }

    public static bool ConnectPictogram(Pictogram pictogram)
    {
        if (pictograms.ContainsKey(pictogram.id))
            return false;

        pictograms.Add(pictogram.id, pictogram);
        if (pictogram.IsCustom() && !customData.customPictograms.ContainsKey(pictogram.id))
            customData.customPictograms.Add(pictogram.id, pictogram);

        foreach (int parent in pictogram.Parents)
        {
            if (pictograms.ContainsKey(parent) && !pictograms[parent].Children.Contains(pictogram.id))
                pictograms[parent].Children.Add(pictogram.id);
        }

        foreach (int child in pictogram.Children)
        {
            if (pictograms.ContainsKey(child) && !pictograms[child].Parents.Contains(pictogram.id))
                pictograms[child].Parents.Add(pictogram.id);
        }

        return true;
    }

    public static int AddPictogram(int parent)
    {
        return pictograms[parent].AddNewChild();
    }

    public static void RemovePictogram(int id)
    {
        pictograms[id].RemovePictogram();
        Save();
    }

    #endregion

    #region Views

    public static DataReferenceTree GetCurrentView()
    {
        return customData.GetCurrentView();
    }

    public static DataReferenceTree GetView(string id)
    {
        return customData.views.ContainsKey(id) ? customData.views[id] : null;
    }

    public static List<string> GetViewsIDs()
    {
        return customData.GetViewsIDs();
    }

    public static List<string> GetViewsCategories()
    {
        return customData.GetViewsCategories();
    }

    public static DataReferenceTree SetView(string id)
    {
        return customData.SetView(id);
    }

    public static bool ContainsView(string id)
    {
        return customData.ContainsView(id);
    }

    public static DataReferenceTree AddView(string name, string categoryName)
    {
        return customData.AddView(name, categoryName);
    }

    public static DataReferenceTree AddNewView(JSONObject json, string name, string categoryName)
    {
        return customData.AddNewView(json, name, categoryName);
    }

    public static bool RemoveView(string id)
    {
        return customData.RemoveView(id);
    }

    #endregion
}
