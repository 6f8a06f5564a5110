/*
 * AppStart builds the static state in a fixed order: official pictograms and languages from
 * Resources, then the saved custom data with its merges, ordering and standard book, then
 * suggestions, visibles and placeholder images. It reports success or failure through its
 * callback. Every pictogram lives in one static id-keyed dictionary, reached through
 * ConnectPictogram, which also links parents and children. View calls pass straight through to
 * customData. Package imports unpack into a temporary folder, recreate the used custom pictograms
 * under new ids, remap the imported books or tables to them, delete the folder and hand the result
 * to done.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PELVIREX;
using UnityEngine;

// Official pictograms, their language data and the user's custom data (CustomData) with its views.
public class Data : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the latest Data component; all other state here is static.
    /// </summary>
    public static Data self;

    /// <summary>
    /// Holds official and custom pictograms keyed by id. LoadOfficial replaces the whole
    /// dictionary.
    /// </summary>
    public static Dictionary<int, Pictogram> pictograms = new Dictionary<int, Pictogram>();
    public static Dictionary<string, PicLanguage> pLanguage = new Dictionary<string, PicLanguage>();
    public static bool hideInvisible;

    public string serverURL = "https://app-server.example/wim";
    /// <summary>
    /// Opened in the browser by DownloadActualization.
    /// </summary>
    public string actualizationURL = "https://www.app.example/";

    private const string defaultLang = "Polish";
    private static CustomData _customData;
    /// <summary>
    /// loaded gates Save until saved data has been read; saving marks a save already requested.
    /// </summary>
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
            // A saved language with no loaded PicLanguage falls back to defaultLang.
            return pLanguage.ContainsKey(lang) ? lang : defaultLang;
        }
    }

    public static string CurrentView => customData.CurrentView;

    void Awake()
    {
        self = this;
        // A reloaded scene reads everything from disk again.
        _customData = null;
        // Cleared so a reloaded scene writes nothing until AppStart loads again.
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
            // The first exception stops the remaining steps. It is logged, the load bar is stopped
            // and the callback gets false; anything already loaded stays in place.
            LoadOfficial();
            customData.Load();
            // Set straight after Load, so a Save requested by the later steps can write.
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
            LoadBar.Stop();
            callback(false);
            return;
        }
        // The load bar is stopped on both paths before the callback runs.
        LoadBar.Stop();
        callback(true);
    }

    static void LoadOfficial()
    {
        // A new dictionary drops earlier entries. Because ConnectPictogram skips known ids, the
        // first entry for a repeated id wins.
        pictograms = new Dictionary<int, Pictogram>();
        JSONObject json = new JSONObject(Resources.Load("Pictograms").ToString());
        foreach (JSONObject p in json["Pictograms"].list)
        {
            ConnectPictogram(new Pictogram(p));
        }

        pLanguage = new Dictionary<string, PicLanguage>();
        foreach (UnityEngine.Object item in Resources.LoadAll("PictogramLanguages"))
        {
            // Each asset's name becomes the language key; a repeated name makes Add throw.
            pLanguage.Add(item.name, LoadLanguage(new JSONObject(item.ToString())));
        }
    }

    static PicLanguage LoadLanguage(JSONObject json)
    {
        PicLanguage language = new PicLanguage();

        // Ids arrive as JSON floats and are truncated to int; a later entry with the same id
        // overwrites an earlier one.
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
        // Encoded once and written for every missing file.
        byte[] blank = Resources.Load<Texture2D>("Images/blank").EncodeToPNG();
        foreach (Pictogram p in pictograms.Values)
        {
            if (p.IsCustom() || string.IsNullOrEmpty(p.image))
                continue;

            // One file per size in ImageSizesPaths. Files that already exist are left alone, so
            // only missing sizes get the placeholder.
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
                // Cleared before SaveNow, so a Save requested during or after the write schedules
                // another one.
                saving = false;
                customData.SaveNow();
            }, 1);
        }
    }

    public static bool IsCustom(int id)
    {
        // Negative ids are custom pictograms; zero and positive ids are official.
        return id < 0;
    }

    public static bool ConnectPictogram(Pictogram pictogram)
    {
        // A repeated id returns false, leaves the stored pictogram as it is and links nothing.
        if (pictograms.ContainsKey(pictogram.id))
            return false;

        pictograms.Add(pictogram.id, pictogram);
        // Custom pictograms are also registered in customData.customPictograms.
        if (pictogram.IsCustom() && !customData.customPictograms.ContainsKey(pictogram.id))
            customData.customPictograms.Add(pictogram.id, pictogram);

        // Links follow only the lists of the pictogram being connected: each listed parent or
        // child already loaded gets the back-link, without duplicates. A parent connected later
        // links only if its own Children list names this pictogram.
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
        // Returns the id of the child created under parent.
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

    #region Packages

    // A book or table package is an Archivizer archive laid out as persistentDataPath is: books in
    // Views/<file> (DataReferenceTree JSON), tables in Commands/views (a JSON list of tables), the
    // custom pictograms they use in CustomAppStruct ({"Pictograms":[...]}), their images in
    // CustomImages/<size>/<image> and the tables' recordings in Audios/<file>. The header is not read.
    // done gets the (last) imported book or table, or null on failure.
    public static void ImportDrtPackage(string gzipFile, ObjectMethod done, StringMethod log, bool newAuthor)
    {
        ImportPackage(gzipFile, done, log, (folder) =>
        {
            List<JSONObject> books = new List<JSONObject>();
            List<int> used = new List<int>();
            foreach (string file in Directory.GetFiles(Path.Combine(folder, "Views")))
            {
                // All books are read first so that the pictogram ids they reference are known
                // before any custom pictogram is created.
                JSONObject json = new JSONObject(File.ReadAllText(file), -2, false, false);
                books.Add(json);
                foreach (JSONObject reference in json["References"].list)
                    used.Add((int)reference["pictogramID"].f);
            }

            Dictionary<int, int> ids = ImportPictograms(folder, used, newAuthor);
            DataReferenceTree view = null;
            foreach (JSONObject json in books)
            {
                // A missing or empty category becomes "Views", and a missing name becomes an empty
                // name.
                string category = json["Category"] != null && !string.IsNullOrEmpty(json["Category"].str) ? json["Category"].str : "Views";
                view = AddNewView(json, json["Name"] != null ? json["Name"].str : "", category);
                // References whose id is not in the map, such as official pictograms, keep their
                // id.
                foreach (PictogramReference reference in view.references.Values)
                {
                    if (ids.ContainsKey(reference.pictogramID))
                        reference.pictogramID = ids[reference.pictogramID];
                }
            }
            // The last book added is returned. A Views folder with no files gives null, and a
            // missing folder throws, which ImportPackage turns into null.
            return view;
        });
    }

    public static void ImportCmdPackage(string gzipFile, ObjectMethod done, StringMethod log, bool newAuthor)
    {
        ImportPackage(gzipFile, done, log, (folder) =>
        {
            List<CommandView> tables = new List<CommandView>();
            List<int> used = new List<int>();
            foreach (JSONObject json in new JSONObject(File.ReadAllText(Path.Combine(folder, "Commands", "views"))).list)
            {
                CommandView table = new CommandView(json);
                tables.Add(table);
                foreach (CommandPictogram command in table.commands)
                    used.Add(command.pictogramID);
            }

            Dictionary<int, int> ids = ImportPictograms(folder, used, newAuthor);
            CommandView result = null;
            foreach (CommandView table in tables)
            {
                foreach (CommandPictogram command in table.commands)
                {
                    if (ids.ContainsKey(command.pictogramID))
                        command.pictogramID = ids[command.pictogramID];

                    // Recordings are found by file name alone under Audios, after backslashes are
                    // turned into slashes. Each one found is copied under a unique name into
                    // persistentDataPath/Audios; a missing one leaves audioPath as it was.
                    string audio = string.IsNullOrEmpty(command.audioPath) ? null : Path.Combine(folder, "Audios", Path.GetFileName(command.audioPath.Replace('\\', '/')));
                    if (audio != null && File.Exists(audio))
                    {
                        command.audioPath = Path.Combine(Application.persistentDataPath, "Audios", CommonManager.GetUniqueString() + Path.GetExtension(audio));
                        IO.CopyFile(audio, command.audioPath);
                    }
                }
                View_Communicate.Instance.AddTableExternaly(table);
                result = table;
            }
            return result;
        });
    }

    static void ImportPackage(string gzipFile, ObjectMethod done, StringMethod log, Func<string, object> import)
    {
        // A unique folder per import keeps two imports from sharing files.
        string folder = Path.Combine(Application.persistentDataPath, "tempPackage_" + CommonManager.GetUniqueString());
        Archivizer.UnpackArchive(gzipFile, folder, log, (header) =>
        {
            object result = null;
            try
            {
                // A null header skips the import. An exception is logged and leaves result null.
                // Either way the folder is deleted before done receives the result.
                if (header != null)
                    result = import(folder);
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            done(result);
        }, null);
    }

    // The package's custom pictograms that are used become new custom pictograms under the root, as a
    // downloaded pictogram does; gives back old id -> new id.
    static Dictionary<int, int> ImportPictograms(string folder, List<int> used, bool newAuthor)
    {
        Dictionary<int, int> ids = new Dictionary<int, int>();
        string structFile = Path.Combine(folder, "CustomAppStruct");
        if (!File.Exists(structFile))
            return ids;

        foreach (JSONObject json in new JSONObject(File.ReadAllText(structFile), -2, false, false)["Pictograms"].list)
        {
            int oldID = (int)json["id"].f;
            // Pictograms no imported book or table uses are skipped, and for a repeated id only
            // the first entry counts.
            if (!used.Contains(oldID) || ids.ContainsKey(oldID))
                continue;

            // Created as a new child of pictogram 0, passing newAuthor through.
            Pictogram p = pictograms[pictograms[0].AddNewChild(json, null, newAuthor)];
            ids.Add(oldID, p.id);
            // Images that ServerImagesReco does not recognise are copied for each size found in
            // the package and renamed to <new id>.jpg; sizes the package lacks are skipped.
            if (!string.IsNullOrEmpty(p.image) && !ImageUtility.ServerImagesReco(p.image))
            {
                string image = p.id + ".jpg";
                for (int i = 0; i < ImageUtility.ImageSizesPaths.Length; i++)
                {
                    string source = Path.Combine(folder, "CustomImages", ImageUtility.ImageSizesPaths[i], p.image);
                    if (File.Exists(source))
                        IO.CopyFile(source, ImageUtility.GetCustomImagePath(image, (ImageUtility.ImageSize)i));
                }
                p.image = image;
            }
        }
        // One Save covers all the pictograms created above.
        Save();
        return ids;
    }

    #endregion
}
