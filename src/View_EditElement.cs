/*
 * Runs the edit screen for a single pictogram. Enable stores the pictogram in currentPictogram,
 * which every handler then works on. It fills in the synonym, conjugation and suggestion counters,
 * covers the painter for pictograms that are not custom, and asks ImageEditor to compose the
 * image. When the composer reports back, PainterCallback closes the view and fires the one-shot
 * disableEvent that EnableFromView stored. Image capture and duplication reopen the screen through
 * Enable. Suggestions, synonyms, parents and children are edited or shown through the picker, the
 * list controllers and the dialogs.
 */
using PELVIREX;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


public class View_EditElement : View
{
    /// <summary>
    /// Kept in step with editor: EnableEditor, DisableViewOnly and Disable always activate or
    /// deactivate both together.
    /// </summary>
    public GameObject editorGO;
    public EditData editor;
    public Pictogram currentPictogram;

    public GameObject listVerticalPrefab;

    public Text synonimsText;

    public Text conjugationsText;

    public Text suggestionText;


    public GameObject painterCover;
    /// <summary>
    /// Runs at most once: EnableDisableCallback clears it after invoking it.
    /// </summary>
    VoidMethod disableEvent;
    /// <summary>
    /// Supplies the container id used by EditDuplicate; when null the duplicate goes to container
    /// 0.
    /// </summary>
    GridContainer parentContainer;

    #region Singleton

    private static View_EditElement instance;

    /// <summary>
    /// FindObjectsOfTypeAll also finds inactive objects, so the view can be reached before it has
    /// ever been shown. The first match is cached.
    /// </summary>
    public static View_EditElement Instance
    {
        get
        {
            if (instance == null)
                instance = (View_EditElement)Resources.FindObjectsOfTypeAll(typeof(View_EditElement))[0];
            return instance;
        }
    }
    #endregion
    #region Image

    public void GetFromCamera()
    {
        ImageEditor.SetImageFromCamera(currentPictogram, GetCallback);
    }

    public void GetFromGallery()
    {
        ImageEditor.SetImageFromGallery(currentPictogram, GetCallback, false);
    }

    /// <summary>
    /// On success the view is reloaded with Disable then Enable, so the composer rebuilds with the
    /// new image. On failure the screen is left as it is.
    /// </summary>
    void GetCallback(bool success)
    {
        if (success)
        {
            Disable();
            Enable(currentPictogram);
        }
    }
    #endregion
    #region Editor

    /// <summary>
    /// Only custom pictograms can open the editor, and the same button closes it when it is already
    /// open. Other pictograms get an information dialog instead.
    /// </summary>
    public void EnableEditor()
    {
        if (currentPictogram.IsCustom())
        {
            if (editorGO.activeSelf)
            {
                editor.Disable();
                editorGO.SetActive(false);
            }
            else
            {
                editorGO.SetActive(true);
                editor.Enable();
            }
        }
        else
        {
            PELVIREX.UI.Dialogs.Information.Create("Uwaga!", "Nie można edytować piktogramu.", null, PELVIREX.UI.Dialogs.Information.InfoType.Info);
        }
    }
    #endregion

    /// <summary>
    /// Stores the caller's context before Enable. Omitted arguments overwrite the earlier values
    /// with null, whereas direct calls to Enable keep them.
    /// </summary>
    public void EnableFromView(Pictogram p, VoidMethod disableEvent = null, GridContainer parentContainer = null)
    {
        this.parentContainer = parentContainer;
        this.disableEvent = disableEvent;
        Enable(p);
    }

    /// <summary>
    /// The counters read the parameter before currentPictogram is replaced. The composer image is
    /// 150×150 in demo mode and 1000×1000 otherwise.
    /// </summary>
    public void Enable(Pictogram pictogram)
    {
        base.Enable();
        if (!pictogram.IsCustom())
        {
            // Covering the painter blocks drawing on pictograms that are not custom.
            painterCover.SetActive(true);
        }
        else
        {
            painterCover.SetActive(false);
        }
        synonimsText.text = pictogram.GetSynonyms().Count.ToString() + " Synonimów";
        conjugationsText.text = pictogram.GetConjugations().Count.ToString() + " Odmian";
        suggestionText.text = pictogram.Suggestions.Count.ToString() + " Sugestii";
        currentPictogram = pictogram;

        int w, h;
        if (CyrorixDemo.IsDemo())
        {
            w = h = 150;
        }
        else
        {
            w = h = 1000;
        }
        ImageEditor.SetImageFromComposer(pictogram, PainterCallback, w, h);
    }
    #region CallBacks
    /// <summary>
    /// The picker lists all loaded pictograms and preselects the ids that are already suggestions.
    /// </summary>
    public void AddSugestions()
    {
        List<PickerCategory> pc = new List<PickerCategory>();
        pc.Add(new PickerCategory(Data.pictograms.Values.ToList(), "Piktogramy", ColorsController.Instance.picotgramColor));

        View_PickElements.Instance.Enable(pc, new List<int>(currentPictogram.Suggestions.Keys), NewSuggestionsCallback, true, false, false, "Wybierz piktogram");
    }

