/*
 * Drives the app end to end through its backup list, the demo export on exit, the task manager's
 * tasks, schedule and templates, and the ZipTool packer, each test starting from AppTest's fresh
 * engine and data folder. The tests act through the app's own dialogs and buttons, then check both
 * what the screens show and what lands on disk: the backup archive and its header, the Tasks/tasks
 * and Tasks/templates JSON files, and the packed gzip stream. Most template tests seed
 * Tasks/templates with WriteTemplate before opening the task manager, so the app starts from that
 * JSON. Waits on packing and unpacking use the larger Worker frame limit because that work runs on
 * other threads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PELVIREX;
using PELVIREX.UI.Dialogs;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class BackupTaskTests : AppTest
{
    // Packing and unpacking run on worker threads, in real time: the waits for them allow many frames.
    const int Worker = 20000;

    /// <summary>
    /// AppTest points HOME at the test's data folder, so backups land here and stay put when
    /// NewDataFolder moves only the persistent data path.
    /// </summary>
    string BackupsFolder { get { return Path.Combine(data, "CYRORIX_Backups"); } }

    /// <summary>
    /// Takes the last object FindObjectsOfType returns, which the tests treat as the dialog just
    /// opened; with none open, Last throws InvalidOperationException.
    /// </summary>
    static T Dialog<T>() where T : Component
    {
        return UnityEngine.Object.FindObjectsOfType<T>().Last();
    }

    /// <summary>
    /// Confirms the current yes/no popup, then runs one frame so its action takes effect before the
    /// test goes on.
    /// </summary>
    static void Yes()
    {
        Dialog<PopUpYesNo>().AcceptAction();
        EngineHost.Step();
    }

    /// <summary>
    /// Same as AppTest.Tap: a pointer click sent through ExecuteEvents, then one frame.
    /// </summary>
    static void Click(Component target)
    {
        ExecuteEvents.Execute(target.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        EngineHost.Step();
    }

    /// <summary>
    /// Names of every view in Data, in the order GetViewsIDs gives them; the tests look for a book
    /// by its name here.
    /// </summary>
    static List<string> BookNames()
    {
        return Data.GetViewsIDs().ConvertAll(id => Data.GetView(id).Name);
    }

    // Another start of the app on this machine: the same backups folder, a fresh data folder.
    void NewDataFolder(string name)
    {
        EngineHost.Reset();
        EngineHost.PersistentDataPath = Path.Combine(data, name);
    }

    /// <summary>
    /// Reads an archive's header through the header callback of Archivizer.UnpackArchive, with the
    /// temp folder as target; the callback stores the dictionary and returns true, and the test
    /// waits up to Worker frames for it. Each call unpacks the archive again, so the two lookups in
    /// the first test run it twice.
    /// </summary>
    static Dictionary<string, object> Header(string archive)
    {
        Dictionary<string, object> header = null;
        Archivizer.UnpackArchive(archive, Path.GetTempPath(), null, null, h => { header = h; return true; });
        Frames(() => header != null, Worker);
        return header;
    }

    [Fact]
    public void BackupIsCreatedListedRestoredIntoAFreshFolderAndDeleted()
    {
        StartApp(demo: true);
        DataReferenceTree book = Data.AddView("Kopia", "Views");
        Data.SetView(book.StructID);
        // These three settings are what the backup is checked for below: authorization in the
        // header, the current view in the header and after restoring, and the favourite list after
        // restoring.
        PlayerPrefs.SetInt("authorization", 1);
        UserConfig.favourites.Add(new List<int> { 1101 });
        UserConfig.SaveFavourites();
        EngineHost.Step(40);

        View_Backups.Open();
        // The data folder has no backups yet, so the list starts empty and the single file found
        // after CreateNew is the new archive.
        Assert.Equal(0, View_Backups.self.container.childCount);
        View_Backups.self.CreateNew();
        Frames(() => View_Backups.self.container.childCount == 1 && !LoadBar.IsActive(), Worker);
        string archive = Directory.GetFiles(BackupsFolder).Single();
        Assert.Equal(1, Header(archive)["authorization"]);
        Assert.Equal(book.StructID, Header(archive)["CurrentView"]);

        // From here the app runs on an empty data folder: the book is absent until the backup in
        // the shared backups folder is loaded.
        NewDataFolder("fresh");
        StartApp(demo: true);
        Assert.DoesNotContain("Kopia", BookNames());
        View_Backups.Open();
        // Load asks for confirmation first; after Yes the restore runs on a worker, so the wait
        // ends only when the book is back, the menu shows and the load bar is gone.
        View_Backups.self.container.GetComponentInChildren<BackupElement>().transform.Find("Load").GetComponent<Button>().onClick.Invoke();
        Yes();
        Frames(() => BookNames().Contains("Kopia") && View_Menu.Instance.gameObject.activeSelf && !LoadBar.IsActive(), Worker);

        // Restoring brings back the selected view and the favourites along with the book.
        Assert.Equal(book.StructID, Data.CurrentView);
        Assert.Equal(new[] { 1101 }, UserConfig.favourites.Single());
        View_Backups.Open();
        View_Backups.self.container.GetComponentInChildren<BackupElement>().transform.Find("Delete").GetComponent<Button>().onClick.Invoke();
        Yes();
        // Deleting completes within the one frame Yes runs: the file and its list entry are gone
        // with no further wait.
        Assert.False(File.Exists(archive));
        Assert.Equal(0, View_Backups.self.container.childCount);
    }

    [Fact]
    public void DemoExportOnExitIsOfferedForImportWhenTheFullEditionStarts()
    {
        StartApp(demo: true);
        Data.AddView("Z wersji demo", "Views");
        EngineHost.Step(40);

        // Exit in the demo edition raises two popups before exporting; both Yes calls answer them,
        // and since the export runs on a worker the test waits for the information dialog carrying
        // its finished text.
        View_Menu.Instance.Exit();
        Yes();
        Yes();
        Frames(() => UnityEngine.Object.FindObjectsOfType<Information>().Any(i => i.message.text == "Eksport został zakończony."), Worker);
        Dialog<Information>().AcceptAction();
        // Once the message is accepted a quit has been requested, and the export is the only
        // archive in the backups folder.
        Assert.True(EngineHost.QuitRequested);
        Assert.Single(Directory.GetFiles(BackupsFolder));

        // The full edition then starts on a new data folder with the server running, beside the
        // demo's export.
        NewDataFolder("full");
        StartServer();
        View_Login.demoLoadAsked = false;
        // The scene is loaded by hand instead of through StartApp, whose wait needs the menu or
        // the registration screen, because a popup comes first and the test must answer it.
        EngineHost.RegisterScene("Main", 0, () => Scene.Build(false));
        SceneManager.LoadScene(0);
        // The first popup of this start is the import offer; accepting it imports the demo's books
        // before the registration screen shows, and DemoImported is set to 1.
        Frames(() => UnityEngine.Object.FindObjectsOfType<PopUpYesNo>().Length > 0);
        Yes();
        Frames(() => RegisterSerial.Instance.gameObject.activeSelf, Worker);

        Assert.Contains("Z wersji demo", BookNames());
        Assert.Equal(1, PlayerPrefs.GetInt("DemoImported"));
    }

    /// <summary>
    /// Overwrites Tasks/templates with a single template running 07:00 to 08:00, whose days array
    /// holds seven flags indexed by DayOfWeek, Sunday being 0. With plannedToday on a Wednesday the
    /// array reads false,false,false,true,false,false,false; every pictogram entry gets the same
    /// isDone.
    /// </summary>
    void WriteTemplate(string name, int currentDay, bool plannedToday, bool done, params Pictogram[] pictograms)
    {
        string days = string.Join(",", Enumerable.Range(0, 7).Select(d => plannedToday && d == (int)DateTime.Now.DayOfWeek ? "true" : "false"));
        string items = string.Join(",", pictograms.Select(p => "{\"isDone\":" + (done ? "true" : "false") + ",\"pictogram\":" + p.id + "}"));
        File.WriteAllText(PathOf("Tasks", "templates"), "[{\"name\":\"" + name + "\",\"startTime\":\"07:00:00\",\"endTime\":\"08:00:00\",\"isTimeRelated\":false," +
            "\"currentDay\":" + currentDay + ",\"registerID\":-1,\"days\":[" + days + "],\"pictograms\":[" + items + "]}]");
    }

    /// <summary>
    /// Whole days from DateTime.MinValue to today; the tests check that the app stores this count
    /// as a template's currentDay.
    /// </summary>
    static int Today { get { return (DateTime.Today - DateTime.MinValue).Days; } }

    /// <summary>
    /// The first count pictograms, in Data.pictograms order, whose id is above zero and which have
    /// no children; fewer come back if fewer qualify.
    /// </summary>
    static List<Pictogram> Pictograms(int count)
    {
        return Data.pictograms.Values.Where(p => p.id > 0 && p.Children.Count == 0).Take(count).ToList();
    }

    [Fact]
    public void TaskManagerShowsTasksScheduleAndTemplates()
    {
        StartApp(demo: true);
        List<Pictogram> pictograms = Pictograms(2);
        WriteTemplate("Poranek", Today, true, false, pictograms.ToArray());
        View_TaskManager manager = View_TaskManager.Instance;
        View_Menu.Instance.Enable();
        // The menu's counter shows the one template planned for today, while the task list below
        // stays empty until the template is added to tasks.
        Assert.Equal("1", View_Menu.Instance.taskCount.text);

        View_Menu.Instance.ShowTasks();
        Assert.True(manager.tasksManager.gameObject.activeSelf);
        Assert.Equal(0, manager.tasksManager.container.childCount);

        manager.ChangeCategory(1);
        Assert.False(manager.tasksManager.gameObject.activeSelf);
        // Category 1 hides the task list and shows the schedule, where the template's row joins
        // its name and hours with two spaces.
        Assert.Equal("Poranek  07:00-08:00", manager.scheduler.container.GetComponentInChildren<ListVerticalTextElement>().title.text);
        Assert.Equal(3, manager.scheduler.container.childCount);

        manager.ChangeCategory(2);
        TemplateElement template = manager.templatesManager.container.GetComponentInChildren<TemplateElement>();
        Assert.Equal("Poranek", template.nameTxt.text);
        // Adding the template to tasks from category 2 fills the task list that category 0 then
        // shows.
        template.transform.Find("AddToTasks").GetComponent<Button>().onClick.Invoke();

        manager.ChangeCategory(0);
        // Rows follow the template's pictogram order, so index 1 is pictograms[1]; clicking it
        // marks only that pictogram done, with a check-mark prefix, and the tasks file is saved at
        // once.
        ListVerticalImage row = manager.tasksManager.container.GetComponentsInChildren<ListVerticalImage>()[1];
        Assert.Equal(pictograms[1].GetName(), row.title.text);
        Click(row);
        Assert.Equal("✓ " + pictograms[1].GetName(), manager.tasksManager.container.GetComponentsInChildren<ListVerticalImage>()[1].title.text);
        JSONObject saved = new JSONObject(File.ReadAllText(PathOf("Tasks", "tasks")));
        Assert.Equal("Poranek", saved[0]["name"].str);
        Assert.True(saved[0]["pictograms"][1]["isDone"].b);
        Assert.False(saved[0]["pictograms"][0]["isDone"].b);
    }

    [Fact]
    public void TaskEditorChangesATemplatesNameHoursAndDays()
    {
        StartApp(demo: true);
        WriteTemplate("Poranek", Today, false, false, Pictograms(1).ToArray());
        View_TaskManager.Instance.Enable(2);
        TaskEditor editor = View_TaskManager.Instance.editor;

        // Clicking a template opens the editor on it.
        Click(View_TaskManager.Instance.templatesManager.container.GetComponentInChildren<TemplateElement>());
        Assert.True(editor.gameObject.activeSelf);
        Assert.Equal("Poranek", editor.nameField.text);
        editor.nameField.text = "Wieczór";
        editor.EditEndDate();
        // The picker starts at the end time 08:00: Up on the first unit gives 09:00 and Down on
        // the second gives 09:59, so the minutes wrap below 00 without lowering the hour.
        TimePicker picker = Dialog<TimePicker>();
        picker.unitsContainer.GetChild(0).Find("Up").GetComponent<Button>().onClick.Invoke();
        picker.unitsContainer.GetChild(1).Find("Down").GetComponent<Button>().onClick.Invoke();
        picker.transform.Find("Accept").GetComponent<Button>().onClick.Invoke();
        Assert.Equal("09 : 59", editor.endText.text);
        // The template was written with no day set, since plannedToday was false, so days[1] is
        // true only through SetDay(1); the start time stays 07:00:00.
        editor.SetDay(1);
        editor.Save();

        Assert.False(editor.gameObject.activeSelf);
        TemplateElement template = View_TaskManager.Instance.templatesManager.container.GetComponentInChildren<TemplateElement>();
        Assert.Equal("Wieczór", template.nameTxt.text);
        JSONObject saved = new JSONObject(File.ReadAllText(PathOf("Tasks", "templates")));
        Assert.Equal("Wieczór", saved[0]["name"].str);
        Assert.Equal("07:00:00", saved[0]["startTime"].str);
        Assert.Equal("09:59:00", saved[0]["endTime"].str);
        Assert.True(saved[0]["days"][1].b);
    }

    [Fact]
    public void ANewTemplateIsSavedAsMadeToday()
    {
        StartApp(demo: true);
        View_TaskManager.Instance.Enable(2);
        // Adding a template asks for its name in a text popup and then opens the pictogram picker;
        // Pick(1) chooses one and accepts, which saves the file read below.
        View_TaskManager.Instance.templatesManager.AddTemplate();
        PopUpText name = Dialog<PopUpText>();
        name.iField.text = "Wieczór";
        name.AcceptAction();
        EngineHost.Step();
        Pick(1);

        JSONObject saved = new JSONObject(File.ReadAllText(PathOf("Tasks", "templates")));
        Assert.Equal("Wieczór", saved[0]["name"].str);
        Assert.Equal(Today, (int)saved[0]["currentDay"].f);
    }

    [Fact]
    public void TemplatesStartOverOnANewDayEvenOnTheSameDayOfTheMonth()
    {
        StartApp(demo: true);
        // currentDay is written as today's day of the month rather than the count Today gives: on
        // the 15th it is 15, far below Today, so the app has to treat it as an earlier day.
        WriteTemplate("Poranek", DateTime.Today.Day, true, true, Pictograms(1).ToArray());

        // Opening the schedule clears the done flags and rewrites currentDay to Today, in memory
        // and in the file.
        View_TaskManager.Instance.Enable(1);

        Assert.True(View_TaskManager.Instance.scheduler.gameObject.activeSelf);
        Assert.False(View_TaskManager.Instance.templates[0].pictograms[0].isDone);
        JSONObject saved = new JSONObject(File.ReadAllText(PathOf("Tasks", "templates")));
        Assert.Equal(Today, (int)saved[0]["currentDay"].f);
        Assert.False(saved[0]["pictograms"][0]["isDone"].b);
    }

    // ZipTool (no screen packs with it yet): a packed folder keeps everything under it, each file under its path from the packed root.
    [Fact]
    public void ZipToolPacksAFolderWithItsSubfolders()
    {
        StartApp(demo: true);
        string root = PathOf("ZipRoot"), zip = PathOf("parts.gz");
        Directory.CreateDirectory(Path.Combine(root, "Dir", "Sub"));
        File.WriteAllText(Path.Combine(root, "Dir", "a.txt"), "top");
        File.WriteAllText(Path.Combine(root, "Dir", "Sub", "a.txt"), "nested");
        object done = null;
        // Packs the Dir folder under root; the callback receives true once the gzip file is
        // written.
        ZipTool.Zip(zip, root, new[] { "Dir" }, o => done = o);
        Frames(() => done != null, Worker);
        Assert.Equal(true, done);

        // The unpacked stream is a run of records: an Int32 count of UTF-16 characters and the
        // name, then an Int32 byte count and the content. For Dir/a.txt that is 9, 18 bytes of
        // name, then 3 and the UTF-8 bytes of top.
        MemoryStream stream = new MemoryStream();
        using (var gzip = new System.IO.Compression.GZipStream(File.OpenRead(zip), System.IO.Compression.CompressionMode.Decompress))
            gzip.CopyTo(stream);
        stream.Position = 0;
        BinaryReader reader = new BinaryReader(stream);
        Dictionary<string, string> entries = new Dictionary<string, string>();
        while (stream.Position < stream.Length)
        {
            string name = System.Text.Encoding.Unicode.GetString(reader.ReadBytes(reader.ReadInt32() * 2));
            entries[name] = System.Text.Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadInt32()));
        }
        // Names are relative to root with '/' separators, and both files named a.txt come through,
        // one per folder.
        Assert.Equal(new Dictionary<string, string> { { "Dir/a.txt", "top" }, { "Dir/Sub/a.txt", "nested" } }, entries);
    }
}
