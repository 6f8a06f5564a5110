/*
 * Keeps a user's customisations on top of the shared pictogram catalogue in Data.pictograms:
 * custom pictograms, per-pictogram changes, custom child orderings, verb/noun/adjective settings,
 * and named views (DataReferenceTree) grouped into categories. The constructor fixes the struct
 * file path, loads one view per file in the persistent "Views" folder and picks the current view,
 * creating an in-memory "Standard" view when there are none. Load fills the dictionaries from the
 * struct file. MergeCustomData, CombineWithChanges and SetCustomOrder then apply them to
 * Data.pictograms, and SaveNow writes them back through GetJsonNoChildren. A persisted negative
 * counter hands out ids, and CustomChanges and CustomOrder round-trip their public fields through
 * JsonUtility text.
 */
#pragma warning disable CS1591
using Bifrost;
using PELVIREX;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class CustomData
{
    #region Variables

    /// <summary>
    /// Folder and file names under the persistent data path. AllParts appends imagesParts after
    /// these, and PartsWithoutImages returns this same array instance, so a caller that edits it
    /// changes the stored list.
    /// </summary>
    [SerializeField]
    private string[] parts = new string[] { "Config", "CONFIG", "CustomAppStruct", "GridsConfig", "Views", "Messanger", "Passport", "Statistics", "Tasks", "Views", "PDF", "Commands", "Audios" };
    [SerializeField]
    private string[] imagesParts = new string[] { "CustomImages" };
    public string viewsPath = "Views";
    private string customStructPath;

    // Data
    public Dictionary<int, Pictogram> customPictograms = new Dictionary<int, Pictogram>();
    public Dictionary<int, CustomChanges> changes = new Dictionary<int, CustomChanges>();
    public Dictionary<int, CustomOrder> order = new Dictionary<int, CustomOrder>();
    public Dictionary<int, Verb> Verbs = new Dictionary<int, Verb>();
    public Dictionary<int, Adjective> Adjectives = new Dictionary<int, Adjective>();
    public Dictionary<int, Noun> Nouns = new Dictionary<int, Noun>();

    // Views
    public Dictionary<string, DataReferenceTree> views = new Dictionary<string, DataReferenceTree>();
    public Dictionary<string, List<string>> viewsCategories = new Dictionary<string, List<string>>();
    private string _currentView;

    /// <summary>
    /// Source of negative ids for new custom items. GetCounter post-decrements it, so the first
    /// call returns -2 and leaves -3. Load overwrites it with the saved "Counter" value.
    /// </summary>
    private int counter = -2;

    #endregion

    #region Properties

    public string[] AllParts
    {
        get
        {
            // Allocates a fresh array on every get, with parts first and imagesParts after. With
            // the defaults that is 13 + 1 = 14 names, the last being "CustomImages".
            string[] fullParts = new string[parts.Length + imagesParts.Length];
            parts.CopyTo(fullParts, 0);
            imagesParts.CopyTo(fullParts, parts.Length);
            return fullParts;
        }
    }
    public string[] PartsWithoutImages => parts;
    public string CurrentView => _currentView;

    #endregion

    #region Management

    /// <summary>
    /// Deletes the struct file named "CustomAppStruct" and recursively deletes the image, grid and
    /// view folders that exist, then reloads the scene so everything is rebuilt from the emptied
    /// storage.
    /// </summary>
    public void ClearCustoms()
    {
        // Delete All Folders
        File.Delete(Path.Combine(Application.persistentDataPath, "CustomAppStruct"));
        foreach (string folder in new[] { "CustomImages", "GridsConfig", "Views" })
        {
            string path = Path.Combine(Application.persistentDataPath, folder);
            if (Directory.Exists(path))
                Directory.Delete(path, true);
        }

        // Reload data
        Config_CYRORIX.ReloadScene();
    }

    public CustomData(string customStructFileName)
    {
        // The struct path is set before the views are prepared. PrepareViews also turns the public
        // viewsPath from a relative folder name into an absolute path.
        PrepareCustomData(customStructFileName);
        PrepareViews();
    }

    private void PrepareCustomData(string customStructFileName)
    {
        this.customStructPath = Path.Combine(Application.persistentDataPath, customStructFileName);
    }

    private void PrepareViews()
    {
        viewsPath = Path.Combine(Application.persistentDataPath, viewsPath);
        // Load existing views
        if (Directory.Exists(viewsPath))
        {
            DirectoryInfo viewsDirInfo = new DirectoryInfo(viewsPath);
            FileInfo[] views = viewsDirInfo.GetFiles();
            foreach (FileInfo v in views)
            {
                // Each file becomes a view keyed by its file name. Registering it under its
                // category can call Data.Save when that category is new.
                DataReferenceTree view = new DataReferenceTree(v.Name, this, "Views");
                this.views.Add(v.Name, view);
                AddViewToCategory(v.Name, view.Category);
            }
        }
        // Set or create standard view
        if (views.Count > 0)
        {
            // A remembered "CurrentView" is kept only if a loaded view has that key. Otherwise the
            // first view met while enumerating the dictionary becomes current and is written back
            // to PlayerPrefs by SetCurrentView.
            if (PlayerPrefs.HasKey("CurrentView"))
            {
                _currentView = PlayerPrefs.GetString("CurrentView");
                if (views.ContainsKey(_currentView))
                {
                    return;
                }
            }
            foreach (KeyValuePair<string, DataReferenceTree> v in views)
            {
                SetCurrentView(v.Key);
                break;
            }
        }
        else
        {
            // With no view files, "Standard" is created only in memory in category "Views". It is
            // not written to PlayerPrefs here.
            _currentView = "Standard";
            DataReferenceTree standardView = new DataReferenceTree(_currentView, this, "Views");
            views.Add(_currentView, standardView);
            AddViewToCategory(_currentView, "Views");
        }

    }

    /// <summary>
    /// Fills the Standard view only while it has at most one reference, so later calls leave a
    /// populated view alone. Indexing Data.pictograms throws KeyNotFoundException if any of these
    /// ids is absent.
    /// </summary>
    public void PrepareStandard()
    {
        // Adjust standard if necesary
        if (views.ContainsKey("Standard") && views["Standard"].references.Count <= 1)
        {
            DataReferenceTree standard = views["Standard"];
            standard.AddChild(0, Data.pictograms[1071], true);
            standard.AddChild(0, Data.pictograms[1072], true);
            standard.AddChild(0, Data.pictograms[1073], true);
            standard.AddChild(0, Data.pictograms[1074], true);
            standard.AddChild(0, Data.pictograms[(int)ServerConnection.StandardViewPictograms.Computer], true);
            standard.AddChild(0, Data.pictograms[(int)ServerConnection.StandardViewPictograms.Phone], true);
            standard.AddChild(0, Data.pictograms[(int)ServerConnection.StandardViewPictograms.AAC], true);
            standard.AddChild(0, Data.pictograms[(int)ServerConnection.StandardViewPictograms.ToAdminOptions], true);
        }
    }

    /// <summary>
    /// Creates the category on demand and lists the id once, so repeated calls add no duplicates.
    /// </summary>
    private void AddViewToCategory(string id, string categoryName)
    {
        AddViewCategory(categoryName);
        if (!viewsCategories[categoryName].Contains(id))
            viewsCategories[categoryName].Add(id);

    }

    /// <summary>
    /// Data.Save runs only when a new category is actually created. An existing name is a no-op.
    /// </summary>
    public void AddViewCategory(string categoryName)
    {
        if (!viewsCategories.ContainsKey(categoryName))
        {
            viewsCategories.Add(categoryName, new List<string>());
            Data.Save();
        }
    }

    public void RemoveViewCategory(string categoryName)
    {
        if (viewsCategories.ContainsKey(categoryName))
        {
            // The ids are copied into a queue first because RemoveView edits category lists
            // through RemoveViewFromCategory, and editing a List while enumerating it throws.
            // RemoveView never deletes the last remaining view, so that view can outlive the
            // category key dropped below.
            Queue views = new Queue();
            foreach (string view in viewsCategories[categoryName])
            {
                views.Enqueue(view);
            }
            while (views.Count > 0)
            {
                RemoveView(views.Dequeue() as string);
            }
            viewsCategories.Remove(categoryName);
            Data.Save();
        }
    }

    public void MoveViewToCategory(string id, string categoryName)
    {
        if (views.ContainsKey(id))
        {
            // Compares against the view's own Category. When they differ, the id is taken out of
            // that category's list and added to the target, which is created if missing.
            if (views[id].Category != categoryName)
            {
                RemoveViewFromCategory(id);
                AddViewToCategory(id, categoryName);
            }
        }
        else
        {
            Debug.LogWarning("There is no view with id: " + id);
        }
    }

    private void RemoveViewFromCategory(string id)
    {
        // Indexes views[id] directly, so the id must exist. Both callers check this first.
        if (viewsCategories.ContainsKey(views[id].Category))
            viewsCategories[views[id].Category].Remove(id);
    }

    private void SetCurrentView(string currentView)
    {
        _currentView = currentView;
        // Persists the choice under the key that PrepareViews reads at startup.
        PlayerPrefs.SetString("CurrentView", _currentView);
    }

    public DataReferenceTree AddView(string drtName, string categoryName = "Views")
    {
        AddViewCategory(categoryName);
        // The dictionary key is the tree's StructID, not drtName. Dictionary.Add throws
        // ArgumentException on a duplicate StructID. No save happens here.
        DataReferenceTree view = new DataReferenceTree(this, drtName, categoryName);
        AddViewToCategory(view.StructID, categoryName);
        views.Add(view.StructID, view);
        return view;
    }

    /// <summary>
    /// Builds the view from JSON, registers it and its category, and by default saves at once.
    /// Passing saveIt false lets a caller batch several imports before one save.
    /// </summary>
    public DataReferenceTree AddNewView(JSONObject json, string drtName, string categoryName, bool saveIt = true)
    {
        DataReferenceTree view = new DataReferenceTree(json, this, drtName, true);
        AddViewCategory(categoryName);
        views.Add(view.StructID, view);
        AddViewToCategory(view.StructID, categoryName);
        if (saveIt)
            Data.Save();
        return view;
    }

    public bool RemoveView(string id)
    {
        // Refuses to delete the only view, so at least one always remains once any exist. Returns
        // false for unknown ids as well. Otherwise the view's backing file at StructPath is
        // deleted too.
        if (views.Count > 1 && views.ContainsKey(id))
        {
            RemoveViewFromCategory(id);
            File.Delete(views[id].StructPath);
            views.Remove(id);
            return true;
        }
        return false;
    }

    public List<string> GetViewsIDs()
    {
        // Returns a new list, so callers can change it without affecting the dictionary.
        return views.Keys.ToList();
    }

    public List<string> GetViewsCategories()
    {
        return viewsCategories.Keys.ToList();
    }

    /// <summary>
    /// For an unknown id this returns null and leaves the current view unchanged.
    /// </summary>
    public DataReferenceTree SetView(string id)
    {
        if (views.ContainsKey(id))
        {
            SetCurrentView(id);
            return views[id];
        }
        Debug.Log("There is no view with id " + id);
        return null;
    }

    public DataReferenceTree GetCurrentView()
    {
        // Returns null when the remembered name no longer matches a view, for example after that
        // view was removed.
        if (views.ContainsKey(_currentView))
        {
            return views[_currentView];
        }
        else
        {
            Debug.Log("There is no view named " + _currentView);
        }
        return null;
    }

    public void ClearMissingsInViews()
    {
        foreach (KeyValuePair<string, DataReferenceTree> view in views)
        {
            view.Value.ClearMissings();
        }
    }

    public bool ContainsView(string id)
    {
        return views.ContainsKey(id);
    }

    public bool ContainsViewCategory(string categoryName)
    {
        return viewsCategories.ContainsKey(categoryName);
    }

    #endregion

    #region Data Managment

    /// <summary>
    /// Returns the current value, then decrements: -2, -3, -4… Because the value is saved, new ids
    /// keep going below those already used.
    /// </summary>
    public int GetCounter()
    {
        return counter--;
    }

    public int GetLastId()
    {
        // Returns the next id that GetCounter will hand out. After GetCounter returns -2, this
        // gives -3.
        return counter;
    }

    public void SaveNow()
    {
        // Only the struct data is written to customStructPath. View trees are not part of this
        // JSON.
        Config_CYRORIX.MarkChanges();

        // save custom struct
        JSONObject json = GetJsonNoChildren();
        IO.SaveToFile(customStructPath, json.ToString());
    }

    public void MergeCustomData()
    {
        // Each custom pictogram is handed to Data.ConnectPictogram to join the shared catalogue.
        foreach (KeyValuePair<int, Pictogram> p in customPictograms)
        {
            Data.ConnectPictogram(p.Value);
        }
    }

    public void CombineWithChanges()
    {
        foreach (KeyValuePair<int, CustomChanges> change in changes)
        {
            // Changes for pictograms missing from the catalogue are skipped. Only new parents and
            // the image are applied here, and Synonyms are not read.
            if (Data.pictograms.ContainsKey(change.Key))
            {
                Pictogram p = Data.pictograms[change.Key];

                // combine
                CombineNewParents(p, change.Value.newParents);
                CombineImages(p, change.Value.newImage);
            }
        }
    }

    /// <summary>
    /// Links each known parent both ways and checks for existing links first, so repeating the
    /// merge adds no duplicates. Unknown parent ids are ignored.
    /// </summary>
    private void CombineNewParents(Pictogram pictogram, List<int> newParents)
    {
        foreach (int parentId in newParents)
        {
            if (Data.pictograms.ContainsKey(parentId))
            {
                Pictogram parent = Data.pictograms[parentId];

                if (!parent.Children.Contains(pictogram.id))
                    parent.Children.Add(pictogram.id);
                if (!pictogram.Parents.Contains(parentId))
                    pictogram.Parents.Add(parentId);
            }
        }
    }

    private void CombineImages(Pictogram pictogram, string newImage)
    {
        // A null or empty newImage keeps the pictogram's current image.
        if (!string.IsNullOrEmpty(newImage))
        {
            pictogram.image = newImage;
        }
    }

    /// <summary>
    /// Listed children that still exist come first in their stored order, followed by the remaining
    /// children in their existing order. Example: stored [5,3,9] and children [3,4,5] give [5,3]
    /// then [5,3,4]. Because that differs from the stored list, a save is forced once after the
    /// loop.
    /// </summary>
    public void SetCustomOrder()
    {
        bool forceSave = false;
        foreach (KeyValuePair<int, CustomOrder> pair in order)
        {
            if (Data.pictograms.ContainsKey(pair.Key))
            {
                // Custom order literal
                List<int> fullOrder = new List<int>();
                Pictogram p = Data.pictograms[pair.Key];
                // set new, custom order:
                for (int i = 0; i < pair.Value.children.Count; i++)
                {
                    if (p.Children.Contains(pair.Value.children[i]))
                    {
                        fullOrder.Add(pair.Value.children[i]);
                    }
                }
                // children the stored order does not list follow the listed ones
                fullOrder.AddRange(p.Children.Where(child => !fullOrder.Contains(child)));
                forceSave = forceSave || !pair.Value.children.SequenceEqual(fullOrder);
                p.Children = fullOrder;
                // After this, the pictogram and the stored order share the same list instance, so
                // an edit to one shows in the other.
                pair.Value.children = fullOrder;
            }
        }
        if (forceSave)
            Data.Save();
    }

    #region JSON

    /// <summary>
    /// Builds the object SaveNow writes: arrays of custom pictograms, changes and orders, category
    /// names only, and the word settings. Category membership is not stored, because PrepareViews
    /// rebuilds it from the view files.
    /// </summary>
    public JSONObject GetJsonNoChildren()
    {
        JSONObject json = new JSONObject();
        JSONObject pictograms = new JSONObject();
        JSONObject cchanges = new JSONObject();
        JSONObject verbsObject = new JSONObject();
        JSONObject nounsObject = new JSONObject();
        JSONObject adjectivesObject = new JSONObject();
        JSONObject order = new JSONObject();
        JSONObject viewsCategories = new JSONObject();

        // Save costum pictograms
        foreach (KeyValuePair<int, Pictogram> p in customPictograms)
            pictograms.Add(p.Value.GetJson(false, false));

        // Save changes pictograms
        foreach (KeyValuePair<int, CustomChanges> p in changes)
            cchanges.Add(p.Value.GetJson());

        // Save custom ordering
        foreach (KeyValuePair<int, CustomOrder> p in this.order)
            order.Add(p.Value.GetJson());

        // Save views categories
        foreach (KeyValuePair<string, List<string>> p in this.viewsCategories)
            viewsCategories.Add(p.Key);

        // Save Configs
        foreach (KeyValuePair<int, Verb> v in Verbs)
        {
            JSONObject vConfig = v.Value.GetJson();
            // The dictionary key is not part of the config object, so it is added as a string "id"
            // field. Load reads it back with int.Parse.
            vConfig.AddField("id", v.Key.ToString());
            verbsObject.Add(vConfig);
        }

        foreach (KeyValuePair<int, Noun> n in Nouns)
        {
            JSONObject nConfig = n.Value.GetJson();
            nConfig.AddField("id", n.Key.ToString());
            nounsObject.Add(nConfig);
        }

        foreach (KeyValuePair<int, Adjective> ad in Adjectives)
        {
            JSONObject adConfig = ad.Value.GetJson();
            adConfig.AddField("id", ad.Key.ToString());
            adjectivesObject.Add(adConfig);
        }

        // Save counter (clears out collisions)
        json.AddField("Pictograms", pictograms);
        json.AddField("Changes", cchanges);
        json.AddField("Order", order);
        json.AddField("ViewsCategories", viewsCategories);
        json.AddField("Verbs", verbsObject);
        json.AddField("Nouns", nounsObject);
        json.AddField("Adjectives", adjectivesObject);
        // Saving the counter lets the next session continue below the ids already issued.
        json.AddField("Counter", counter);

        return json;
    }

    public void Load()
    {
        string data = IO.ReadFromFile(customStructPath);
        // A missing or empty file leaves all the defaults. Each section below replaces its
        // dictionary only when the key exists and holds a list.
        if (!string.IsNullOrEmpty(data))
        {
            JSONObject json = new JSONObject(data, -2, false, false);

            // JSON numbers are read as the float field f and truncated to int.
            counter = (int)json["Counter"].f;

            JSONObject ja = json["Pictograms"];
            if (ja != null)
            {
                if (ja.list != null)
                {
                    customPictograms = new Dictionary<int, Pictogram>(ja.list.Count);
                    for (int i = 0; i < ja.list.Count; i++)
                    {
                        Pictogram p = new Pictogram(ja.list[i]);
                        // An empty author marks an official pictogram, whose original id is set to
                        // its own id.
                        if (string.IsNullOrEmpty(p.author)) // case: official pictogram
                            p.SetOryginalID(p.id);
                        // Size data is rebuilt from disk when absent. For each size index, the
                        // byte length of an existing server image file is added, and missing files
                        // are skipped, so the list can hold fewer entries than there are sizes.
                        if (p.imagesizes == null)
                        {
                            p.imagesizes = new List<int>(ImageUtility.ImageSizesPaths.Length);
                            for (int j = 0; j < ImageUtility.ImageSizesPaths.Length; j++)
                            {
                                if (p.image != null)
                                {
                                    string imagePath = ImageUtility.GetServerImagePath(p.image, (ImageUtility.ImageSize)j);
                                    if (File.Exists(imagePath))
                                    {
                                        p.imagesizes.Add(IO.BytesFromFile(imagePath).Length);
                                    }
                                }
                            }
                        }

                        // Dictionary.Add throws ArgumentException if two saved pictograms share an
                        // id.
                        customPictograms.Add(p.id, p);
                    }
                }
            }
            ja = json["Changes"];
            if (ja != null)
            {
                if (ja.list != null)
                {
                    changes = new Dictionary<int, CustomChanges>(ja.list.Count);
                    for (int i = 0; i < ja.list.Count; i++)
                    {
                        CustomChanges c = new CustomChanges(ja.list[i]);
                        changes.Add(c.id, c);
                    }
                }
            }

            ja = json["Verbs"];
            if (ja != null)
            {
                if (ja.list != null)
                {
                    Verbs = new Dictionary<int, Verb>(ja.list.Count);
                    for (int i = 0; i < ja.list.Count; i++)
                    {
                        Verb v = new Verb(ja.list[i]);
                        // The key comes from the string "id" field added by GetJsonNoChildren, and
                        // int.Parse throws if that text is not an integer.
                        Verbs.Add(int.Parse(ja.list[i]["id"].str), v);
                    }
                }
            }

            ja = json["Adjectives"];
            if (ja != null)
            {
                if (ja.list != null)
                {
                    Adjectives = new Dictionary<int, Adjective>(ja.list.Count);
                    for (int i = 0; i < ja.list.Count; i++)
                    {
                        Adjective adjective = new Adjective(ja.list[i]);
                        Adjectives.Add(int.Parse(ja.list[i]["id"].str), adjective);
                    }
                }
            }

            ja = json["Nouns"];
            if (ja != null)
            {
                if (ja.list != null)
                {
                    Nouns = new Dictionary<int, Noun>(ja.list.Count);
                    for (int i = 0; i < ja.list.Count; i++)
                    {
                        Noun noun = new Noun(ja.list[i]);
                        Nouns.Add(int.Parse(ja.list[i]["id"].str), noun);
                    }
                }
            }

            ja = json["Order"];
            if (ja != null)
            {
                if (ja.list != null)
                {
                    order = new Dictionary<int, CustomOrder>(ja.list.Count);
                    for (int i = 0; i < ja.list.Count; i++)
                    {
                        CustomOrder c = new CustomOrder(ja.list[i]);
                        order.Add(c.id, c);
                    }
                }
            }

            ja = json["ViewsCategories"];
            if (ja != null)
            {
                if (ja.list != null)
                {
                    for (int i = 0; i < ja.list.Count; i++)
                    {
                        // Only category names are restored. Each new name goes through
                        // AddViewCategory, which calls Data.Save.
                        AddViewCategory(ja.list[i].str);
                    }
                }
            }
        }
    }

    #endregion

    #endregion
}

