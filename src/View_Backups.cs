/*
 * Manages backup archives in external storage. View_Backups packs the Data.customData.AllParts
 * entries from persistentDataPath into timestamped .gzip files. It lists the files in a per-user
 * folder as BackupElement rows and restores a chosen archive by deleting those entries and
 * unpacking it. A row's Load asks for confirmation, then calls back into the static
 * View_Backups.self. If the restore succeeds, it writes the pre-restore password back into the
 * settings file and reloads the scene. self is assigned only in OnAppStart, so Open, RefreshView
 * and BackupElement actions need it to have run successfully first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PELVIREX.UI.Dialogs;
using UnityEngine;
using UnityEngine.UI;
using PELVIREX;
using UnityEngine.Networking;

public class BackupElement : MonoBehaviour
{
    private string path;
    private string title;

    public Text titleTxt;
    public Text dateTxt;

    /// <summary>
    /// Stores the folder and file name so that Load and Delete can rebuild the full path with
    /// Path.Combine, and shows the creation time ("T", long time) above the date ("d", short date)
    /// in the current culture.
    /// </summary>
    public void Put(string path, string title, DateTime created, View_Backups backupMngr)
    {
        this.path = path;
        this.title = title;

        titleTxt.text = title.Cut(10);
        dateTxt.text = created.ToString("T") + "\n" + created.ToString("d");
    }

    public void Load()
    {
        // Read before the confirmation popup, so the password in effect now is what gets written
        // back once the restore has replaced the saved data.
        string pass = GetPassword();

        PopUpYesNo.Create("loadBckpQ".Get(), null,
            delegate
            {
                View_Backups.self.Load(Path.Combine(path, title), (success) =>
                {
                    if(success)
                    {
                        SetCurrentPassword(pass);
                        Config_CYRORIX.ReloadScene();
                    }
                });
            });
        
        
    }

    /// <summary>
    /// Returns an empty string when no "password" input field is registered, so a restore then
    /// stores the encryption of an empty string.
    /// </summary>
    private string GetPassword()
    {
        InputFieldObj ifo = Settings.GetInputFieldObj("password");

        string pass = "";

        if(ifo != null)
            pass = ifo.GetValue();

        return pass;
    }

    /// <summary>
    /// Rewrites only the first InputFields entry named "password", encrypting the value and saving
    /// the whole settings JSON. If the file can't be read or no entry matches, nothing is saved.
    /// </summary>
    private void SetCurrentPassword(string pass)
    {
        string currnSettJSONStr = IO.ReadFromFile(Settings.self.SettingsPath);

        if(currnSettJSONStr != null)
        {
            JSONObject currnSettJSONObj = new JSONObject(currnSettJSONStr);

            if(currnSettJSONObj.HasField("InputFields"))
            {
                var fields = currnSettJSONObj["InputFields"].list;

                if(fields != null)
                {
                    foreach(JSONObject field in fields)
                    {
                        if(field["name"].str == "password")
                        {
                            field["value"].str = Cryptography.Encrypt(pass);
                            IO.SaveToFile(Settings.self.SettingsPath, currnSettJSONObj.ToString());
                            return;
                        }
                    }
                }
            }
        }
    }

    public void Delete()
    {
        PopUpYesNo.Create("deleteBckpQ".Get(), null, DeleteConfirmed);
    }

    /// <summary>
    /// If deletion throws, the error is only logged and the list is not refreshed.
    /// </summary>
    private void DeleteConfirmed()
    {
        string filePath = Path.Combine(path, title);

        try
        {
            File.Delete(filePath);
            View_Backups.RefreshView();
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }
}

public class View_Backups : MonoBehaviourPELVIREX
{
    private const string BACKUPS_DIR_NAME = "CYRORIX_Backups";
    public Transform container;
    public GameObject backupPrefab;

    List<GameObject> backupsList = new List<GameObject>();

    BoolMethod LoadCallback;

    float startHeight;

    private string _backupsPath;

    /// <summary>
    /// Every read creates the folder if it is missing, and in demo builds first requests access to
    /// it, so callers can rely on the directory existing.
    /// </summary>
    public string BackupPath
    {
        get
        {
            if (CyrorixDemo.IsDemo())
            {
                AndroidJavaUti.URL.GetUrlPermission(_backupsPath);
            }

            if (!Directory.Exists(_backupsPath))
            {
                Directory.CreateDirectory(_backupsPath);
            }
            return _backupsPath;
        }
    }

    private string _userBackupsPath;

    /// <summary>
    /// Cached on first read, so a later change to the USER_ID preference does not move it. If the
    /// preference is unset, GetString returns an empty string and Path.Combine yields BackupPath
    /// itself.
    /// </summary>
    public string UserBackupPath
    {
        get
        {
            if (_userBackupsPath == null)
            {
                _userBackupsPath = Path.Combine(BackupPath, PlayerPrefs.GetString("USER_ID").ToString());
            }
            return _userBackupsPath;
        }
    }

    public static string BackupsPathUnderTheRoot
    {
        get
        {
            return Path.Combine(AndroidJavaUti.ExternalStorage, BACKUPS_DIR_NAME);
        }
    }

    public static string BackupsPathUnderTheDownload
    {
        get
        {
            return Path.Combine(AndroidJavaUti.DownloadsStorage, BACKUPS_DIR_NAME);
        }
    }

    string dataPath;
    public static View_Backups self;

    bool noAccess;

    /// <summary>
    /// Any exception sets noAccess. self is assigned after the storage and container lookups, so if
    /// either of those throws, self is left unassigned.
    /// </summary>
    public override void OnAppStart()
    {
        try
        {
            dataPath = AndroidJavaUti.ExternalStorage;
            startHeight = container.GetComponent<RectTransform>().rect.height;
            self = this;
            _backupsPath = Path.Combine(dataPath, BACKUPS_DIR_NAME);
            noAccess = false;
        }
        catch (Exception e)
        {
            Debug.Log(e);
            noAccess = true;
        }
    }

    public static void Open()
    {
        self.OpenSelf();
    }

    public void ExportDemo()
    {
        ExportDemo(null);
    }

    /// <summary>
    /// Deletes every file directly inside BackupPath, but not subfolders such as the per-user ones.
    /// It then packs a fresh archive there, and the optional callback runs only after the
    /// completion message is dismissed.
    /// </summary>
    public void ExportDemo(VoidMethod callback)
    {
        if (Directory.Exists(self.BackupPath))
        {
            LoadBar.Run("Eksport danych");

            DirectoryInfo dInfo = new DirectoryInfo(self.BackupPath);
            foreach (FileInfo file in dInfo.GetFiles())
            {
                File.Delete(file.FullName);
            }

            self.CreateNew((o) => {
                LoadBar.Stop();
                Information.Create("information".LangGet(), "Eksport został zakończony.", () => {
                    if (callback != null)
                        callback();
                }, Information.InfoType.Info);
            }, self.BackupPath);
        }
        else
        {
            Information.Create("attention".LangGet(), "Brak pamięci zewnętrznej!", null, Information.InfoType.Info);
        }
    }

    public void OpenSelf()
    {
        // Retries OnAppStart once, so storage that became available later can still be opened.
        if (noAccess)
        {
            OnAppStart();
            if (noAccess)
            {
                NoAccessMsg();
                return;
            }
        }
        // Adds one row per file without clearing first; Refresh calls Clear beforehand so rows are
        // not duplicated.
        try
        {
            gameObject.SetActive(true);

            if(!Directory.Exists(UserBackupPath))
            {
                Directory.CreateDirectory(UserBackupPath);
            }

            DirectoryInfo dir = new DirectoryInfo(UserBackupPath);

            FileInfo[] info = dir.GetFiles();


            for (int i = 0; i < info.Length; i++)
            {
                PutNewElement(UserBackupPath, info[i].Name, info[i].CreationTime);
            }

            Resize();
        }
        catch(Exception e)
        {
            Debug.Log(e);
            NoAccessMsg();
            Close();
        }
    }

    /// <summary>
    /// The callback is kept in a field for Loaded. If the file does not exist, nothing happens and
    /// the callback is never called.
    /// </summary>
    public void Load(string filePath, BoolMethod callback)
    {
        LoadCallback = callback;

        if (File.Exists(filePath))
        {
            // Removes every existing part, whether folder or file, so data absent from the archive
            // does not survive the restore.
            for(int i = 0; i < Data.customData.AllParts.Length; i++)
            {
                string path = Path.Combine(Application.persistentDataPath, Data.customData.AllParts[i]);
                if(Directory.Exists(path))
                    Directory.Delete(path, true);
                if(File.Exists(path))
                    File.Delete(path);
            }

            LoadBar.Run("loading".Get() + ": " + "bckpFile".Get());

                string userID = PlayerPrefs.GetString("USER_ID");

                Archivizer.UnpackArchive(filePath, Application.persistentDataPath, LoadProgress, Loaded,
                    delegate (Dictionary<string, object> parameters)
                    {
                        // Answers the unpacker with true only when the archive header carries a
                        // USER_ID that differs from the current one; a header without USER_ID
                        // counts as the same user.
                        bool fromAnotherUser = parameters.ContainsKey("USER_ID") && 
                            parameters["USER_ID"].ToString() != userID;
                        Debug.Log("Package from another user? : " + fromAnotherUser);
                        
                        return fromAnotherUser;
                    });
        }
    }

    private void LoadProgress(string progress)
    {
        LoadBar.LogOperation("loading".Get() + ": " + "bckpFile".Get() + " " + progress);
    }

    /// <summary>
    /// A null header means the unpack failed. An error popup is then shown, and LoadCallback(false)
    /// runs when it is dismissed.
    /// </summary>
    private void Loaded(object header)
    {
        LoadBar.Stop();

        if (header != null)
        {
            Config_CYRORIX.ReadHeader((header as ArchiveHeader).parameters);

            if (LoadCallback != null)
                LoadCallback(true);
        }
        else
            Information.Create("error".Get(), "fileLoad_failed".Get(), () => { if (LoadCallback != null) LoadCallback(false); }, Information.InfoType.Info);
    }

    private void NoAccessMsg()
    {
        Information.Create("attention".LangGet(), "noExtStorage".LangGet(), null, Information.InfoType.Info);
    }

    private void LoadDone(object o)
    {
        LoadBar.Stop();
    }

    /// <summary>
    /// Height is row height × row count − startHeight. For example, 100-unit rows, 5 rows and a
    /// startHeight of 300 give a sizeDelta.y of 200.
    /// </summary>
    private void Resize()
    {
        RectTransform container = this.container.GetComponent<RectTransform>();

        container.sizeDelta = new Vector2(container.sizeDelta.x, backupPrefab.GetComponent<RectTransform>().rect.height * backupsList.Count - startHeight);
    }

    /// <summary>
    /// Uses Created as the callback, so the list is rebuilt after packing.
    /// </summary>
    public void CreateNew()
    {
        CreateNew(Created, UserBackupPath);
    }

    /// <summary>
    /// The name has one-second resolution, so two backups made within the same second get the same
    /// file name.
    /// </summary>
    public void CreateNew(ObjectMethod callback, string path)
    {
        if (Directory.Exists(path))
        {
            Debug.Log(path + " User_backup_" + DateTime.Now.ToString("dd-MM-yyyy_HH-mm-ss") + ".gzip");

            Archivizer.PackArchive(Config_CYRORIX.WriteHeader(), Application.persistentDataPath, Data.customData.AllParts,
                Path.Combine(path, "User_backup_" + DateTime.Now.ToString("dd-MM-yyyy_HH-mm-ss") + ".gzip"), CreatingProgress, callback, true);

            LoadBar.Run("creatingBckp".Get());
        }
        else
        {
            Information.Create("attention".LangGet(), "Brak pamięci zewnętrznej!", null, Information.InfoType.Info);
        }
    }

    private void CreatingProgress(string msg)
    {
        LoadBar.LogOperation("creatingBckp".Get() + " " + msg);
    }

    /// <summary>
    /// Stops the progress bar and rebuilds the rows whatever the reported result.
    /// </summary>
    private void Created(object success)
    {
        LoadBar.Stop();
        Refresh();
    }

    public static void RefreshView()
    {
        self.Refresh();
    }

    private void Refresh()
    {
        Clear();
        OpenSelf();
    }

    public void Close()
    {
        Clear();

        gameObject.SetActive(false);
    }

    void PutNewElement(string path, string title, DateTime date)
    {
        GameObject backupElement = Instantiate(backupPrefab);

        // worldPositionStays is false, so the row keeps the prefab's local layout inside the
        // container.
        backupElement.transform.SetParent(container, false);

        backupElement.GetComponent<BackupElement>().Put(path, title, date, this);

        backupsList.Add(backupElement);
    }

    /// <summary>
    /// Destroys the instantiated rows and empties the list; Resize then sizes the container from
    /// the empty count.
    /// </summary>
    void Clear()
    {
        for (int i = 0; i < backupsList.Count; i++)
        {
            Destroy(backupsList[i]);
        }

        backupsList.Clear();
    }
}
