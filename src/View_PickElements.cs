/*
 * Runs a picker panel for pictograms or pictogram references. The user can switch categories,
 * browse catalogs, search by name and collect picks in a top bar. Enable stores the mode flags and
 * builds one switch button per category. It fills the top bar from the IDs already chosen and
 * calls Initialize, which gives the grid a provider lambda that re-filters by the search text
 * whenever the grid asks for data. Grid clicks reach OnElementClick, which either opens a catalog
 * or adds the element through AddPictogramToTopBar. Complete and Decline report to the callbacks
 * and then call Disable, which tears down the buttons and the picks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class View_PickElements : ViewContainer {
   
    /// <summary>
    /// Holds one instantiated button per category, at the same index as that category in the
    /// categories list; SwitchCategory relies on this to highlight the button.
    /// </summary>
    private List<GameObject> switchButtons = new List<GameObject>();
    public GameObject switchButtonsContainer;
    public GameObject switchButtonPrefab;

    public GameObject fromGalleryButton;
    public GameObject fromCameraButton;

    /// <summary>
    /// Receives the list of chosen IDs on Complete, or null on Decline.
    /// </summary>
    private PELVIREX.ObjectMethod callback;
    /// <summary>
    /// Enable resets this to null, so ReturnTextureOnAccept only has an effect when it is called
    /// after Enable.
    /// </summary>
    private PELVIREX.Texture2DMethod textureCallback;

    public InputField searchInput;
    public Button showSelectedBtton;
    public Button editButton;
    public Button deleteButton;
    public Transform choosenContainer;

    public Text title;

    public Text placeholder;

    /// <summary>
    /// Top-bar objects in the order they were added; Complete reads the IDs in this same order.
    /// </summary>
    public List<GameObject> choosenGO = new List<GameObject>();

    private List<PickerCategory> categories;
    private int currentCategory;

    private bool catalogMode;
    private bool multiselect = true;
    private bool showMainCatalog = true;
    private bool addCatalogs;
    private bool pictogramMode = true;

    private static View_PickElements instance;
    public static View_PickElements Instance {
        get {
            if (instance == null) {
                // Resources.FindObjectsOfTypeAll also finds inactive objects, so the panel can be
                // found while hidden; if none exists, the [0] index throws.
                instance = Resources.FindObjectsOfTypeAll(typeof(View_PickElements))[0] as View_PickElements;
            }

            return instance;
        }
    }

    /// <summary>
    /// -1 means no limit, a positive value caps the number of picks, and 0 or any other negative
    /// value blocks every addition.
    /// </summary>
    private int maxPictogramNumbers = -1;

    /// <summary>
    /// The caller's categories list is kept and modified in place: it gets an aggregate category
    /// inserted at index 0 when it has more than one entry.
    /// </summary>
    public void Enable(List<PickerCategory> categories, List<int> alreadyChoosen, PELVIREX.ObjectMethod callback, bool multiselect = true, bool showMainCatalog = false, bool allowEditAndDelete = false, string title = "Wybierz piktogram", bool catalogMode = false, bool pictogramMode = true, bool addCatalogs = true, int maxPictogramNumbers = -1) {
        lastInsertedID = 0;
        gameObject.SetActive(true);

        this.maxPictogramNumbers = maxPictogramNumbers;
        this.addCatalogs = addCatalogs;
        this.pictogramMode = pictogramMode;
        this.catalogMode = catalogMode;
        this.title.text = TextTranslationModule.GetWord(title);
        this.multiselect = multiselect;
        this.showMainCatalog = showMainCatalog;

        this.categories = categories;
        this.callback = callback;
        textureCallback = null;

        fromCameraButton.SetActive(pictogramMode);
        fromGalleryButton.SetActive(pictogramMode);

        // With two categories of 3 and 4 elements, a 7-element aggregate category is inserted at
        // index 0 and the others move to indices 1 and 2; an element in both categories appears
        // twice.
        if (categories.Count > 1) {
            var all = new List<IPictogramElement>();

            foreach (PickerCategory p in categories) {
                all.AddRange(p.myGroup);
            }
            categories.Insert(0, new PickerCategory(all, "Wszystkie", ColorsController.Instance.picotgramColor));
        }

        foreach (PickerCategory p in categories) {
            var g = Instantiate(switchButtonPrefab);
            g.transform.GetChild(0).GetComponent<Text>().text = string.Format("{0} [{1}]", p.name, p.myGroup.Count);
            g.SetActive(true);
            // The lambda looks up p's index at click time, so it sees the list after the aggregate
            // category was inserted.
            g.GetComponent<Button>().onClick.AddListener(() => SwitchCategory(categories.IndexOf(p)));
            g.transform.SetParent(switchButtonsContainer.transform, false);
            switchButtons.Add(g);
        }
        // Requires at least one category, since an empty list leaves no button at index 0.
        switchButtons[0].GetComponent<Button>().image.color = categories[0].activeColor;
        currentCategory = 0;

        searchInput.text = string.Empty;

        if (alreadyChoosen != null) {
            foreach (var id in alreadyChoosen) {
                // Pre-chosen IDs must be keys of Data.pictograms; unlike AddPictogramToTopBar,
                // these entries also get their text hidden.
                var g = Instantiate(PictogramTypes.Instance.onlyImage, choosenContainer);
                g.transform.localScale = Vector3.one;
                g.GetComponent<ContainerElement>().textIsHidden = true;
                g.GetComponent<ContainerElement>().respectHierarchy = true;
                g.GetComponent<ContainerElement>().Init(Data.pictograms[id], null, DeleteElementCallback);
                choosenGO.Add(g);
                AddCover(g);

                g.GetComponent<RectTransform>().MatchWidthToHeight(choosenContainer.parent.parent.GetComponent<RectTransform>());
            }
        }

        // Runs after the top bar is filled, always starting at the first category.
        Initialize(categories[currentCategory].myGroup);

        if (alreadyChoosen != null) {
            // Edit and delete can only be used when the caller allows it and exactly one item was
            // pre-chosen.
            editButton.interactable = deleteButton.interactable = allowEditAndDelete && alreadyChoosen.Count == 1;
        } else {
            editButton.interactable = deleteButton.interactable = false;
        }

        placeholder.gameObject.SetActive(choosenGO.Count == 0);

        // Rebuilds the layout now, so the new top-bar items are sized in the same frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(choosenContainer.GetComponent<RectTransform>());
    }


    /// <summary>
    /// ID of the most recently created custom pictogram; the Add methods and their asynchronous
    /// image callbacks share it.
    /// </summary>
    int lastInsertedID = 0;
    public void AddTest() {
        // Creates a pictogram under the catalog the grid is showing, names it, adds it to the top
        // bar and refreshes the grid.
        lastInsertedID = Data.AddPictogram(container.GetCurrentID());
        Data.pictograms[lastInsertedID].name = "Testowy";
        AddPictogramToTopBar(Data.pictograms[lastInsertedID]);
        container.Refresh();
    }

    public void AddFromGallery() {

        // Blocks adding once the demo's custom pictogram count has reached its limit.
        if (CyrorixDemo.IsDemo() && CyrorixDemo.Instance.customPictogramsLimit <= Data.customData.customPictograms.Count) {
            CyrorixDemo.Instance.Open("Liczba własnych piktogramów jest ograniczona w tej wersji.");
        } else {
            PELVIREX.UI.Dialogs.PopUpText.Create("Dodaj nowy piktogram", "Podaj nazwę...", null, text => {
                // The pictogram is created before an image is picked, which is why the failure
                // branch below removes it again.
                lastInsertedID = Data.AddPictogram(container.GetCurrentID());
                Data.pictograms[lastInsertedID].name = text;
                ImageEditor.SetImageFromGallery(Data.pictograms[lastInsertedID], success => {
                    // The callback reads lastInsertedID when it finishes, so it acts on whichever
                    // pictogram was inserted last at that moment.
                    if (!success) {
                        if (Data.pictograms.ContainsKey(lastInsertedID)) {
                            Data.RemovePictogram(lastInsertedID);
                        }
                    } else {
                        // On success, records a statistic with the entered name, puts the
                        // pictogram in the top bar and refreshes the grid.
                        ServerStatistics.Instance.AddStatistic("pictogram_add", text);
                        AddPictogramToTopBar(Data.pictograms[lastInsertedID]);
                        container.Refresh();
                    }
                }, false);
            });
        }
    }

    /// <summary>
    /// Same flow as AddFromGallery, with the image taken from the camera instead.
    /// </summary>
    public void AddFromCamera() {

        if (CyrorixDemo.IsDemo() && CyrorixDemo.Instance.customPictogramsLimit <= Data.customData.customPictograms.Count) {
            CyrorixDemo.Instance.Open("Liczba własnych piktogramów jest ograniczona w tej wersji.");
        } else {
            PELVIREX.UI.Dialogs.PopUpText.Create("Dodaj nowy piktogram", "Podaj nazwę...", null, text => {
                lastInsertedID = Data.AddPictogram(container.GetCurrentID());
                Data.pictograms[lastInsertedID].name = text;

                ImageEditor.SetImageFromCamera(Data.pictograms[lastInsertedID], success => {
                    if (!success) {
                        if (Data.pictograms.ContainsKey(lastInsertedID)) {
                            Data.RemovePictogram(lastInsertedID);
                        }
                    } else {
                        ServerStatistics.Instance.AddStatistic("pictogram_add", text);
                        AddPictogramToTopBar(Data.pictograms[lastInsertedID]);
                        container.Refresh();
                    }
                });
            });
        }
    }

    public void AddCover(GameObject parent) {
        // Adds the delete cover as a child and tags it with the RenderIgnore option.
        Instantiate(StaticElements.Instance.deleteCover, parent.transform).AddComponent<PELVIREX.RendererTag>().option = PELVIREX.RendererTag.TagOption.RenderIgnore;
    }

    public void ReturnTextureOnAccept(PELVIREX.Texture2DMethod om) {
        textureCallback = om;
    }

    public void Edit() {

    }

    /// <summary>
    /// Called by a top-bar ContainerElement, which passes itself; it leaves choosenGO, is cleared
    /// and destroyed, and the placeholder shows again once the bar is empty.
    /// </summary>
    private void DeleteElementCallback(object o) {
        var c = o as ContainerElement;
        choosenGO.Remove(c.gameObject);
        c.Clear();
        Destroy(c.gameObject);

        placeholder.gameObject.SetActive(choosenGO.Count == 0);
        LayoutRebuilder.ForceRebuildLayoutImmediate(choosenContainer.GetComponent<RectTransform>());
    }

    public void DeleteCallback() {

    }

    public void Delete() {

    }

    private void ChangeButtonColor(GameObject g) {
        // Resets a switch button to white; SwitchCategory applies this to every button before
        // highlighting the new one.
        g.GetComponent<Button>().image.color = Color.white;
    }


    public void RefreshButton() {
        Initialize(categories[currentCategory].myGroup);
    }

    /// <summary>
    /// Registers a provider under "pickGrid". The grid calls it with the current catalog ID i, and
    /// it reads searchInput.text on each call, so a refresh picks up the new search. In catalog
    /// mode it lists the children of i, or searches every entry. Otherwise it filters the given
    /// list.
    /// </summary>
    public void Initialize(List<IPictogramElement> pictograms) {
        container.Init("pickGrid", i => {
            var l = new List<object>();

            if (catalogMode) {
                if (pictogramMode) {
                    if (string.IsNullOrEmpty(searchInput.text)) {

                        // Child IDs that are missing from the dictionary are skipped rather than
                        // added.
                        foreach (var child in Data.pictograms[i].Children) {
                            if (Data.pictograms.ContainsKey(child)) {
                                l.Add(Data.pictograms[child]);
                            }
                        }
                    } else {

                        // With search text, the whole dictionary is scanned, whatever catalog i is
                        // shown, and matches come from every level.
                        foreach (var key in Data.pictograms.Keys) {
                            if (Data.pictograms.ContainsKey(key)) {
                                if (Data.pictograms[key].GetName().ToLower().Contains(searchInput.text.ToLower())) {
                                    l.Add(Data.pictograms[key]);
                                }
                            }
                        }
                    }
                } else {
                    if (string.IsNullOrEmpty(searchInput.text)) {

                        // Same as the pictogram branch, but over the references of the current
                        // view.
                        foreach (var child in Data.GetCurrentView().references[i].Children) {
                            if (Data.GetCurrentView().references.ContainsKey(child)) {
                                l.Add(Data.GetCurrentView().references[child]);
                            }
                        }
                    } else {

                        foreach (var key in Data.GetCurrentView().references.Keys) {
                            if (Data.GetCurrentView().references.ContainsKey(key)) {
                                if (Data.GetCurrentView().references[key].GetName().ToLower().Contains(searchInput.text.ToLower())) {
                                    l.Add(Data.GetCurrentView().references[key]);
                                }
                            }
                        }
                    }
                }


                return l;
            }

            foreach (var pictogram in pictograms) {
                // Keeps an element when the search is empty or its name contains the search text,
                // ignoring case; "cat" matches "Bobcat".
                if (!string.IsNullOrEmpty(searchInput.text) && pictogram.GetName().ToLower().Contains(searchInput.text.ToLower()) || string.IsNullOrEmpty(searchInput.text)) {
                    if (showMainCatalog || !showMainCatalog && pictogram.GetID() != 0) { //nie pokazuje głównego katalogu
                        l.Add(pictogram);
                    }
                }
            }

            return l;
        }, 0, 3, 3, PELVIREX.GridContainer.SpacingSize.small, OnElementClick, 0, true, null, PELVIREX.GridContainer.PaginationStyle.scrollWithBar, false, true, 8);
    }

    /// <summary>
    /// Clicking the active category does nothing; otherwise the grid is cleared and rebuilt from
    /// the chosen category's list.
    /// </summary>
    public void SwitchCategory(int i) {
        if (currentCategory != i) {
            switchButtons.ForEach(ChangeButtonColor);
            switchButtons[i].GetComponent<Button>().image.color = categories[i].activeColor;
            currentCategory = i;
            container.Clear();
            Initialize(categories[i].myGroup);
        }
    }

    public void SearchButton() {
        // Hiding the search field clears its text and rebuilds the grid, so the filter does not
        // stay active while invisible.
        searchInput.gameObject.SetActive(!searchInput.gameObject.activeSelf);
        if (!searchInput.gameObject.activeSelf) {
            searchInput.text = "";
            RefreshButton();
        }
    }

    public void ShowSelected() {

    }

    /// <summary>
    /// Collects IDs in top-bar order. The ID callback runs first, then the texture callback. It
    /// gets a 150-high render of the top bar, or null when nothing was picked.
    /// </summary>
    public void Complete() {
        var list = new List<int>();

        foreach (var e in choosenGO) {
            list.Add(e.GetComponent<ContainerElement>().pictogramElement.GetID());
        }

        if (callback != null) {
           callback(list);
        }

        if (textureCallback != null) {
            if (list.Count > 0) {
                var r = Instantiate(UniversalElements.Instance.rectRenderPrefab).GetComponent<PELVIREX.RenderCanvas>();
                r.cam.backgroundColor = Color.gray;
                r.Render(PELVIREX.RenderCanvas.Dimension.Height, 150, textureCallback, choosenContainer.GetComponent<RectTransform>(), true, PELVIREX.RenderCanvas.Content.Duplicate, new PELVIREX.RenderCanvasOption("Suggestions", PELVIREX.RenderCanvasOption.Option.destroyGameObject));
            } else {
                textureCallback(null);
            }
        }

        Disable();
    }

    /// <summary>
    /// Only the ID callback is told of the cancel; textureCallback is not invoked here.
    /// </summary>
    public void Decline() {
        if (callback != null) {
            callback.Invoke(null);
        }
        Disable();
    }

    /// <summary>
    /// Resets the prefab's color and hides it, destroys the switch buttons and the top-bar picks,
    /// then runs the base disable.
    /// </summary>
    public override void Disable() {
        switchButtonPrefab.GetComponent<Button>().image.color = Color.white;
        switchButtonPrefab.SetActive(false);
        switchButtons.CompleteClear(false);
        ClearGOs();
        base.Disable();
    }


    /// <summary>
    /// In catalog mode, an element with children opens in the grid. It is added to the top bar too
    /// only when addCatalogs is true. Elements without children are always added.
    /// </summary>
    private void OnElementClick(object o) {
        var p = o as GridElement;

        if (catalogMode) {
            // Looks the element up in Data.pictograms by GetPictogramID; the reference branch
            // below uses GetReferenceID on the current view instead.
            if (pictogramMode && Data.pictograms[p.pictogramElement.GetPictogramID()].Children.Count > 0) {
                container.Change(p.pictogramElement.GetPictogramID(), true, 1);
                if (!addCatalogs) {
                    return;
                }
            }

            if (!pictogramMode && Data.GetCurrentView().references[p.pictogramElement.GetReferenceID()].Children.Count > 0) {
                container.Change(p.pictogramElement.GetReferenceID(), true, 1);
                if (!addCatalogs) {
                    return;
                }
            }
        }

        AddPictogramToTopBar(p.pictogramElement);
    }

    private void AddPictogramToTopBar(IPictogramElement pictogramElement) {
        // With a limit of 2 and 2 picks, the new element is ignored without any message.
        if (maxPictogramNumbers == -1 || (maxPictogramNumbers > 0 && choosenGO.Count <maxPictogramNumbers)) {
            if (!multiselect) {
                // In single-select mode, the previous pick is removed before the new one is added,
                // so the bar holds at most one item.
                ClearGOs();
            }

            var g = Instantiate(PictogramTypes.Instance.onlyImage, choosenContainer);
            g.transform.localScale = Vector3.one;

            AddCover(g);

            g.GetComponent<ContainerElement>().respectHierarchy = true;
            g.GetComponent<ContainerElement>().Init(pictogramElement, null, DeleteElementCallback);
            choosenGO.Add(g);
            g.GetComponent<RectTransform>().MatchWidthToHeight(choosenContainer.parent.parent.GetComponent<RectTransform>());

            placeholder.gameObject.SetActive(choosenGO.Count == 0);
            LayoutRebuilder.ForceRebuildLayoutImmediate(choosenContainer.GetComponent<RectTransform>());
        }
    }

    private void ClearGOs() {
        choosenGO.CompleteClear(true);
    }
}

/// <summary>
/// A named group of pictogram elements for one category, with the color its switch button shows
/// while active.
/// </summary>
public class PickerCategory {
    public List<IPictogramElement> myGroup;

    public string name;
    public Color activeColor;

    /// <summary>
    /// Copies the given pictograms into a new list of IPictogramElement.
    /// </summary>
    public PickerCategory(List<Pictogram> myGroup, string name, Color activeColor) {
        this.activeColor = activeColor;
        this.name = name;

        var list = new List<IPictogramElement>();
        foreach (var p in myGroup) {
            list.Add(p);
        }
        this.myGroup = list;
    }

    /// <summary>
    /// Keeps the given list itself, not a copy; the aggregate category in Enable is built this way.
    /// </summary>
    public PickerCategory(List<IPictogramElement> myGroup, string name, Color activeColor) {
        this.activeColor = activeColor;
        this.name = name;
        this.myGroup = myGroup;
    }
}
