// The start's scene part: what the app's scene and prefab files would hold, built in code, one part per area.
using PELVIREX;
using PELVIREX.UI.Dialogs;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>
    /// Shared by every builder in this class: Core sets it, and the other parts put their screens
    /// under canvas.transform, so it stays null until Core has run.
    /// </summary>
    public static Canvas canvas;

    /// <summary>The whole start scene: managers, dialogs and the screens of the start path.</summary>
    public static void Build(bool demo)
    {
        // Core must come first, because it creates the canvas and the managers that the later
        // parts hang their screens on. The other calls follow in the order the start path needs
        // them.
        Core(demo);
        SettingsPanel();
        StartScreens();
        Shared();
        Board();
        Database();
        Communicator();
        OtherScreens();
        Games();
        Devices();
        Messenger();
    }

    /// <summary>The managers every screen needs, the main canvas and the event system.</summary>
    public static void Core(bool demo)
    {
        // The dialog prefabs are registered before any manager or screen object is created.
        Dialogs();
        Ui.Go("CommonManager").AddComponent<CommonManager>();
        canvas = Ui.Add<Canvas>("MainCanvas");
        // The canvas gets a GraphicRaycaster and the scene gets an EventSystem. Together they let
        // clicks reach the buttons and fields built under the canvas.
        canvas.gameObject.AddComponent<GraphicRaycaster>();
        new GameObject("EventSystem").AddComponent<EventSystem>();
        Ui.Go("Data").AddComponent<Data>();
        // The demo flag passed to Build ends up only here, on the CyrorixDemo component.
        Ui.Go("CyrorixDemo").AddComponent<CyrorixDemo>().demo = demo;
        Ui.Go("Lang").AddComponent<Lang>();
        Ui.Go("Config_CYRORIX").AddComponent<Config_CYRORIX>();
        Ui.Go("UserConfig").AddComponent<UserConfig>();
        Ui.Go("ServerManager").AddComponent<ServerManager>();
        Ui.Go("OneSignalManager").AddComponent<OneSignalManager>();
        Ui.Go("ServerStatistics").AddComponent<ServerStatistics>();
        Ui.Go("VersionNotification").AddComponent<VersionNotification>();
        StaticElements statics = Ui.Go("StaticElements").AddComponent<StaticElements>();
        // This only works because the canvas was created a few lines above; moving it after this
        // line would leave mainCanvas null.
        statics.mainCanvas = canvas;
        ImageUtility images = Ui.Go("ImageUtility").AddComponent<ImageUtility>();
        images.imageSizesPaths = new[] { "50", "150", "400", "700", "1000" };
        SpeakerController speaker = Ui.Go("SpeakerController").AddComponent<SpeakerController>();
        speaker.speakerSettings.volumes = new[] { 0.25f, 0.5f, 0.75f, 1f };
        speaker.speakerSettings.tempos = new[] { 0.7f, 1f, 1.3f };
        speaker.aSource = speaker.gameObject.AddComponent<AudioSource>();
        ColorsController colors = Ui.Go("ColorsController").AddComponent<ColorsController>();
        colors.simpleColors = new[] { Color.yellow, Color.green, Color.blue, new Color(1f, 0.5f, 0f), Color.magenta, Color.white };
        // The first six entries match simpleColors in the same order. Five more follow (red, cyan,
        // gray, black and a purple), giving eleven, so the index of a simple color is the same in
        // both arrays.
        colors.extendedColors = new[] { Color.yellow, Color.green, Color.blue, new Color(1f, 0.5f, 0f), Color.magenta, Color.white, Color.red, Color.cyan, Color.gray, Color.black, new Color(0.5f, 0f, 0.5f) };
        AudioController audio = Ui.Go("AudioController").AddComponent<AudioController>();
        audio.click = audio.gameObject.AddComponent<AudioSource>();
        // Click and ding are separate AudioSources on one object, so one sound can play without
        // stopping the other.
        audio.ding = audio.gameObject.AddComponent<AudioSource>();
        Ui.Go("TimeButtonsSelector").AddComponent<TimeButtonsSelector>();
        Ui.Go("UniversalElements").AddComponent<UniversalElements>();
        Ui.Go("PictogramTypes").AddComponent<PictogramTypes>();
        // The load bar is created inactive under the canvas. It has a message text and an empty
        // child whose Transform is kept as spinner.
        LoadBar bar = Ui.Add<LoadBar>("LoadBar", canvas.transform, false);
        bar.msgTxt = Ui.Text("Message", bar.transform);
        bar.spinner = Ui.Go("Spinner", bar.transform).transform;
    }

    /// <summary>The dialog prefabs that Resources.Load finds under Dialogs/.</summary>
    public static void Dialogs()
    {
        Ui.Prefab("Dialogs/Information", go =>
        {
            Information d = go.AddComponent<Information>();
            d.title = Ui.Text("Title", go.transform);
            d.message = Ui.Text("Message", go.transform);
            d.colorBar = Ui.Image("ColorBar", go.transform);
            d.colorTypes = new[] { Color.white, Color.yellow, Color.red };
            // Accept is wired to the dialog's AcceptAction. The two numbers are passed on to
            // ScanButton as they are.
            ScanButton(go.transform, "Accept", d.AcceptAction, 0.5f, 0.2f);
        });
        Ui.Prefab("Dialogs/PopUpYesNo", go =>
        {
            PopUpYesNo d = go.AddComponent<PopUpYesNo>();
            d.title = Ui.Text("Title", go.transform);
            d.placeholder = Ui.Text("Placeholder", go.transform);
            // In the two-button dialogs, Accept gets 0.65 and Back gets 0.35 at the same 0.2, so
            // the pair mirror each other.
            ScanButton(go.transform, "Accept", d.AcceptAction, 0.65f, 0.2f);
            ScanButton(go.transform, "Back", d.BackAction, 0.35f, 0.2f);
        });
        Ui.Prefab("Dialogs/TextPopUp", go =>
        {
            PopUpText d = go.AddComponent<PopUpText>();
            d.title = Ui.Text("Title", go.transform);
            d.iField = Ui.Input("Input", go.transform);
            d.iField.gameObject.AddComponent<Cyrorix.KeyboardField>();
            // The cast holds because Ui.Input always sets placeholder to a Text. It would throw if
            // that builder made another Graphic.
            d.placeholder = (Text)d.iField.placeholder;
            ScanButton(go.transform, "Accept", d.AcceptAction, 0.65f, 0.2f);
            ScanButton(go.transform, "Back", d.BackAction, 0.35f, 0.2f);
        });
        Ui.Prefab("Dialogs/Toast", go =>
        {
            // The toast object carries a CanvasGroup next to the Toast component, whose message
            // text is its one child.
            go.AddComponent<CanvasGroup>();
            go.AddComponent<Toast>().message = Ui.Text("Message", go.transform);
        });
    }

    /// <summary>The settings panel with its category and row prefabs.</summary>
    public static void SettingsPanel()
    {
        Settings settings = Ui.Go("Settings").AddComponent<Settings>();
        // The panel goes under the shared canvas. The Categories and CategoryButtons holders below
        // sit inside it.
        settings.settingsPanel = Ui.Go("SettingsPanel", canvas.transform);
        settings.categoriesParent = Ui.Go("Categories", settings.settingsPanel.transform).transform;
        settings.catBtnsParent = Ui.Go("CategoryButtons", settings.settingsPanel.transform).transform;
        // Each category prefab gets a "List" child that serves as its listPanel.
        settings.categoryPrefab = Ui.Prefab("Settings/Category", go => go.AddComponent<CatPanel>().listPanel = Ui.Go("List", go.transform).transform);
        settings.categoryBtn = Ui.Prefab("Settings/CategoryButton", go =>
        {
            go.AddComponent<Button>();
            CatBtn b = go.AddComponent<CatBtn>();
            b.image = go.AddComponent<Image>();
            b.text = Ui.Text("Text", go.transform);
        });
        settings.dropdownSetPrefab = Ui.Prefab("Settings/Dropdown", go =>
        {
            DropdownSet d = go.AddComponent<DropdownSet>();
            d.nameText = Ui.Text("Name", go.transform);
            d.dropdown = Ui.Add<Dropdown>("Dropdown", go.transform);
        });
        settings.switchSetPrefab = Ui.Prefab("Settings/Switch", go =>
        {
            SwitchSet d = go.AddComponent<SwitchSet>();
            d.nameText = Ui.Text("Name", go.transform);
            d.dropdown = Ui.Add<Dropdown>("Dropdown", go.transform);
            d.switchImg = Ui.Image("Switch", go.transform);
            // GetComponent finds a RectTransform because Ui.Go adds one to every object it makes.
            d.clicker = Ui.Go("Clicker", d.switchImg.transform).GetComponent<RectTransform>();
            // The switch image itself is the clickable button, and it is wired to the row's
            // OnClick.
            Click(d.switchImg.gameObject.AddComponent<Button>(), d.OnClick);
        });
        settings.sliderSetPrefab = Ui.Prefab("Settings/Slider", go =>
        {
            SliderSet d = go.AddComponent<SliderSet>();
            d.nameText = Ui.Text("Name", go.transform);
            d.valueText = Ui.Text("Value", go.transform);
            d.slider = Ui.Add<Slider>("Slider", go.transform);
            // AddPersistentListener comes from UnityEditor.Events. It stores the listener with the
            // slider's event, so the link is kept when the prefab is saved, unlike a runtime
            // AddListener.
            UnityEventTools.AddPersistentListener(d.slider.onValueChanged, d.OnValueChange);
        });
        settings.inputFieldSetPrefab = Ui.Prefab("Settings/InputField", go =>
        {
            InputFieldSet d = go.AddComponent<InputFieldSet>();
            d.nameText = Ui.Text("Name", go.transform);
            d.inputField = Ui.Input("Input", go.transform);
            d.placeholder = (Text)d.inputField.placeholder;
        });
    }

    /// <summary>The screens the start path opens: login, registration, the main menu and the side menu.</summary>
    public static void StartScreens()
    {
        View_LeftMenu left = Ui.Add<View_LeftMenu>("View_LeftMenu", canvas.transform);
        left.iconImage = Ui.Image("Icon", left.transform);
        left.editIcon = Ui.Image("EditIcon", left.transform).gameObject;
        left.menuIcon = Ui.Go("MenuIcon", left.transform);
        left.changeViewBtn = Ui.Go("ChangeView", left.transform);
        left.infoIcon = Ui.Go("Info", left.transform);
        left.newVersionButton = Ui.Go("NewVersion", left.transform);
        left.titleText = Ui.Text("Title", left.transform);
        left.wideMenu = Ui.Go("WideMenu", left.transform);
        // An empty array, not null, so code walking subMenus finds nothing instead of failing.
        left.subMenus = new GameObject[0];
        Ui.Add<Tutorial_PopUp>("Tutorial_PopUp", canvas.transform, false);
        Ui.Add<Tutorial>("Tutorial", canvas.transform, false);

        // The side menu and the login view are created active. The main menu, registration, user
        // form and backups views are created inactive.
        View_Login login = Ui.Add<View_Login>("View_Login", canvas.transform);
        login.loginBtn = Ui.Button("Login", login.transform);
        login.exitBtn = Ui.Button("Exit", login.transform);
        login.userID = Ui.Input("UserID", login.transform);

        View_Menu menu = Stretch(Ui.Add<View_Menu>("View_Menu", canvas.transform, false));
        menu.mainPanel = Stretch(Ui.Go("MainPanel", menu.transform).GetComponent<RectTransform>());
        menu.secondPanel = Ui.Go("SecondPanel", menu.transform, false).GetComponent<RectTransform>();
        menu.loginAs = Ui.Text("LoginAs", menu.transform);
        menu.taskCount = Ui.Text("TaskCount", menu.transform);
        menu.avatar = Ui.Image("Avatar", menu.transform);
        // These three graphics are turned off as raycast targets, so clicks on them pass through
        // to the buttons beneath.
        menu.loginAs.raycastTarget = menu.taskCount.raycastTarget = menu.avatar.raycastTarget = false;
        // The order of this array fixes each button's slot in the grid below. Each button is named
        // after its handler's method, e.g. "SentenceMaker".
        UnityAction[] handlers = { menu.SentenceMaker, menu.Book, menu.ShowBook, menu.Communicator, menu.GoToPassport,
            menu.GoToEnterteinment, menu.ShowTasks, menu.GoToResources, menu.Help, menu.Exit };
        // Four buttons per row: x = 0.2 + 0.2·(i % 4), y = 0.75 − 0.25·(i / 4) with integer
        // division. For example, i = 5 gives x 0.4 and y 0.5. The ten handlers fill rows at 0.75
        // and 0.5, and the third row at 0.25 holds only i = 8 and 9, at 0.2 and 0.4.
        for (int i = 0; i < handlers.Length; i++)
            ScanButton(menu.mainPanel, handlers[i].Method.Name, handlers[i], 0.2f + 0.2f * (i % 4), 0.75f - 0.25f * (i / 4));
        // The numbers 0.8 and 0.25 are the ones a twelfth handler (i = 11) would get. With ten
        // handlers, no grid button uses them. Note this button's parent is the menu, not
        // mainPanel.
        menu.keyboardButton = ScanButton(menu.transform, "Keyboard", menu.ShowKeyboard, 0.8f, 0.25f).gameObject;

        RegisterSerial register = Ui.Add<RegisterSerial>("RegisterSerial", canvas.transform, false);
        register.serialField = Ui.Input("Serial", register.transform);
        register.msgTxt = Ui.Text("Message", register.transform);

        UserForm form = Ui.Add<UserForm>("UserForm", canvas.transform, false);
        form.nameField = Ui.Input("Name", form.transform);
        form.passField = Ui.Input("Pass", form.transform);
        form.passConfField = Ui.Input("PassConf", form.transform);
        form.emailField = Ui.Input("Email", form.transform);
        form.serialField = Ui.Input("Serial", form.transform);
        form.submit = Ui.Button("Submit", form.transform);
        form.cancel = Ui.Button("Cancel", form.transform);
        form.msgTxt = Ui.Text("Message", form.transform);
        form.serialText = Ui.Text("SerialText", form.transform);
        form.serialCorrect = Ui.Image("SerialCorrect", form.transform);
        // The user form's own CanvasGroup is kept as formGroup.
        form.formGroup = form.gameObject.AddComponent<CanvasGroup>();

        View_Backups backups = Ui.Add<View_Backups>("View_Backups", canvas.transform, false);
        backups.container = Ui.Go("Container", backups.transform).transform;

        Camera camera = new GameObject("MainCamera").AddComponent<Camera>();
        // The "MainCamera" tag lets Camera.main find this camera.
        camera.tag = "MainCamera";
        camera.orthographic = true;
    }
}
