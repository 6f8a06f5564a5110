/*
 * Drives the sentence-building board through the test host's frame stepping. Each board test
 * starts the app in demo mode, opens the board from the menu, then acts through the same entry
 * points the interface uses: button click events, pointer events and dialog accept actions. It
 * then checks the visible grid, the sentence bar, the recorded speech and the files written under
 * the data folder. Small helpers read state back as lists of names, so assertions compare plain
 * strings. The main view is cached by OpenBoard, so every helper that reads it runs after that
 * call; the last four tests build their own grids and never open the board.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Crosstales.RTVoice;
using PELVIREX;
using PELVIREX.UI.Dialogs;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Start-up, frame waiting, tapping, data paths and the list of logged errors come from AppTest;
/// each fact starts the app itself rather than sharing a started instance.
/// </summary>
public class BoardTests : AppTest
{
    /// <summary>
    /// Set by OpenBoard; stays unset in the tests that build their own grids, and none of the
    /// helpers reading it are used there.
    /// </summary>
    View_Main main;

    // The board as the menu opens it, once the speech voices are ready.
    void OpenBoard()
    {
        // The language preference is written before the app starts; every expected name, sentence
        // and message in these tests is Polish.
        PlayerPrefs.SetString("Lang", "Polish");
        // Demo mode matters here: several tests below assert the demo's limits, such as the number
        // of books.
        StartApp(demo: true);
        // The wait ends once the voices settings object exists, so speech checks later in the test
        // find voices available.
        Frames(() => Settings.GetVariantsObj("voices") != null);
        // Frames are stepped before and after opening the board so that work queued for the
        // following frames has run before any state is read.
        EngineHost.Step(2);
        View_Menu.Instance.SentenceMaker();
        main = View_Main.Instance;
        EngineHost.Step(2);
        // Drops speech recorded during start-up, so Said() in each test only sees what the test
        // itself caused.
        Speaker.Spoken.Clear();
    }

    /// <summary>
    /// Finds a board cell by its pictogram name in the main grid. First throws
    /// InvalidOperationException when no shown element has that name, which fails the test at the
    /// lookup; if two cells share a name, the first in grid order wins.
    /// </summary>
    View_MainElement Cell(string name)
    {
        return main.container.Elements.Where(e => e != null).Select(e => e.GetComponent<View_MainElement>()).First(e => e.preference.GetName() == name);
    }

    /// <summary>
    /// Null entries in Elements are empty slots and are skipped, so the result is the shown names
    /// in display order.
    /// </summary>
    List<string> Names(GridContainer grid)
    {
        return grid.Elements.Where(e => e != null).Select(e => e.GetComponent<GridElement>().iData.GetName()).ToList();
    }


    /// <summary>
    /// Writes a setting as one "name value" string: SetVariant("voiceClick", 2) sends "voiceClick
    /// 2" to Settings.self.Set.
    /// </summary>
    static void SetVariant(string name, int value)
    {
        Settings.self.Set(name + " " + value);
    }

    /// <summary>
    /// Reads each tile's pictogram name, not the sentence text, so Bar() gives base forms such as
    /// czytać while the sentence shows czyta.
    /// </summary>
    List<string> Bar()
    {
        return main.sentenceBar.content.Select(g => g.GetComponent<ContainerElement>().pictogramElement.GetName()).ToList();
    }

    /// <summary>
    /// Texts handed to speech since the last Spoken.Clear(), oldest first.
    /// </summary>
    List<string> Said()
    {
        return Speaker.Spoken.Select(w => w.Text).ToList();
    }

    /// <summary>
    /// Sends a bare pointer down or up with no position; tests call it twice with frames in between
    /// to simulate holding for a given time.
    /// </summary>
    static void Press(Component c, bool down)
    {
        PointerEventData data = new PointerEventData(EventSystem.current);
        if (down)
            ExecuteEvents.Execute(c.gameObject, data, ExecuteEvents.pointerDownHandler);
        else
            ExecuteEvents.Execute(c.gameObject, data, ExecuteEvents.pointerUpHandler);
    }

    /// <summary>
    /// Steps enough frames to cover s seconds, rounding up. With a frame time of 0.25,
    /// Seconds(1.1f) steps ceil(4.4) = 5 frames, 1.25 s, so a timer of that length has surely run
    /// out.
    /// </summary>
    static void Seconds(float s)
    {
        EngineHost.Step(Mathf.CeilToInt(s / EngineHost.DeltaTime));
    }

    // Drags a tile of the bar and lets it go over target, as the pointer would.
    static void Drag(GameObject tile, Component target)
    {
        // One event data object carries the pointer through begin, drag and end, so every handler
        // sees the same drag. Its position starts at the tile's screen point and is moved to the
        // target's before the drag and end events.
        PointerEventData data = new PointerEventData(EventSystem.current);
        // A null camera converts as for a screen-space overlay canvas, taking the world position
        // as the screen point.
        data.position = RectTransformUtility.WorldToScreenPoint(null, tile.transform.position);
        ExecuteEvents.Execute(tile, data, ExecuteEvents.beginDragHandler);
        data.position = RectTransformUtility.WorldToScreenPoint(null, target.transform.position);
        ExecuteEvents.Execute(tile, data, ExecuteEvents.dragHandler);
        ExecuteEvents.Execute(tile, data, ExecuteEvents.endDragHandler);
        // One frame lets the drop's effects apply before the caller asserts.
        EngineHost.Step();
    }

    /// <summary>
    /// Adds pictograms to the bar directly by their IDs in the data table, without going through
    /// the grid or its tap handling, then steps one frame.
    /// </summary>
    void Add(params int[] ids)
    {
        foreach (int id in ids)
            main.sentenceBar.AddToBar(Data.pictograms[id]);
        EngineHost.Step();
    }

    /// <summary>
    /// Same lookup as Cell(string) but for any grid and matching on the element's data name; used
    /// for the picker, the word groups and the additional book container.
    /// </summary>
    static GridElement Cell(GridContainer grid, string name)
    {
        return grid.Elements.Where(e => e != null).Select(e => e.GetComponent<GridElement>()).First(e => e.iData.GetName() == name);
    }

    /// <summary>
    /// Reads the current book's tree rather than the grid. Entry 0 of references is taken as the
    /// root, and its Children hold indexes into the same references collection. Throws if no
    /// top-level entry has the name, so a call also checks that the entry still sits at the top
    /// level.
    /// </summary>
    PictogramReference Root(string name)
    {
        DataReferenceTree book = Data.GetCurrentView();
        return book.references[0].Children.Select(id => book.references[id]).First(r => r.GetName() == name);
    }

    /// <summary>
    /// Top-level names in stored order, including entries the grid might page away.
    /// </summary>
    List<string> RootNames()
    {
        DataReferenceTree book = Data.GetCurrentView();
        return book.references[0].Children.Select(id => book.references[id].GetName()).ToList();
    }

    /// <summary>
    /// Clicks the cell's checkbox button, the selection control tests use after entering edit mode
    /// with EditButton.
    /// </summary>
    void Select(string name)
    {
        Cell(name).checkPlace.GetComponent<Button>().onClick.Invoke();
    }

    /// <summary>
    /// Rows react to the pointer click handler rather than to a Button, so the event is sent
    /// through ExecuteEvents.
    /// </summary>
    static void Click(ListVerticalTextElement row)
    {
        ExecuteEvents.Execute(row.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
    }

    /// <summary>
    /// Matches rows by their data object read as a string, so the category row "Views" and book
    /// rows keyed by a struct ID are found the same way; rows with non-string data never match.
    /// </summary>
    static ListVerticalTextElement Row(string data)
    {
        return Object.FindObjectsOfType<ListVerticalTextElement>().First(r => r.data as string == data);
    }

    /// <summary>
    /// Fills the latest text dialog, accepts it, then steps a frame so the callback's interface
    /// changes are in place.
    /// </summary>
    static void Type(string text)
    {
        PopUpText popUp = Dialog<PopUpText>();
        popUp.iField.text = text;
        popUp.AcceptAction();
        EngineHost.Step();
    }

    /// <summary>
    /// Gives the last dialog of the type that is found, or null when none is open, so callers can
    /// assert that a dialog did not appear.
    /// </summary>
    static T Dialog<T>() where T : Component
    {
        return Object.FindObjectsOfType<T>().LastOrDefault();
    }

    [Fact]
    public void BrowsingOpensACatalogAndGoesBack()
    {
        OpenBoard();
        Assert.Contains("Komunikacja", Names(main.container));

        // Tapping a catalog opens it in place: the grid shows its four children, nothing goes into
        // the bar and the back button appears.
        Tap(Cell("Komunikacja"));

        Assert.Equal(new[] { "Ludzie", "Czynności", "Uczucia", "Rozmowa" }, Names(main.container));
        Assert.Empty(main.sentenceBar.content);
        Assert.True(main.container.backBtn.activeSelf);

        // Back returns to the top level, which holds both leaves such as ja and the catalog
        // itself.
        main.container.backBtn.GetComponent<Button>().onClick.Invoke();

        Assert.Contains("ja", Names(main.container));
        Assert.Contains("Komunikacja", Names(main.container));
        // errors collects logged errors; joining them puts any message into the failure output
        // instead of only a count.
        Assert.Equal("", string.Join("\n", errors));
    }

    [Fact]
    public void PagesShowTheBookPartByPart()
    {
        // The grid config is written before start: one row and two columns, so each page holds two
        // cells, as the first page of ja and ty shows.
        Directory.CreateDirectory(PathOf("GridsConfig"));
        File.WriteAllText(PathOf("GridsConfig", "mainView"), "{\"rowsNumber\":\"1\",\"colsNumber\":\"2\",\"spacing\":\"5\",\"style\":\"2\",\"sorting\":\"none\"}");
        OpenBoard();

        Assert.Equal(new[] { "ja", "ty" }, Names(main.container));
        // Four pages of two cells each.
        Assert.Equal(4, main.container.PagesQuantity);

        main.container.next.onClick.Invoke();
        Assert.Equal(new[] { "tak", "nie" }, Names(main.container));

        // buttons is indexed from 0 while CurrentPage counts from 1: buttons[3] opens page 4, the
        // last, so next is no longer interactable.
        main.container.buttons[3].onClick.Invoke();
        Assert.Equal(4, main.container.CurrentPage);
        Assert.False(main.container.next.interactable);
    }

    [Fact]
    public void TappingAPictogramPutsItInTheBarAndLearns()
    {
        OpenBoard();

        // Two taps in a row teach the pair: the first pictogram's suggestion count for the second
        // becomes 1, and one statistics entry is kept and already written to the statistics file.
        Tap(Cell("ja"));
        Tap(Cell("tak"));

        Assert.Equal(new[] { "ja", "tak" }, Bar());
        Assert.Equal(" ja tak", main.sentenceBar.currentSentence.text);
        // Under the starting settings these taps speak nothing.
        Assert.Empty(Said());
        Assert.Equal(1, Data.pictograms[1071].Suggestions[1073]);
        Assert.Single(UserConfig.statistics[1073]);
        Assert.Contains("\"ID\":1073", File.ReadAllText(PathOf("Statistics", "statistics.cfg")));

        // The suggestions file is read only after leaving the board with Back.
        main.Back();
        Assert.Contains("\"ID\":1073", File.ReadAllText(PathOf("CONFIG", "suggestions.cfg")));
        Assert.Equal("", string.Join("\n", errors));
    }

    [Fact]
    public void ClickVoiceReadsLeavesAndCatalogsAsSet()
    {
        OpenBoard();

        // With voiceClick 1 a catalog tap stays silent and a leaf tap speaks.
        SetVariant("voiceClick", 1);
        Tap(Cell("Komputer"));
        Assert.Empty(Said());
        Tap(Cell("gra"));
        Assert.Equal(new[] { "gra" }, Said());

        // voiceClick 2 speaks catalogs as well; ChangeBack first returns to the parent level so
        // the next top-level catalog can be tapped, and the catalog does not join the bar.
        SetVariant("voiceClick", 2);
        main.container.ChangeBack();
        Tap(Cell("Telefon"));
        Assert.Equal(new[] { "gra", "Telefon" }, Said());
        Assert.Equal(new[] { "gra" }, Bar());

        // With add_catalogs_to_sentence 1 a tapped catalog both goes into the bar and opens,
        // showing its two children.
        SetVariant("add_catalogs_to_sentence", 1);
        main.container.ChangeBack();
        Tap(Cell("Opiekun"));
        Assert.Equal(new[] { "gra", "Opiekun" }, Bar());
        Assert.Equal(new[] { "pomocy", "toaleta" }, Names(main.container));
    }

    [Fact]
    public void TheSameTapTwiceAddsOneTileUnlessAllowed()
    {
        OpenBoard();

        // Tapping the same cell twice in a row gives one tile under the starting settings; setting
        // block_multiadding to 0 lets the third tap add a second.
        Tap(Cell("ja"));
        Tap(Cell("ja"));
        Assert.Single(main.sentenceBar.content);

        SetVariant("block_multiadding", 0);
        Tap(Cell("ja"));
        Assert.Equal(2, main.sentenceBar.content.Count);
    }

    [Fact]
    public void TheBarIsReorderedAndEmptiedByHand()
    {
        OpenBoard();
        // The three tiles are given distinct, evenly spaced positions, -400, -250 and -100, so the
        // drag's start and end screen points differ.
        Add(1071, 213, 1101);
        for (int i = 0; i < 3; i++)
            main.sentenceBar.content[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(-400 + 150 * i, 0);

        // Dragging the third tile over the first moves it to the front, and its transform's
        // sibling order follows the list.
        Drag(main.sentenceBar.content[2], main.sentenceBar.content[0].transform);
        Assert.Equal(new[] { "mama", "ja", "wesoły" }, Bar());
        Assert.Equal(0, main.sentenceBar.content[0].transform.GetSiblingIndex());

        // Dropping a tile on the sentence drop area removes it from the bar.
        Drag(main.sentenceBar.content[1], Object.FindObjectOfType<SentencePictogramDrop>());
        Assert.Equal(new[] { "mama", "wesoły" }, Bar());

        SentenceDeleteButton delete = Object.FindObjectOfType<SentenceDeleteButton>();
        // A click on the delete button removes the last tile.
        delete.GetComponent<Button>().onClick.Invoke();
        Assert.Equal(new[] { "mama" }, Bar());

        Add(1071, 1072);
        // Holding delete: after 0.3 s the three tiles are still there; after 0.6 s in all,
        // releasing leaves the bar empty and the placeholder shows again.
        Press(delete, true);
        Seconds(0.3f);
        Assert.Equal(3, main.sentenceBar.content.Count);
        Seconds(0.3f);
        Press(delete, false);
        Assert.Empty(main.sentenceBar.content);
        Assert.True(main.sentenceBar.placeholderText.activeSelf);
        Assert.Equal("", string.Join("\n", errors));
    }

    [Fact]
    public void ReadSpeaksTheSentenceInPolishAgreement()
    {
        OpenBoard();
        // The sentence text shows agreed forms that differ from the tile names.
        Add(213, 1101, 210);

        Assert.Equal(" wesoła mama czyta", main.sentenceBar.currentSentence.text);

        // Reading speaks exactly the sentence text, leading space included, and logs a "read"
        // action as the last server statistics entry.
        main.readBtnSmall.GetComponent<Button>().onClick.Invoke();
        Assert.Equal(new[] { " wesoła mama czyta" }, Said());
        Assert.Equal("read", ServerStatistics.Instance.statisticsList.Last().action);
    }

    [Fact]
    public void AgreementFollowsThePersonAndKeepsTypedWords()
    {
        OpenBoard();

        // The verb agrees with the person before it, and an adjective after ty keeps its form.
        Add(1071, 210);
        Assert.Equal(" ja czytam", main.sentenceBar.currentSentence.text);

        main.sentenceBar.Clear();
        Add(1072, 213);
        Assert.Equal(" ty wesoły", main.sentenceBar.currentSentence.text);

        main.sentenceBar.Clear();
        // A lone verb stays in its base form.
        Add(210);
        Assert.Equal(" czytać", main.sentenceBar.currentSentence.text);

        // A virtual element adds free text typed in the dialog; it enters the sentence as typed,
        // before the pictogram added after it.
        main.AddVirtualElement();
        PopUpText text = Dialog<PopUpText>();
        text.iField.text = "Ola";
        text.AcceptAction();
        Add(1101);
        Assert.Equal(" czytać Ola mama", main.sentenceBar.currentSentence.text);
    }

    [Fact]
    public void SearchPutsTheChosenPictogramInTheBar()
    {
        OpenBoard();

        // Search hides the board while the picker is open.
        main.button_Search();
        View_PickElements picker = View_PickElements.Instance;
        Assert.False(main.gameObject.activeSelf);
        picker.SearchButton();
        // Typing into the search field filters the picker's grid to the single matching name.
        picker.searchInput.text = "mam";
        Assert.Equal(new[] { "mama" }, Names(picker.container));

        Tap(Cell(picker.container, "mama"));
        // Complete returns to the board, hides the picker and puts the chosen pictogram in the
        // bar.
        picker.Complete();

        Assert.True(main.gameObject.activeSelf);
        Assert.False(picker.gameObject.activeSelf);
        Assert.Equal(new[] { "mama" }, Bar());
    }

    [Fact]
    public void TypedTextBecomesPictograms()
    {
        OpenBoard();

        // Here SentenceMaker opens the text dialog; the typed words become pictograms whose base
        // names are in the bar while the sentence keeps the typed form.
        main.SentenceMaker();
        Type("mama czyta");

        Assert.Equal(new[] { "mama", "czytać" }, Bar());
        Assert.Equal(" mama czyta", main.sentenceBar.currentSentence.text);

        // A word with no pictogram can still be added as a virtual element and ends up as the last
        // tile.
        main.AddVirtualElement();
        Type("dzisiaj");
        Assert.Equal("dzisiaj", Bar().Last());
    }

    [Fact]
    public void TypedTextWithoutMatchesSaysSo()
    {
        OpenBoard();

        main.SentenceMaker();
        // Words with no matching symbols leave the bar empty and show an information message
        // instead.
        Type("xyzzy qwq");

        Assert.Empty(main.sentenceBar.content);
        Assert.Equal("Nie znaleziono pasujących symboli.", Dialog<Information>().message.text);
    }

    [Fact]
    public void BooksAreAddedSwitchedAndChosen()
    {
        OpenBoard();
        // Kept to check that moving left returns to the starting book.
        string standard = Data.CurrentView;

        main.ChooseViewCategory();
        // The picker's additional button leads to the category list; the Views row and then the
        // list's add button open the name dialog.
        View_PlacePicker.Instance.additionalButton_gameObject.GetComponent<Button>().onClick.Invoke();
        Click(Row("Views"));
        Object.FindObjectsOfType<PELVIREX.UI.ListController>().Last().AddButton();
        Type("Dom");

        // The new book is found by name, because the interface path does not hand back its ID.
        string home = Data.GetViewsIDs().First(id => Data.GetView(id).Name == "Dom");
        Assert.Equal("Views", Data.GetView(home).Category);
        // The structure file is checked only after 1.1 s, the time these tests allow for it to be
        // written.
        Seconds(1.1f);
        Assert.True(File.Exists(Data.GetView(home).StructPath));

        // Moving right shows the new book: its name, Standard as the left neighbour's title, and
        // the placeholder, since it is empty.
        main.MoveRight();
        Assert.Equal(home, Data.CurrentView);
        Assert.Equal("Dom", main.viewName.text);
        Assert.Equal("Standard", main.viewTitleSpecial_left.text);
        Assert.True(main.container.placeholder.activeSelf);

        main.MoveLeft();
        Assert.Equal(standard, Data.CurrentView);
        Assert.Contains("ja", Names(main.container));

        // Choosing a book in the picker's grid switches to it and closes the picker.
        main.ChooseViewCategory();
        Tap(Cell(View_PlacePicker.Instance.container, "Dom"));
        Assert.Equal(home, Data.CurrentView);
        Assert.False(View_PlacePicker.Instance.gameObject.activeSelf);
        Assert.Equal("", string.Join("\n", errors));
    }

    [Fact]
    public void BooksAreRenamedAndDeletedButNeverTheLast()
    {
        OpenBoard();
        string home = Data.AddView("Dom", "Views").StructID;

        // In edit mode the rows carry edit and delete buttons; editing opens a name dialog that
        // renames the book.
        main.ChooseViewCategoryWithEdit();
        Click(Row("Views"));
        Row(home).editButton.onClick.Invoke();
        Type("Szkoła");
        Assert.Equal("Szkoła", Data.GetView(home).Name);

        main.ChooseViewCategoryWithEdit();
        Click(Row("Views"));
        // Deleting asks a yes/no question first; accepting removes the book.
        Row(home).deleteButton.onClick.Invoke();
        Dialog<PopUpYesNo>().AcceptAction();
        Assert.False(Data.ContainsView(home));

        main.ChooseViewCategoryWithEdit();
        Click(Row("Views"));
        // With one book left, deleting it is refused with a message and the book count stays 1.
        Row(Data.CurrentView).deleteButton.onClick.Invoke();
        Assert.Equal("Nie można usunąć ostatniego widoku.", Dialog<Information>().message.text);
        Assert.Single(Data.GetViewsIDs());
    }

    [Fact]
    public void ANewBookNeedsAFreeNameAndTheDemoLimitsThem()
    {
        OpenBoard();
        // Renames the current book in memory so the name dialog's duplicate check has a name to
        // clash with.
        Data.GetCurrentView().Name = "Dom";

        main.ChooseViewCategoryWithEdit();
        Click(Row("Views"));
        // The list is kept so the later AddButton calls reuse it after each dialog closes.
        PELVIREX.UI.ListController list = Object.FindObjectsOfType<PELVIREX.UI.ListController>().Last();
        list.AddButton();
        Type("Dom");
        // A name already in use is refused with a message and no book is added.
        Assert.Equal("Widok o podanej nazwie już istnieje.", Dialog<Information>().message.text);
        Assert.Single(Data.GetViewsIDs());

        list.AddButton();
        Type("Szkoła");
        Assert.Equal(2, Data.GetViewsIDs().Count);

        // With two books the demo limit is reached: no name dialog opens, a yes/no notice about
        // the demo version appears instead, and the count stays 2.
        list.AddButton();
        Assert.Null(Dialog<PopUpText>());
        Assert.Contains("wersji demonstracyjnej", Dialog<PopUpYesNo>().title.text);
        Assert.Equal(2, Data.GetViewsIDs().Count);
    }

    [Fact]
    public void AnEmptyBookInPagesShowsItsPlaceholder()
    {
        Directory.CreateDirectory(PathOf("GridsConfig"));
        // Two rows of five cells are configured before start; the empty book must still show its
        // placeholder in this layout.
        File.WriteAllText(PathOf("GridsConfig", "mainView"), "{\"rowsNumber\":\"2\",\"colsNumber\":\"5\",\"spacing\":\"5\",\"style\":\"2\",\"sorting\":\"none\"}");
        OpenBoard();
        Data.AddView("Dom", "Views");

        main.MoveRight();

        Assert.Equal("Dom", main.viewName.text);
        Assert.Empty(Names(main.container));
        Assert.True(main.container.placeholder.activeSelf);
        // The page buttons panel is hidden when there is nothing to page through.
        Assert.False(main.container.buttonsPanel.activeSelf);
    }

    [Fact]
    public void ReferencesAreAddedWithOrWithoutContents()
    {
        OpenBoard();
        // EditButton puts the board in edit mode and shows the edit menu.
        View_LeftMenu.Instance.EditButton();
        Assert.True(main.editMenu.gameObject.activeSelf);

        main.AddNewReference();
        View_PickElements picker = View_PickElements.Instance;
        // Adding a catalog through the picker and accepting the yes/no copies its four children
        // under the new top-level entry.
        Tap(Cell(picker.container, "Uczucia"));
        picker.Complete();
        Dialog<PopUpYesNo>().AcceptAction();

        Assert.Equal(new[] { "wesoły", "głodny", "lubić", "zastanawiać się" }, Root("Uczucia").Children.Select(id => Data.GetCurrentView().references[id].GetName()));
        Assert.Contains("Uczucia", Names(main.container));

        main.AddNewReference();
        Tap(Cell(picker.container, "Rozmowa"));
        picker.Complete();
        // Declining the yes/no adds the catalog with no children.
        Dialog<PopUpYesNo>().BackAction();
        Assert.Empty(Root("Rozmowa").Children);
        // After the save delay the structure file contains the added entry's pictogram ID.
        Seconds(1.1f);
        Assert.Contains("\"pictogramID\":1003", File.ReadAllText(Data.GetCurrentView().StructPath));
    }

    [Fact]
    public void SelectedReferencesAreMovedPlacedAndDeleted()
    {
        OpenBoard();
        View_LeftMenu.Instance.EditButton();

        // Selecting two cells shows 2 in the edit menu counter and offers the move button.
        Select("ja");
        Select("ty");
        Assert.Equal("2", main.editMenu.counter.text);
        Assert.True(main.referenceMoveButton.activeSelf);
        main.ReferencesMove();
        // Moving into a catalog through the place picker takes both selected entries out of the
        // top level and puts them under it.
        Tap(Cell(View_PlacePicker.Instance.container, "Komputer"));
        View_PlacePicker.Instance.Complete();
        Assert.DoesNotContain("ja", RootNames());
        Assert.Contains(Root("Komputer").Children, id => Data.GetCurrentView().references[id].GetName() == "ty");

        Select("nie");
        // ReferencesReplace puts the selected entry before the one tapped in the picker, so the
        // top level starts nie, tak.
        main.ReferencesReplace();
        Tap(Cell(View_PlacePicker.Instance.container, "tak"));
        Assert.Equal(new[] { "nie", "tak" }, RootNames().Take(2));

        Select("tak");
        // Deleting after the confirmation removes the entry from the tree and the grid, and clears
        // the selection.
        main.ReferencesDelete();
        Dialog<PopUpYesNo>().AcceptAction();
        Assert.DoesNotContain("tak", RootNames());
        Assert.DoesNotContain("tak", Names(main.container));
        Assert.Empty(main.selectedReferences);

        // SelectAllReferences selects every top-level entry on the first call and none on the
        // second.
        main.SelectAllReferences();
        Assert.Equal(RootNames().Count, main.selectedReferences.Count);
        main.SelectAllReferences();
        Assert.Empty(main.selectedReferences);
    }

    [Fact]
    public void TheReferenceEditorRenamesRecoloursAndHides()
    {
        OpenBoard();
        View_LeftMenu.Instance.EditButton();
        Select("ja");
        main.RenameElements();
        View_PictogramReferenceEditor editor = Object.FindObjectOfType<View_PictogramReferenceEditor>();
        Assert.Equal("ja", editor.name_InputField.text);

        // Colour buttons are stored by index: font button 2 gives fontColor 2 and symbol button 5
        // gives bgColor 5.
        editor.name_InputField.text = "ja sam";
        editor.colorsFont_buttons[2].onClick.Invoke();
        editor.colorsSymbols_buttons[5].onClick.Invoke();
        editor.visible_toggle.isOn = false;
        editor.extraString_inpurField.text = "Ola";
        editor.AcceptButton();

        // The entry is now found under its new name, with every edited field stored and the editor
        // closed.
        PictogramReference r = Root("ja sam");
        Assert.Equal(2, r.fontColor);
        Assert.Equal(5, r.bgColor);
        Assert.False(r.visible);
        Assert.Equal("Ola", r.extraString);
        Assert.False(Controller_PictogramReferenceEditor.Instance.gameObject.activeSelf);
        Seconds(1.1f);
        Assert.Contains("ja sam", File.ReadAllText(Data.GetCurrentView().StructPath));

        // EditButton is pressed again before checking the cell: the hidden entry is drawn with
        // alpha 0.
        View_LeftMenu.Instance.EditButton();
        Assert.Equal(0f, Cell("ja sam").GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void TheReferenceEditorMarksTheChosenColourWhateverTheStoredOne()
    {
        OpenBoard();
        // A stored font colour of 9 is set directly, so the marker must follow the clicked button,
        // not the stored value.
        Root("ja").fontColor = 9;
        View_LeftMenu.Instance.EditButton();
        Select("ja");
        main.RenameElements();
        View_PictogramReferenceEditor editor = Object.FindObjectOfType<View_PictogramReferenceEditor>();

        editor.colorsFont_buttons[3].onClick.Invoke();

        // The same selected sprite object is on button 3, and the preview text takes palette
        // colour 3.
        Assert.Same(editor.buttonSelected, editor.colorsFont_buttons[3].image.sprite);
        Assert.Equal(ColorsController.Instance.colors[3], editor.pictogramText_text.color);
    }

    [Fact]
    public void WordGroupsPanelAddsToTheBarAndRemembersHiddenGroups()
    {
        OpenBoard();

        // Opening the word groups panel builds one grid per group over the next three frames.
        main.cascadeContainers.OpenClose();
        EngineHost.Step(3);
        List<GridContainer> groups = main.cascadeContainers.content.GetComponentsInChildren<GridContainer>().ToList();
        Assert.NotEmpty(groups);
        GridContainer verbs = groups.First(g => g.GridName == "catType_verbs");
        // Tapping a word in a group adds it to the bar as a board tap does.
        Tap(Cell(verbs, "czytać"));
        Assert.Equal(new[] { "czytać" }, Bar());

        // The group's toggle button is found by its localised label, so the lookup does not depend
        // on the chosen language.
        Button verbsButton = Object.FindObjectsOfType<Button>().First(b => b.GetComponentInChildren<Text>() != null && b.GetComponentInChildren<Text>().text == MyExtensions.LangGet("verbs"));
        verbsButton.onClick.Invoke();
        Assert.False(verbs.gameObject.activeSelf);
        // Hiding a group is saved at once in the cascade_container0 config file.
        Assert.Contains("\"verbs\":false", File.ReadAllText(PathOf("Config", "cascade_container0")));

        // In edit mode the group grids are removed and opening the panel gives an information
        // dialog instead; leaving edit mode builds them again.
        View_LeftMenu.Instance.EditButton();
        EngineHost.Step();
        Assert.Empty(main.cascadeContainers.content.GetComponentsInChildren<GridContainer>());
        main.cascadeContainers.OpenClose();
        Assert.NotNull(Dialog<Information>());

        View_LeftMenu.Instance.EditButton();
        EngineHost.Step(3);
        Assert.NotEmpty(main.cascadeContainers.content.GetComponentsInChildren<GridContainer>());
    }

    [Fact]
    public void ASecondBookSitsBesideTheBoard()
    {
        OpenBoard();
        string home = Data.AddView("Dom", "Views").StructID;
        // Gives the new book one pictogram under parent index 0, so its grid has a cell to tap.
        Data.GetView(home).AddChild(0, Data.pictograms[1101], true);

        // Opening the help container and choosing the Views category and then the book shows it
        // beside the board.
        main.helpContainer.OpenClose();
        Click(Row("Views"));
        Click(Row(home));

        Assert.True(main.helpContainer.additionalContainerParent.activeSelf);
        // While shown, the book's ID is kept in the additionalContainer config file.
        Assert.Contains(home, File.ReadAllText(PathOf("Config", "additionalContainer")));
        Tap(Cell(main.helpContainer.additionalContainer, "mama"));
        Assert.Equal(new[] { "mama" }, Bar());

        // Closing the help container hides the book and takes its ID out of the file.
        main.helpContainer.OpenClose();
        Assert.False(main.helpContainer.additionalContainerParent.activeSelf);
        Assert.DoesNotContain(home, File.ReadAllText(PathOf("Config", "additionalContainer")));
    }

    [Fact]
    public void SuggestionsOfferWhatFollowedBefore()
    {
        OpenBoard();
        // Leaves speak with voiceClick 1, so the suggestion tap's speech can be checked.
        SetVariant("voiceClick", 1);
        Tap(Cell("ja"));
        Tap(Cell("tak"));
        // The first two taps only teach the pair; the bar and the spoken list are cleared before
        // the real check.
        main.sentenceBar.Clear();
        Speaker.Spoken.Clear();

        Tap(Cell("ja"));
        // Single() requires exactly one suggestion after tapping the first pictogram again, and it
        // must be the one that followed it.
        ContainerElement suggestion = SuggestionsController.Instance.content.Single().GetComponent<ContainerElement>();
        Assert.Equal("tak", suggestion.pictogram.GetName());
        // Tapping the suggestion adds it to the bar and speaks it like a grid tap.
        Tap(suggestion);

        Assert.Equal(new[] { "ja", "tak" }, Bar());
        Assert.Equal(new[] { "ja", "tak" }, Said());

        // show_hints 0 leaves the suggestions empty after the same tap.
        SetVariant("show_hints", 0);
        main.sentenceBar.Clear();
        Tap(Cell("ja"));
        Assert.Empty(SuggestionsController.Instance.content);
    }

    [Fact]
    public void ALongPressShowsThePictogramBig()
    {
        OpenBoard();

        // A hold of 0.3 s is too short: after release and a further 0.5 s the single-pictogram
        // view is still closed.
        Press(Cell("ja"), true);
        Seconds(0.3f);
        Press(Cell("ja"), false);
        Seconds(0.5f);
        Assert.False(View_OneElement.Instance.gameObject.activeSelf);

        // Held for 0.6 s, the cell opens the single-pictogram view with its name in capitals and
        // speaks it once.
        Press(Cell("ja"), true);
        Seconds(0.6f);
        Assert.True(View_OneElement.Instance.gameObject.activeSelf);
        Assert.Equal("JA", View_OneElement.Instance.txt.text);
        Assert.Equal(new[] { "ja" }, Said());

        // Adding from that view puts the pictogram in the bar and closes the view.
        View_OneElement.Instance.AddToExpression();
        Assert.Equal(new[] { "ja" }, Bar());
        Assert.False(View_OneElement.Instance.gameObject.activeSelf);
    }

    [Fact]
    public void GridSettingsAreSavedAndApplied()
    {
        OpenBoard();

        // The settings dialog writes the columns slider and the chosen pages style to the mainView
        // grid config on Accept.
        main.container.SettingsOpen();
        GridContainerSettings settings = GridContainerSettings.self;
        Assert.True(settings.gameObject.activeSelf);
        settings.colsSlider.value = 3;
        settings.pagesStyleImg.GetComponent<Button>().onClick.Invoke();
        settings.Accept();

        // Saved as strings: columns "3", style "4".
        string saved = File.ReadAllText(PathOf("GridsConfig", "mainView"));
        Assert.Contains("\"colsNumber\":\"3\"", saved);
        Assert.Contains("\"style\":\"4\"", saved);
        Assert.False(settings.gameObject.activeSelf);
        // The board's grid takes the new settings at once: three columns and no scroll style.
        Assert.Equal(3, main.container.Cols);
        Assert.False(main.container.CheckIfScrollStyle());
    }

    [Fact]
    public void TheSentenceBarHidesAndTheBigReadButtonShows()
    {
        OpenBoard();

        // Hiding the sentence bar stores 0 under topBarVisible and shows a message.
        main.ShowHideSentenceBar_button();
        Assert.False(main.sentenceBar.gameObject.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("topBarVisible"));
        Assert.Equal("Czytanie symboli wyłączone w ustawieniach", Dialog<Information>().message.text);
        // The grid then reaches the top of the screen, and taps add nothing while the bar is
        // hidden.
        Assert.Equal(1f, main.container_recttransform.anchorMax.y);
        Tap(Cell("ja"));
        Assert.Empty(main.sentenceBar.content);

        main.ShowHideSentenceBar_button();
        Assert.True(main.sentenceBar.gameObject.activeSelf);

        // With bigReadBtn set to 0 the big read button is the one shown, and the sentence panel
        // starts where it ends.
        SetVariant("bigReadBtn", 0);
        Assert.True(main.readBtnBig.gameObject.activeSelf);
        Assert.False(main.readBtnSmall.gameObject.activeSelf);
        Assert.Equal(main.readBtnBig.anchorMax.x, main.sentencePanel.anchorMin.x);
        Tap(Cell("ja"));
        // The big button reads the sentence as the small one does.
        main.readBtnBig.GetComponent<Button>().onClick.Invoke();
        Assert.Equal(new[] { " ja" }, Said());
    }

    [Fact]
    public void RemoveLastRefreshesTheSentenceAndPlaceholder()
    {
        OpenBoard();
        Add(1071, 1072);

        // Each RemoveLast rebuilds the sentence text; removing the last tile leaves it empty and
        // brings back the placeholder.
        main.sentenceBar.RemoveLast();
        Assert.Equal(" ja", main.sentenceBar.currentSentence.text);
        main.sentenceBar.RemoveLast();
        Assert.Equal("", main.sentenceBar.currentSentence.text);
        Assert.True(main.sentenceBar.placeholderText.activeSelf);
    }

    // A grid of the test's own over the canvas, width x height in the middle.
    static GridContainer TestGrid(string name, float width, float height)
    {
        // Centre anchors make sizeDelta the grid's real size in pixels, which its rows and columns
        // are computed from, as the sideways test shows when it narrows the grid.
        GridContainer grid = Scene.Grid(name, Scene.canvas.transform, Scene.gridCell);
        RectTransform rt = grid.GetComponent<RectTransform>();
        rt.anchorMin = rt.anchorMax = new Vector2(0.5f, 0.5f);
        rt.sizeDelta = new Vector2(width, height);
        return grid;
    }

    // Job 8: on the last page, a list that shrinks to fewer pages falls back to its last page on refresh.
    [Fact]
    public void AGridOnALostPageFallsBackToTheLastOne()
    {
        StartApp(demo: true);
        List<object> items = Data.pictograms.Values.Cast<object>().Take(6).ToList();
        GridContainer grid = TestGrid("PagesGrid", 1280, 720);
        // The source returns a fresh copy of items on each call, so removing from items changes
        // what the next Refresh loads.
        grid.Init("pagesGrid", id => items.ToList(), 0, 1, 2, GridContainer.SpacingSize.small, o => { });
        Assert.Equal(3, grid.PagesQuantity);
        grid.LastPage();
        Assert.Equal(3, grid.CurrentPage);

        items.RemoveRange(2, 4);
        grid.Refresh();
        Assert.Equal(1, grid.CurrentPage);
        Assert.Equal(2, grid.Elements.Count(e => e != null));
    }

    // Job 8: a scrolling grid whose rows and columns differ loads without the coroutine helper too.
    [Fact]
    public void AScrollingGridLoadsWithoutCoroutines()
    {
        StartApp(demo: true);
        // A static switch: the finally block restores it so later tests run with coroutines on.
        LazyLoadingCtrl.coroutinesMode = false;
        try
        {
            GridContainer grid = TestGrid("ScrollGrid", 1280, 720);
            grid.Init("scrollGrid", id => Data.pictograms.Values.Cast<object>().Take(30).ToList(), 0, 1, 2, GridContainer.SpacingSize.small, o => { }, 0, false, null, GridContainer.PaginationStyle.scroll);
            // At 1280 by 720 rows and columns differ, the case this test is about.
            Assert.NotEqual(grid.Rows, grid.Cols);
            Assert.NotEmpty(grid.Elements.Where(e => e != null));
        }
        finally
        {
            LazyLoadingCtrl.coroutinesMode = true;
        }
    }

    // Job 21: the settings show the grid's rows; with the proportion locked, the rows follow the columns.
    [Fact]
    public void GridSettingsShowTheRowsAndKeepALockedProportion()
    {
        StartApp(demo: true);
        GridContainer grid = TestGrid("TallGrid", 400, 720);
        // An empty source on a tall 400 by 720 area gives 9 rows.
        grid.Init("tallGrid", id => new List<object>(), 0, 2, 6, GridContainer.SpacingSize.small, o => { });
        Assert.Equal(9, grid.Rows);
        grid.SettingsOpen();
        GridContainerSettings settings = GridContainerSettings.self;
        Assert.Equal(9, settings.rowsSlider.value);

        // Rows are moved to 8 and the proportion is then locked; changing columns to 7 sets rows
        // back to 9 instead of leaving 8, so rows follow columns.
        settings.rowsSlider.value = 8;
        settings.ConnectOrNot();
        settings.colsSlider.value = 7;
        Assert.Equal(9, settings.rowsSlider.value);
    }

    // Job 8: a sideways scrolling grid that gets more rows on a refresh (here after it is narrowed) still scrolls.
    [Fact]
    public void ASidewaysGridScrollsAfterItsRowsGrow()
    {
        StartApp(demo: true);
        GridContainer grid = TestGrid("SidewaysGrid", 1280, 720);
        // horizontal is set before Init so the layout is built for sideways scrolling from the
        // start.
        grid.horizontal = true;
        grid.Init("sidewaysGrid", id => Data.pictograms.Values.Cast<object>().Take(90).ToList(), 0, 2, 3, GridContainer.SpacingSize.small, o => { }, 0, false, null, GridContainer.PaginationStyle.scroll);
        Assert.Equal(2, grid.Rows);
        // Narrowed from 1280 to 700 pixels wide, the refresh recomputes the grid to 3 rows.
        grid.GetComponent<RectTransform>().sizeDelta = new Vector2(700, 720);
        grid.Refresh();
        Assert.Equal(3, grid.Rows);

        ScrollRect scroll = grid.content.parent.GetComponent<ScrollRect>();
        // Scrolls from 0.1 to 1.0 in tenths with one frame each, so content loads at every
        // position; any logged error fails the test.
        for (int i = 1; i <= 10; i++)
        {
            scroll.horizontalNormalizedPosition = i / 10f;
            EngineHost.Step();
        }
        Assert.Empty(errors);
    }
}