    /// <summary>
    /// The suggestion dictionary is rebuilt from the selection. Ids already present keep their
    /// stored value, new ids get 1, and the pictogram's own id is dropped. For example, with {3:5,
    /// 4:2} and a selection of [3, 9, own id] the result is {3:5, 9:1}. A null result leaves the
    /// suggestions untouched, but they are still saved and the counter is refreshed.
    /// </summary>
    void NewSuggestionsCallback(object o)
    {
        var l = o as List<int>;
        var tmpDictionary = new Dictionary<int, int>();
        if (o != null)
        {
            foreach (var i in l)
                if (i != currentPictogram.id)
                {
                    if (currentPictogram.Suggestions.ContainsKey(i))
                    {
                        tmpDictionary.Add(i, currentPictogram.Suggestions[i]);
                    }
                    else
                    {
                        tmpDictionary.Add(i, 1);
                    }
                }
        }
        if (o != null)
            currentPictogram.Suggestions = new Dictionary<int, int>(tmpDictionary);
        UserConfig.SaveSuggestions();
        suggestionText.text = currentPictogram.Suggestions.Count.ToString() + " Sugestie";
        base.Enable();
    }

    /// <summary>
    /// In demo mode the demo dialog is opened instead once the number of custom pictograms reaches
    /// the limit. A pictogram with children asks a yes/no question, and each answer passes
    /// different flags to DuplicatePictogram.
    /// </summary>
    public void EditDuplicate()
    {
        int newPictogramID;

        if (CyrorixDemo.IsDemo() && CyrorixDemo.Instance.customPictogramsLimit <= Data.customData.customPictograms.Count)
        {
            CyrorixDemo.Instance.Open("Liczba własnych piktogramów jest ograniczona w tej wersji.");
            return;
        }

        int containerID = 0;
        if (parentContainer != null)
        {
            containerID = parentContainer.GetCurrentID();
        }
        if (currentPictogram.Children.Count > 0)
        {
            PELVIREX.UI.Dialogs.PopUpYesNo.Create("Skopiować z zawartością?", () =>
            {
                newPictogramID = currentPictogram.DuplicatePictogram(containerID, false, true);
                // While the load bar is active the step returns true and does nothing else. Once
                // the bar is gone it prefixes the copy's name, saves, opens the copy in this view
                // and returns false.
                CommonManager.Coroutine(() =>
                {
                    if (LoadBar.IsActive())
                        return true;
                    Data.pictograms[newPictogramID].name = TextTranslationModule.GetWord("Nowy") + " " + Data.pictograms[newPictogramID].GetName();
                    Data.Save();
                    Enable(Data.pictograms[newPictogramID]);
                    return false;
                });
            },
() =>
{
    newPictogramID = currentPictogram.DuplicatePictogram(containerID, true, true);
    CommonManager.Coroutine(() =>
    {
        if (LoadBar.IsActive())
            return true;
        Data.pictograms[newPictogramID].name = TextTranslationModule.GetWord("Nowy") + " " + Data.pictograms[newPictogramID].GetName();
        Data.Save();
        Enable(Data.pictograms[newPictogramID]);
        return false;
    });
}, 0);
        }
        else
        {
            newPictogramID = currentPictogram.DuplicatePictogram(containerID, true, true);
            CommonManager.Coroutine(() =>
            {
                if (LoadBar.IsActive())
                    return true;
                Data.pictograms[newPictogramID].name = "Nowy " + Data.pictograms[newPictogramID].GetName();
                Data.Save();
                Enable(Data.pictograms[newPictogramID]);
                return false;
            });
        }
    }

    /// <summary>
    /// Ignores the flag: the view always closes and the pending disableEvent fires.
    /// </summary>
    void PainterCallback(bool effect)
    {
        Disable();
        EnableDisableCallback();
    }

    /// <summary>
    /// Each parent id must exist in Data.pictograms, or the dictionary lookup throws.
    /// </summary>
    public void ShowParents()
    {
        List<object> l = new List<object>();

        foreach (var p in currentPictogram.Parents)
        {
            GameObject go = Instantiate(listVerticalPrefab);
            go.GetComponent<ListVerticalTextElement>().Initialize(Data.pictograms[p].GetName(), null, null);
            l.Add(go);
        }

        PELVIREX.UI.ListController.Create("Rodzice", l);
    }

