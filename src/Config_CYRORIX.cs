/*
 * Holds app-wide runtime configuration for the scene. It keeps the window at the startup aspect
 * ratio and registers the access and display settings with Settings, reacting when they change. It
 * flags unsaved demo changes in PlayerPrefs so an export can be offered, and snapshots selected
 * PlayerPrefs keys into a header dictionary and back. It also copies or wipes persistent data and
 * reloads the scene. Awake stores the instance in a static field that the static members read, so
 * they work only after Awake has run; Start waits two frames before reading Settings and
 * registering listeners.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;
using PELVIREX;
using System.IO;
using UnityEngine.Events;

public class Config_CYRORIX : MonoBehaviour
{
    /// <summary>
    /// Raised by ReloadScene before the scene is loaded again; being static, its listeners are not
    /// cleared by the scene reload itself.
    /// </summary>
    public static UnityEvent OnReload = new UnityEvent();
    /// <summary>
    /// Shown while the big read button is active; the alternative list is shown in the opposite
    /// state. Null entries in either list are skipped.
    /// </summary>
    public List<GameObject> specialButtons;
    public List<GameObject> specialButtons_alternative;

    /// <summary>
    /// Cached from View_Main.Instance in Start; BigReadBtnActive dereferences it, so that method
    /// needs Start to have run first.
    /// </summary>
    View_Main sentenceView;

    public enum NotifyType { Message, NewFriend, SharedResource }

    [System.Serializable]
    public class PlayerPrefsDictionary
    {
        public Dictionary<string, object> dictionary = new Dictionary<string, object>();
        
        /// <summary>
        /// Keeps the caller's dictionary reference instead of the initializer's empty one, so later
        /// changes through either reference are shared.
        /// </summary>
        public PlayerPrefsDictionary(Dictionary<string, object> dictionary)
        {
            this.dictionary = dictionary;
        }
    }

    /// <summary>
    /// x counts copied entries and y the total; the copy worker writes it and LogCopyProgress reads
    /// it each frame.
    /// </summary>
    Vector2Int progress;
    bool touchEnabled;
    bool isClickVoice;

    /// <summary>
    /// Both static properties read the instance stored in Awake.
    /// </summary>
    public static bool TouchEnabled { get { return self.touchEnabled; } }
    public static bool IsClickVoice { get { return self.isClickVoice; } }

    private static Config_CYRORIX self;

    private int lastScreenWidth;
    private int lastScreenHeight;
    /// <summary>
    /// Width-to-height ratio taken from the main camera in Start, used to derive window height from
    /// window width.
    /// </summary>
    private float ratio;
    /// <summary>
    /// Last seen full-screen state; Update compares it with Screen.fullScreen so it acts only on
    /// transitions.
    /// </summary>
    private bool fullScreen;

    void Awake()
    {
        touchEnabled = false;
        // Every static member reaches instance state through this field; a later Awake on another
        // copy overwrites it.
        self = this;

        if (CyrorixDemo.IsDemo())
            OneSignalManager.Self.appID = "YOUR_ONESIGNAL_APP_ID";
    }

    public void SetTouchEnabled(bool e)
    {
        touchEnabled = e;
    }

    /// <summary>
    /// Sets both flags only in the demo and only while View_Login.loading is false. ShowBackupPopUp
    /// clears backupPopUp after showing once, while changes stays set for ExportDemoAndExit.
    /// </summary>
    public static void MarkChanges()
    {
        if (CyrorixDemo.IsDemo() && !View_Login.loading)
        {
            PlayerPrefs.SetInt("backupPopUp", 1);
            PlayerPrefs.SetInt("changes", 1);
        }
    }

    public void WritePaths()
    {
        Debug.Log(Application.persistentDataPath);
    }

    public void ChangeLazyLoadingFrameTimeEdge(string value)
    {
        // Non-numeric input leaves the edge unchanged; this overload parses with the current
        // culture's number format.
        if (float.TryParse(value, out float number)) LLCoObject.frameTimeEdge = number;
    }

    public void ClearPlayerPrefs()
    {
        PlayerPrefs.DeleteAll();
    }
   
    
    /// <summary>
    /// Without flagged demo changes the app turns off directly; otherwise one answer turns off at
    /// once, and the other exports the demo and turns off from the export's callback.
    /// </summary>
    public static void ExportDemoAndExit()
    {
        if (CyrorixDemo.IsDemo() && PlayerPrefs.HasKey("changes") && PlayerPrefs.GetInt("changes") == 1)
            PELVIREX.UI.Dialogs.PopUpYesNo.Create("Wyeksportować wprowadzone zmiany? Możesz je wykorzystać w pełnej wersji.", CommonManager.TurnOff,
                () => 
                {
                    View_Backups.self.ExportDemo(CommonManager.TurnOff);
                });
        else CommonManager.TurnOff();
    }

    public static void ShowBackupPopUp()
    {
        if(CyrorixDemo.IsDemo() && PlayerPrefs.HasKey("backupPopUp") && PlayerPrefs.GetInt("backupPopUp") == 1 
            && PlayerPrefs.HasKey("changes") && PlayerPrefs.GetInt("changes") == 1)
        {
            PELVIREX.UI.Dialogs.PopUpYesNo.Create("Wyeksportować wprowadzone zmiany? Możesz je wykorzystać w pełnej wersji.", null, View_Backups.self.ExportDemo);
            // Only backupPopUp is reset, so the prompt appears once per MarkChanges while the
            // changes flag remains for the exit prompt.
            PlayerPrefs.SetInt("backupPopUp", 0);
        }
    }

    public void LogDeviceID()
    {
        Debug.Log(SystemInfo.deviceUniqueIdentifier);
    }

    #region screen
    /// <summary>
    /// Runs each frame. Entering full screen switches to the display's native size, and leaving it
    /// restores the last windowed size. A windowed resize keeps the new width and recomputes the
    /// height from the startup ratio, so a height-only drag snaps back. lastScreenWidth starts at
    /// 0, so the first windowed frame always applies this.
    /// </summary>
    void Update()
    {
        if (Screen.fullScreen)
        {
            if (!fullScreen)
            {
                // Applied with the windowed flag, then full screen is re-enabled, so the mode
                // stays full screen at the native size.
                Screen.SetResolution(Display.main.systemWidth, Display.main.systemHeight, false);
                Screen.fullScreen = true;
                fullScreen = true;
                Debug.Log(string.Format("Set resolution: {0}x{1}", Display.main.systemWidth, Display.main.systemHeight));
            }
        }
        else
        {
            if (fullScreen)
            {
                Screen.SetResolution(lastScreenWidth, lastScreenHeight, false);
                fullScreen = false;
                Debug.Log(string.Format("Set resolution: {0}x{1}", lastScreenWidth, lastScreenHeight));
            }
            else if (lastScreenWidth != Screen.width || lastScreenHeight != Screen.height)
            {
                lastScreenWidth = Screen.width;
                // The cast truncates: width 1000 with ratio 1.6 gives 625, and with ratio 16/9
                // gives 562.
                lastScreenHeight = (int)(lastScreenWidth / ratio);
                Screen.SetResolution(lastScreenWidth, lastScreenHeight, false);
                Debug.Log(string.Format("Set resolution: {0}x{1}", lastScreenWidth, lastScreenHeight));
            }
        }
    }

    #endregion

    #region reset app, load scene
    /// <summary>
    /// The part before the first yield runs before the first Update, so ratio and fullScreen are
    /// set when Update first compares them.
    /// </summary>
    IEnumerator Start()
    {
        ratio = Camera.main.aspect;
        fullScreen = Screen.fullScreen;

        sentenceView = View_Main.Instance;

        // Resumes two frames later; all settings reads and listener registrations below happen
        // after this delay.
        yield return null;
        yield return null;

        BigReadBtnActiveSet();
        // Each setter runs once now for the stored value, and again on every later change of its
        // key.
        Settings.AddChangedEventListener(BigReadBtnActiveSet, "bigReadBtn");

        ClickVoiceSet();
        Settings.AddChangedEventListener(ClickVoiceSet, "voiceClick");

        Settings.AddVariantsObj(new VariantsObj("clickSound", new List<string>() { "no", "yes" }),
            "voiceSettings", false, 10);

        PrepareAuthSettings();
    }

    /// <summary>
    /// Reconciles the stored authorization state with the password. Authorization set to yes counts
    /// only with a non-empty password; otherwise both entries are replaced with fresh ones and
    /// authorization is written to PlayerPrefs as 0. The display toggles are added only when
    /// missing, so stored choices survive restarts. Listeners are registered last, after the
    /// entries exist.
    /// </summary>
    void PrepareAuthSettings()
    {
        VariantsObj authorization = Settings.GetVariantsObj("authorization");
        if (authorization != null && authorization.current == 1)
        {
            InputFieldObj password = Settings.GetInputFieldObj("password");

            if (password != null && !String.IsNullOrEmpty(password.GetValue()))
            {
                PlayerPrefs.SetInt("authorization", 1);

                // Re-adds the stored objects to the access category only when they are not already
                // in it, keeping their current values.
                if (Settings.CheckIfNotInCategory("authorization", "access"))
                    Settings.AddVariantsObj(authorization, "access", true, 0);
                if (Settings.CheckIfNotInCategory("password", "access"))
                    Settings.AddInputFieldObj(password, "access", true, 1);
            }
            else
            {
                // A yes with an empty password is replaced by a new variant, and the password
                // field is recreated empty.
                Settings.AddVariantsObj(new VariantsObj("authorization", new List<string>() { "no", "yes" }), "access", true, -1);
                Settings.AddInputFieldObj(new InputFieldObj("password", "", InputFieldObj.InputFieldType.Password,
                        MyExtensions.LangGet("insertUserPassword"), "authorization", new string[] { "yes" }), "access", false, 1);

                PlayerPrefs.SetInt("authorization", 0);
            }
        }
        else
        {
            PlayerPrefs.SetInt("authorization", 0);

            if (authorization == null || Settings.CheckIfNotInCategory("authorization", "access"))
                Settings.AddVariantsObj(new VariantsObj("authorization", new List<string>() { "no", "yes" }), "access", true, -1);
            // In this branch the password field is recreated empty whatever was stored.
            Settings.AddInputFieldObj(new InputFieldObj("password", "", InputFieldObj.InputFieldType.Password,
                    MyExtensions.LangGet("insertUserPassword"), "authorization", new string[] { "yes" }), "access", true, 1);
        }

        if (Settings.CheckIfNotInCategory("modifyContainers", "access"))
        {
            // Each toggle gets the variants no/yes and 1 as its third constructor argument;
            // externalName supplies its label text.
            VariantsObj modifyContainers = new VariantsObj("modifyContainers", new List<string>() { "no", "yes" }, 1);
            modifyContainers.externalName = "Blokada modyfikowania kontenerów przy autoryzacji";
            modifyContainers.getExternalTranslation = true;
            Settings.AddVariantsObj(modifyContainers, "access", true, 1);
        }

        if (Settings.CheckIfNotInCategory("displayDatabaseInMenu", "access"))
        {
            VariantsObj displayDatabaseInMenu = new VariantsObj("displayDatabaseInMenu", new List<string>() { "no", "yes" }, 1);
            displayDatabaseInMenu.externalName = "Wyświetlaj bazę piktogramów w menu";
            displayDatabaseInMenu.getExternalTranslation = true;
            Settings.AddVariantsObj(displayDatabaseInMenu, "access", true, 2);
        }

        if (Settings.CheckIfNotInCategory("displayBookInMenu", "access"))
        {
            VariantsObj displayBookInMenu = new VariantsObj("displayBookInMenu", new List<string>() { "no", "yes" }, 1);
            displayBookInMenu.externalName = "Wyświetlaj książkę komunikacyjną w menu";
            displayBookInMenu.getExternalTranslation = true;
            Settings.AddVariantsObj(displayBookInMenu, "access", true, 3);
        }

        if (Settings.CheckIfNotInCategory("displayPassportInMenu", "access"))
        {
            VariantsObj displayPassportInMenu = new VariantsObj("displayPassportInMenu", new List<string>() { "no", "yes" }, 1);
            displayPassportInMenu.externalName = "Wyświetlaj paszport w menu";
            displayPassportInMenu.getExternalTranslation = true;
            Settings.AddVariantsObj(displayPassportInMenu, "access", true, 5);
        }

        if (Settings.CheckIfNotInCategory("displayResourcesInMenu", "access"))
        {
            VariantsObj displayResourcesInMenu = new VariantsObj("displayResourcesInMenu", new List<string>() { "no", "yes" }, 1);
            displayResourcesInMenu.externalName = "Wyświetlaj zasoby w menu";
            displayResourcesInMenu.getExternalTranslation = true;
            Settings.AddVariantsObj(displayResourcesInMenu, "access", true, 5);
        }

        if (Settings.CheckIfNotInCategory("displayGamesInMenu", "access"))
        {
            VariantsObj displayGamesInMenu = new VariantsObj("displayGamesInMenu", new List<string>() { "no", "yes" }, 1);
            displayGamesInMenu.externalName = "Wyświetlaj gry w menu";
            displayGamesInMenu.getExternalTranslation = true;
            Settings.AddVariantsObj(displayGamesInMenu, "access", true, 5);
        }

        if (Settings.CheckIfNotInCategory("displayTasksInMenu", "access"))
        {
            VariantsObj displayTasksInMenu = new VariantsObj("displayTasksInMenu", new List<string>() { "no", "yes" }, 1);
            displayTasksInMenu.externalName = "Wyświetlaj zadania w menu";
            displayTasksInMenu.getExternalTranslation = true;
            Settings.AddVariantsObj(displayTasksInMenu, "access", true, 5);
        }

        // Changing authorization writes it to PlayerPrefs and empties the password. Accepting the
        // settings reverts authorization if the password is still empty.
        Settings.AddChangedEventListener(SetAuthotization, "authorization");
        Settings.AddChangedEventListener(ClearPassword, "authorization");
        Settings.AddAcceptedEventListener(CheckPasswordNotEmpty, "authorization");

        // Password edits pass through ConfirmPassword, which calls the supplied callback only when
        // the user confirms the value.
        Settings.SetConditional(ConfirmPassword, "password");
    }

    void SetAuthotization()
    {
        VariantsObj authorization = Settings.GetVariantsObj("authorization");
        // A null object or any variant other than 1 is stored as 0.
        PlayerPrefs.SetInt("authorization", authorization != null && authorization.current == 1 ? 1 : 0);
    }

    void ClearPassword()
    {
        Settings.AddInputFieldObj(new InputFieldObj("password", "", InputFieldObj.InputFieldType.Password,
            MyExtensions.LangGet("insertUserPassword"), "authorization", new string[] { "yes" }), "access", true, 1);
    }

    /// <summary>
    /// Re-adds the password field carrying whatever value it currently reports, or an empty value
    /// if the field is missing.
    /// </summary>
    void ResetPassword()
    {
        InputFieldObj inputFieldObj = Settings.GetInputFieldObj("password");
        string value = inputFieldObj != null ? inputFieldObj.GetValue() : "";
        Settings.AddInputFieldObj(new InputFieldObj("password", value, InputFieldObj.InputFieldType.Password,
            MyExtensions.LangGet("insertUserPassword"), "authorization", new string[] { "yes" }), "access", true, 1);
    }

    /// <summary>
    /// Asks the user to type the new password a second time. An empty value, a cancelled prompt or
    /// a mismatch all end in ResetPassword without calling callback. Only an exact match calls
    /// callback, followed by a confirmation message.
    /// </summary>
    void ConfirmPassword(object value, VoidMethod callback)
    {
        string valueStr = value as string;

        if (!String.IsNullOrEmpty(valueStr))
        {
            PELVIREX.UI.Dialogs.PopUpText.Create(MyExtensions.LangGet("login_passConf"), MyExtensions.LangGet("insertUserPassword"), 
                () => 
                {
                    PELVIREX.UI.Dialogs.Information.Create(MyExtensions.LangGet("information"), "Hasło nie zostało zmienione.", null, PELVIREX.UI.Dialogs.Information.InfoType.Info);                
                    ResetPassword();
                },
                (string pass) =>
                {
                    if (valueStr == pass)
                    {
                        callback();
                        PELVIREX.UI.Dialogs.Information.Create(MyExtensions.LangGet("information"), "Hasło zostało zmienione.", null, PELVIREX.UI.Dialogs.Information.InfoType.Info);
                    }
                    else 
                    { 
                        PELVIREX.UI.Dialogs.Information.Create(MyExtensions.LangGet("information"), "Podane hasła nie są takie same. Hasło nie zostało zmienione.", null, PELVIREX.UI.Dialogs.Information.InfoType.Info);
                        ResetPassword(); 
                    }
                }, "", 0, 20, InputField.ContentType.Password);
        }
        else ResetPassword();
    }

    void CheckPasswordNotEmpty()
    {
        InputFieldObj inputFieldObj = Settings.GetInputFieldObj("password");
        // A missing password field leaves authorization untouched; only an existing field with an
        // empty value triggers the reset.
        if (inputFieldObj != null && String.IsNullOrEmpty(inputFieldObj.GetValue()))
        {
            Settings.AddVariantsObj(new VariantsObj("authorization", new List<string>() { "no", "yes" }), "access", true, -1);
            ResetPassword();
        }
    }

    void ClickVoiceSet()
    {
        VariantsObj voiceClickObj = Settings.GetVariantsObj("voiceClick");
        // Variants 1 and 2 both enable click voice, and any other index disables it. It assumes
        // the voiceClick setting exists, since current is read without a null check.
        isClickVoice = voiceClickObj.current == 1 || voiceClickObj.current == 2;
    }

    void BigReadBtnActiveSet()
    {
        VariantsObj bigReadBtnObj = Settings.GetVariantsObj("bigReadBtn");
        // Variant 0 shows the big read button; any other index hides it.
        BigReadBtnActive(bigReadBtnObj.current == 0);
    }

    /// <summary>
    /// When active, specialButtons are shown and the alternatives hidden; otherwise the reverse.
    /// When active, the sentence panel's left anchor moves to the big button's right anchor with a
    /// 5-unit inset. Otherwise the panel starts at the left edge with no offset. The vertical
    /// anchor is kept in both cases.
    /// </summary>
    public void BigReadBtnActive(bool active)
    {
        foreach (GameObject specButton in specialButtons)
            if (specButton != null)
                specButton.SetActive(active);

        foreach (GameObject specButton in specialButtons_alternative)
            if (specButton != null)
                specButton.SetActive(!active);

        sentenceView.readBtnBig.gameObject.SetActive(active);
        if (active)
        {
            sentenceView.sentencePanel.anchorMin = new Vector2(sentenceView.readBtnBig.anchorMax.x, sentenceView.sentencePanel.anchorMin.y);
            sentenceView.sentencePanel.offsetMin = new Vector2(5, 0);
        }
        else
        {
            sentenceView.sentencePanel.anchorMin = new Vector2(0, sentenceView.sentencePanel.anchorMin.y);
            sentenceView.sentencePanel.offsetMin = Vector2.zero;
        }
    }


    void LoacalPopUp()
    {
        ShowBackupPopUp();
    }

    // do not use this from code
    public void ReloadFromCommand()
    {
        // RemoveFromListener runs here and again inside ReloadScene.
        ConsoleManager.RemoveFromListener();
        ReloadScene();
    }

    /// <summary>
    /// OnReload listeners run first, while the current scene's objects still exist. The console is
    /// then unblocked and detached before the active scene is loaded again by name.
    /// </summary>
    public static void ReloadScene()
    {
        OnReload.Invoke();
        ConsoleManager.Blocking = false;
        ConsoleManager.RemoveFromListener();
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
    #endregion

    #region startup operations

    /// <summary>
    /// Copies each listed PlayerPrefs key that exists into a dictionary under the same name,
    /// keeping its type. SettingsVersion, LangVersion and authorization are stored as int, the rest
    /// as string. Absent keys are left out rather than defaulted.
    /// </summary>
    public static Dictionary<string, object> WriteHeader()
    {
        Dictionary<string, object> headerParams = new Dictionary<string, object>();
        if (PlayerPrefs.HasKey("Lang")) headerParams.Add("Lang", PlayerPrefs.GetString("Lang"));
        if (PlayerPrefs.HasKey("SettingsVersion")) headerParams.Add("SettingsVersion", PlayerPrefs.GetInt("SettingsVersion"));
        if (PlayerPrefs.HasKey("LangVersion")) headerParams.Add("LangVersion", PlayerPrefs.GetInt("LangVersion"));
        if (PlayerPrefs.HasKey("S4")) headerParams.Add("S4", PlayerPrefs.GetString("S4"));
        if (PlayerPrefs.HasKey("SK")) headerParams.Add("SK", PlayerPrefs.GetString("SK"));
        if (PlayerPrefs.HasKey("CurrentView")) headerParams.Add("CurrentView", PlayerPrefs.GetString("CurrentView"));
        if (PlayerPrefs.HasKey("hash")) headerParams.Add("hash", PlayerPrefs.GetString("hash"));
        if (PlayerPrefs.HasKey("USER_FK")) headerParams.Add("USER_FK", PlayerPrefs.GetString("USER_FK"));
        if (PlayerPrefs.HasKey("USER_ID")) headerParams.Add("USER_ID", PlayerPrefs.GetString("USER_ID"));
        if (PlayerPrefs.HasKey("authorization")) headerParams.Add("authorization", PlayerPrefs.GetInt("authorization"));
        if (PlayerPrefs.HasKey("password")) headerParams.Add("password", PlayerPrefs.GetString("password"));

        return headerParams;
    }

    /// <summary>
    /// Writes back the listed keys that are present; absent keys keep their current PlayerPrefs
    /// values. The int keys are unboxed with a direct cast, so they must hold a boxed int; a long
    /// or string there throws InvalidCastException.
    /// </summary>
    public static void ReadHeader(Dictionary<string, object> headerParams)
    {
        if (headerParams.ContainsKey("Lang")) PlayerPrefs.SetString("Lang", headerParams["Lang"].ToString());
        if (headerParams.ContainsKey("SettingsVersion")) PlayerPrefs.SetInt("SettingsVersion", (int)headerParams["SettingsVersion"]);
        if (headerParams.ContainsKey("LangVersion")) PlayerPrefs.SetInt("LangVersion", (int)headerParams["LangVersion"]);
        if (headerParams.ContainsKey("S4")) PlayerPrefs.SetString("S4", headerParams["S4"].ToString());
        if (headerParams.ContainsKey("SK")) PlayerPrefs.SetString("SK", headerParams["SK"].ToString());
        if (headerParams.ContainsKey("CurrentView")) PlayerPrefs.SetString("CurrentView", headerParams["CurrentView"].ToString());
        if (headerParams.ContainsKey("hash")) PlayerPrefs.SetString("hash", headerParams["hash"].ToString());
        if (headerParams.ContainsKey("USER_FK")) PlayerPrefs.SetString("USER_FK", headerParams["USER_FK"].ToString());
        if (headerParams.ContainsKey("authorization")) PlayerPrefs.SetInt("authorization", (int)headerParams["authorization"]);
        if (headerParams.ContainsKey("password")) PlayerPrefs.SetString("password", headerParams["password"].ToString());
    }
    #endregion

    /// <summary>
    /// Recursively copies sourcePath's subdirectories and files into destinationPath inside the
    /// operation passed to Async.OperationToDo, overwriting existing files. The last delegate runs
    /// callback, and progress is reported through the shared progress field.
    /// </summary>
    public static void CopyDirectoryContentTo(string sourcePath, string destinationPath, VoidMethod callback)
    {
        // Starting at 0 of 1 keeps LogCopyProgress looping until the worker sets the real total.
        self.progress = new Vector2Int(0, 1);
        self.StartCoroutine(self.LogCopyProgress());
        
        Async.OperationToDo(
            (object o) =>
            {
                string[] dirs = Directory.GetDirectories(sourcePath, "*", SearchOption.AllDirectories);
                string[] files = Directory.GetFiles(sourcePath, "*.*", SearchOption.AllDirectories);
                // For an empty tree the total becomes 0, equal to the count, so logging stops.
                self.progress.y = dirs.Length + files.Length;

                // Directories are created first, so each file's target folder exists before its
                // copy.
                foreach (string dirPath in dirs)
                {
                    // Targets are formed by replacing the sourcePath text in each path: with
                    // source /a and destination /b, /a/img/x.png becomes /b/img/x.png.
                    Directory.CreateDirectory(dirPath.Replace(sourcePath, destinationPath));
                    self.progress.x++;
                }
                foreach (string filePath in files)
                {
                    File.Copy(filePath, filePath.Replace(sourcePath, destinationPath), true);
                    self.progress.x++;
                }
                return null;
            },
            null,
            (object o) =>
            {
                callback();
            });
    }

    /// <summary>
    /// Shows the copy count and total in the loader once per frame until the count reaches the
    /// total; it does not hide the loader afterwards.
    /// </summary>
    private IEnumerator LogCopyProgress()
    {
        while (progress.x != progress.y)
        {
            yield return null;
            SynchLoaderCtrl.Log(TextTranslationModule.GetWord("Skopiowano"), progress.x, progress.y);
        }
    }

    /// <summary>
    /// Recursively deletes everything under persistentDataPath except the Unity folder and
    /// output_log.txt, clears PlayerPrefs, then reloads the scene.
    /// </summary>
    public void ClearAllData()
    {
        var directoryInfo = new DirectoryInfo(Application.persistentDataPath);
        foreach (DirectoryInfo subDirectory in directoryInfo.GetDirectories())
        {
            if (subDirectory.Name != "Unity")
            {
                Directory.Delete(subDirectory.FullName, true);
            }
        }

        foreach (FileInfo file in directoryInfo.GetFiles())
        {
            if (file.Name != "output_log.txt")
            {
                File.Delete(file.FullName);
            }
        }

        PlayerPrefs.DeleteAll();
        ReloadScene();
    }

    public void ClearAllWithoutImages()
    {
        var directoryInfo = new DirectoryInfo(Application.persistentDataPath);
        foreach (DirectoryInfo subDirectory in directoryInfo.GetDirectories())
        {
            // Same as ClearAllData, but the Images folder is also kept.
            if (subDirectory.Name != "Unity" && subDirectory.Name != "Images")
            {
                Directory.Delete(subDirectory.FullName, true);
            }
        }

        foreach (FileInfo file in directoryInfo.GetFiles())
        {
            if (file.Name != "output_log.txt")
            {
                File.Delete(file.FullName);
            }
        }

        PlayerPrefs.DeleteAll();
        ReloadScene();
    }
}
