// The start's scene part: tasks, the time picker dialog, the settings screen, statistics and the backups list's row.
using PELVIREX;
using PELVIREX.UI.Dialogs;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    public static void OtherScreens()
    {
        // The task screen and the time picker prefab come first. The settings screen is then
        // linked to the Settings object found in the scene.
        TaskManager();
        TimePickerDialog();

        View_Settings settings = ClosedScreen<View_Settings>("View_Settings");
        settings.settings = Object.FindObjectOfType<Settings>();

        View_Statistics statistics = ClosedScreen<View_Statistics>("View_Statistics");
        // Statistics shows a single text inside a Content object.
        statistics.mainText = Ui.Text("Text", Ui.Go("Content", statistics.transform).transform);

        // View_Backups is looked up by its exact name under the main canvas. If it is missing,
        // Find returns null and the GetComponent call throws.
        View_Backups backups = canvas.transform.Find("View_Backups").GetComponent<View_Backups>();
        // The backup row prefab wires Load and Delete to the row's own BackupElement.
        backups.backupPrefab = Ui.Prefab("Backups/BackupElement", go =>
        {
            BackupElement e = go.AddComponent<BackupElement>();
            e.titleTxt = Ui.Text("Title", go.transform);
            e.dateTxt = Ui.Text("Date", go.transform);
            Click(Ui.Button("Load", go.transform), e.Load);
            Click(Ui.Button("Delete", go.transform), e.Delete);
        });

        AccessGates();
    }

    // The menu's way into the settings, and the side menu's edit button while "modifyContainers" is on, ask for the
    // access password; leaving the edit mode does not.
    static void AccessGates()
    {
        // View_Menu and View_LeftMenu must already exist under the main canvas by these names. The
        // settings button's click calls the entry's Click, and GoToSettings sits on the entry's
        // OnClick, so the move to settings runs through the AuthorizedEntry.
        View_Menu menu = canvas.transform.Find("View_Menu").GetComponent<View_Menu>();
        Button settings = Ui.Button("Settings", menu.mainPanel);
        Place(settings, 0.6f, 0.25f);
        AuthorizedEntry settingsEntry = settings.gameObject.AddComponent<AuthorizedEntry>();
        UnityEventTools.AddPersistentListener(settingsEntry.OnClick, menu.GoToSettings);
        Click(settings, settingsEntry.Click);

        View_LeftMenu left = canvas.transform.Find("View_LeftMenu").GetComponent<View_LeftMenu>();
        // editIcon's existing Image becomes the new Button's graphic. The entry has the
        // AUTHORIZATION_AND_SETTING type, is keyed by modifyContainers, and its OnClick runs
        // EditButton.
        Button edit = left.editIcon.AddComponent<Button>();
        edit.targetGraphic = left.editIcon.GetComponent<Image>();
        AuthorizedEntry editEntry = left.editIcon.AddComponent<AuthorizedEntry>();
        editEntry.type = AuthorizedEntry.AuthorizedEntryType.AUTHORIZATION_AND_SETTING;
        editEntry.keyName = "modifyContainers";
        UnityEventTools.AddPersistentListener(editEntry.OnClick, left.EditButton);
        Click(edit, editEntry.Click);
    }

    static void TaskManager()
    {
        View_TaskManager v = ClosedScreen<View_TaskManager>("View_TaskManager");
        // The three category buttons follow the same order as the three tabs built below: tasks,
        // schedule, templates.
        v.categoriesButton = new[] { Ui.Button("Tasks", v.transform), Ui.Button("Schedule", v.transform), Ui.Button("Templates", v.transform) };
        // Tab returns each tab's scroll container through out, and that container becomes the
        // manager's container.
        v.tasksManager = Tab<TasksManager>("TasksManager", v.transform, out Transform tasks);
        v.tasksManager.container = tasks;
        v.scheduler = Tab<ScheduleManager>("ScheduleManager", v.transform, out Transform schedule);
        v.scheduler.container = schedule;
        v.templatesManager = Tab<TemplatesManager>("TemplatesManager", v.transform, out Transform templates);
        v.templatesManager.container = templates;
        v.templatesManager.templatePrefab = Ui.Prefab("Tasks/TemplateElement", go =>
        {
            TemplateElement e = go.AddComponent<TemplateElement>();
            e.nameTxt = Ui.Text("Name", go.transform);
            e.descriptionTxt = Ui.Text("Description", go.transform);
            Click(Ui.Button("AddToTasks", go.transform), e.AddToTasks);
            Click(Ui.Button("Delete", go.transform), e.Delete);
        });

        // The task editor is stretched over the view and created with the false flag.
        TaskEditor editor = Stretch(Ui.Add<TaskEditor>("TaskEditor", v.transform, false));
        editor.nameField = Ui.Input("Name", editor.transform);
        editor.timeButton = Ui.Button("Time", editor.transform);
        editor.timePanel = Ui.Go("TimePanel", editor.transform);
        editor.startText = Ui.Text("Start", editor.timePanel.transform);
        editor.endText = Ui.Text("End", editor.timePanel.transform);
        editor.description = Ui.Text("Description", editor.transform);
        // days holds seven buttons, Day0 to Day6.
        editor.days = new Button[7];
        for (int i = 0; i < 7; i++)
            editor.days[i] = Ui.Button("Day" + i, editor.transform);
        v.editor = editor;
    }

    static T Tab<T>(string name, Transform parent, out Transform container) where T : SubView
    {
        // The tab, its ScrollRect and the container are each stretched over their parent. The cast
        // to RectTransform holds because Stretch has already used the container's RectTransform.
        T tab = Stretch(Ui.Add<T>(name, parent, false));
        ScrollRect scroll = Stretch(Ui.Add<ScrollRect>("Scroll", tab.transform));
        container = Stretch(Ui.Add<VerticalLayoutGroup>("Container", scroll.transform)).transform;
        scroll.content = (RectTransform)container;
        return tab;
    }

    static void TimePickerDialog()
    {
        // The time picker is only registered as a prefab by its path; nothing here keeps the
        // returned object.
        Ui.Prefab("Dialogs/TimePicker", go =>
        {
            TimePicker d = go.AddComponent<TimePicker>();
            d.title = Ui.Text("Title", go.transform);
            d.unitsContainer = Ui.Add<HorizontalLayoutGroup>("Units", go.transform).transform;
            // unitPrefab is an inactive template inside the dialog, holding a value text and up
            // and down buttons.
            d.unitPrefab = Ui.Go("Unit", go.transform, false);
            Ui.Text("Value", d.unitPrefab.transform);
            Ui.Button("Up", d.unitPrefab.transform);
            Ui.Button("Down", d.unitPrefab.transform);
            Click(Ui.Button("Accept", go.transform), d.AcceptAction);
            Click(Ui.Button("Back", go.transform), d.BackAction);
        });
    }
}
