/*
 * Runs a pictogram browsing screen built on a grid container, with two modes. In category mode
 * (catalogsMode true) the grid shows the children of the current pictogram id. In "all" mode it
 * shows a flat list of leaf pictograms collected into currentProbe. Initialize registers
 * MyReturnList as the grid's list provider, adds ascending and descending variants under sort
 * keys, and wires container events; ShowAll and ShowCategories reset selection and search before
 * calling it. In edit mode, checkmark clicks fill selectedUnits, ActualizeEditMenuObjects mirrors
 * its size into the action buttons, and move and delete skip pictograms whose IsCustom is false.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PELVIREX;
using PELVIREX.UI;
using PELVIREX.UI.Dialogs;
using System.Linq;

public class View_Book : ViewContainer {
    private static View_Book instance;

    public static View_Book Instance
    {
        get
        {
            if (instance == null)
            {
                // Resources.FindObjectsOfTypeAll also returns inactive objects, so the view is
                // found even while hidden; the first match is cached, and an empty result makes
                // the [0] index throw.
                instance = Resources.FindObjectsOfTypeAll(typeof(View_Book))[0] as View_Book;
            }
            return instance;
        }
    }
        
    public InputField searchInput;

    public GameObject editButton, deleteButton, moveButton;

    int lastContainerID = 0;
    /// <summary>
    /// Leaf pictograms gathered by ShowAll for the flat list; ShowCategories empties it.
    /// </summary>
    List<Pictogram> currentProbe = new List<Pictogram>();
    /// <summary>
    /// Elements marked in edit mode. It is cleared on mode switches, when leaving edit mode, when
    /// navigating into a node while editing, and after each bulk action.
    /// </summary>
    public List<IPictogramElement> selectedUnits = new List<IPictogramElement>();

    public Button categoryButton;
    public Button allButton;

    public bool catalogsMode = false;
    public GameObject dropArea;
    public GameObject addNew;

    public GameObject containerPlaceholder;
    public Text placeholderText;

    public PictogramEditMenu editMenu;

    public override void Enable()
    {
        base.Enable();

        editMenu.Disable();

        // Enable always ends in category mode through ShowCategories, which also re-runs
        // Initialize.
        selectedUnits.Clear();
        inEditMode = false;
            
        addNew.SetActive(false);
            
        catalogsMode = false;
        ShowCategories();
        RefreshEditButton();
    }
    public void Back()
    {
        this.Disable();
        View_Menu.Instance.Enable();
    }

    public override void EditMode()
    {
        // Entering edit mode keeps any selection and leaving it clears it; container.Refresh
        // redraws the grid so the marks match selectedUnits.
        inEditMode = !inEditMode;
        editMenu.Set(inEditMode);
        addNew.SetActive(inEditMode);

        if (!inEditMode)
        {
            selectedUnits.Clear();
        }

        container.Refresh();

        ActualizeEditMenuObjects();
        base.EditMode();
    }
    public override void Disable()
    {
        base.Disable();
    }
    public void ShowAll()
    {
        categoryButton.image.color = ColorsController.Instance.unselectedButton;
        allButton.image.color = ColorsController.Instance.selectedButton;
        selectedUnits.Clear();

        catalogsMode = false;
        searchInput.text = "";

        currentProbe.Clear();
        // Keeps only pictograms with no children and at least one parent. For example, an item
        // with Children empty and Parents {3} is listed, while a parentless root or any category
        // with children is not.
        foreach (var item in Data.pictograms.Values)
        {
            if (item.Children.Count == 0 && item.Parents.Count > 0)
            {
                currentProbe.Add(item);
            }
        }

        Initialize();
    }

    public void ActualizeEditMenuObjects()
    {
        editMenu.SetText(selectedUnits.Count.ToString());
        // Delete and move work on any non-empty selection, but edit needs exactly one element; a
        // count of 2 shows delete and move and hides edit.
        if (selectedUnits.Count > 0)
        {
            deleteButton.SetActive(true);
            moveButton.SetActive(true);
            editButton.SetActive(true);
            if (selectedUnits.Count > 1)
            {
                editButton.SetActive(false);
            }
        }
        else
        {
            deleteButton.SetActive(false);
            moveButton.SetActive(false);
            editButton.SetActive(false);
        }
    }
    public void SelectAll()
    {
        // Acts as a toggle based on counts alone. With 5 of 5 grid items selected it clears the
        // selection; with 3 of 5 it adds the 2 missing items without duplicating the rest.
        if (selectedUnits.Count == container.initList.Count)
        {
            selectedUnits.Clear();
        }
        else
        {
            foreach (IPictogramElement item in container.initList)
            {
                if (!selectedUnits.Contains(item))
                {
                    selectedUnits.Add(item);
                }
            }
        }

        container.Refresh();
        ActualizeEditMenuObjects();
    }

    public void ShowCategories()
    {
        categoryButton.image.color = ColorsController.Instance.selectedButton;
        allButton.image.color = ColorsController.Instance.unselectedButton;
        selectedUnits.Clear();

        catalogsMode = true;
        searchInput.text = "";

        currentProbe.Clear();

        Initialize();
    }

    public void EnableWithCategories()
    {
        Enable();
        ShowCategories();
    }

    public void Initialize()
    {
        // Sort functions are keyed by their display labels and overwritten on each Initialize.
        container.SortingFunctions["A-Z"] = MyReturnListAsc;
        container.SortingFunctions["Z-A"] = MyReturnListDsc;

        var paginStyle = GridContainer.PaginationStyle.scrollWithBar;


        // In pagination-only input mode the grid is locked to no pagination style; otherwise it
        // scrolls with a bar and the style stays editable.
        if (VirtualMouse.IsPaginationOnly())
        {
            container.paginStyleNoEditable = true;
            container.forceStyle = true;
            paginStyle = GridContainer.PaginationStyle.none;
        }
        else
        {
            container.paginStyleNoEditable = false;
            container.forceStyle = false;
        }

        // MyReturnList supplies the grid's items for a container id, and OnElementClick handles
        // taps.
        container.Init("bookGrid", MyReturnList, 0, 4, 5, GridContainer.SpacingSize.small, OnElementClick, 0, true, null, paginStyle, true, true, 8);


        // Clearing OnBackEvent before re-adding means repeated Initialize calls (every ShowAll or
        // ShowCategories) leave one back handler.
        container.OnBackEvent.RemoveAllListeners();

        // The placeholder is hidden first. It is shown again only in category mode when the
        // current id is a known pictogram with no children, and then displays that pictogram's
        // upper-cased name.
        container.OnContainerChange.AddListener(() => { containerPlaceholder.SetActive(false); if(catalogsMode && Data.pictograms.ContainsKey(container.GetCurrentID())) { containerPlaceholder.SetActive(Data.pictograms[container.GetCurrentID()].Children.Count == 0); placeholderText.text = string.Format("Brak dalszych piktogramów w symbolu \n <b>{0}</b>", Data.pictograms[container.GetCurrentID()].GetName().ToUpper()); } });

        container.OnBackEvent.AddListener(() => {
            if (inEditMode)
            {
                selectedUnits.Clear();
                ActualizeEditMenuObjects();
            }
        });
    }


    private List<object> MyReturnList(int id)
    {
        // The flat branch runs in "all" mode, or whenever search text is present even in category
        // mode. In the latter case it searches every pictogram, not just the current node's
        // children, and ignores id.
        if (!catalogsMode || !string.IsNullOrEmpty(searchInput.text))
        {
            List<object> temp = new List<object>();
            foreach (var item in catalogsMode ? Data.pictograms.Values.ToList() : currentProbe)
            {
                if (item.Parents.Count > 0)
                {
                    // Passes when the search is empty or the lowercased name contains the
                    // lowercased query, so "ko" matches "Kot"; parentless items were already
                    // excluded above.
                    if ((!string.IsNullOrEmpty(searchInput.text) && item.GetName().ToLower().Contains(searchInput.text.ToLower())) || string.IsNullOrEmpty(searchInput.text))
                    {
                        temp.Add(item);
                    }
                }
            }            

            return temp;
        }
        else
        {
            List<object> temp = new List<object>();
            // An unknown id yields an empty list, and child ids missing from the dictionary are
            // skipped.
            if (Data.pictograms.ContainsKey(id))
            {
                foreach (var item in Data.pictograms[id].Children)
                {
                    if (Data.pictograms.ContainsKey(item))
                    {
                        temp.Add(Data.pictograms[item]);
                    }
                }
            }

            return temp;
        }
    }
    private List<object> MyReturnListAsc(int id)
    {
        if (!catalogsMode || !string.IsNullOrEmpty(searchInput.text))
        {
            List<object> temp = new List<object>();
            // Ordering by GetName happens before filtering, so the filtered result keeps ascending
            // name order.
            foreach (var item in (catalogsMode ? Data.pictograms.Values.ToList() : currentProbe).OrderBy(x => x.GetName()))
            {
                if (item.Parents.Count > 0)
                {
                    if ((!string.IsNullOrEmpty(searchInput.text) && item.GetName().ToLower().Contains(searchInput.text.ToLower())) || string.IsNullOrEmpty(searchInput.text))
                    {
                        temp.Add(item);
                    }
                }
            }
            
            return temp;
        }
        else
        {
            List<object> temp = new List<object>();

            // Unlike MyReturnList, this branch has no ContainsKey check and takes children from
            // GetChildren(false) sorted by name.
            var pict = Data.pictograms[id];

            foreach (var item in pict.GetChildren(false).OrderBy(x => x.GetName()))
            {
                temp.Add(item);
            }

            return temp;
        }
    }
    private List<object> MyReturnListDsc(int id)
    {
        if (!catalogsMode || !string.IsNullOrEmpty(searchInput.text))
        {
            List<object> temp = new List<object>();
            // Same as the ascending provider except that both branches use OrderByDescending on
            // GetName.
            foreach (var item in (catalogsMode ? Data.pictograms.Values.ToList() : currentProbe).OrderByDescending(x => x.GetName()))
            {
                if (item.Parents.Count > 0)
                {
                    if ((!string.IsNullOrEmpty(searchInput.text) && item.GetName().ToLower().Contains(searchInput.text.ToLower())) || string.IsNullOrEmpty(searchInput.text))
                    {
                        temp.Add(item);
                    }
                }
            }

            return temp;
        }
        else
        {
            List<object> temp = new List<object>();

            var pict = Data.pictograms[id];

            foreach (var item in pict.GetChildren(false).OrderByDescending(x => x.GetName()))
            {
                temp.Add(item);
            }

            return temp;
        }
    }


    public void AdditionalFunctionsForSelected()
    {
        List<object> list = new List<object>();
        GameObject go;

        go = Instantiate(UniversalElements.Instance.listVerticalPrefab);
        // The rename entry requires exactly one selected pictogram that is custom, and the save
        // callback checks IsCustom again before SetName. Disable followed by Enable rebuilds the
        // view, which also leaves edit mode and clears the selection. Every branch ends by
        // clearing the list controller that opened it.
        go.GetComponent<ListVerticalTextElement>().Initialize(TextTranslationModule.GetWord("Zmień nazwę"), null, (o) => { if (selectedUnits.Count == 1) { if (Data.pictograms[selectedUnits[0].GetID()].IsCustom()) { PopUpText.Create("Zmień nazwę", Data.pictograms[selectedUnits[0].GetID()].GetName(), null, (s) => { if (Data.pictograms[selectedUnits[0].GetID()].IsCustom()) { Data.pictograms[selectedUnits[0].GetID()].SetName(s); } Disable(); Enable(); }, Data.pictograms[selectedUnits[0].GetID()].GetName()); } else { Information.Create("Uwaga", "Nie można modyfikować piktogramów podstawowych", null, Information.InfoType.Info); } } else { Information.Create("Uwaga", "Dla edycji musisz zaznaczyć tylko jeden piktogram", null, Information.InfoType.Info); } o.Convert<ListVerticalTextElement>().listController.Clear(); }, 1, null, null, null, false);
        list.Add(go);

        ListController.Create("Szybki przybornik", list, null, false, false, null, false, 6);
    }
    public void OnCheckMarkClick(GridElement ge)
    {
        if (inEditMode)
        {
            // A tap toggles membership and marks or unmarks only this grid element, without a full
            // container refresh.
            if (selectedUnits.Contains(ge.pictogramElement))
            {
                selectedUnits.Remove(ge.pictogramElement);
                ge.UnMark();
            }
            else
            {
                selectedUnits.Add(ge.pictogramElement);
                ge.Mark();
            }

            ActualizeEditMenuObjects();
        }
    }

    void OnElementClick(object o)
    {
        GridElement ge = o as GridElement;
        catalogsMode.Log("Catalogs mode: ");
        inEditMode.Log("ineditmode: ");
        if (catalogsMode)
        {
            // A known leaf outside edit mode is read aloud and pulses. Anything else, including
            // leaves tapped in edit mode, navigates into that id with the search cleared, and in
            // edit mode the selection is dropped because it belonged to the previous level.
            if (Data.pictograms.ContainsKey(ge.pictogramElement.GetPictogramID()) && Data.pictograms[ge.pictogramElement.GetPictogramID()].Children.Count == 0 && !inEditMode)
            {
                SpeakerController.Read(Data.pictograms[ge.pictogramElement.GetPictogramID()].GetName());
                ge.PulseAnimation();
            }
            else
            {
                searchInput.text = "";
                container.Change(ge.pictogramElement.GetPictogramID());
                if (inEditMode)
                {
                    selectedUnits.Clear();
                    ActualizeEditMenuObjects();
                }
            }
        }
        else
        {
            // In "all" mode a tap always reads the name and never navigates.
            SpeakerController.Read(Data.pictograms[ge.pictogramElement.GetPictogramID()].GetName());
        }
    }

    public void MoveSelected()
    {
        // Moving needs category mode because the old parent is taken from
        // container.GetCurrentID().
        if (!catalogsMode)
        {
            Information.Create("Uwaga", "Aby przenosić piktogramy przejdź do zakłądki Kategorie", null, Information.InfoType.Warning);
            return;
        }

        if (selectedUnits.Count == 0)
        {
            Information.Create("Uwaga", "Musisz zaznaczyć przynajmniej jeden piktogram", null, Information.InfoType.Warning);
            return;
        }

        View_PlacePicker.Instance.Enable("Przenieś piktogram do:", (o) =>
        {
            // A null result from the picker leaves everything unchanged, including the selection.
            if (o != null)
            {
                int id = (int)o;

                bool showWarning = false;

                foreach (var item in selectedUnits)
                {
                    // Each custom pictogram other than the target is unlinked from the current
                    // node and linked to the target id. Others are skipped and collapsed into one
                    // warning, so 3 selected with 1 non-custom moves 2 and shows a single warning.
                    if (Data.pictograms[item.GetPictogramID()].IsCustom() && item.GetPictogramID() != id)
                    {
                        Data.pictograms[item.GetPictogramID()].RemoveParent(container.GetCurrentID());
                        Data.pictograms[item.GetPictogramID()].AddParent(id);
                    }
                    else
                    {
                        showWarning = true;
                    }
                }

                if (showWarning)
                {
                    Information.Create("Uwaga!", "Pominięto przeniesienie niektórych elementów.", null, Information.InfoType.Warning);
                }

                selectedUnits.Clear();

                container.Refresh();

                ActualizeEditMenuObjects();
            }
        });
    }

    public void DeleteSelected()
    {
        if (selectedUnits.Count == 0)
        {
            Information.Create("Uwaga", "Musisz zaznaczyć przynajmniej jeden piktogram", null, Information.InfoType.Warning);
            return;
        }

        // Nothing is removed until the yes/no popup is confirmed; the count in the prompt is taken
        // when the popup is created.
        PopUpYesNo.Create(string.Format(TextTranslationModule.GetWord("Usunąć {0} element/-y?"), selectedUnits.Count), null, () =>
        {
            bool showWarning = false;
            foreach (var item in selectedUnits)
            {

                // Only custom pictograms are removed. The warning for skipped ones appears after
                // the grid has been refreshed.
                if (Data.pictograms[item.GetPictogramID()].IsCustom())
                {
                    Data.pictograms[item.GetPictogramID()].RemovePictogram();
                }
                else
                {
                    showWarning = true;
                }
            }

            selectedUnits.Clear();

            container.Refresh();

            ActualizeEditMenuObjects();

            if (showWarning)
            {
                Information.Create("Uwaga!", "Zaznaczono piktogramy podstawowe. Pominięto ich usunięcie", null, Information.InfoType.Warning);
            }
        });
    }

    public void EditSelected()
    {
        if (selectedUnits.Count != 1)
        {
            Information.Create("Uwaga", "Dla edycji musisz zaznaczyć tylko jeden piktogram", null, Information.InfoType.Warning);
            return;
        }

        // The return callback re-enables this view and calls EditMode, which flips the inEditMode
        // that Enable reset to false, so the user comes back in edit mode. The selection is
        // cleared immediately rather than on return.
        View_EditElement.Instance.EnableFromView(Data.pictograms[selectedUnits[0].GetPictogramID()], () => { Instance.Enable(); Instance.EditMode(); }, Instance.container);
        Instance.Disable();

        selectedUnits.Clear();
        ActualizeEditMenuObjects();
    }

    public void GoToNewPictogram()
    {
        // The current id and back path are captured before leaving because the return callback's
        // Enable re-runs Initialize on the container. They are then restored with SetBackwards and
        // Change.
        var currentID = container.GetCurrentID();
        var bp = container.Backwards;

        View_NewPictogramType.Instance.EnableFromContainer(() => {

            if (catalogsMode)
            {
                EnableWithCategories();
            }
            else
            {
                Enable();
            }

            container.SetBackwards(bp);
            container.Change(currentID, false, 1);
            if (Data.pictograms.ContainsKey(currentID))
            {
                var pictogram = Data.pictograms[currentID];
                // When the restored node has children, focus moves to the last id in its Children
                // list.
                if (pictogram.Children != null && pictogram.Children.Count > 0)
                {
                    var id = pictogram.Children.Last();
                    container.SetOnElement(id);
                }
            }

        },
        container.GetCurrentID());

        // This view is hidden only after the new-pictogram view has been enabled with the return
        // callback.
        Disable();
    }
}
