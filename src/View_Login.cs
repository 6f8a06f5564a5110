/*
 * Starts the app: loads the user and decides where the session continues. Start marks loading,
 * waits one frame, then calls Enable. The demo edition sets a fixed user and syncs at once. The
 * full edition first checks for a demo backup to import, then the stored serial and user ID, and
 * sends the user to registration when either is missing. AppSync picks the language from the
 * serial, starts data loading, and AppSyncResult opens the menu, reports statistics and, outside
 * the demo, starts messaging and transfer progress display.
 */
using PELVIREX.UI.Dialogs;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PELVIREX;
using UnityEngine;
using UnityEngine.UI;

public class View_Login : View
{
    /// <summary>
    /// Set once the user has answered the demo-import prompt. It lives only for this run, unlike
    /// the "DemoImported" key, which keeps the answer across runs.
    /// </summary>
    public static bool demoLoadAsked = false;
    /// <summary>
    /// True from Start until AppSyncResult succeeds.
    /// </summary>
    public static bool loading = false;

    [SerializeField]
    private string myLogin = "";

    [SerializeField]
    public Button loginBtn, exitBtn;

    [SerializeField]
    public InputField userID;

    private static View_Login instance;
    public static View_Login Instance
    {
        get
        {
            // Takes the first View_Login that Resources.FindObjectsOfTypeAll returns, so it also
            // finds inactive objects and lazily fills the cache.
            if (instance == null) { instance = Resources.FindObjectsOfTypeAll(typeof(View_Login))[0] as View_Login; }
            return instance;
        }
    }

    IEnumerator Start()
    {
        loading = true;
        // Waits one frame before showing the load bar and enabling.
        yield return null;
        LoadBar.Run("Uruchamianie aplikacji");
        Enable();
    }

    public override void Enable()
    {
        base.Enable();
        ModuleConfig.Instance.InitilizeModules();
        if (CyrorixDemo.IsDemo())
        {
            // The demo always runs as user -1 with no friend key. The stored name is written back
            // as a "hidden" field, or "Demo User" is used when there is none.
            UserConfig.USER_ID = -1;
            InputFieldObj iobj = Settings.GetInputFieldObj("name");
            if (iobj == null)
            {
                Settings.AddInputFieldObj(new InputFieldObj("name", "Demo User", InputFieldObj.InputFieldType.Name), "hidden");
                UserConfig.USER_NAME = "Demo User";
            }
            else
            {
                UserConfig.USER_NAME = iobj.value;
                Settings.AddInputFieldObj(new InputFieldObj("name", iobj.value, InputFieldObj.InputFieldType.Name), "hidden");
            }
            UserConfig.USER_FRIEND_KEY = "";
            StartCoroutine(AppSync());
        }
        else
        {
            // A true result means an import prompt is showing. The dialog callbacks then either
            // reload the scene or call EnableContinue, so Enable must stop here.
            if (CheckBackupFromDemo())
                return;
            EnableContinue();
        }
    }