    /// <summary>
    /// Same as ShowParents, but over the child ids.
    /// </summary>
    public void ShowChildrens()
    {
        List<object> l = new List<object>();

        foreach (var c in currentPictogram.Children)
        {
            GameObject go = Instantiate(listVerticalPrefab);
            go.GetComponent<ListVerticalTextElement>().Initialize(Data.pictograms[c].GetName(), null, null);
            l.Add(go);
        }

        PELVIREX.UI.ListController.Create("Dzieci", l);
    }

    /// <summary>
    /// Each row gets DeleteSynimCallback. The list's add action calls AddSynonimCallback, which
    /// receives the list controller.
    /// </summary>
    public void AddSynonym()
    {
        List<object> l = new List<object>();

        foreach (var s in currentPictogram.GetSynonyms())
        {
            GameObject go = Instantiate(listVerticalPrefab);
            go.GetComponent<ListVerticalTextElement>().Initialize(s, DeleteSynimCallback, null);
            l.Add(go);
        }

        PELVIREX.UI.ListController.Create("Synonimy", l, AddSynonimCallback);
    }
    /// <summary>
    /// After confirmation the synonym is removed from the pictogram first, then its row is taken
    /// out of the list and cleared, and the counter is recomputed from the pictogram.
    /// </summary>
    void DeleteSynimCallback(object o)
    {
        ListVerticalTextElement lvte = o as ListVerticalTextElement;

        PELVIREX.UI.Dialogs.PopUpYesNo.Create(string.Format(TextTranslationModule.GetWord("Usunąć synonim: {0}?"), lvte.title.text), null, () =>
        {
            currentPictogram.RemoveSynonym(lvte.title.text);
            lvte.listController.myList.Remove(lvte.gameObject);
            lvte.Clear();
            synonimsText.text = string.Format(TextTranslationModule.GetWord("{0} Synonimów"), currentPictogram.GetSynonyms().Count);
        });
    }

    /// <summary>
    /// Once the text is entered the synonym is added to the pictogram, then a new row with a delete
    /// callback is appended to the list passed in as o.
    /// </summary>
    void AddSynonimCallback(object o)
    {
        PELVIREX.UI.Dialogs.PopUpText.Create("Dodaj synonim.", "Podaj synonim", null, (string text) =>
        {
            currentPictogram.AddSynonym(text);
            PELVIREX.UI.ListController lc = o as PELVIREX.UI.ListController;
            GameObject go = Instantiate(listVerticalPrefab);
            go.GetComponent<ListVerticalTextElement>().Initialize(text, DeleteSynimCallback, null);
            lc.AddElement(go);
            synonimsText.text = string.Format(TextTranslationModule.GetWord("{0} Synonimów"), currentPictogram.GetSynonyms().Count);
        });
    }

    public void AddConjugation()
    {
    }
    void AddConjugationCallback(object o)
    {
    }

    /// <summary>
    /// Follows the same confirm, remove, clear and recount steps as synonym deletion, but for
    /// conjugations.
    /// </summary>
    void DeletConjugationCallback(object o)
    {
        ListVerticalTextElement lvte = o as ListVerticalTextElement;

        PELVIREX.UI.Dialogs.PopUpYesNo.Create(string.Format(TextTranslationModule.GetWord("Usunąć odmianę: {0}?"), lvte.title.text), null, () =>
        {
            currentPictogram.RemoveConjugations(lvte.title.text);
            lvte.listController.myList.Remove(lvte.gameObject);
            lvte.Clear();
            conjugationsText.text = string.Format(TextTranslationModule.GetWord("{0} Odmian"), currentPictogram.GetConjugations().Count);
        });
    }
    #endregion

    public void EnableDisableCallback()
    {
        if (disableEvent != null)
            disableEvent();
        disableEvent = null;
    }

    /// <summary>
    /// Unlike Disable, this leaves the composer and painter as they are.
    /// </summary>
    public void DisableViewOnly()
    {
        base.Disable();
        editorGO.SetActive(false);
        editor.Disable();
    }

    /// <summary>
    /// Closes the view, clears and closes the composer, closes the editor, and clears and closes
    /// the painter.
    /// </summary>
    public override void Disable()
    {
        base.Disable();
        PictogramComposer.Clear();
        PictogramComposer.CloseComposerOnly();
        editorGO.SetActive(false);
        editor.Disable();
        Painter.Clear();
        Painter.Close();

    }
}