/// <summary>
/// Per-pictogram override keyed by the pictogram id: an optional new image, extra parents, and
/// synonyms.
/// </summary>
public class CustomChanges
{
    public string newImage;
    public List<int> newParents = new List<int>();
    public List<string> Synonyms = new List<string>();
    public int id;

    public JSONObject GetJson()
    {
        return new JSONObject(JsonUtility.ToJson(this), -2, false, false);
    }

    public CustomChanges(JSONObject json)
    {
        // FromJsonOverwrite fills this existing instance, so fields absent from the JSON keep
        // their initial values, such as empty lists.
        JsonUtility.FromJsonOverwrite(json.ToString(), this);
    }

    public CustomChanges(int id)
    {
        this.id = id;
    }
}

/// <summary>
/// Stored child ordering for the pictogram with this id. SetCustomOrder rewrites it to match the
/// pictogram's actual children.
/// </summary>
public class CustomOrder
{
    public int id;
    public List<int> children = new List<int>();

    public JSONObject GetJson()
    {
        return new JSONObject(JsonUtility.ToJson(this), -2, false, false);
    }

    public CustomOrder(JSONObject json)
    {
        // Fields absent from the JSON keep their defaults, so children stays an empty list rather
        // than null.
        JsonUtility.FromJsonOverwrite(json.ToString(), this);
    }

    public CustomOrder(int id)
    {
        this.id = id;
    }
}
#pragma warning restore CS1591