    /// <summary>
    /// Looks in the backup folder for the newest ".arch" or ".gzip" file and offers to import it.
    /// Returns true only when the prompt was shown. Any exception, such as a file name shorter than
    /// 19 characters or a date that cannot exist, is logged and gives false, so startup simply goes
    /// on.
    /// </summary>
    bool CheckBackupFromDemo()
    {
        try
        {
            // Skipped once the user has answered this run, or when an earlier answer was saved in
            // PlayerPrefs.
            if (!demoLoadAsked && !PlayerPrefs.HasKey("DemoImported"))
            {
                string directory = null;

                if (Directory.Exists(View_Backups.self.BackupPath))
                {
                    directory = View_Backups.self.BackupPath;
                }
                if (directory != null)
                {
                    FileInfo file = null;
                    // The chosen file is cached in a static field, so later calls skip the scan. A
                    // null result is also stored, which leaves the field null, so the folder is
                    // scanned again next time.
                    if (fileBackupFromDemo == null)
                    {
                        var dir = new DirectoryInfo(directory);
                        var infos = dir.GetFiles();
                        DateTime lastSejv = DateTime.MinValue;
                        Debug.Log(string.Format("### backupPath {0} files:{1}", directory, infos.Length));
                        for (int i = 0; i < infos.Length; i++)
                        {
                            if (infos[i].Extension == ".arch" || infos[i].Extension == ".gzip")
                            {
                                Debug.Log("### " + infos[i].Name);
                                string fileName = Path.GetFileNameWithoutExtension(infos[i].Name);
                                // Takes the last 19 characters of the name, laid out as
                                // dd-MM-yyyy_HH-mm-ss, and splits them on '-' and '_'. This gives
                                // six pieces in the order day, month, year, hour, minute, second.
                                var namedata = fileName.Substring(fileName.Length - 19).Split('-', '_');
                                if (namedata.Length >= 6)
                                {
                                    Debug.Log("### split");
                                    bool parseSuccessful = true;
                                    Debug.Log("### " + namedata[0] + " " + namedata[1] + " " + namedata[2] + " " + namedata[3] + " " + namedata[4] + " " + namedata[5]);
                                    parseSuccessful &= int.TryParse(namedata[2], out var year);
                                    parseSuccessful &= int.TryParse(namedata[1], out var month);
                                    parseSuccessful &= int.TryParse(namedata[0], out var day);
                                    parseSuccessful &= int.TryParse(namedata[3], out var hour);
                                    parseSuccessful &= int.TryParse(namedata[4], out var minute);
                                    parseSuccessful &= int.TryParse(namedata[5], out var second);
                                    if (parseSuccessful)
                                    {
                                        Debug.Log("### ok");
                                        var fileDateTime = new DateTime(year, month, day, hour, minute, second);
                                        // Keeps the latest parsed timestamp. lastSejv starts at
                                        // DateTime.MinValue, so the first valid file always wins.
                                        if (fileDateTime > lastSejv)
                                        {
                                            lastSejv = fileDateTime;
                                            file = infos[i];
                                            Debug.Log("### newest " + file.Name);
                                        }
                                    }
                                }
                            }
                        }
                        fileBackupFromDemo = file;
                    }
                    else
                    {
                        file = fileBackupFromDemo;
                    }
                    if (file != null)
                    {
                        // As in View_Menu.Exit, the second argument is the "no" action and the
                        // third is the "yes" action. Declining the import leads to a second
                        // question. Declining that one only sets the session flag. Accepting it
                        // saves "DemoImported" = 0, so the prompt never returns.
                        PopUpYesNo.Create("Czy wykonać import danych z wersji demonstracyjnej? Wymagany jest klucz.", () =>
                        {
                            PopUpYesNo.Create("Nie pytać ponownie?", () =>
                            {
                                demoLoadAsked = true;
                                EnableContinue();
                            }, () =>
                            {
                                demoLoadAsked = true;
                                PlayerPrefs.SetInt("DemoImported", 0);
                                EnableContinue();
                            });
                        }, () =>
                        {
                            // After Load reports back, the import is marked as done in PlayerPrefs
                            // and the scene is reloaded, whether or not it succeeded.
                            View_Backups.self.Load(file.FullName, (success) =>
                            {
                                demoLoadAsked = true;
                                PlayerPrefs.SetInt("DemoImported", 1);
                                Config_CYRORIX.ReloadScene();
                            });
                        });
                        return true;
                    }
                }
            }
            return false;
        }
        catch (Exception e)
        {
            Debug.LogWarning("Backup ERROR: " + e.ToString());
            return false;
        }
    }

    private static FileInfo fileBackupFromDemo;

    /// <summary>
    /// Without a serial, the user goes to serial registration. A serial stored under another field
    /// type is saved again as a Password-type "hidden" field. A missing name or USER_ID, or a
    /// USER_ID that does not parse as an int, also leads to registration. Otherwise the stored user
    /// is loaded and sync starts.
    /// </summary>
    void EnableContinue()
    {
        InputFieldObj serialObj = Settings.GetInputFieldObj("serial");
        if (serialObj == null)
        {
            Disable();
            LoadBar.Stop();
            RegisterSerial.Instance.Enable();
        }
        else
        {
            string sr;
            if (serialObj.inputFieldType != InputFieldObj.InputFieldType.Password)
            {
                sr = serialObj.GetValue();
                Settings.AddInputFieldObj(new InputFieldObj("serial", sr, InputFieldObj.InputFieldType.Password), "hidden");
            }
            if (Settings.GetInputFieldObj("name") == null || !PlayerPrefs.HasKey("USER_ID"))
            {
                DisableAndGoToRegister();
                return;
            }
            int id = -1;
            try
            {
                id = int.Parse(PlayerPrefs.GetString("USER_ID"));
            }
            catch (Exception)
            {
                DisableAndGoToRegister();
                return;
            }
            UserConfig.USER_ID = id;
            UserConfig.USER_NAME = Settings.GetInputFieldObj("name").value;
            UserConfig.USER_FRIEND_KEY = PlayerPrefs.GetString("USER_FK");
            StartCoroutine(AppSync());
        }
    }

