// The start's scene part: pickers, list rows, pictogram tiles, render canvas and the dialog prefabs the screens share.
using PELVIREX;
using PELVIREX.UI;
using PELVIREX.UI.Dialogs;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>The cell of the pickers' grids: a pictogram, a reference or a book with its name and picture.</summary>
    public static GameObject gridCell;
    /// <summary>
    /// pageNumber caches the page-number prefab, so every Grid built during one run of Shared uses
    /// the same one.
    /// </summary>
    static GameObject pageNumber;

    public static void Shared()
    {
        // Clearing the cache makes the first Grid of this run build a fresh page-number prefab.
        pageNumber = null;
        // The scroll helper and its four arrows start inactive.
        GCScrollHelper scrollHelper = Ui.Add<GCScrollHelper>("GCScrollHelper", canvas.transform, false);
        scrollHelper.fillImage = Ui.Image("Fill", scrollHelper.transform);
        scrollHelper.arrowUp = Ui.Go("ArrowUp", scrollHelper.transform, false);
        scrollHelper.arrowDown = Ui.Go("ArrowDown", scrollHelper.transform, false);
        scrollHelper.arrowLeft = Ui.Go("ArrowLeft", scrollHelper.transform, false);
        scrollHelper.arrowRight = Ui.Go("ArrowRight", scrollHelper.transform, false);

        // The colours go to the ColorsController found in the scene. selectedButton has the same
        // value as the entertainment screen's selectedColor.
        ColorsController colors = Object.FindObjectOfType<ColorsController>();
        colors.picotgramColor = Color.white;
        colors.catalogColor = new Color(1f, 0.9f, 0.6f);
        colors.selectedButton = new Color(0.4f, 0.8f, 0.4f);
        colors.unselectedButton = Color.white;
        colors.outstanding = new Color(1f, 0.6f, 0f);
        colors.sendedMessage = new Color(0.8f, 0.9f, 1f);
        colors.receivedMessage = Color.white;
        colors.colors = new[] { Color.black, Color.white, Color.red, Color.green, Color.blue, Color.yellow };

        // One blank sprite serves as the book, pen and table sprites.
        Sprite blank = BlankSprite();
        PictogramTypes types = Object.FindObjectOfType<PictogramTypes>();
        types.bookSprite = blank;
        types.penSprite = blank;
        types.tableSprite = blank;
        // pulseEnable is a new RuntimeAnimatorController that has only a name.
        types.pulseEnable = new RuntimeAnimatorController() { name = "PulseEnable" };
        // These are three cell prefabs: imageText has text and no check button, onlyImage has no
        // text and textIsHidden set, and gridCell has text and a clickable check place. gridCell
        // must be set here, before PickElements and PlacePicker pass it to Grid.
        types.imageText = Cell<ContainerElement>("Shared/ImageText", true, false);
        types.onlyImage = Cell<ContainerElement>("Shared/OnlyImage", false, false);
        types.onlyImage.GetComponent<ContainerElement>().textIsHidden = true;
        gridCell = Cell<GridElement>("Shared/GridCell", true, true);

        UniversalElements elements = Object.FindObjectOfType<UniversalElements>();
        // The list prefab starts with Add and the search input hidden, and Search visible.
        elements.list = Ui.Prefab("Shared/List", go =>
        {
            ListController l = go.AddComponent<ListController>();
            l.title = Ui.Text("Title", go.transform);
            l.addButton = Ui.Button("Add", go.transform).gameObject;
            l.addButton.AddComponent<LayoutElement>();
            l.addButton.SetActive(false);
            Click(l.addButton.GetComponent<Button>(), l.AddButton);
            Button search = Ui.Button("Search", go.transform);
            Click(search, l.SearchButton);
            l.searchButton = search.gameObject;
            l.searchIF = Ui.Input("SearchInput", go.transform);
            l.searchIF.gameObject.SetActive(false);
            // The void persistent listener calls OnSearchEdit with no argument, so the typed text
            // is not passed to it.
            UnityEventTools.AddVoidPersistentListener(l.searchIF.onValueChanged, l.OnSearchEdit);
            Click(Ui.Button("Close", go.transform), l.Disable);
            ScrollRect scroll = Stretch(Ui.Add<ScrollRect>("Scroll", go.transform));
            l.container = Stretch(Ui.Add<VerticalLayoutGroup>("Container", scroll.transform)).GetComponent<RectTransform>();
            scroll.content = l.container;
            // The scrollbar is a sibling of the scroll view and is attached as its vertical
            // scrollbar.
            l.scrollBar = Ui.Add<Scrollbar>("Scrollbar", go.transform).gameObject;
            scroll.verticalScrollbar = l.scrollBar.GetComponent<Scrollbar>();
        });
        elements.listVerticalPrefab = ListRow<ListVerticalTextElement>("Shared/ListRow");
        elements.listVerticalImage = ListRow<ListVerticalImage>("Shared/ListRowImage");
        elements.fastInfo = Ui.Prefab("Shared/FastInfo", go =>
        {
            FastInfo f = go.AddComponent<FastInfo>();
            f.background = go.AddComponent<Image>();
            f.message = Ui.Text("Message", go.transform);
            // The whole fast-info box is a button that calls OnClick.
            Click(go.AddComponent<Button>(), f.OnClick);
        });
        elements.yesNoImage = Ui.Prefab("Shared/YesNoImage", go =>
        {
            YesNoImage d = go.AddComponent<YesNoImage>();
            d.title = Ui.Text("Title", go.transform);
            d.image = Ui.Image("Image", go.transform);
            Click(Ui.Button("Accept", go.transform), d.AcceptAction);
            Click(Ui.Button("Back", go.transform), d.BackAction);
            Click(Ui.Button("Read", go.transform), d.ReadMessage);
        });
        // The render canvas is a world-space Canvas drawn by its own camera; both are children of
        // the prefab root.
        elements.rectRenderPrefab = Ui.Prefab("Shared/RenderCanvas", go =>
        {
            RenderCanvas r = go.AddComponent<RenderCanvas>();
            r.cam = Ui.Add<Camera>("Camera", go.transform);
            Canvas c = Ui.Add<Canvas>("Canvas", go.transform);
            c.renderMode = RenderMode.WorldSpace;
            c.worldCamera = r.cam;
            r.canvasTransform = c.transform;
        });
        elements.popUpRecord = Ui.Prefab("Shared/PopUpRecord", go =>
        {
            // The recorder component starts disabled. Record is the only one of the three controls
            // visible at first, Stop and Play are hidden, and Accept calls Disable.
            PopUpMicrophone p = go.AddComponent<PopUpMicrophone>();
            p.enabled = false;
            p.audioSource = go.AddComponent<AudioSource>();
            p.titleText = Ui.Text("Title", go.transform);
            p.timerText = Ui.Text("Timer", go.transform);
            p.timePan = Ui.Image("TimePan", go.transform);
            Button record = Ui.Button("Record", go.transform);
            Click(record, p.Record);
            p.recordGO = record.gameObject;
            Button stop = Ui.Button("Stop", go.transform);
            Click(stop, p.Stop);
            p.stopGO = stop.gameObject;
            p.stopGO.SetActive(false);
            Button play = Ui.Button("Play", go.transform);
            Click(play, p.Play);
            p.playGO = play.gameObject;
            p.playGO.SetActive(false);
            Click(Ui.Button("Accept", go.transform), p.Disable);
        });
        // The PC hint panel starts inactive under the main canvas and holds the hint for mouse and
        // key controls.
        elements.pcsPCinfo = Ui.Go("PcsPCinfo", canvas.transform, false);
        Ui.Text("Info", elements.pcsPCinfo.transform).text = "Przesuń lewym przyciskiem, skaluj kółkiem lub A/S, obracaj Q/W";

        StaticElements statics = Object.FindObjectOfType<StaticElements>();
        // StaticElements gets the same row prefab reference as UniversalElements.
        statics.listVerticalPrefab = elements.listVerticalPrefab;
        statics.deleteCover = Ui.Prefab("Shared/DeleteCover", go => go.AddComponent<Image>().raycastTarget = false);

        // The pickers come last because Grid reads gridCell.
        PickElements();
        PlacePicker();
    }

    static void PickElements()
    {
        View_PickElements v = ClosedScreen<View_PickElements>("View_PickElements");
        v.title = Ui.Text("Title", v.transform);
        v.searchInput = Ui.Input("Search", v.transform);
        // Search starts hidden, and each edit calls RefreshButton with no argument.
        v.searchInput.gameObject.SetActive(false);
        UnityEventTools.AddVoidPersistentListener(v.searchInput.onValueChanged, v.RefreshButton);
        v.switchButtonsContainer = Ui.Go("Categories", v.transform);
        // The first category button serves as a template: it is moved to index 0 of Categories,
        // hidden, and given a text child for its label.
        Button category = Ui.Button("Category", v.switchButtonsContainer.transform);
        category.transform.SetSiblingIndex(0);
        Ui.Text("Text", category.transform);
        v.switchButtonPrefab = category.gameObject;
        v.switchButtonPrefab.SetActive(false);
        v.fromGalleryButton = ButtonGo(v.transform, "FromGallery", v.AddFromGallery);
        v.fromCameraButton = ButtonGo(v.transform, "FromCamera", v.AddFromCamera);
        v.showSelectedBtton = Ui.Button("ShowSelected", v.transform);
        Click(v.showSelectedBtton, v.ShowSelected);
        v.editButton = Ui.Button("Edit", v.transform);
        Click(v.editButton, v.Edit);
        v.deleteButton = Ui.Button("Delete", v.transform);
        Click(v.deleteButton, v.Delete);
        ButtonGo(v.transform, "SearchButton", v.SearchButton);
        ButtonGo(v.transform, "Accept", v.Complete);
        ButtonGo(v.transform, "Decline", v.Decline);
        // The chosen strip takes the top 15% (y from 0.85 to 1) and the grid takes the lower 85%.
        // The next Stretch replaces the full stretch that Grid gave itself.
        GameObject chosen = Ui.Go("Chosen", v.transform);
        Stretch(chosen.GetComponent<RectTransform>(), 0f, 0.85f, 1f, 1f);
        ScrollRect chosenScroll = Stretch(Ui.Add<ScrollRect>("Scroll", chosen.transform));
        v.choosenContainer = Stretch(Ui.Add<HorizontalLayoutGroup>("Content", chosenScroll.transform)).transform;
        chosenScroll.content = (RectTransform)v.choosenContainer;
        v.placeholder = Ui.Text("Placeholder", chosen.transform);
        v.placeholder.text = "Wybierz piktogramy";
        v.container = Grid("Grid", v.transform, gridCell);
        Stretch(v.container.GetComponent<RectTransform>(), 0f, 0f, 1f, 0.85f);
    }

    static void PlacePicker()
    {
        View_PlacePicker v = ClosedScreen<View_PlacePicker>("View_PlacePicker");
        v.title = Ui.Text("Title", v.transform);
        // Here search is visible from the start, and each edit calls Refresh.
        v.searchInput = Ui.Input("Search", v.transform);
        UnityEventTools.AddVoidPersistentListener(v.searchInput.onValueChanged, v.Refresh);
        v.acceptButton = Ui.Button("Accept", v.transform);
        Click(v.acceptButton, v.Complete);
        ButtonGo(v.transform, "Decline", v.Decline);
        // Additional starts hidden; its object and Image are stored on the view.
        Button additional = Ui.Button("Additional", v.transform);
        Click(additional, v.AdditionalButton);
        v.additionalButton_gameObject = additional.gameObject;
        v.additionalButton_image = additional.GetComponent<Image>();
        v.additionalButton_gameObject.SetActive(false);
        v.container = Grid("Grid", v.transform, gridCell);
        Stretch(v.container.GetComponent<RectTransform>(), 0f, 0f, 1f, 0.85f);
    }

    /// <summary>A closed screen stretched over the main canvas.</summary>
    public static T ClosedScreen<T>(string name) where T : View
    {
        T view = Ui.Add<T>(name, canvas.transform, false);
        Stretch(view.GetComponent<RectTransform>());
        return view;
    }

    /// <summary>
    /// A GridContainer with its scroll view, cell grid, back buttons, page buttons and scroll bars; nested gives the
    /// scroll view a ScrollRectNested (a grid inside another scroll view).
    /// </summary>
    public static GridContainer Grid(string name, Transform parent, GameObject cell, bool nested = false)
    {
        GridContainer g = Ui.Add<GridContainer>(name, parent);
        Stretch(g.GetComponent<RectTransform>());
        g.elementPrefab = cell;
        GameObject panel = Ui.Go("Panel", g.transform);
        Stretch(panel.GetComponent<RectTransform>());
        // nested chooses ScrollRectNested over a plain ScrollRect. Either way the scroll is
        // stretched, clipped by RectMask2D, and given an Image so its empty areas still take
        // drags.
        ScrollRect scroll = nested ? Ui.Add<ScrollRectNested>("Scroll", panel.transform) : Ui.Add<ScrollRect>("Scroll", panel.transform);
        Stretch(scroll.GetComponent<RectTransform>());
        scroll.gameObject.AddComponent<RectMask2D>();
        scroll.gameObject.AddComponent<Image>();
        // Each scroll change calls LazyLoadingCheck with the new scroll position.
        UnityEventTools.AddPersistentListener(scroll.onValueChanged, g.LazyLoadingCheck);
        RectTransform content = Ui.Add<GridLayoutGroup>("Content", scroll.transform).GetComponent<RectTransform>();
        // The content is anchored and pivoted at the top-left corner, so it grows right and down
        // from there. Its starting size copies the scroll rect's size at build time.
        content.anchorMin = content.anchorMax = content.pivot = new Vector2(0f, 1f);
        content.sizeDelta = scroll.GetComponent<RectTransform>().rect.size;
        g.content = content;
        scroll.content = content;
        // Two back buttons call ChangeBack, one as a cell inside the content and one on the panel;
        // both start hidden.
        g.backBtnAsElement = ButtonGo(g.content, "BackElement", g.ChangeBack);
        g.backBtnAsElement.SetActive(false);
        g.backBtn = ButtonGo(panel.transform, "Back", g.ChangeBack);
        g.backBtn.SetActive(false);
        // The page controls (prev, dots, numbers and next) sit in an inactive Buttons panel, and
        // both dots objects are inactive too.
        g.buttonsPanel = Ui.Go("Buttons", g.transform, false);
        g.prev = Ui.Button("Prev", g.buttonsPanel.transform);
        Click(g.prev, g.Prev);
        g.dotsA = Ui.Go("DotsA", g.buttonsPanel.transform, false);
        g.numbersParent = Ui.Go("Numbers", g.buttonsPanel.transform).transform;
        g.dotsB = Ui.Go("DotsB", g.buttonsPanel.transform, false);
        g.next = Ui.Button("Next", g.buttonsPanel.transform);
        Click(g.next, g.Next);
        // The page-number prefab is made once per run and then reused.
        if (pageNumber == null)
            pageNumber = Ui.Prefab("Shared/PageNumber", go =>
            {
                go.AddComponent<Text>();
                NumButton n = go.AddComponent<NumButton>();
                Click(go.AddComponent<Button>(), n.Click);
            });
        g.numberPrefab = pageNumber;
        // Both scrollbars start hidden but are already attached to the scroll view.
        g.scrollbarVertical = Ui.Add<Scrollbar>("ScrollbarVertical", g.transform).gameObject;
        g.scrollbarVertical.SetActive(false);
        g.scrollbarHorizontal = Ui.Add<Scrollbar>("ScrollbarHorizontal", g.transform).gameObject;
        g.scrollbarHorizontal.SetActive(false);
        scroll.verticalScrollbar = g.scrollbarVertical.GetComponent<Scrollbar>();
        scroll.horizontalScrollbar = g.scrollbarHorizontal.GetComponent<Scrollbar>();
        // The placeholder text starts hidden.
        g.placeholder = Ui.Text("Placeholder", g.transform).gameObject;
        g.placeholder.GetComponent<Text>().text = "Brak elementów";
        g.placeholder.SetActive(false);
        return g;
    }

    /// <summary>
    /// A pictogram cell prefab: the background Image on the root, the picture and, withText, the name; checkPlace (with
    /// its own Button when checkButton) and checkmark are shown in edit mode only.
    /// </summary>
    public static GameObject Cell<T>(string path, bool withText, bool checkButton) where T : GridElement
    {
        return Ui.Prefab(path, go => FillCell(go.AddComponent<T>(), withText, checkButton));
    }

    public static void FillCell(GridElement e, bool withText, bool checkButton)
    {
        // The root Image is the background, and the picture is stretched over it.
        e.gameObject.AddComponent<Image>();
        e.image = Stretch(Ui.Image("Image", e.transform));
        if (withText)
            e.text = Stretch(Ui.Text("Text", e.transform));
        // checkmark is a child of checkPlace, so hiding checkPlace also hides it; both start
        // inactive. With checkButton, the place gets a Button whose graphic is the place itself.
        e.checkPlace = Ui.Image("CheckPlace", e.transform);
        if (checkButton)
            e.checkPlace.gameObject.AddComponent<Button>().targetGraphic = e.checkPlace;
        e.checkmark = Ui.Image("Checkmark", e.checkPlace.transform).gameObject;
        e.checkmark.SetActive(false);
        e.checkPlace.gameObject.SetActive(false);
    }

    static GameObject ListRow<T>(string path) where T : ListVerticalTextElement
    {
        return Ui.Prefab(path, go =>
        {
            go.AddComponent<Image>();
            go.AddComponent<LayoutElement>();
            T row = go.AddComponent<T>();
            // Only a ListVerticalImage row gets an Image. It is added before Title, so it comes
            // first among the row's children.
            ListVerticalImage imageRow = row as ListVerticalImage;
            if (imageRow != null)
                imageRow.image = Ui.Image("Image", go.transform);
            row.title = Ui.Text("Title", go.transform);
            row.deleteButton = Ui.Button("Delete", go.transform);
            row.upButton = Ui.Button("Up", go.transform);
            row.downButton = Ui.Button("Down", go.transform);
            row.editButton = Ui.Button("Edit", go.transform);
        });
    }

    /// <summary>A button whose click (an inspector listener, kept by copies) calls action.</summary>
    public static GameObject ButtonGo(Transform parent, string name, UnityAction action)
    {
        Button b = Ui.Button(name, parent);
        Click(b, action);
        return b.gameObject;
    }

    public static void Click(Button button, UnityAction action)
    {
        // A persistent listener needs the action's target to be a Unity object, or
        // AddPersistentListener throws.
        UnityEventTools.AddPersistentListener(button.onClick, action);
    }

    /// <summary>A button that calls action, tagged for switch scanning and placed as Place does.</summary>
    public static Button ScanButton(Transform parent, string name, UnityAction action, float x, float y)
    {
        Button b = Ui.Button(name, parent);
        Click(b, action);
        Place(b, x, y);
        return b;
    }

    /// <summary>Tags the button for switch scanning and places it, 200 × 100, at the point (x, y) of its parent.</summary>
    public static void Place(Button b, float x, float y)
    {
        // selectableButton must be in the project's tag list, or setting the tag throws.
        b.tag = "selectableButton";
        RectTransform rt = b.GetComponent<RectTransform>();
        // Both anchors at (x, y) tie the button to that point of its parent as a fixed 200 × 100
        // box instead of stretching it.
        rt.anchorMin = rt.anchorMax = new Vector2(x, y);
        rt.sizeDelta = new Vector2(200, 100);
    }

    public static T Stretch<T>(T c) where T : Component
    {
        // The same component is returned so calls can chain, as in Stretch(Ui.Add...).
        Stretch(c.GetComponent<RectTransform>(), 0f, 0f, 1f, 1f);
        return c;
    }

    public static void Stretch(RectTransform rt, float xMin, float yMin, float xMax, float yMax)
    {
        rt.anchorMin = new Vector2(xMin, yMin);
        rt.anchorMax = new Vector2(xMax, yMax);
        // A zero size delta and position make the rect exactly the anchor area: (0.2, 0, 0.8, 0.9)
        // in a 1000 × 1000 parent gives 600 × 900.
        rt.sizeDelta = Vector2.zero;
        rt.anchoredPosition = Vector2.zero;
    }

    public static Sprite BlankSprite()
    {
        // Each call makes a new 4 × 4 texture and a sprite pivoted at its centre, so no two
        // callers share one.
        Texture2D texture = new Texture2D(4, 4);
        return Sprite.Create(texture, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
    }
}
