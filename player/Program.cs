// The start: plays Unity's part. It sets the data folder, starts the server stand-in when no server is named,
// registers the scene, loads it and runs frames until the app settles, printing the log.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        bool demo = args.Contains("--demo");
        EngineHost.PersistentDataPath = Environment.GetEnvironmentVariable("APP_DATA_PATH") ?? Path.Combine(Directory.GetCurrentDirectory(), "player-data");
        AppServer server = null;
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("APP_SERVER_URL")))
        {
            server = new AppServer();
            server.Start();
            EngineHost.ServerUrl = server.Url;
        }
        Console.WriteLine("Dane aplikacji: " + Application.persistentDataPath);
        Console.WriteLine("Serwer: " + (EngineHost.ServerUrl ?? Environment.GetEnvironmentVariable("APP_SERVER_URL")));

        EngineHost.RegisterScene("Main", 0, () => Scene.Build(demo));
        SceneManager.LoadScene(0);
        EngineHost.Step();
        EngineHost.RunUntil(() => Settled() != null || EngineHost.QuitRequested, 600);

        Console.WriteLine("Stan: " + (Settled() ?? "aplikacja nie ustabilizowała się"));
        if (server != null) server.Stop();
        return Settled() != null ? 0 : 1;
    }

    // The screen the start path ends on: the main menu, or the registration when the licence is missing.
    static string Settled()
    {
        if (View_Menu.Instance.gameObject.activeSelf && !LoadBar.IsActive()) return "menu główne (" + UserConfig.USER_NAME + ")";
        if (RegisterSerial.Instance.gameObject.activeSelf) return "rejestracja (brak klucza aplikacji)";
        return null;
    }
}