    void DisableAndGoToRegister()
    {
        Disable();
        LoadBar.Stop();
        RegisterSerial.Instance.Enable();
    }

    public void LoginButton()
    {
        // Both buttons stay disabled until LoginCallback runs, so a second request cannot start
        // meanwhile.
        PopUpText.Create("Podaj login", "Login...", null, text =>
        {
            loginBtn.interactable = false;
            exitBtn.interactable = false;
            ServerManager.SendField("login", text, "https://www.app.example/api/get?method=GetMyInfo", false, (b, o) => LoginCallback(b, o));
        }, myLogin);
    }

    /// <summary>
    /// b reports whether the request succeeded. On success, a response Code of 200 fills the user
    /// from the "Data" object. Any other code shows the server's Message and does not sync. On a
    /// failed request, the stored USER_ID and friend key are used with placeholder login and name,
    /// and sync still starts; with no USER_ID stored yet the cloud is reported unavailable and sync
    /// does not start, as EnableContinue sends such a device to registration.
    /// </summary>
    public void LoginCallback(bool b, object o)
    {
        if (b)
        {
            JSONObject js = new JSONObject(o.ToString());
            if (js["Code"].i == 200)
            {
                UserConfig.USER_ID = int.Parse(js.GetField("Data")["id"].str);
                UserConfig.USER_NAME = js.GetField("Data")["name"].str;
                UserConfig.USER_FRIEND_KEY = js.GetField("Data")["friend_key"].str;
                FastInfo.Create("Witaj " + js.GetField("Data")["name"].str, Color.white);
                StartCoroutine(AppSync());
            }
            else
            {
                Information.Create("Błąd bazy!", js["Message"].str, null, Information.InfoType.Info);
            }
        }
        else if (PlayerPrefs.HasKey("USER_ID"))
        {
            UserConfig.USER_ID = int.Parse(PlayerPrefs.GetString("USER_ID"));
            UserConfig.USER_LOGIN = "LOGIN";
            UserConfig.USER_NAME = "NAME";
            UserConfig.USER_FRIEND_KEY = PlayerPrefs.GetString("USER_FK");
            StartCoroutine(AppSync());
        }
        else
        {
            Information.Create("Uwaga", "Chmura niedostępna", null, Information.InfoType.Info);
        }
        loginBtn.interactable = true;
        exitBtn.interactable = true;
    }

    /// <summary>
    /// Sets the language before loading so the data appears in it. Data.AppStart reports through
    /// AppSyncResult.
    /// </summary>
    IEnumerator AppSync()
    {
        SetAutoLanguage();
        yield return null;
        // Shows the device's unique identifier, not the user ID.
        userID.text = "ID:" + SystemInfo.deviceUniqueIdentifier;
        Data.AppStart(AppSyncResult);
        Disable();
    }

