// Test helper: each test gets a fresh engine, its own data folder and, when asked, the server stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PELVIREX;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public abstract class AppTest : IDisposable
{
    protected readonly string data;
    static readonly string home = Environment.GetEnvironmentVariable("HOME");
    protected AppServer server;
    /// <summary>Errors and exceptions the app logged during the test.</summary>
    protected readonly List<string> errors = new List<string>();

    protected AppTest()
    {
        EngineHost.Reset();
        data = Path.Combine(Path.GetTempPath(), "app-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data);
        Directory.SetCurrentDirectory(data);
        EngineHost.PersistentDataPath = Path.Combine(data, "app");
        EngineHost.ServerUrl = null;
        Environment.SetEnvironmentVariable("APP_FILE_DIALOG", null);
        // The user's own storage (backups are kept there) is the test's folder too.
        Environment.SetEnvironmentVariable("HOME", data);
        EngineHost.LogMessage += OnLog;
    }

    void OnLog(string message, LogType type)
    {
        if (type == LogType.Error || type == LogType.Exception)
            errors.Add(message);
    }

    protected void StartServer()
    {
        server = new AppServer();
        server.Start();
        EngineHost.ServerUrl = server.Url;
    }

    /// <summary>Loads the start scene as the player does and runs frames until the app settles.</summary>
    protected void StartApp(bool demo, Action extraScene = null)
    {
        EngineHost.RegisterScene("Main", 0, () => { Scene.Build(demo); if (extraScene != null) extraScene(); });
        SceneManager.LoadScene(0);
        EngineHost.Step();
        Frames(() => (View_Menu.Instance.gameObject.activeSelf && !LoadBar.IsActive()) || RegisterSerial.Instance.gameObject.activeSelf);
    }

    /// <summary>The state a registration leaves (RegisterSerial and UserForm): the serial and the name in the settings
    /// and the user's id in PlayerPrefs; then the app starts again as the user would start it.</summary>
    protected void StartRegistered(string serial)
    {
        StartServer();
        StartApp(demo: false);
        Settings.AddInputFieldObj(new InputFieldObj("serial", serial, InputFieldObj.InputFieldType.Password), "hidden", true);
        Settings.AddInputFieldObj(new InputFieldObj("name", "Ala", InputFieldObj.InputFieldType.Name), "hidden", true);
        PlayerPrefs.SetString("USER_ID", "7");
        PlayerPrefs.SetString("USER_FK", "fk-7");
        Settings.self.SaveAndClose();
        Restart();
    }

    /// <summary>The app's own restart (a reload of the scene), run until the menu shows again.</summary>
    protected static void Restart()
    {
        Config_CYRORIX.ReloadScene();
        EngineHost.Step();
        Frames(() => View_Menu.Instance.gameObject.activeSelf && !LoadBar.IsActive());
        EngineHost.Step(3);
    }

    protected static void Frames(Func<bool> until, int max = 600)
    {
        if (!EngineHost.RunUntil(until, max)) throw new TimeoutException("the app did not reach the expected state");
    }

    /// <summary>A tap on the object, as the event system sends it, and one frame.</summary>
    protected static void Tap(Component c)
    {
        ExecuteEvents.Execute(c.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        EngineHost.Step();
    }

    /// <summary>Taps the first pictograms of the picker's grid and accepts them.</summary>
    protected static List<int> Pick(int count)
    {
        View_PickElements picker = View_PickElements.Instance;
        Frames(() => picker.gameObject.activeSelf && picker.container.Elements.Count(e => e != null) >= count);
        List<GridElement> cells = picker.container.Elements.Where(e => e != null).Select(e => e.GetComponent<GridElement>()).Take(count).ToList();
        foreach (GridElement cell in cells)
            Tap(cell);
        picker.Complete();
        EngineHost.Step();
        return cells.Select(c => c.pictogramElement.GetID()).ToList();
    }

    protected string PathOf(params string[] parts) { return Path.Combine(Application.persistentDataPath, Path.Combine(parts)); }

    public virtual void Dispose()
    {
        EngineHost.LogMessage -= OnLog;
        EngineHost.Reset();
        if (server != null) server.Stop();
        Directory.SetCurrentDirectory(Path.GetTempPath());
        Environment.SetEnvironmentVariable("HOME", home);
        try { Directory.Delete(data, true); } catch (IOException) { }
    }
}
