/*
 * Shows a side panel with a pictogram grid for one chosen view, next to the main grid, and
 * remembers which view was chosen. OpenClose either closes the panel or opens a two-step list:
 * ChooseViewCategory lists categories, ClickCattegoryCallback lists that category's views, and
 * ClickViewCallback stores the view id in current, saves it and calls Init. Init narrows the main
 * container to 85% width, fills the panel grid from the view and wires grid clicks to the sentence
 * bar and the suggestions reload. Close undoes the layout change, and Return rebuilds the panel
 * only if Close was called with remember set. The chosen id is kept as a one-field JSON file under
 * the persistent data path's Config folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using PELVIREX.UI.Dialogs;
using PELVIREX;
using PELVIREX.UI;
using Dialogs = PELVIREX.UI.Dialogs;

public class AdditionalContMW : MonoBehaviourPELVIREX
{
    /// <summary>
    /// Found lazily with Resources.FindObjectsOfTypeAll, which also returns inactive objects, and
    /// indexed at [0], so at least one instance must be loaded before the first access.
    /// </summary>
    public static AdditionalContMW Instance
    {
        get
        {
            if(instance == null)
                instance = Resources.FindObjectsOfTypeAll(typeof(AdditionalContMW))[0] as AdditionalContMW;

            return instance;
        }
    }
    private static AdditionalContMW instance;

    /// <summary>
    /// Holds a bare file name until OnAppStart joins it onto the Config folder path; Save and the
    /// load in OnAppStart both use the joined path.
    /// </summary>
    public string confPath = "additionalContainer";
    private string tempCattegoryName;

    /// <summary>
    /// View id that Init builds the panel from; OpenClose sets it to null when it closes the panel,
    /// and every change made through this class is saved at once.
    /// </summary>
    public string current;
    public RectTransform mainContainer;
    public GridContainer additionalContainer;
    public GameObject additionalContainerParent;

    /// <summary>
    /// Written only by Close, and only while the panel is visible; Return reads it to decide
    /// whether to reopen.
    /// </summary>
    private bool remember;

    public override void OnAppStart()
    {
        instance = this;
        string path = Path.Combine(Application.persistentDataPath, "Config");
        if(!Directory.Exists(path))
            Directory.CreateDirectory(path);

        confPath = Path.Combine(path, confPath);
        if(File.Exists(confPath))
        {
            // Only the "viewName" field is read, so the panel reopens on the saved view once
            // Enable or Init runs.
            JSONObject json = new JSONObject(IO.ReadFromFile(confPath), -2, false, false);
            current = json["viewName"].str;
        }
    }
    public void Enable()
    {
        Init();
    }
    public void Disable()
    {
        additionalContainer.Clear();
    }
    public void OpenClose()
    {
        // The panel can't be toggled in edit mode; the user gets an information dialog instead.
        if(View_Main.Instance.inEditMode)
        {
            Dialogs.Information.Create("information".LangGet(Lang.CaseType.original), "naInEditMode".LangGet(Lang.CaseType.original), null, Dialogs.Information.InfoType.Info);
            return;
        }

        // The active state of the panel's parent decides the toggle direction; closing also clears
        // and saves current so the panel does not come back on the next start.
        if(additionalContainerParent.activeSelf)
        {
            Close();
            current = null;
            Save();
        }
        else
        {
            ChooseViewCategory();
        }
    }
    public void ChooseViewCategory()
    {
        List<object> objs = new List<object>();
        // Each row carries its category key as data, which ClickCattegoryCallback later uses to
        // look up the category's view ids.
        foreach(var item in Data.customData.viewsCategories.Keys.ToList())
        {
            GameObject row = Instantiate(View_EditElement.Instance.listVerticalPrefab);
            row.GetComponent<ListVerticalTextElement>().Initialize(item.GetWord(), null, ClickCattegoryCallback, item);
            objs.Add(row);
        }

        ListController.Create("Kategorie", objs);
    }
    private void ClickCattegoryCallback(object o)
    {
        ListVerticalTextElement li = o as ListVerticalTextElement;

        List<object> objs = new List<object>();
        tempCattegoryName = li.data as string;
        foreach(var item in Data.customData.viewsCategories[li.data as string])
        {
            GameObject row = Instantiate(UniversalElements.Instance.listVerticalImage);
            // The avatar can be null, in which case the row gets no pictogram id.
            Pictogram pictogram = Data.GetView(item).GetAvatar();
            row.GetComponent<ListVerticalImage>().Initialize(Data.GetView(item).Name, null, pictogram == null ? null : (int?)pictogram.id, ClickViewCallback, item);
            objs.Add(row);
        }

        // The category list is cleared before the view list opens; the back action passed below
        // reopens the category list.
        li.listController.Clear();
        ListController.Create(li.title.text, objs, null, true, false, () =>
        {
            ChooseViewCategory();
        });
    }
    private void ClickViewCallback(object o)
    {
        ListVerticalImage li = o as ListVerticalImage;
        current = li.data as string;
        Save();

        // Init clears any grid already shown, so picking another view replaces the panel content
        // instead of adding to it.
        Init();


        li.listController.Clear();
    }
    private void Save()
    {
        JSONObject json = new JSONObject();
        json.AddField("viewName", current);
        IO.SaveToFile(confPath, json.ToString());
    }
    /// <summary>
    /// Only stores and saves the id; the grid is rebuilt later, through Enable or Init.
    /// </summary>
    public void SetCurrent(string viewID)
    {
        current = viewID;
        Save();
    }
    private void Init()
    {
        // If no view is set or the id no longer resolves, nothing changes and the panel keeps its
        // current state.
        if(!string.IsNullOrEmpty(current) && Data.GetView(current) != null)
        {
            if(additionalContainerParent.activeSelf)
                additionalContainer.Clear();

            additionalContainerParent.SetActive(true);
            // The main container's right anchor moves to 85% of its parent's width, leaving the
            // rest for the panel; a zero offsetMax puts the edge exactly on the anchor, and the
            // main grid is then refreshed to lay out again at the new width.
            mainContainer.anchorMax = new Vector2(0.85f, mainContainer.anchorMax.y);
            mainContainer.offsetMax = Vector2.zero;
            mainContainer.GetComponent<GridContainer>().RefreshParameters(true, false, true);

            additionalContainer.SetNameGetMethod(Data.GetView(current).GetName);
            // The item provider ignores its argument and looks the view up again on each call, so
            // it always reads the view that current names at that moment.
            additionalContainer.Init("mainViewAdditional", (i) =>
            {
                return Data.GetView(current).GetInits();
            }, 0, 3, 1, GridContainer.SpacingSize.small, (o) =>
            {
                // Clicking a panel element adds its pictogram to the sentence bar and shows that
                // pictogram's suggestions.
                Pictogram item = (o as GridElement).pictogram;
                View_Main.Instance.sentenceBar.AddToBar(item);
                SuggestionsController.Instance.Reload(item.Suggestions);
            }, 0, true, null, GridContainer.PaginationStyle.scroll, true, true, 8);

            // Listeners are removed first because Init runs again on every view change, and each
            // run would otherwise add one more handler.
            additionalContainer.OnContainerChange.RemoveAllListeners();
            additionalContainer.OnContainerChange.AddListener(() =>
            {
                // The grid's current index selects a reference of the view, whose pictogram id is
                // then looked up in Data.pictograms to reload suggestions.
                SuggestionsController.Instance.Reload(Data.pictograms[Data.GetView(current).references[additionalContainer.GetCurrentID()].GetPictogramID()].Suggestions);
            });
        }
    }
    public void Refresh()
    {
        if(additionalContainerParent.activeSelf)
            additionalContainer.RefreshParameters(true, false, true);
    }
    public void Return()
    {
        if(remember)
            Init();
    }

    /// <summary>
    /// Restores the main container to full width. current is kept, so Return or Enable can rebuild
    /// the same view later.
    /// </summary>
    public void Close(bool remember=false)
    {
        if(additionalContainerParent.activeSelf)
        {
            this.remember = remember;
            additionalContainer.Clear();
            mainContainer.anchorMax = new Vector2(1f, mainContainer.anchorMax.y);
            mainContainer.offsetMax = Vector2.zero;
            additionalContainerParent.SetActive(false);
            mainContainer.GetComponent<GridContainer>().RefreshParameters(true, false, true);
        }
    }
}
