/*
 * Screen for sharing resources through the server. It uploads items as forms, downloads and
 * imports them by resource type, and switches between three sub-views. Both upload overloads check
 * cloud space through Resources_Mine before building the form. They post with the tag cloud, the
 * same tag that Clear passes to ServerManager.DisposeCollection. Downloads go through a yes/no
 * prompt and route the bytes to the data store, the communication view, the task templates or the
 * pictogram tree, depending on the type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using PELVIREX;
using PELVIREX.UI;
using PELVIREX.UI.Dialogs;
using UnityEngine;
using UnityEngine.UI;

public class View_Resources : View
{
    public SubView globalResources, localResources, mailer;
    private static View_Resources instance;

    /// <summary>
    /// Lazily caches the first View_Resources returned by FindObjectsOfTypeAll, which includes
    /// inactive objects, so the lookup works while the screen is hidden.
    /// </summary>
    public static View_Resources Instance
    {
        get
        {
            if (instance == null)
                instance = Resources.FindObjectsOfTypeAll(typeof (View_Resources))[0] as View_Resources;
            return instance;
        }
    }
    
    /// <summary>
    /// Uploads a resource made of several files as one form. Each file becomes an indexed group:
    /// two files give files[0][resource], files[0][fileName] and files[0][fileType], then the same
    /// three under files[1]. The size is sent once as resourceSize.
    /// </summary>
    public void SendResourceToServer(string name, string description, int type, List<ResourceFileServer> files, BoolMethod resultCallback, int size)
    {
        // Stops when freeSpace plus size exceeds maxSpace. For example, 90 plus 20 against 100
        // gives 110 and returns here, and resultCallback is never called.
        if (Resources_Mine.Instance.freeSpace + size > Resources_Mine.Instance.maxSpace)
        {
            Information.Create("Uwaga!", "Brak wolnego miejsca w chmurze.");
            return;
        }
        
        WWWForm form = new WWWForm();
        form.AddField("id", UserConfig.USER_ID);
        form.AddField("name", name);
        form.AddField("description", description);
        form.AddField("type", type);
        int i = 0;
        foreach (var fileServer in files)
        {
            form.AddBinaryData("files["+i+"][resource]", fileServer.file);
            form.AddField("files["+i+"][fileName]", fileServer.fileName);
            form.AddField("files["+i+"][fileType]", fileServer.fileType);
            i++;
        }
        form.AddField("resourceSize", size);
        ServerManager.SendForm(form,
            UserConfig.serverURL + "api/get?method=AddComplexResource", false,SendCallback, "cloud");
        
        // Adapts the server manager's two-argument callback to the caller's BoolMethod and drops
        // the response data.
        void SendCallback(bool success, object data)
        {
            resultCallback(success);
        }
    }
    
    /// <summary>
    /// Uploads a single-file resource as flat fields rather than indexed ones.
    /// </summary>
    public void SendResourceToServer(string name, string description, int type, byte[] file, string fileName, string fileType, BoolMethod resultCallback, int size)
    {
        // 10485760 is 10 × 1024 × 1024, so a size equal to it is already refused. As with the
        // space check, returning here never calls resultCallback.
        if (size >= 10485760)
        {
            Information.Create("Uwaga!", "Zasób jest za duży do wysłania (max. 10 MB).");
            return;
        }
        
        if (Resources_Mine.Instance.freeSpace + size > Resources_Mine.Instance.maxSpace)
        {
            Information.Create("Uwaga!", "Brak wolnego miejsca w chmurze.");
            return;
        }

        WWWForm form = new WWWForm();
        form.AddField("id", UserConfig.USER_ID);
        form.AddField("name", name);
        form.AddField("description", description);
        form.AddField("type", type);
        form.AddBinaryData("resource", file);
        form.AddField("fileName", fileName);
        form.AddField("fileType", fileType);
        form.AddField("resourceSize", size);
        ServerManager.SendForm(form,
            UserConfig.serverURL + "api/get?method=AddSingleResource", false, SendCallback, "cloud");

        void SendCallback(bool success, object data)
        {
            resultCallback(success);
        }
    }

    /// <summary>
    /// Picks the handling from resource.type, a string; any value other than 1 to 4 does nothing
    /// and never calls callback. Each branch does its work inside the action given to PopUpYesNo,
    /// and only when the resource lists at least one file.
    /// </summary>
    public void DownloadResourceFromServer(ServerResource resource, BoolMethod callback)
    {
        switch (resource.type)
        {
            case "1":
                PopUpYesNo.Create("Pobrać strukturę wyrażeń z serwera?", null, () =>
                {
                    if (resource.files.Count > 0)
                    {
                        // The same localized string is passed to LoadBar.Run and LoadBar.Stop, and
                        // every exit path below stops with it so the bar closes.
                        string hash = "importing".LangGet();
                        LoadBar.Run(hash);
                        ServerManager.GetBytesFromServer(UserConfig.serverURL + resource.files[0].url, (success, data) =>
                        {
                            if (success)
                            {
                                // A file of type 4 is written to a temporary gzip file in
                                // persistentDataPath and imported as a package. Any other type is
                                // deserialized into JSON and added as a new view in the first view
                                // category.
                                if (resource.files[0].type == 4)
                                {
                                    string path = Path.Combine(Application.persistentDataPath, "tempBookDownload.gzip");
                                    File.WriteAllBytes(path, data);
                                    Debug.Log("Writing bytes as gzip");
                                    Data.ImportDrtPackage(Path.Combine(Application.persistentDataPath, "tempBookDownload.gzip"), (o) =>
                                    {
                                        // A null result means the import failed: an error dialog
                                        // appears, the temporary file stays on disk and callback
                                        // is not called. On success the file is deleted before
                                        // callback runs.
                                        if (o == null)
                                            Information.Create("Błąd", "Nie udało się pobrać książki.");
                                        else
                                        {
                                            File.Delete(path);
                                            if(callback != null) callback(success);
                                        }
                                        LoadBar.Stop(hash);
                                    }, LoadBar.LogOperation, true);
                                }
                                else
                                {
                                    LoadBar.Stop(hash);
                                    Data.AddNewView(new JSONObject(data.ToObjectDeserialize().ToString()),resource.name,Data.GetViewsCategories()[0]);
                                    if(callback != null) callback(success);
                                }
                            }
                            else
                            {
                                LoadBar.Stop(hash);
                            }
                        }, null, "cloud");
                    }
                });
                break;
            case "2":
                PopUpYesNo.Create("Pobrać tablicę komunikacyjną z serwera?", null, () =>
                {
                    if (resource.files.Count > 0)
                    {
                        string hash = "importing".LangGet();
                        LoadBar.Run(hash);
                        ServerManager.GetBytesFromServer(UserConfig.serverURL + resource.files[0].url, (success, data) =>
                        {
                            if (success)
                            {
                                // Same split as the type 1 branch, but packages go through
                                // ImportCmdPackage and plain JSON goes to the communication view,
                                // which adds and saves it.
                                if (resource.files[0].type == 4)
                                {
                                    string path = Path.Combine(Application.persistentDataPath, "tempTableDownload.gzip");
                                    File.WriteAllBytes(path, data);
                                    Debug.Log("Writing bytes as gzip");
                                    Data.ImportCmdPackage(Path.Combine(Application.persistentDataPath, "tempTableDownload.gzip"), (o) =>
                                    {
                                        if (o == null)
                                            Information.Create("Błąd", "Nie udało się pobrać tablicy.");
                                        else
                                        {
                                            File.Delete(path);
                                            if(callback != null) callback(success);
                                        }
                                        LoadBar.Stop(hash);
                                    }, LoadBar.LogOperation, false);
                                }
                                else
                                {
                                    LoadBar.Stop(hash);
                                    View_Communicate.Instance.AddNewViewAndSave(new JSONObject(data.ToObjectDeserialize().ToString()));
                                    if(callback != null) callback(success);
                                }
                            }
                            else
                            {
                                LoadBar.Stop(hash);
                            }
                        }, null, "cloud");
                    }
                });
                break;
            case "3":
                PopUpYesNo.Create("Pobrać szablon zadania z serwera?", null, () =>
                {
                    if (resource.files.Count > 0)
                    {
                        // Task templates use no load bar. The JSON becomes a Task appended to
                        // View_TaskManager's templates, which are then written to disk, and
                        // callback runs whether the download succeeded or failed.
                        ServerManager.GetBytesFromServer(UserConfig.serverURL + resource.files[0].url,
                            (success, data) =>
                            {
                                if (success)
                                {
                                    string s = data.ToObjectDeserialize().ToString();
                                    Extensions.Log(s, "");
                                    View_TaskManager.Instance.templates.Add(new Task(new JSONObject(s)));
                                    View_TaskManager.Instance.SaveToFile();
                                }
                                else
                                {
                                    Extensions.Log("error", "");
                                }

                                if(callback != null) callback(success);
                            }, null, "cloud");
                    }
                });
                break;
            case "4":
                PopUpYesNo.Create("Pobrać piktogram z serwera?", null, () =>
                {
                    if (resource.files.Count > 0)
                    {
                        // A pictogram can span several files. amount starts at the file count and
                        // every response, successful or not, lowers it, so the last response to
                        // arrive finishes the import. Two files give 2, then 1, then 0.
                        ResourcesComplex complex = new ResourcesComplex(resource.files.Count);

                        foreach (var rf in resource.files)
                        {
                            ServerManager.GetBytesFromServer(UserConfig.serverURL + rf.url, (success,data) =>
                            {
                                if (success)
                                {
                                    // Only file types 1 and 2 are kept, as full and exec. Other
                                    // types still count toward amount but store nothing.
                                    switch (rf.type)
                                    {
                                        case 1:
                                            complex.objects.Add("full",data);
                                            break;
                                        case 2:
                                            complex.objects.Add("exec",data);
                                            break;
                                    }
                                    
                                }
                                else
                                {
                                    Extensions.Log("error", "");
                                }

                                complex.amount--;
                                
                                if (complex.amount == 0)
                                {
                                    // The pictogram is built only when both parts arrived. full is
                                    // decoded by LoadImage, which replaces the 1×1 placeholder
                                    // size, and exec is deserialized into the JSON passed to
                                    // AddNewChild.
                                    if (complex.objects.ContainsKey("exec") && complex.objects.ContainsKey("full"))
                                    {
                                        Texture2D t = new Texture2D(1, 1, TextureFormat.RGBA32, false);
                                        t.LoadImage(complex.objects["full"]);
                                        JSONObject execution = new JSONObject(complex.objects["exec"].ToObjectDeserialize().ToString());
                                        Data.pictograms[0].AddNewChild(execution, t, true);
                                        Extensions.Log("Pictogram Added", "");
                                    }
                                    else
                                    {
                                        Extensions.Log("not enough data", "");
                                    }
                                    // callback receives the success flag of whichever response
                                    // came last, not a summary of all of them.
                                    if(callback != null) callback(success);
                                }
                            }, null, "cloud");
                        }
                    }
                });
                break;
        }
    }


    /// <summary>
    /// When the demo check is true the screen does not open: an information dialog appears and the
    /// left menu goes home. Otherwise the local sub-view is shown by default.
    /// </summary>
    public override void Enable()
    {
        if (CyrorixDemo.IsDemo())
        {
            Information.Create("Wersja Demonstracyjna", "Funkcja społeczności dostępna jest w pełnej wersji aplikacji.");
            View_LeftMenu.Instance.GoHome();
            return;
        }

        base.Enable();
        localResources.Enable();
    }

    /// <summary>
    /// Calls View.Enable directly, which skips the demo check and the default local sub-view of
    /// this class's Enable.
    /// </summary>
    public void EnableMailerImmidiately()
    {
        base.Enable();
        EnableMailer();
    }
    
    public void EnableLocal()
    {
        Clear();
        localResources.Enable();
    }
    
    public void EnableMailer()
    {
        Clear();
        mailer.Enable();
    }

    public void EnableGlobal()
    {
        Clear();
        globalResources.Enable();
    }

    /// <summary>
    /// Every Enable* method calls this first, so only one sub-view is active at a time. It also
    /// passes the cloud tag to ServerManager.DisposeCollection.
    /// </summary>
    public void Clear()
    {
        ServerManager.DisposeCollection("cloud");
        mailer.Disable();
        globalResources.Disable();
        localResources.Disable();
    }

    public override void Disable()
    {
        base.Disable();
        Clear();
    }
}

/// <summary>
/// One entry of a multi-file upload: the bytes plus the name and type strings sent under files[i].
/// </summary>
public class ResourceFileServer
{
    public byte[] file;
    public string fileName;
    public string fileType;

    public ResourceFileServer(byte[] file, string fileName, string fileType)
    {
        this.file = file;
        this.fileName = fileName;
        this.fileType = fileType;
    }
}
