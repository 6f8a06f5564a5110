// The start's scene part: the pictogram board (View_Main) with its sentence bar, side panels and editors.
using System.Collections.Generic;
using PELVIREX;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>
    /// Builds the board screen and binds its buttons to View_Main's own methods, storing most
    /// created parts back in main's fields. Order matters: main.container is assigned before its
    /// RectTransform is cached for the help panel and before SettingsOpen is bound to it, and
    /// SentenceBar runs before the last step reads main.readBtnSmall, which this code assigns only
    /// inside SentenceBar.
    /// </summary>
    public static void Board()
    {
        View_Main main = ClosedScreen<View_Main>("View_Main");
        main.viewTitle = "Książka komunikacyjna";
        main.editable = true;

        GameObject top = Ui.Go("Top", main.transform);
        // The top strip is passed 0, 0.9, 1, 1; SentenceBar reuses 0.9 as its fourth value and the
        // help panel reuses the bar's 0.724855, so these bounds are shared between the parts.
        Stretch(top.GetComponent<RectTransform>(), 0f, 0.9f, 1f, 1f);
        main.viewName = Ui.Text("ViewName", top.transform);
        main.viewName1 = Ui.Text("ViewName1", top.transform);
        // Of the four top texts only viewName1 gets a SimpleAnimation component.
        main.viewName1.gameObject.AddComponent<SimpleAnimation>();
        main.viewNameSpecial = Ui.Text("ViewNameSpecial", top.transform);
        main.viewTitleText = Ui.Text("ViewTitle", top.transform);
        main.viewImage = Ui.Image("ViewImage", top.transform);
        // These top-bar buttons are bound straight to View_Main methods and their GameObjects are
        // not kept, unlike the edit-menu buttons further down.
        ButtonGo(top.transform, "Back", main.Back);
        ButtonGo(top.transform, "Search", main.button_Search);
        ButtonGo(top.transform, "SentenceMaker", main.SentenceMaker);
        ButtonGo(top.transform, "VirtualElement", main.AddVirtualElement);
        ButtonGo(top.transform, "Books", main.ChooseViewCategory);
        ButtonGo(top.transform, "PDF", main.GetPDF);
        ButtonGo(top.transform, "HideSentenceBar", main.ShowHideSentenceBar_button);

        // The books bar holds three title and image pairs, centre, left and right, each stored in
        // its own View_Main field.
        GameObject books = Ui.Go("BooksBar", top.transform);
        ButtonGo(books.transform, "Left", main.MoveLeft);
        ButtonGo(books.transform, "Right", main.MoveRight);
        main.viewTitleTextSpecial = Ui.Text("Title", books.transform);
        main.viewImageSpecial = Ui.Image("Image", books.transform);
        main.viewTitleSpecial_left = Ui.Text("TitleLeft", books.transform);
        main.viewImageSpecial_left = Ui.Image("ImageLeft", books.transform);
        main.viewTitleSpecial_right = Ui.Text("TitleRight", books.transform);
        main.viewImageSpecial_right = Ui.Image("ImageRight", books.transform);
        // bookPrefab is a Board/Book cell of GridElement built with the flags true, false, the
        // same pair MainCell passes to FillCell.
        main.bookPrefab = Cell<GridElement>("Board/Book", true, false);

        // The board grid uses the long-press cell from MainCell, while the help panel and the
        // word-group template use the shared gridCell.
        main.container = Grid("Grid", main.transform, MainCell());
        // Cached here because the help panel's mainContainer receives this same RectTransform
        // below.
        main.container_recttransform = main.container.GetComponent<RectTransform>();
        // The settings button is bound to the grid's own SettingsOpen, so the grid has to be
        // created first.
        ButtonGo(main.transform, "GridSettings", main.container.SettingsOpen);

        // Has to run before the Config_CYRORIX step at the end, which adds main.readBtnSmall
        // created inside SentenceBar.
        SentenceBar(main);

        main.sendPanel = Ui.Go("SendPanel", main.transform);
        main.additionalMenu = Ui.Go("AdditionalMenu", main.transform);
        // The add button is created, kept in main.addButton and hidden at start.
        main.addButton = ButtonGo(main.transform, "Add", main.AddNewReference);
        main.addButton.SetActive(false);

        // Of the edit menu's buttons, Replace, Move, Delete and Rename are kept in main's fields;
        // SelectAll is only bound, not stored.
        PictogramEditMenu edit = Ui.Add<PictogramEditMenu>("EditMenu", main.transform, false);
        main.editMenu = edit;
        edit.counter = Ui.Text("Counter", edit.transform);
        ButtonGo(edit.transform, "SelectAll", main.SelectAllReferences);
        main.referenceOrderButton = ButtonGo(edit.transform, "Replace", main.ReferencesReplace);
        main.referenceMoveButton = ButtonGo(edit.transform, "Move", main.ReferencesMove);
        main.referenceDeleteButton = ButtonGo(edit.transform, "Delete", main.ReferencesDelete);
        main.referenceRenameButton = ButtonGo(edit.transform, "Rename", main.RenameElements);

        // The help panel gets the board grid's RectTransform as mainContainer plus its own second
        // grid of gridCell elements, and the SecondBook button on the board calls its OpenClose.
        AdditionalContMW help = Ui.Add<AdditionalContMW>("AdditionalContMW", main.transform);
        main.helpContainer = help;
        help.mainContainer = main.container_recttransform;
        help.additionalContainerParent = Ui.Go("AdditionalContainer", help.transform, false);
        // The help container is passed 0.85, 0, 1, 0.724855; the last value is the same 0.724855
        // the sentence bar uses as its second value.
        Stretch(help.additionalContainerParent.GetComponent<RectTransform>(), 0.85f, 0f, 1f, 0.724855f);
        help.additionalContainer = Grid("Grid", help.additionalContainerParent.transform, gridCell);
        ButtonGo(main.transform, "SecondBook", help.OpenClose);

        // The word-groups cascade is a scroll rect with vertical content; one group grid and one
        // group button are built, deactivated and handed over as prefabContainer and prefabButton,
        // and WordGroups toggles the cascade through OpenClose.
        ContainerCascade cascade = Ui.Add<ContainerCascade>("ContainerCascade", main.transform);
        main.cascadeContainers = cascade;
        cascade.animator = cascade.gameObject.AddComponent<Animator>();
        cascade.parentScrollRect = Stretch(Ui.Add<ScrollRect>("Scroll", cascade.transform));
        cascade.content = Stretch(Ui.Add<VerticalLayoutGroup>("Content", cascade.parentScrollRect.transform)).GetComponent<RectTransform>();
        // ScrollRect only scrolls its content field, so it is pointed at the vertical layout
        // object built for it.
        cascade.parentScrollRect.content = cascade.content;
        // The group grid is built directly under the cascade's content, then kept inactive.
        GridContainer group = Grid("Group", cascade.content, gridCell, true);
        group.gameObject.SetActive(false);
        cascade.prefabContainer = group.gameObject;
        GameObject groupButtons = Ui.Go("GroupButtons", cascade.transform);
        Button groupButton = Ui.Button("GroupButton", groupButtons.transform);
        Ui.Text("Text", groupButton.transform);
        groupButton.gameObject.SetActive(false);
        cascade.prefabButton = groupButton.gameObject;
        ButtonGo(main.transform, "WordGroups", cascade.OpenClose);

        // These three panels are built on the shared canvas rather than under the board, each by
        // its own method below.
        OneElement();
        ReferenceEditor();
        GridSettings();

        // A Config_CYRORIX must already exist in the scene, since FindObjectOfType returns null
        // otherwise and the next check would throw. Both lists are created only when null, so
        // entries already present are kept, and the small read button goes into the alternative
        // list only.
        Config_CYRORIX config = Object.FindObjectOfType<Config_CYRORIX>();
        if (config.specialButtons == null)
            config.specialButtons = new List<GameObject>();
        if (config.specialButtons_alternative == null)
            config.specialButtons_alternative = new List<GameObject>();
        config.specialButtons_alternative.Add(main.readBtnSmall.gameObject);
    }

    // The board's cell: a long press (pointer down, then up) opens the pictogram in View_OneElement.
    static GameObject MainCell()
    {
        // The builder adds the element, fills it with the flags true, false, and gives it a hidden
        // Invisible image and a disabled Shadow; the Button click and both pointer triggers all
        // call the same View_MainElement.
        return Ui.Prefab("Board/MainCell", go =>
        {
            View_MainElement e = go.AddComponent<View_MainElement>();
            FillCell(e, true, false);
            e.invisible_image = Ui.Image("Invisible", go.transform);
            e.invisible_image.gameObject.SetActive(false);
            go.AddComponent<Shadow>().enabled = false;
            Click(go.AddComponent<Button>(), e.Click);
            EventTrigger trigger = go.AddComponent<EventTrigger>();
            trigger.triggers.Add(Trigger(EventTriggerType.PointerDown, e.OnPointerDown));
            trigger.triggers.Add(Trigger(EventTriggerType.PointerUp, e.OnPointerUp));
        });
    }

    /// <summary>
    /// Builds one EventTrigger entry for the given event type with a persistent void listener from
    /// the editor-side UnityEventTools, so the callback is stored in the entry's serialized
    /// listener list; lambdas with captured values elsewhere use runtime AddListener instead.
    /// </summary>
    static EventTrigger.Entry Trigger(EventTriggerType type, UnityEngine.Events.UnityAction action)
    {
        EventTrigger.Entry entry = new EventTrigger.Entry() { eventID = type };
        UnityEventTools.AddVoidPersistentListener(entry.callback, action);
        return entry;
    }

    /// <summary>
    /// Builds the sentence bar under the board and fills both the bar's and View_Main's fields. The
    /// bar is passed 0, 0.724855, 1, 0.9; inside it the first and third values give ReadBig 0 to
    /// 0.15, the sentence panel 0 to 0.8 and the button column 0.8 to 1.
    /// </summary>
    static void SentenceBar(View_Main main)
    {
        SentenceController bar = Ui.Add<SentenceController>("SentenceBar", main.transform);
        main.sentenceBar = bar;
        main.sentenceBar_recttransform = bar.GetComponent<RectTransform>();
        Stretch(main.sentenceBar_recttransform, 0f, 0.724855f, 1f, 0.9f);

        // ReadBig and ReadSmall both call bar.Read, giving two read buttons over one action.
        main.readBtnBig = Ui.Button("ReadBig", bar.transform).GetComponent<RectTransform>();
        Stretch(main.readBtnBig, 0f, 0f, 0.15f, 1f);
        Click(main.readBtnBig.GetComponent<Button>(), bar.Read);
        main.sentencePanel = Ui.Go("SentencePanel", bar.transform).GetComponent<RectTransform>();
        Stretch(main.sentencePanel, 0f, 0f, 0.8f, 1f);
        bar.scrollRect = Stretch(Ui.Add<ScrollRect>("Scroll", main.sentencePanel));
        bar.container = Stretch(Ui.Add<HorizontalLayoutGroup>("Content", bar.scrollRect.transform)).transform;
        // The cast needs bar.container to be a RectTransform; the same cast feeds ShareSentence's
        // content, so the scroll rect and ShareSentence refer to one content object.
        bar.scrollRect.content = (RectTransform)bar.container;
        ShareSentence share = Ui.Add<ShareSentence>("Share", main.sentencePanel);
        share.gameObject.AddComponent<Image>();
        Stretch(share.GetComponent<RectTransform>(), 0.9f, 0f, 1f, 1f);
        share.shiftID = 3;
        share.content = (RectTransform)bar.container;
        // The suggestions object sits inside the sentence content itself, and its GridLayoutGroup
        // is handed to the bar as gLayoutGroup.
        SuggestionsController suggestions = Ui.Add<SuggestionsController>("Suggestions", bar.container);
        suggestions.container = suggestions.transform;
        bar.gLayoutGroup = suggestions.gameObject.AddComponent<GridLayoutGroup>();
        bar.suggestionsContainer = suggestions.gameObject;
        bar.currentSentence = Ui.Text("Sentence", main.sentencePanel);
        bar.placeholderText = Ui.Text("Placeholder", main.sentencePanel).gameObject;
        // Polish placeholder: touch a pictogram to build a sentence.
        bar.placeholderText.GetComponent<Text>().text = "Dotknij piktogramu, aby ułożyć zdanie";
        bar.displayMessageButton = Ui.Go("DisplayMessage", main.sentencePanel);

        GameObject buttons = Ui.Go("SentenceButtons", bar.transform);
        Stretch(buttons.GetComponent<RectTransform>(), 0.8f, 0f, 1f, 1f);
        main.readBtnSmall = Ui.Button("ReadSmall", buttons.transform).GetComponent<RectTransform>();
        Click(main.readBtnSmall.GetComponent<Button>(), bar.Read);
        // The delete button sends its click and its separate pointer down and up events to one
        // SentenceDeleteButton.
        Button delete = Ui.Button("Delete", buttons.transform);
        SentenceDeleteButton deleter = delete.gameObject.AddComponent<SentenceDeleteButton>();
        Click(delete, deleter.Click);
        EventTrigger trigger = delete.gameObject.AddComponent<EventTrigger>();
        trigger.triggers.Add(Trigger(EventTriggerType.PointerDown, deleter.Down));
        trigger.triggers.Add(Trigger(EventTriggerType.PointerUp, deleter.Up));
        // The Trash drop area takes 0 to 0.3 of the button column and gets an Image of its own.
        SentencePictogramDrop drop = Ui.Add<SentencePictogramDrop>("Trash", buttons.transform);
        drop.gameObject.AddComponent<Image>();
        Stretch(drop.GetComponent<RectTransform>(), 0f, 0f, 0.3f, 1f);
        drop.shiftID = 3;
        ButtonGo(buttons.transform, "Favourites", bar.AddToFavourites);
        Button screenshot = Ui.Button("Screenshot", buttons.transform);
        // The lambda captures main, so TakeScreenshotSentence receives the sentence panel built
        // above.
        screenshot.onClick.AddListener(() => main.TakeScreenshotSentence(main.sentencePanel));
        // Only the button column is listed here; the big read button and the sentence panel are
        // not.
        main.elementsForSentenceBar = new List<GameObject>() { buttons };
    }

    /// <summary>
    /// Builds View_OneElement as a stretched canvas panel with an image, a text and two buttons,
    /// Close being bound to Disable.
    /// </summary>
    static void OneElement()
    {
        View_OneElement one = Ui.Add<View_OneElement>("View_OneElement", canvas.transform, false);
        Stretch(one.GetComponent<RectTransform>());
        one.img = Ui.Image("Image", one.transform);
        one.txt = Ui.Text("Text", one.transform);
        ButtonGo(one.transform, "AddToExpression", one.AddToExpression);
        ButtonGo(one.transform, "Close", one.Disable);
    }

    /// <summary>
    /// The controller and its view share one GameObject; the controller keeps the view in
    /// controller.view, Cancel goes to the controller's Disable and Accept to the view.
    /// </summary>
    static void ReferenceEditor()
    {
        Controller_PictogramReferenceEditor controller = Ui.Add<Controller_PictogramReferenceEditor>("ReferenceEditor", canvas.transform, false);
        Stretch(controller.GetComponent<RectTransform>());
        View_PictogramReferenceEditor v = controller.gameObject.AddComponent<View_PictogramReferenceEditor>();
        controller.view = v;
        v.buttonIdle = BlankSprite();
        v.buttonSelected = BlankSprite();
        v.name_InputField = Ui.Input("Name", v.transform);
        // A void persistent listener drops the edited string, so OnNameEdit runs on each change
        // without receiving the text.
        UnityEventTools.AddVoidPersistentListener(v.name_InputField.onValueChanged, v.OnNameEdit);
        v.extraString_inpurField = Ui.Input("ExtraString", v.transform);
        v.visible_toggle = Ui.Add<Toggle>("Visible", v.transform);
        v.variantSymbol_toggle = Ui.Add<Toggle>("VariantSymbol", v.transform);
        v.pictogramBackground_image = Ui.Image("Preview", v.transform);
        v.pictogramBackground_image.gameObject.AddComponent<Shadow>();
        v.pictogramImage_image = Ui.Image("Image", v.pictogramBackground_image.transform);
        v.pictogramText_text = Ui.Text("Text", Ui.Go("TextPanel", v.pictogramBackground_image.transform).transform);
        // Two colour rows, font and background, each with one button per colour; the pressed
        // button's index goes to the matching click method.
        v.colorsFont_buttons = ColourButtons(v.transform, "FontColours", v.ColorFont_Click);
        v.colorsSymbols_buttons = ColourButtons(v.transform, "BackgroundColours", v.ColorBackground_Click);
        ButtonGo(v.transform, "Accept", v.AcceptButton);
        ButtonGo(v.transform, "Cancel", controller.Disable);
    }

    /// <summary>
    /// Makes a row with one button per entry of ColorsController.colors and returns them in index
    /// order. The ColorsController is looked up again on each loop test, so one must exist in the
    /// scene, and an empty colors array gives an empty list.
    /// </summary>
    static List<Button> ColourButtons(Transform parent, string name, System.Action<int> click)
    {
        GameObject row = Ui.Go(name, parent);
        List<Button> buttons = new List<Button>();
        for (int i = 0; i < Object.FindObjectOfType<ColorsController>().colors.Length; i++)
        {
            // Copies i so each lambda keeps its own index: with three colours, Colour0, Colour1
            // and Colour2 call click(0), click(1) and click(2). Capturing i itself would share one
            // variable and every button would pass 3.
            int id = i;
            Button b = Ui.Button("Colour" + i, row.transform);
            Ui.Image("Colour", b.transform);
            b.onClick.AddListener(() => click(id));
            buttons.Add(b);
        }
        return buttons;
    }

    /// <summary>
    /// Column and row sliders take whole numbers from 2 to 12 and 1 to 12, and each change
    /// persistently calls OnColsChange or OnRowsChange without the value.
    /// </summary>
    static void GridSettings()
    {
        GridContainerSettings s = Ui.Add<GridContainerSettings>("GridContainerSettings", canvas.transform, false);
        Stretch(s.GetComponent<RectTransform>());
        s.gridNameTxt = Ui.Text("GridName", s.transform);
        s.colsSlider = MakeSlider(s.transform, "Cols", 2, 12);
        UnityEventTools.AddVoidPersistentListener(s.colsSlider.onValueChanged, s.OnColsChange);
        s.rowsSlider = MakeSlider(s.transform, "Rows", 1, 12);
        UnityEventTools.AddVoidPersistentListener(s.rowsSlider.onValueChanged, s.OnRowsChange);
        s.colsValueTxt = Ui.Text("ColsValue", s.transform);
        s.rowsValueTxt = Ui.Text("RowsValue", s.transform);
        s.spacingValueTxt = Ui.Text("SpacingValue", s.transform);
        s.spacingSwitch = Ui.Add<VariantsSwitch_View>("Spacing", s.transform);
        // The spacing switch has three variants, none, small and big, stepped by its Next and
        // Previous buttons.
        s.spacingSwitch.variants = new List<string>() { "none", "small", "big" };
        s.spacingSwitch.valueText = Ui.Text("Value", s.spacingSwitch.transform);
        ButtonGo(s.spacingSwitch.transform, "Next", s.spacingSwitch.Next);
        ButtonGo(s.spacingSwitch.transform, "Previous", s.spacingSwitch.Previous);
        s.pageStylePanel = Ui.Go("Styles", s.transform);
        // Style ids 4, 5 and 3 go to ChooseStyle for pages, scroll bar and scroll; the build order
        // is not the id order.
        s.pagesStyleImg = StyleButton(s, "Pages", 4);
        s.scrollbarStyleImg = StyleButton(s, "ScrollBar", 5);
        s.scrollStyleImg = StyleButton(s, "Scroll", 3);
        s.pageStyleBlocked = Ui.Go("StylesBlocked", s.transform, false);
        // Both values come from the scene's ColorsController, which must exist.
        s.selected = Object.FindObjectOfType<ColorsController>().selectedButton;
        s.unselected = Object.FindObjectOfType<ColorsController>().unselectedButton;
        Button connect = Ui.Button("Connect", s.transform);
        Click(connect, s.ConnectOrNot);
        // The Connect button's own Image is stored together with two blank sprites for the
        // connected and disconnected states.
        s.connectedImg = connect.GetComponent<Image>();
        s.connectedSprite = BlankSprite();
        s.disconnectedSprite = BlankSprite();
        s.sortingPanel = Ui.Go("Sorting", s.transform);
        s.currentSortingTxt = Ui.Text("Current", s.sortingPanel.transform);
        ButtonGo(s.sortingPanel.transform, "Change", s.ChangeSortingOrder);
        ButtonGo(s.transform, "Accept", s.Accept);
        ButtonGo(s.transform, "Close", s.Close);
    }

    /// <summary>
    /// Adds a button under the style panel whose click passes its fixed style id to ChooseStyle,
    /// and returns the button's Image component.
    /// </summary>
    static Image StyleButton(GridContainerSettings s, string name, int style)
    {
        Button b = Ui.Button(name, s.pageStylePanel.transform);
        b.onClick.AddListener(() => s.ChooseStyle(style));
        return b.GetComponent<Image>();
    }

    /// <summary>
    /// Creates a slider with Fill and Handle images as children and a whole-number range from min
    /// to max; the caller attaches listeners afterwards.
    /// </summary>
    static Slider MakeSlider(Transform parent, string name, int min, int max)
    {
        Slider slider = Ui.Add<Slider>(name, parent);
        slider.fillRect = Ui.Image("Fill", slider.transform).rectTransform;
        slider.handleRect = Ui.Image("Handle", slider.transform).rectTransform;
        slider.minValue = min;
        slider.maxValue = max;
        slider.wholeNumbers = true;
        return slider;
    }
}