    /// <summary>
    /// The full edition takes the first two characters of the serial as a country code. For
    /// example, a serial beginning "DE" selects German. A missing serial, or one of two characters
    /// or fewer, keeps "EN". An unlisted code sets no language, but ChangeLanguage still runs.
    /// </summary>
    void SetAutoLanguage()
    {
        if (CyrorixDemo.IsDemo()) { return; }
        string countryCode = "EN";
        var serial = Settings.GetInputFieldObj("serial");
        if (serial != null)
        {
            var strng = Settings.GetInputFieldObj("serial").GetValue();
            if (strng.Length > 2)
            {
                countryCode = strng.Substring(0, 2);
            }
        }

        switch (countryCode)
        {
            case "PL":
                Lang.SetLanguage("Polish");
                break;
            case "EN":
                Lang.SetLanguage("English");
                break;
            case "DE":
                Lang.SetLanguage("German");
                break;
            case "MK":
                Lang.SetLanguage("Macedonian");
                break;
            case "CZ":
                Lang.SetLanguage("Czech");
                break;
            case "PT":
                Lang.SetLanguage("Portuguese");
                break;
            case "FR":
                Lang.SetLanguage("French");
                break;
            case "UA":
                Lang.SetLanguage("Ukrainian");
                break;
        }
        TextTranslationModule.ChangeLanguage();
    }
    /// <summary>
    /// On failure, an info dialog is shown and the scene reloads when it closes.
    /// </summary>
    public void AppSyncResult(bool result)
    {
        if (result)
        {
            // The menu becomes visible before the statistics are gathered and sent.
            Disable();
            CyrorixDemo.Instance.Enable();
            View_Menu.Instance.Enable();
            VersionNotification.Instance.DisplayMessages();

            var stat = new JSONObject();

            stat.AddField("customPictograms", Data.customData.customPictograms.Count);
            stat.AddField("applicationType", CyrorixDemo.IsDemo()? "demo" : "full");
            string txt = "";
            txt = "Model: " + SystemInfo.deviceModel + ";  ";
            txt += "Name: " + SystemInfo.deviceName + ";  ";
            txt += "Type: " + SystemInfo.deviceType + ";  ";
            txt += "Identifier: " + SystemInfo.deviceUniqueIdentifier + ";  ";
            txt += "Video memory: " + SystemInfo.graphicsMemorySize + ";  ";
            txt += "System: " + SystemInfo.operatingSystem + ";  ";
            txt += "Proccesor: " + SystemInfo.processorType + ";  ";
            txt += "RAM: " + SystemInfo.systemMemorySize + ";  ";
            txt += "Version: " + Application.version + ";  ";
            stat.AddField("device", txt);
            ServerStatistics.Instance.AddStatistic("application_start", stat);

            // The custom pictogram names, book IDs and table names are each sent only when their
            // count differs from the one stored in PlayerPrefs. The stored count is written only
            // in the callback given to SendInstantStatistics, so an unfinished send is tried again
            // next start. A change that keeps the same count is not sent again.
            if (!PlayerPrefs.HasKey("customList") || (PlayerPrefs.HasKey("customList") && PlayerPrefs.GetInt("customList") != Data.customData.customPictograms.Count))
            {
                JSONObject l = new JSONObject();
                foreach (var p in Data.customData.customPictograms.Values)
                {
                    l.Add(p.GetName());
                }
                ServerStatistics.Instance.SendInstantStatistics("customList", l,
                    () => { PlayerPrefs.SetInt("customList", Data.customData.customPictograms.Count); });
            }

            var viewsCount = Data.GetViewsIDs().Count;
            if (!PlayerPrefs.HasKey("books") || (PlayerPrefs.HasKey("books") && PlayerPrefs.GetInt("books") != viewsCount))
            {
                JSONObject l = new JSONObject();
                foreach (var p in Data.GetViewsIDs())
                {
                    l.Add(p);
                }
                ServerStatistics.Instance.SendInstantStatistics("books", l,
                    () => { PlayerPrefs.SetInt("books", viewsCount); });
            }
            var tables = UserConfig.GetCommunicationTables();
            if (!PlayerPrefs.HasKey("tables") || (PlayerPrefs.HasKey("tables") && PlayerPrefs.GetInt("tables") != tables.Count))
            {
                JSONObject l = new JSONObject();
                foreach (var p in tables)
                {
                    l.Add(p.name);
                }
                ServerStatistics.Instance.SendInstantStatistics("tables", l,
                    () => { PlayerPrefs.SetInt("tables", tables.Count); });
            }

            // Messaging and transfer progress run only in the full edition. The first status
            // method shows SetImage(true) and the second SetImage(false), and both pass the
            // progress to Actualize.
            loading = false;
            if (!CyrorixDemo.IsDemo())
            {
                MessangerService.Instance.Enable();
                ServerManager.self.defaultProgSMStream = DownloadUploadStatus.Instance.Actualize;
                ServerManager.SetStatusMethods((progress) =>
                {
                    DownloadUploadStatus.Instance.SetImage(true);
                    DownloadUploadStatus.Instance.Actualize(progress);
                }, (progress) =>
                {
                    DownloadUploadStatus.Instance.SetImage(false);
                    DownloadUploadStatus.Instance.Actualize(progress);
                });
            }
        }
        else
        {
            Information.Create("Błąd",
    "Błąd ładowania aplikacji. Aplikacja uruchomi się ponownie.", Config_CYRORIX.ReloadScene, Information.InfoType.Info);
        }
    }

}
