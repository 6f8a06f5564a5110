/*
 * Covers the phrase-table communicator, the main menu and the shared dialogs, driving each through
 * its public actions and the host's frames. Most tests open the communicator, whose grid fills
 * over several frames, so Shown waits until there is one cell per command of the current table
 * before cells are read. Changes are checked in three places: the view's commands, the cells
 * shown, and the tables read back from storage through Saved. Dialog steps a frame and then
 * demands exactly one open dialog of the type, so a leftover dialog fails the test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Crosstales.RTVoice;
using PELVIREX;
using PELVIREX.UI;
using PELVIREX.UI.Dialogs;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class CommunicatorTests : AppTest
{
    /// <summary>
    /// Set by OpenCommunicator or by the full-edition test; the menu and dialog tests leave it
    /// unset.
    /// </summary>
    View_Communicate com;

    public override void Dispose()
    {
        // Empties the host microphone device list before the base cleanup, so a device added by
        // one test is not present in the next.
        Microphone.HostDevices.Clear();
        base.Dispose();
    }

    // The main menu once the speech voices are ready.
    void StartMenu()
    {
        StartApp(demo: true);
        Frames(() => Settings.GetVariantsObj("voices") != null);
        EngineHost.Step(2);
        // Start-up may leave information dialogs open; accepting them all lets later Single()
        // lookups find only the test's own dialog.
        foreach (Information info in UnityEngine.Object.FindObjectsOfType<Information>())
            info.AcceptAction();
        EngineHost.Step();
    }

    void OpenCommunicator()
    {
        StartMenu();
        // The instance is read after the menu opens the communicator, then the grid is awaited.
        View_Menu.Instance.Communicator();
        com = View_Communicate.Instance;
        Shown();
        // Speech is cleared after the grid is shown, so only what the test causes is counted.
        Speaker.Spoken.Clear();
    }

    // Runs frames until the grid shows every element of the current table.
    void Shown()
    {
        // Compares counts only, so it returns as soon as the number of cells matches, including
        // when the grid was already complete.
        Frames(() => Cells().Count == com.GetCurrentView().commands.Count);
    }

    List<PCommand> Cells()
    {
        // Null slots are skipped; cell i is taken to show commands[i], which the tests compare
        // directly.
        return com.container.Elements.Where(e => e != null).Select(e => e.GetComponent<PCommand>()).ToList();
    }

    List<string> Phrases()
    {
        // Phrase texts of the current table, in order.
        return com.GetCurrentView().commands.Select(c => c.command).ToList();
    }

    // The tables as the file holds them.
    static List<CommandView> Saved()
    {
        // Reads the tables back through UserConfig, so assertions on it check what was stored
        // rather than the live views.
        return UserConfig.GetCommunicationTables();
    }

    static T Dialog<T>() where T : Component
    {
        // One frame first so a dialog created by the last action exists; Single throws if none or
        // more than one is open.
        EngineHost.Step();
        return UnityEngine.Object.FindObjectsOfType<T>().Single();
    }


    static void Answer(string text)
    {
        // Fills the single text dialog, accepts it and steps a frame for the callback's changes.
        PopUpText popUp = Dialog<PopUpText>();
        popUp.iField.text = text;
        popUp.AcceptAction();
        EngineHost.Step();
    }

    void Select(params int[] indexes)
    {
        // Enters edit mode only if not already in it; the checkboxes clicked below are the
        // edit-mode selection controls.
        if (!com.inEditMode)
            com.EditMode();
        // Waits for the grid again because entering edit mode may rebuild it before cells are
        // indexed.
        Shown();
        foreach (int i in indexes)
            Cells()[i].checkPlace.GetComponent<Button>().onClick.Invoke();
    }

    void AddTable(string name)
    {
        // Adds a table, names it through the dialog and waits for its grid; the new table becomes
        // the shown one.
        com.AddNewTable();
        Answer(name);
        Shown();
    }


    static bool DemoNoticeShown()
    {
        // The demo notice is a plain yes/no dialog, so it is recognised by its title text.
        return UnityEngine.Object.FindObjectsOfType<PopUpYesNo>().Any(p => p.title.text.Contains("wersji demonstracyjnej"));
    }

    // Job 29: the first opening makes the "Standard" table; a tap on an element speaks its phrase.
    [Fact]
    public void FirstOpeningCreatesTheStandardTableAndATapSpeaksThePhrase()
    {
        OpenCommunicator();

        Assert.True(com.gameObject.activeSelf);
        Assert.Equal("Standard", com.viewTitleText.text);
        // After the first opening the stored tables hold exactly one, named Standard.
        Assert.Equal("Standard", Saved().Single().name);
        Assert.True(com.GetCurrentView().commands.Count > 10);
        PCommand cell = Cells()[1];
        Assert.Equal(com.GetCurrentView().commands[1].command, cell.text.text);

        // Tapping a cell speaks its phrase and logs a statistics entry under the pictogram's ID
        // with source 2.
        Tap(cell);

        Assert.Equal(com.GetCurrentView().commands[1].command, Speaker.Spoken.Last().Text);
        Assert.Equal(2, UserConfig.statistics[cell.pictogram.GetID()].Last().source);
    }

    [Fact]
    public void ARecordedPhraseIsPlayedAndAMissingRecordingIsSpoken()
    {
        OpenCommunicator();
        CommandPictogram recorded = com.GetCurrentView().commands[0];
        recorded.audioPath = PathOf("Audios", "test.wav");
        // 8000 samples at 8000 Hz on one channel make a 1 s clip, which the assertion below checks
        // to two decimals.
        AudioRecorder.Save(recorded.audioPath, AudioClip.Create("test", 8000, 1, 8000, false));

        com.ReadElement(recorded);
        Frames(() => com.aSource.isPlaying);

        Assert.Equal(1f, com.aSource.clip.length, 2);
        // While the recording plays, nothing goes to speech.
        Assert.Empty(Speaker.Spoken);

        // With the file gone, ReadElement falls back to speaking the phrase.
        File.Delete(recorded.audioPath);
        com.ReadElement(recorded);

        Assert.Equal(recorded.command, Speaker.Spoken.Single().Text);
    }

    [Fact]
    public void SwitchingTablesGoesRoundAndTheLastShownOpensNextTime()
    {
        OpenCommunicator();
        AddTable("Druga");
        Assert.Equal("Druga", com.viewTitleText.text);

        // With two tables, switching goes round: the neighbour on both sides is the other table.
        com.SwitchView(true);
        Shown();
        Assert.Equal("Standard", com.viewTitleText.text);
        Assert.Equal("Druga", com.viewTitleSpecial_left.text);
        Assert.Equal("Druga", com.viewTitleSpecial_right.text);

        com.SwitchView(false);
        Assert.Equal("Druga", com.viewTitleText.text);
        // The shown table's index is remembered in PlayerPrefs, 1 for the second table.
        Assert.Equal(1, PlayerPrefs.GetInt("CommunicatorView"));

        // Reopening from the menu starts on the remembered table.
        com.Back();
        View_Menu.Instance.Communicator();
        Assert.Equal("Druga", com.viewTitleText.text);
    }

    [Fact]
    public void ReadStorySpeaksEveryPhraseInTurn()
    {
        OpenCommunicator();
        AddTable("Historia");
        com.AddNew();
        // Three pictograms picked at once are added under their names, with no phrase dialog.
        Pick(3);
        Shown();

        com.ReadStory();
        // Allows up to 300 frames for three phrases to be spoken and reading to end; they come out
        // in table order.
        Frames(() => Speaker.Spoken.Count == 3 && !SpeakerController.IsReading(), 300);

        Assert.Equal(Phrases(), Speaker.Spoken.Select(w => w.Text).ToList());
    }

    // Job 30: one pictogram asks for its phrase and offers a recording.
    [Fact]
    public void AddingOnePictogramAsksForThePhraseAndRecordsIt()
    {
        // A microphone device is listed before opening, so the recording step can record.
        Microphone.HostDevices.Add("Mikrofon");
        OpenCommunicator();
        int count = com.GetCurrentView().commands.Count;

        // Adding hides the communicator while the picker is open.
        com.AddNew();
        Assert.False(com.gameObject.activeSelf);
        int id = Pick(1).Single();
        Assert.True(com.gameObject.activeSelf);
        // The phrase dialog starts with the picked pictogram's name.
        PopUpText phrase = Dialog<PopUpText>();
        Assert.Equal(Data.pictograms[id].GetName(), phrase.iField.text);
        Answer("Chcę pić wodę");
        // Accepting the yes/no after the phrase opens the microphone dialog; ten frames of
        // recording are made before Stop.
        Dialog<PopUpYesNo>().AcceptAction();
        PopUpMicrophone microphone = Dialog<PopUpMicrophone>();
        microphone.Record();
        EngineHost.Step(10);
        microphone.Stop();
        Shown();

        CommandPictogram added = com.GetCurrentView().commands.Last();
        Assert.Equal(count + 1, com.GetCurrentView().commands.Count);
        Assert.Equal("Chcę pić wodę", added.command);
        Assert.Equal(id, added.pictogramID);
        // The recording is kept under the Audios folder, exists on disk and is stored with the
        // table.
        Assert.StartsWith(PathOf("Audios"), added.audioPath);
        Assert.True(File.Exists(added.audioPath));
        Assert.Equal(added.audioPath, Saved()[0].commands.Last().audioPath);
    }

    [Fact]
    public void SeveralPictogramsAreAddedUnderTheirNames()
    {
        OpenCommunicator();
        AddTable("Nowa");

        com.AddNew();
        // Two picks add two elements named after their pictograms, and no phrase dialog is asked.
        List<int> ids = Pick(2);
        Shown();

        Assert.Equal(ids.Select(i => Data.pictograms[i].GetName()), Phrases());
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<PopUpText>());
        // Saved()[1] is the added table, the second in storage.
        Assert.Equal(Phrases(), Saved()[1].commands.Select(c => c.command));
    }

    [Fact]
    public void ADemoTableTakesNoMoreThanItsLimitOfElements()
    {
        OpenCommunicator();
        // missing is how many elements still fit under the demo's limit; picking exactly that many
        // fills the table to the limit.
        int missing = CyrorixDemo.Instance.tablesUnitsLimit - com.GetCurrentView().commands.Count;
        com.AddNew();
        Pick(missing);
        Shown();
        Assert.Equal(CyrorixDemo.Instance.tablesUnitsLimit, com.GetCurrentView().commands.Count);

        // One more pick brings the demo notice instead of a phrase dialog, and the count stays at
        // the limit.
        com.AddNew();
        Pick(1);

        Assert.True(DemoNoticeShown());
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<PopUpText>());
        Assert.Equal(CyrorixDemo.Instance.tablesUnitsLimit, com.GetCurrentView().commands.Count);
    }

    [Fact]
    public void EditingChangesThePhraseOfExactlyOneSelectedElement()
    {
        OpenCommunicator();
        com.EditMode();
        // With nothing selected, EditSelected shows a message containing jedną and changes
        // nothing.
        com.EditSelected();
        Assert.Contains("jedną", Dialog<Information>().message.text);
        Dialog<Information>().AcceptAction();

        // With two selected, the edit button is hidden and EditSelected gives a message again.
        Select(0, 1);
        Assert.False(com.editButton.activeSelf);
        com.EditSelected();
        Dialog<Information>().AcceptAction();

        Select(1); // a second tap unselects: the first element stays selected
        Assert.True(com.editButton.activeSelf);
        Assert.Equal("1", com.editMenu.counter.text);
        com.EditSelected();
        // The phrase dialog starts with the selected element's phrase.
        Assert.Equal(com.GetCurrentView().commands[0].command, Dialog<PopUpText>().iField.text);
        Answer("Dzień dobry wszystkim");
        // The recording question is declined, so only the phrase changes.
        Dialog<PopUpYesNo>().BackAction();
        Shown();

        // The new phrase is in the table, on the cell and in storage, and the selection is
        // cleared.
        Assert.Equal("Dzień dobry wszystkim", com.GetCurrentView().commands[0].command);
        Assert.Equal("Dzień dobry wszystkim", Cells()[0].text.text);
        Assert.Equal("Dzień dobry wszystkim", Saved()[0].commands[0].command);
        Assert.Empty(com.selected);
    }

    [Fact]
    public void ReplacePutsTheSelectedBeforeThePickedElement()
    {
        OpenCommunicator();
        List<string> before = Phrases();
        Select(3);

        com.ReplaceSelected();
        View_PlacePicker picker = View_PlacePicker.Instance;
        Frames(() => picker.container.Elements.Count(e => e != null) == before.Count);
        // The place picker shows the cells with their checkboxes hidden.
        Assert.All(picker.container.Elements, e => Assert.False(e.GetComponent<PCommand>().checkPlace.gameObject.activeSelf));
        Tap(picker.container.Elements[1].GetComponent<PCommand>());

        Assert.False(picker.gameObject.activeSelf);
        // The selected element moves before the tapped one: with p3 selected and p1 tapped, p0 p1
        // p2 p3 p4 becomes p0 p3 p1 p2 p4, and storage holds the same order.
        List<string> expected = new List<string> { before[0], before[3], before[1], before[2] }.Concat(before.Skip(4)).ToList();
        Assert.Equal(expected, Phrases());
        Assert.Equal(expected, Saved()[0].commands.Select(c => c.command));
    }

    [Fact]
    public void DeleteRemovesTheSelectedElementsAndTheirRecordings()
    {
        OpenCommunicator();
        // Deleting with nothing selected only shows a message, which is accepted.
        com.DeleteSelected();
        Dialog<Information>().AcceptAction();
        List<string> before = Phrases();
        string wav = PathOf("Audios", "nagranie.wav");
        // A recording attached to element 2 lets the test check that the file goes with the
        // element.
        AudioRecorder.Save(wav, AudioClip.Create("nagranie", 100, 1, 8000, false));
        com.GetCurrentView().commands[2].audioPath = wav;

        Select(0, 2);
        com.DeleteSelected();
        Dialog<PopUpYesNo>().AcceptAction();
        Shown();

        // Removing indexes 0 and 2 keeps all the others in their order.
        Assert.Equal(before.Where((p, i) => i != 0 && i != 2), Phrases());
        Assert.False(File.Exists(wav));
        Assert.Equal(Phrases(), Saved()[0].commands.Select(c => c.command));
    }

    [Fact]
    public void SelectAllMarksEveryElementAndThenNone()
    {
        OpenCommunicator();
        com.EditMode();
        // Edit mode shows the button for adding a sentence.
        Assert.True(com.addNewSentenceButton.activeSelf);

        // SelectAll marks every element, checkmarks included, and shows the delete button; a
        // second call clears all of it.
        com.SelectAll();
        Shown();
        Assert.Equal(com.GetCurrentView().commands, com.selected);
        Assert.All(Cells(), c => Assert.True(c.checkmark.activeSelf));
        Assert.True(com.deleteButton.activeSelf);

        com.SelectAll();
        Shown();
        Assert.Empty(com.selected);
        Assert.All(Cells(), c => Assert.False(c.checkmark.activeSelf));
        Assert.False(com.deleteButton.activeSelf);
    }

    // Job 31: tables are added, up to the demo's limit.
    [Fact]
    public void ADemoAddsTablesUpToItsLimit()
    {
        OpenCommunicator();
        // The name is cut: "Dom " plus 60 asterisks, 64 characters, becomes "Dom " plus 46, 50
        // characters, both in memory and in storage.
        AddTable("Dom " + new string('*', 60));

        string name = "Dom " + new string('*', 46);
        Assert.Equal(new[] { "Standard", name }, com.views.Select(v => v.name));
        Assert.Equal(name, com.viewTitleText.text);
        Assert.Equal(new[] { "Standard", name }, Saved().Select(v => v.name));
        // Two tables already reach the demo limit.
        Assert.Equal(CyrorixDemo.Instance.tablesLimit, com.views.Count);

        // Adding another brings the demo notice instead of a name dialog, and the count stays 2.
        com.AddNewTable();
        EngineHost.Step();

        Assert.True(DemoNoticeShown());
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<PopUpText>());
        Assert.Equal(2, com.views.Count);
    }

    [Fact]
    public void TheTablesPickerShowsATableAndItsListReordersRenamesAndDeletes()
    {
        OpenCommunicator();
        AddTable("Dom");
        com.SwitchView();
        View_PlacePicker picker = View_PlacePicker.Instance;
        Frames(() => picker.container.Elements.Count(e => e != null) == 2);
        // Tapping the first table in the picker shows it.
        Tap(picker.container.Elements[0].GetComponent<TablePrefab>());
        Shown();
        Assert.Equal("Standard", com.viewTitleText.text);

        com.SwitchView();
        // The picker's additional button closes the picker and opens the list of tables.
        picker.AdditionalButton();
        EngineHost.Step();
        Assert.False(picker.gameObject.activeSelf);
        List<ListVerticalTextElement> rows = Dialog<ListController>().myList.Select(r => r.GetComponent<ListVerticalTextElement>()).ToList();
        Assert.Equal(new[] { "Standard", "Dom" }, rows.Select(r => r.title.text));
        // The first row has no up button and the last row no down button.
        Assert.False(rows[0].upButton.gameObject.activeSelf);
        Assert.False(rows[1].downButton.gameObject.activeSelf);

        // Moving the second row up swaps the tables in memory and in storage.
        rows[1].upButton.onClick.Invoke();
        EngineHost.Step();
        Assert.Equal(new[] { "Dom", "Standard" }, com.views.Select(v => v.name));
        Assert.Equal(new[] { "Dom", "Standard" }, Saved().Select(v => v.name));
        picker.Decline();

        // SwitchViewWithEdit opens the list directly; row 0 is now the moved table, and renaming
        // it changes memory and storage.
        com.SwitchViewWithEdit();
        rows = Dialog<ListController>().myList.Select(r => r.GetComponent<ListVerticalTextElement>()).ToList();
        rows[0].editButton.onClick.Invoke();
        Answer("Mój dom");
        Assert.Equal("Mój dom", com.views[0].name);
        Assert.Equal("Mój dom", Saved()[0].name);
    }

    [Fact]
    public void DeletingATableTakesItsRecordingsAndTheLastTableStays()
    {
        OpenCommunicator();
        AddTable("Dom");
        com.AddNew();
        // The element's phrase is answered and its recording question declined, so the recording
        // is attached by hand below.
        Pick(1);
        Answer("Idę do domu");
        Dialog<PopUpYesNo>().BackAction();
        string wav = PathOf("Audios", "dom.wav");
        AudioRecorder.Save(wav, AudioClip.Create("dom", 100, 1, 8000, false));
        com.views[1].commands[0].audioPath = wav;

        com.SwitchViewWithEdit();
        // Deleting the second table after confirmation removes it, its recording file and its
        // stored entry.
        Dialog<ListController>().myList[1].GetComponent<ListVerticalTextElement>().deleteButton.onClick.Invoke();
        Dialog<PopUpYesNo>().AcceptAction();
        Shown();

        Assert.Equal(new[] { "Standard" }, com.views.Select(v => v.name));
        Assert.False(File.Exists(wav));
        Assert.Equal(new[] { "Standard" }, Saved().Select(v => v.name));

        com.SwitchViewWithEdit();
        // Deleting the only table left is refused with a message, and one table remains.
        Dialog<ListController>().myList[0].GetComponent<ListVerticalTextElement>().deleteButton.onClick.Invoke();
        Assert.Contains("ostatniej", Dialog<Information>().message.text);
        Assert.Single(com.views);
    }

    [Fact]
    public void ThePresetStructureIsBlockedInTheDemo()
    {
        OpenCommunicator();

        // In the demo the preset structure is refused with the demo notice, and no table is added.
        com.CreateStartStructure();
        EngineHost.Step();

        Assert.True(DemoNoticeShown());
        Assert.Single(com.views);
    }

    [Fact]
    public void ThePresetStructureAddsSixTablesInTheFullEdition()
    {
        // Starts registered rather than in demo mode, without StartMenu, so no start-up dialogs
        // are cleared.
        StartRegistered("PL-1234-5678-9012");
        Frames(() => Settings.GetVariantsObj("voices") != null);
        View_Menu.Instance.Communicator();
        com = View_Communicate.Instance;

        com.CreateStartStructure();
        // Accepting adds six preset tables after Standard, seven in all.
        Dialog<PopUpYesNo>().AcceptAction();

        Assert.Equal(new[] { "Standard", "Zwroty", "Higiena", "Zdrowie", "Jedzenie", "Napoje", "Owoce" }, com.views.Select(v => v.name));
        // The second table has the same pictogram IDs as Standard, in the same order.
        Assert.Equal(com.views[0].commands.Select(c => c.pictogramID), com.views[1].commands.Select(c => c.pictogramID));
        Assert.Equal(7, Saved().Count);
    }

    [Fact]
    public void AScreenshotOfTheTableIsSavedAsPng()
    {
        OpenCommunicator();
        string folder = Path.Combine(data, "zdjecia");
        Directory.CreateDirectory(folder);
        // The environment variable points to the folder the picture is expected to be saved in.
        Environment.SetEnvironmentVariable("APP_FILE_DIALOG", folder);

        com.TakseScreenshot(Cells()[0].GetComponent<RectTransform>());
        // The preview dialog appears after some frames; the captured image is 1000 pixels tall.
        Frames(() => UnityEngine.Object.FindObjectsOfType<YesNoImage>().Length == 1);
        YesNoImage dialog = Dialog<YesNoImage>();
        Assert.Equal(1000, dialog.image.sprite.texture.height);
        dialog.AcceptAction();

        // Exactly one file is saved; its name must match the fixed prefix and end in .png.
        string png = Directory.GetFiles(folder).Single();
        Assert.Matches(@"CYRORIX-.*\.png$", png);
        Texture2D saved = new Texture2D(1, 1);
        // Loading the bytes back proves a valid image of the same height.
        Assert.True(saved.LoadImage(File.ReadAllBytes(png)));
        Assert.Equal(1000, saved.height);
    }

    // Job 32: each menu button closes the menu and opens its screen; home comes back.
    [Fact]
    public void EveryMenuButtonOpensItsScreen()
    {
        StartMenu();
        View_Menu menu = View_Menu.Instance;
        // Each pair holds a menu action and a function that reads the screen's Instance only when
        // called, after the screen has been opened.
        var buttons = new (Action open, Func<GameObject> screen)[]
        {
            (menu.GoToPassport, () => View_Passport.Instance.gameObject),
            (menu.GoToEnterteinment, () => View_Entertaiment.Instance.gameObject),
            (menu.ShowTasks, () => View_TaskManager.Instance.gameObject),
            (menu.ShowBook, () => View_Book.Instance.gameObject),
            (menu.SentenceMaker, () => View_Main.Instance.gameObject),
            (menu.Communicator, () => View_Communicate.Instance.gameObject),
            (menu.GoToSettings, () => View_Settings.Instance.gameObject),
            (menu.Help, () => Tutorial.Instance.gameObject),
        };
        foreach (var button in buttons)
        {
            button.open();
            EngineHost.Step(2);
            // Opening a screen must hide the menu, and GoHome must bring the menu back and hide
            // the screen before the next pair runs.
            Assert.False(menu.gameObject.activeSelf);
            Assert.True(button.screen().activeSelf);

            View_LeftMenu.Instance.GoHome();
            EngineHost.Step();
            Assert.True(menu.gameObject.activeSelf);
            Assert.False(button.screen().activeSelf);
        }

        // Resources does not leave the menu: it stays active.
        menu.GoToResources();
        EngineHost.Step();
        Assert.True(menu.gameObject.activeSelf);
    }

    [Fact]
    public void TheKeyboardButtonOpensAndClosesTheKeyboard()
    {
        StartMenu();
        Assert.True(View_Menu.Instance.keyboardButton.activeSelf);

        // Each ShowKeyboard call flips the keyboard: the first creates it, the second removes it.
        View_Menu.Instance.ShowKeyboard();
        EngineHost.Step();
        Assert.NotNull(MyKeyboard.currentKeyboard);

        View_Menu.Instance.ShowKeyboard();
        EngineHost.Step();
        Assert.Null(MyKeyboard.currentKeyboard);
    }

    [Fact]
    public void ExitAsksFirstAndTheDemoExportsBeforeClosing()
    {
        StartMenu();
        View_Menu.Instance.Exit();
        Assert.Equal("Zamknąć aplikację?", Dialog<PopUpYesNo>().title.text);
        // Declining the question keeps the app running.
        Dialog<PopUpYesNo>().BackAction();
        EngineHost.Step();
        Assert.False(EngineHost.QuitRequested);

        View_Menu.Instance.Exit();
        // In the demo, accepting brings a second yes/no whose accept starts an export; quitting
        // waits until the final information dialog is accepted.
        Dialog<PopUpYesNo>().AcceptAction();
        Dialog<PopUpYesNo>().AcceptAction();
        Frames(() => UnityEngine.Object.FindObjectsOfType<Information>().Length == 1);
        Assert.False(EngineHost.QuitRequested);
        Dialog<Information>().AcceptAction();

        Assert.True(EngineHost.QuitRequested);
        // The export leaves exactly one file in the backup folder.
        Assert.Single(Directory.GetFiles(View_Backups.self.BackupPath));
    }

    [Fact]
    public void TheMenuReopensOnItsMainPanel()
    {
        StartMenu();
        View_Menu menu = View_Menu.Instance;
        // The right arrow, held for one frame, moves the menu to its second panel.
        EngineHost.SetKey(KeyCode.RightArrow, true);
        EngineHost.Step();
        EngineHost.SetKey(KeyCode.RightArrow, false);
        Assert.True(menu.secondPanel.gameObject.activeSelf);

        menu.Communicator();
        // Leaving the communicator reopens the menu on its main panel.
        View_Communicate.Instance.Back();

        Assert.True(menu.mainPanel.gameObject.activeSelf);
        Assert.False(menu.secondPanel.gameObject.activeSelf);

        GameObject group = new GameObject("Group");
        GameObject child = new GameObject("Child");
        child.SetActive(false);
        // An entry with no parent object must be passed over without error, and a group whose only
        // child is inactive is hidden.
        menu.menuItems.Add(new MainMenuHierarchy() { parentObject = null });
        menu.menuItems.Add(new MainMenuHierarchy() { parentObject = group, childrenObject = { child } });
        menu.CheckSecondViewState();
        Assert.False(group.activeSelf);
    }

    // Job 46: the dialogs and lists every screen uses.
    [Fact]
    public void InformationShowsItsMessageAndTheBackKeyAcceptsIt()
    {
        StartMenu();
        int accepted = 0;
        // A warning takes colorTypes[1] for its bar colour.
        Information.Create("Uwaga", "Plik zapisano", () => accepted++, Information.InfoType.Warning);
        Information info = Dialog<Information>();
        Assert.Equal("Plik zapisano", info.message.text);
        Assert.Equal(info.colorTypes[1], info.colorBar.color);

        // The left menu's back accepts the information dialog: the callback runs once and the
        // dialog is gone.
        PressEscape();

        Assert.Equal(1, accepted);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<Information>());
    }

    [Fact]
    public void PopUpTextGivesOnlyANonEmptyTextAndBackCancels()
    {
        StartMenu();
        int backs = 0;
        List<string> texts = new List<string>();
        // The last three arguments are a start text, 0 and 5; with them, accepting empty text
        // gives no callback, and Kasztan arrives cut to its first five letters.
        PopUpText.Create("Nazwa", "Podaj nazwę", () => backs++, texts.Add, "", 0, 5);
        PopUpText popUp = Dialog<PopUpText>();
        Assert.Equal("Podaj nazwę", popUp.placeholder.text);
        popUp.AcceptAction();
        EngineHost.Step();
        Assert.Empty(texts);
        popUp.iField.text = "Kasztan";
        popUp.AcceptAction();
        EngineHost.Step();
        Assert.Equal(new[] { "Kaszt" }, texts);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<PopUpText>());

        // Back runs the back callback once, gives no text and closes the dialog.
        PopUpText.Create("Nazwa", "", () => backs++, texts.Add);
        Dialog<PopUpText>().BackAction();
        EngineHost.Step();

        Assert.Equal(1, backs);
        Assert.Single(texts);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<PopUpText>());
    }

    [Fact]
    public void PopUpYesNoRunsTheChosenAnswer()
    {
        StartMenu();
        List<string> answers = new List<string>();
        // Created with the back callback first and the accept callback second: accept records tak,
        // back records nie.
        PopUpYesNo.Create("Usunąć?", () => answers.Add("nie"), () => answers.Add("tak"));
        Assert.Equal("Usunąć?", Dialog<PopUpYesNo>().title.text);
        Dialog<PopUpYesNo>().AcceptAction();
        PopUpYesNo.Create("Usunąć?", () => answers.Add("nie"), () => answers.Add("tak"));
        Dialog<PopUpYesNo>().BackAction();
        // A null back callback still lets the dialog close on back, adding nothing.
        PopUpYesNo.Create("Usunąć?", null, () => answers.Add("tak"));
        Dialog<PopUpYesNo>().BackAction();
        EngineHost.Step();

        Assert.Equal(new[] { "tak", "nie" }, answers);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<PopUpYesNo>());
    }

    [Fact]
    public void AToastGivesWayToTheNextAndFadesAway()
    {
        StartMenu();
        // The second toast replaces the first.
        Toast.Create("Pierwszy", true);
        Toast.Create("Drugi", true);

        Assert.Equal("Drugi", Dialog<Toast>().message.text);
        // After 1 s one toast is still present; it fades out within 4 s more.
        EngineHost.Step((int)(1f / EngineHost.DeltaTime));
        Assert.Single(UnityEngine.Object.FindObjectsOfType<Toast>());
        Frames(() => UnityEngine.Object.FindObjectsOfType<Toast>().Length == 0, (int)(4f / EngineHost.DeltaTime));
    }

    [Fact]
    public void FastInfoGoesAfterItsTimeOrWhenTapped()
    {
        StartMenu();
        // A time of 1 closes the notice by 1.2 s.
        FastInfo.Create("Wysłano", Color.green, 1);
        FastInfo info = Dialog<FastInfo>();
        Assert.Equal("Wysłano", info.message.text);
        Assert.Equal(Color.green, info.background.color);
        EngineHost.Step((int)(1.2f / EngineHost.DeltaTime));
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<FastInfo>());

        int taps = 0;
        // A time of 0 keeps the notice after 3 s, until a tap runs the callback once and closes
        // it.
        FastInfo.Create("Nowa wiadomość", Color.yellow, 0, () => taps++);
        EngineHost.Step((int)(3f / EngineHost.DeltaTime));
        Dialog<FastInfo>().GetComponent<Button>().onClick.Invoke();
        EngineHost.Step();

        Assert.Equal(1, taps);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<FastInfo>());
    }

    [Fact]
    public void YesNoImageShowsTheTextureAndFreesOnlyItsOwn()
    {
        StartMenu();
        int accepted = 0, backs = 0;
        Texture2D own = new Texture2D(4, 2);
        // With false as the last argument, accepting destroys the given texture, which then
        // compares equal to null.
        YesNoImage.Create("Zapisać obraz?", own, () => backs++, () => accepted++, false);
        YesNoImage dialog = Dialog<YesNoImage>();
        Assert.Same(own, dialog.image.sprite.texture);
        dialog.AcceptAction();
        EngineHost.Step();
        Assert.Equal(1, accepted);
        Assert.True(own == null);

        Texture2D asset = new Texture2D(4, 2);
        // With true the texture survives the back action, and only the back callback runs.
        YesNoImage.Create("Obraz", asset, () => backs++, () => accepted++, true);
        Dialog<YesNoImage>().BackAction();
        EngineHost.Step();

        Assert.Equal(1, backs);
        Assert.False(asset == null);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<YesNoImage>());
    }

    [Fact]
    public void AListShowsItsRowsFiltersThemAndCloses()
    {
        StartMenu();
        List<string> events = new List<string>();
        List<object> rows = new List<object>();
        foreach (string title in new[] { "Kot", "Koń", "Pies" })
        {
            GameObject row = UnityEngine.Object.Instantiate(UniversalElements.Instance.listVerticalPrefab);
            // Each row's callback receives the row element itself and records its title.
            row.GetComponent<ListVerticalTextElement>().Initialize(title, o => events.Add(((ListVerticalTextElement)o).title.text), false);
            rows.Add(row);
        }
        ListController.Create("Zwierzęta", rows, l => events.Add("dodaj"), true, false, () => events.Add("zamknij"));
        ListController list = Dialog<ListController>();
        Assert.Equal("Zwierzęta", list.title.text);
        Assert.All(list.myList, r => Assert.Same(list, r.GetComponent<ListVerticalTextElement>().listController));

        list.SearchButton();
        // The filter ignores case: "ko" keeps Kot and Koń and hides Pies.
        list.searchIF.text = "ko";
        Assert.Equal(new[] { true, true, false }, list.myList.Select(r => r.activeSelf));
        // Tapping a row, adding and closing run their callbacks in that order.
        Tap(list.myList[1].GetComponent<ListVerticalTextElement>());
        list.AddButton();
        // Closing the list removes it together with its rows.
        list.Disable();
        EngineHost.Step();

        Assert.Equal(new[] { "Koń", "dodaj", "zamknij" }, events);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<ListController>());
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<ListVerticalTextElement>());
    }

    [Fact]
    public void PopUpMicrophoneRecordsAWavOnlyWhenADeviceIsPlugged()
    {
        StartMenu();
        List<string> paths = new List<string>();
        PopUpMicrophone.Create("Nagraj dźwięk", paths.Add);
        PopUpMicrophone popUp = Dialog<PopUpMicrophone>();
        Assert.Equal("Nagraj dźwięk", popUp.titleText.text);
        // With no device, Record and Stop still report a path but no file is written.
        popUp.Record();
        EngineHost.Step();
        popUp.Stop();
        EngineHost.Step();
        Assert.False(File.Exists(paths.Single()));

        // With a device, recording stops by itself after recordingTime; the wait is capped at that
        // time plus 1 s in frames.
        Microphone.HostDevices.Add("Mikrofon");
        PopUpMicrophone.Create("Nagraj dźwięk", paths.Add);
        popUp = Dialog<PopUpMicrophone>();
        popUp.Record();
        Frames(() => paths.Count == 2, (int)((popUp.recordingTime + 1f) / EngineHost.DeltaTime));

        Assert.StartsWith(PathOf("Audios"), paths[1]);
        WWW wav = new WWW("file://" + paths[1]);
        Frames(() => wav.isDone);
        // The written wav loads back with a length equal to recordingTime to one decimal.
        Assert.Equal(popUp.recordingTime, wav.GetAudioClip().length, 1);
    }

    // Job 47: the founder's name and picture, kept across starts, and removed.
    [Fact]
    public void TheFounderIsSetWithAPictureKeptAtStartAndRemoved()
    {
        StartMenu();
        string png = Path.Combine(data, "logo.png");
        File.WriteAllBytes(png, new Texture2D(3, 2).EncodeToPNG());
        // The picture path is set as the file dialog's answer, then cleared so later dialogs do
        // not reuse it.
        Environment.SetEnvironmentVariable("APP_FILE_DIALOG", png);

        Resources.FindObjectsOfTypeAll<Founder>().Single().Set();
        Answer("Fundacja Słońce");
        Environment.SetEnvironmentVariable("APP_FILE_DIALOG", null);
        Assert.True(File.Exists(PathOf("Founder", "fImage")));

        // After a restart, the stored name and picture come back; height 2 is that of the 3 by 2
        // texture written above.
        Restart();
        Founder founder = Resources.FindObjectsOfTypeAll<Founder>().Single();
        Assert.Equal("Fundator aplikacji: Fundacja Słońce", founder.clickText.text);
        Assert.True(founder.clickText.gameObject.activeSelf);
        Assert.Equal(2, founder.image.sprite.texture.height);

        // Removing after confirmation hides the text, drops the sprite, deletes the preference key
        // and the picture file.
        founder.Remove();
        Dialog<PopUpYesNo>().AcceptAction();

        Assert.False(founder.clickText.gameObject.activeSelf);
        Assert.Null(founder.image.sprite);
        Assert.False(PlayerPrefs.HasKey("founder"));
        Assert.False(File.Exists(PathOf("Founder", "fImage")));
    }

    // Job 46: the left menu's back (Escape) on the image dialog is its back action: the callback runs, the dialog goes.
    [Fact]
    public void TheMenuBackClosesTheImageDialogThroughItsBackAction()
    {
        StartMenu();
        int backs = 0;
        YesNoImage.Create("Obraz", new Texture2D(4, 2), () => backs++, () => { }, true);
        PressEscape();
        // The second Escape finds no dialog left; the callback ran only once and no error was
        // logged.
        PressEscape();
        Assert.Equal(1, backs);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<YesNoImage>());
        Assert.Empty(errors);
    }

    // The Escape key (the left menu's back), pressed and let go.
    static void PressEscape()
    {
        // Down and up are stepped in separate frames so the key is seen as pressed and then
        // released.
        EngineHost.SetKey(KeyCode.Escape, true);
        EngineHost.Step();
        EngineHost.SetKey(KeyCode.Escape, false);
        EngineHost.Step();
    }
}
