/*
 * Exercises the app end to end through xUnit facts: each fact starts the app in demo mode or with
 * a serial, then drives the settings screen, dialogs, menus and data stores through their public
 * members. It advances frames with EngineHost.Step and checks both in-memory state and the files
 * written under Application.persistentDataPath. Small static helpers find the last dialog of a
 * type, type into a text pop-up, accept a dialog, and read a saved setting back from the
 * Config/settings JSON. Several facts step many frames and then call Restart, to check that what
 * was saved is loaded again.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PELVIREX;
using PELVIREX.UI;
using PELVIREX.UI.Dialogs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CoreTests : AppTest
{
    /// <summary>
    /// Looks up the row registered under the setting's name in Settings.self.instances and returns
    /// its component of type T, so callers can reach the concrete row (dropdown, switch, slider,
    /// input field) only after the settings rows exist.
    /// </summary>
    static T Row<T>(string setting) where T : Component
    {
        return Settings.self.instances[setting].GetComponent<T>();
    }

    static JSONObject SavedSetting(string list, string name)
    {
        // Reads the whole settings file from disk on each call, so it sees only what has already
        // been written, not changes still held in memory.
        JSONObject saved = new JSONObject(File.ReadAllText(Path.Combine(Application.persistentDataPath, "Config", "settings")));
        // Picks the first entry in the named list (Variants, Floats or InputFields) whose name
        // matches; List.Find gives null when none matches, which one fact checks with NotNull.
        return saved[list].list.Find(o => o["name"].str == name);
    }

    static T Dialog<T>() where T : Component
    {
        // Takes the last instance found as the dialog to act on; Last throws when no such dialog
        // exists, which fails the calling test at this point.
        return Object.FindObjectsOfType<T>().Last();
    }

    static void Type(string text)
    {
        // Fills the open text pop-up's field and accepts it as a user would, then steps one frame
        // before the next check.
        PopUpText popUp = Dialog<PopUpText>();
        popUp.iField.text = text;
        popUp.AcceptAction();
        EngineHost.Step();
    }

    static void Close<T>() where T : Component
    {
        T dialog = Dialog<T>();
        // SendMessage calls a method named AcceptAction on the dialog's GameObject, so this works
        // for any dialog type that has that method, with no shared base type needed.
        dialog.SendMessage("AcceptAction");
        EngineHost.Step();
    }

    // The settings panel closes itself a few frames after the start; a user opens the settings later.
    static void OpenSettings()
    {
        EngineHost.Step(3);
        View_Menu.Instance.GoToSettings();
    }

    [Fact]
    public void SettingsScreenKeepsAcceptedChangesAndDropsDeclinedOnes()
    {
        StartApp(demo: true);
        OpenSettings();

        Assert.True(Settings.self.settingsPanel.activeSelf);
        Assert.IsType<DropdownSet>(Row<InstanceSet>("volume"));
        Assert.IsType<SwitchSet>(Row<InstanceSet>("audio"));
        Assert.IsType<SliderSet>(Row<InstanceSet>("switch_speed"));
        Assert.IsType<InputFieldSet>(Row<InstanceSet>("password"));

        // Moving the dropdown changes the live setting at once (current becomes 0), so Decline has
        // to restore the earlier value, 3 here.
        Row<DropdownSet>("volume").dropdown.value = 0;
        Assert.Equal(0, Settings.GetVariantsObj("volume").current);
        View_Settings.Instance.Decline();
        Assert.Equal(3, Settings.GetVariantsObj("volume").current);
        Assert.True(View_Menu.Instance.gameObject.activeSelf);

        OpenSettings();
        // Toggles audio through the switch's button; the saved current of 0 below checks the
        // result of that toggle.
        Row<SwitchSet>("audio").switchImg.GetComponent<Button>().onClick.Invoke();
        Row<SliderSet>("switch_speed").slider.value = 2f;
        View_Settings.Instance.Accept();

        Assert.False(Settings.self.settingsPanel.activeSelf);
        // Accept writes the file: audio saved as index 0, volume still 3 after the earlier
        // decline, and the slider's 2 stored in the Floats list.
        Assert.Equal(0, (int)SavedSetting("Variants", "audio")["current"].f);
        Assert.Equal(3, (int)SavedSetting("Variants", "volume")["current"].f);
        Assert.Equal(2f, SavedSetting("Floats", "switch_speed")["value"].f);
    }

    [Fact]
    public void ConsoleSetCommandSetsEveryKindOfSettingWithinItsRange()
    {
        StartApp(demo: true);

        // Set takes "name value", where the value can be a variant name, a number or max.
        // readingTempo fast gives variant index 2; volume 7 is past the last variant and ends at
        // index 3 (100%); switch_speed max becomes 5; picsColors 1 is taken as an index.
        Settings.self.Set("readingTempo fast");
        Settings.self.Set("volume 7");
        Settings.self.Set("switch_speed max");
        Settings.self.Set("picsColors 1");
        // The file is read only after forty frames have been stepped.
        EngineHost.Step(40);

        Assert.Equal("fast", Settings.GetVariantsObj("readingTempo").GetCurrentVariant());
        Assert.Equal("100%", Settings.GetVariantsObj("volume").GetCurrentVariant());
        Assert.Equal(5f, Settings.GetFloatObj("switch_speed").value);
        Assert.Equal(2, (int)SavedSetting("Variants", "readingTempo")["current"].f);
        Assert.Equal(3, (int)SavedSetting("Variants", "volume")["current"].f);
        Assert.Equal(1, (int)SavedSetting("Variants", "picsColors")["current"].f);
        Assert.Equal(5f, SavedSetting("Floats", "switch_speed")["value"].f);
    }

    [Fact]
    public void NewerSettingsFromResourcesKeepTheUsersValues()
    {
        Directory.CreateDirectory(PathOf("Config"));
        // An older settings file that holds only volume at current 1, with the stored settings
        // version set to 0, so that startup finds settings newer than the user's.
        File.WriteAllText(PathOf("Config", "settings"),
            "{\"Variants\":[{\"name\":\"volume\",\"type\":0,\"version\":0,\"variants\":[\"25%\",\"50%\",\"75%\",\"100%\"],\"current\":1}]," +
            "\"Categories\":[{\"categoryName\":\"voiceSettings\",\"list\":[{\"name\":\"volume\",\"type\":0}]}]}");
        PlayerPrefs.SetInt("SettingsVersion", 0);

        StartApp(demo: true);

        // The user's volume index survives the merge, readingTempo, absent from the old file,
        // comes in at "medium", and the stored version is raised to Settings.self.version.
        Assert.Equal(1, Settings.GetVariantsObj("volume").current);
        Assert.Equal("medium", Settings.GetVariantsObj("readingTempo").GetCurrentVariant());
        Assert.Equal(Settings.self.version, PlayerPrefs.GetInt("SettingsVersion"));
        EngineHost.Step(40);
        Assert.Equal(1, (int)SavedSetting("Variants", "volume")["current"].f);
        Assert.NotNull(SavedSetting("Variants", "readingTempo"));
    }

    [Fact]
    public void RemovingTheLastSettingOfTheShownTabShowsAnotherTab()
    {
        StartApp(demo: true);
        OpenSettings();
        // A category holding a single setting is shown, so removing that setting empties the shown
        // tab; the check passes when any CatPanel under categoriesParent is active afterwards.
        Settings.AddVariantsObj(new VariantsObj("testSwitch", new List<string>() { "no", "yes" }), "testCategory");
        Settings.ShowCategory("testCategory");

        Settings.RemoveObj("testSwitch");
        EngineHost.Step();

        Assert.Contains(Settings.self.categoriesParent.GetComponentsInChildren<CatPanel>(), p => p.gameObject.activeSelf);
    }

    [Fact]
    public void LanguageTablesAreCopiedAndTheChosenOneTranslatesTexts()
    {
        StartApp(demo: true);
        OpenSettings();
        Text volumeLabel = Row<DropdownSet>("volume").nameText;

        // Language tables are expected as files under Languages right after startup.
        Assert.True(File.Exists(PathOf("Languages", "English")));
        // SetLanguage stores the choice in the "Lang" PlayerPrefs key and relabels rows already
        // built, such as the volume label.
        Lang.SetLanguage("Polish");
        Assert.Equal("Polish", PlayerPrefs.GetString("Lang"));
        Assert.Equal("Uwaga", Lang.Get("attention"));
        Assert.Equal("Głośność", volumeLabel.text);

        Lang.SetLanguage("English");
        Assert.Equal("Attention", Lang.Get("attention"));
        // GetWord maps a word found in a table to the current language and returns text found in
        // no table unchanged.
        Assert.Equal("Attention", TextTranslationModule.GetWord("Uwaga"));
        Assert.Equal("slow", TextTranslationModule.GetWord("wolno"));
        Assert.Equal("Nie ma mnie w tabelach", TextTranslationModule.GetWord("Nie ma mnie w tabelach"));
        Assert.Equal("Volume", volumeLabel.text);

        // An unknown language name leaves English as the current language.
        Lang.SetLanguage("Klingon");
        Assert.Equal("English", Lang.GetCurrentLanguage());
    }

    [Fact]
    public void FullEditionTakesTheLanguageFromTheSerialsCountry()
    {
        // Lang is preset to English, yet a serial starting with PL leads to Polish, so the
        // serial's prefix wins over the stored choice.
        PlayerPrefs.SetString("Lang", "English");

        StartRegistered("PL-0000-0000-0000");

        Assert.Equal("Polish", Lang.GetCurrentLanguage());
        Assert.Equal("Uwaga", Lang.Get("attention"));
    }

    [Fact]
    public void AccessPasswordOrSerialOpensGuardedActions()
    {
        StartRegistered("PL-0000-0000-0000");
        OpenSettings();
        // Turns authorization on and ends an edit of the password field; the text pop-up that
        // follows gets the same password, and the Information dialog after it is closed.
        Row<SwitchSet>("authorization").switchImg.GetComponent<Button>().onClick.Invoke();
        InputFieldSet password = Row<InputFieldSet>("password");
        password.inputField.text = "tajne";
        password.inputField.onEndEdit.Invoke("tajne");
        Type("tajne");
        Close<Information>();
        View_Settings.Instance.Accept();

        Assert.Equal(1, PlayerPrefs.GetInt("authorization"));
        JSONObject saved = SavedSetting("InputFields", "password");
        // The saved password entry lists authorization as its first parent.
        Assert.Equal("authorization", saved["parents"].list[0]["parentName"].str);

        // With authorization on, the Settings button asks for the password first: a wrong one
        // shows the error message and keeps settings closed, while the right one opens them.
        Button settings = View_Menu.Instance.mainPanel.Find("Settings").GetComponent<Button>();
        settings.onClick.Invoke();
        Type("zle");
        Assert.Equal("Błędne hasło. Brak dostępu.", Dialog<Information>().message.text);
        Close<Information>();
        Assert.False(View_Settings.Instance.gameObject.activeSelf);

        settings.onClick.Invoke();
        Type("tajne");
        Assert.True(View_Settings.Instance.gameObject.activeSelf);

        View_Settings.Instance.Accept();
        int runs = 0;
        // The callback is counted once after the serial is typed, so the serial is accepted at
        // this prompt in place of the password.
        AuthorizedEntry.Knock(() => runs++);
        Type("PL-0000-0000-0000");
        Assert.Equal(1, runs);
    }

    [Fact]
    public void EditButtonAsksForThePasswordOnlyToEnterTheEditMode()
    {
        StartApp(demo: true);
        // Authorization and password are added directly, not through the settings screen, and
        // PlayerPrefs authorization 1 turns the guard on.
        Settings.AddVariantsObj(new VariantsObj("authorization", new List<string>() { "no", "yes" }, 1), "access", true);
        Settings.AddInputFieldObj(new InputFieldObj("password", "tajne", InputFieldObj.InputFieldType.Password), "access", true);
        PlayerPrefs.SetInt("authorization", 1);
        View_Menu.Instance.SentenceMaker();
        Button edit = View_LeftMenu.Instance.editIcon.GetComponent<Button>();

        edit.onClick.Invoke();
        Type("tajne");
        Assert.True(View_Main.Instance.inEditMode);

        // Leaving edit mode needs no password: no PopUpText exists after the second click.
        edit.onClick.Invoke();
        Assert.Empty(Object.FindObjectsOfType<PopUpText>());
        Assert.False(View_Main.Instance.inEditMode);
    }

    static void Notice()
    {
        PopUpYesNo notice = Dialog<PopUpYesNo>();
        // Recognises the demo notice by its title prefix and dismisses it with BackAction, then
        // steps a frame so the dialog is gone before the next action.
        Assert.StartsWith("Korzystasz z wersji demonstracyjnej.", notice.title.text);
        notice.BackAction();
        EngineHost.Step();
    }

    static List<Pictogram> Pictograms(int count)
    {
        // Takes the first count pictograms with a positive id and no children; the order of
        // Data.pictograms.Values decides which ones these are.
        return Data.pictograms.Values.Where(p => p.id > 0 && p.Children.Count == 0).Take(count).ToList();
    }

    [Fact]
    public void DemoLimitsShowTheNoticeInsteadOfAdding()
    {
        StartApp(demo: true);
        List<Pictogram> pictograms = Pictograms(20);

        // With a second view added, adding through the list shows the notice, and the view count
        // stays 2.
        Data.AddView("Druga", "Views");
        View_Main.Instance.ChooseViewCategoryWithEdit();
        EngineHost.Step();
        // Sends a pointer click to the first list entry through the event system, as a tap would,
        // before the add button is used.
        UnityEngine.EventSystems.ExecuteEvents.Execute(Dialog<ListController>().container.GetChild(0).gameObject,
            new UnityEngine.EventSystems.PointerEventData(null), UnityEngine.EventSystems.ExecuteEvents.pointerClickHandler);
        EngineHost.Step();
        Dialog<ListController>().AddButton();
        Notice();
        Assert.Equal(2, Data.GetViewsIDs().Count);
        Dialog<ListController>().Disable();

        View_Menu.Instance.Communicator();
        View_Communicate.Instance.AddNewTable();
        Type("Druga");
        View_Communicate.Instance.AddNewTable();
        Notice();
        Assert.Equal(2, UserConfig.GetCommunicationTables().Count);

        List<CommandView> tables = UserConfig.GetCommunicationTables();
        // Fills the first table directly up to twenty pictograms, skipping as many as it already
        // holds, so adding through the picker then hits the limit and the count stays 20.
        foreach (Pictogram p in pictograms.Skip(tables[0].commands.Count))
            tables[0].commands.Add(new CommandPictogram(p.id, p.GetName()));
        UserConfig.SaveCommunicationTables(tables);
        View_Communicate.Instance.Enable();
        View_Communicate.Instance.AddNew();
        View_PickElements.Instance.Complete();
        Notice();
        Assert.Equal(20, UserConfig.GetCommunicationTables()[0].commands.Count);

        // Adds customPictogramsLimit own pictograms so that the next one asked for brings up the
        // notice.
        for (int i = 0; i < CyrorixDemo.Instance.customPictogramsLimit; i++)
            Data.AddPictogram(0);
        View_NewPictogramType.Instance.AddMyPictogram();
        Notice();

        View_Menu.Instance.SentenceMaker();
        SentenceController bar = View_Main.Instance.sentenceBar;
        // Runs favouritesLimit + 1 times: each of the first favouritesLimit adds shows an
        // Information dialog to close, and the last add shows the notice instead, leaving exactly
        // favouritesLimit favourites.
        for (int i = 0; i <= CyrorixDemo.Instance.favouritesLimit; i++)
        {
            bar.Clear();
            bar.AddToBar(pictograms[i]);
            bar.AddToFavourites();
            if (i < CyrorixDemo.Instance.favouritesLimit)
                Close<Information>();
        }
        Notice();
        Assert.Equal(CyrorixDemo.Instance.favouritesLimit, UserConfig.favourites.Count);
    }

    [Fact]
    public void DemoLockCoversItsButtonsWithTheNoticeOrTheCondition()
    {
        bool allowed = false;
        int runs = 0;
        Button locked = null, conditioned = null;
        // The callback runs inside StartApp; it gives the demo component overlay prefabs that
        // carry a Button and registers one locked and one conditioned test button.
        StartApp(demo: true, () =>
        {
            CyrorixDemo demo = Object.FindObjectOfType<CyrorixDemo>();
            demo.lockOverlay = Ui.Prefab("Test/LockOverlay", go => go.AddComponent<Button>());
            demo.conditionOverlay = Ui.Prefab("Test/ConditionOverlay", go => go.AddComponent<Button>());
            locked = Ui.Button("Locked", Scene.canvas.transform);
            demo.lockedButtons.Add(new DemoLock.LockedButton() { description = "Zablokowane", button = locked });
            conditioned = Ui.Button("Conditioned", Scene.canvas.transform);
            conditioned.onClick.AddListener(() => runs++);
            DemoLock.ConditionedButton entry = new DemoLock.ConditionedButton() { description = "Warunek", button = conditioned, condition = new DemoLock.LockEvent() };
            // The condition answers through the callback with the value of allowed at click time,
            // so changing allowed later changes the outcome.
            entry.condition.AddListener(answer => answer(allowed));
            demo.conditionedButtons.Add(entry);
        });

        // The cover is the first child of each listed button; clicking a locked cover shows the
        // notice, and accepting it opens shopUrl.
        locked.transform.GetChild(0).GetComponent<Button>().onClick.Invoke();
        PopUpYesNo notice = Dialog<PopUpYesNo>();
        notice.AcceptAction();
        Assert.Contains(CyrorixDemo.Instance.shopUrl, EngineHost.OpenedUrls);
        EngineHost.Step();

        // While allowed is false, the conditioned cover shows the notice and the button's own
        // listener does not run; once allowed is true the click goes through to it.
        Button cover = conditioned.transform.GetChild(0).GetComponent<Button>();
        cover.onClick.Invoke();
        Notice();
        Assert.Equal(0, runs);
        allowed = true;
        cover.onClick.Invoke();
        Assert.Equal(1, runs);
    }

    [Fact]
    public void FavouriteSentenceIsSavedAndLoadedOnceAfterARestart()
    {
        StartApp(demo: true);
        List<Pictogram> pictograms = Pictograms(2);
        View_Menu.Instance.SentenceMaker();
        View_Main.Instance.sentenceBar.AddToBar(pictograms[0]);
        View_Main.Instance.sentenceBar.AddToBar(pictograms[1]);

        // Single fails if the favourite is loaded more than once after the restart, so a duplicate
        // would be caught.
        View_Main.Instance.sentenceBar.AddToFavourites();
        Assert.Equal("Dodano do ulubionych!", Dialog<Information>().message.text);
        Restart();

        Assert.Equal(new[] { pictograms[0].id, pictograms[1].id }, UserConfig.favourites.Single());
        // The saved file is expected to hold each pictogram as an entry with its ID.
        Assert.Contains("{\"ID\":" + pictograms[1].id + "}", File.ReadAllText(PathOf("CONFIG", "favourites.cfg")));
    }

    [Fact]
    public void StatisticsAreKeptAcrossARestartAndListedPerSource()
    {
        StartApp(demo: true);
        Pictogram pictogram = Pictograms(1)[0];
        // The pictogram is counted twice with 1 and once with 2, plus id -999, which matches no
        // pictogram. The statistics text splits on blank lines: section 1 lists the count of 2,
        // section 2 the count of 1, section 3 has no " - " entry, and -999 is not written to the
        // file.
        UserConfig.AddStatistic(pictogram.id, 1);
        UserConfig.AddStatistic(pictogram.id, 1);
        UserConfig.AddStatistic(pictogram.id, 2);
        UserConfig.AddStatistic(-999, 3);
        Restart();

        UserConfig._self.ShowStatisticsForPictograms();

        string[] sections = View_Statistics.Instance.mainText.text.Split("\n\n");
        Assert.Contains(pictogram.GetName() + " (2 x razy)", sections[1]);
        Assert.Contains(pictogram.GetName() + " (1 x razy)", sections[2]);
        Assert.DoesNotContain(" - ", sections[3]);
        Assert.DoesNotContain("-999", File.ReadAllText(PathOf("Statistics", "statistics.cfg")));
    }

    [Fact]
    public void SynonymsOfOwnPictogramsStayAndThoseAddedToOfficialOnesCanBeRemoved()
    {
        StartApp(demo: true);
        Pictogram own = Data.pictograms[Data.AddPictogram(0)];
        own.AddSynonym("kotek");
        Pictogram official = Pictograms(1)[0];
        official.AddSynonym("lektura");
        official.AddSynonym("książka");

        // RemoveSynonym returns true for a synonym added to an official pictogram; after the
        // restart only the removed one is gone, while the own pictogram's synonym stays.
        Assert.True(official.RemoveSynonym("lektura"));
        EngineHost.Step(40);
        Restart();

        Assert.Contains("kotek", Data.pictograms[own.id].GetSynonyms());
        Assert.Contains("książka", Data.pictograms[official.id].GetSynonyms());
        Assert.DoesNotContain("lektura", Data.pictograms[official.id].GetSynonyms());
    }

    [Fact]
    public void RenamingAnOfficialVerbGivesItsFormsTheNewName()
    {
        StartApp(demo: true);
        Lang.SetLanguage("Polish");
        Pictogram verb = Data.pictograms.Values.First(p => p.id > 0 && p.IsVerb());

        // After the rename, the first conjugation form returns the new name.
        verb.SetName("czytanko");

        Assert.Equal("czytanko", verb.GetConjugation(verb.GetConjugations().Keys.First()));
    }

    // A folder's stored order (here one stored before its last children came) keeps the children it
    // does not list, after the listed ones.
    [Fact]
    public void StoredOrderKeepsTheChildrenItDoesNotList()
    {
        StartApp(demo: true);
        Pictogram folder = Data.pictograms.Values.First(p => p.Children.Count > 2);
        List<int> children = new List<int>(folder.Children);
        // ChangeOrder creates the stored order entry, which is then overwritten to list only the
        // first two children swapped. Children 7, 8, 9, 10 would be expected to load as 8, 7, 9,
        // 10.
        folder.ChangeOrder(children[0], children[1]);
        Data.customData.order[folder.id].children = new List<int> { children[1], children[0] };
        EngineHost.Step(40);
        Restart();

        Assert.Equal(new[] { children[1], children[0] }.Concat(children.Skip(2)), Data.pictograms[folder.id].Children);
    }

    // Clearing the own data with no grid settings ever saved deletes the books and reloads the app.
    [Fact]
    public void ClearingOwnDataWithoutGridSettingsReloadsTheApp()
    {
        StartApp(demo: true);
        Data.AddView("Moja", "Views");
        EngineHost.Step(40);

        Data.customData.ClearCustoms();
        EngineHost.Step();
        // Frames waits until the menu is active and the load bar is gone before the views are
        // checked.
        Frames(() => View_Menu.Instance.gameObject.activeSelf && !LoadBar.IsActive());

        // The view added before clearing is absent after the reload.
        Assert.DoesNotContain("Moja", Data.GetViewsIDs().ConvertAll(id => Data.GetView(id).Name));
    }
}
