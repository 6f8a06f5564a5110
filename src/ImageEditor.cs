/*
 * Brings an image into a pictogram from one of several sources (the composer, raw bytes, a file
 * browser, a camera or a whole directory tree) and stores it at a set of sizes. Most sources end
 * in ScaleAndSet or ChangeImageAndName, which hand the texture to ImageSetter; ImageSetter writes
 * each size, saves Data and then calls AcceptImage, which reports true through the shared Callback
 * field. The static entry points all work on the one instance in self, so pictogram, Callback and
 * multiSetterRun are shared by whichever request is running, and each new call overwrites them.
 * Batches of picked files or folders advance one item at a time by chaining these callbacks, and
 * the load bar's cancel dialog can stop them between items by clearing multiSetterRun.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PELVIREX;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ImageEditor : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; every static entry point goes through this instance, so Awake must have run
    /// first, and if more than one ImageEditor wakes, the last one wins.
    /// </summary>
    public static ImageEditor self;
    /// <summary>
    /// Result handler of the current request; each entry point overwrites it, and AcceptImage or
    /// DismissImage report through it once ImageSetter finishes or no texture arrives.
    /// </summary>
    PELVIREX.BoolMethod Callback;

    void Awake () 
    {
        self = this;
    }

    public void Pressure()
    {
        // Removes 50 * 1024 * 1024 = 52,428,800 bytes of memory pressure from the runtime's
        // accounting.
        GC.RemoveMemoryPressure(50 * 1024 * 1024);
    }

    #region COMPOSER
    /// <summary>
    /// Target pictogram whose image is replaced; ChangeImage and ChangeImageAndName pass it to
    /// ImageSetter.
    /// </summary>
    Pictogram pictogram = null;
    /// <summary>
    /// Carries the blank-canvas size from SetImageFromComposer to SetImageFromComposerContinue:
    /// index 0 is the width, index 1 the height.
    /// </summary>
    List<object> args = new List<object>();
    /// <summary>
    /// Opens the composer for pictogram with a black-and-white texture, the existing image or a
    /// blank widthForNew by heightForNew canvas; the composer is given ChangeImageAndName to return
    /// its result.
    /// </summary>
    public static void SetImageFromComposer(Pictogram pictogram, BoolMethod Callback, int widthForNew = 1000, int heightForNew = 1000)
    {
        self.args.Clear();
        self.args.Add(widthForNew);
        self.args.Add(heightForNew);

        self.Callback = Callback;
        self.pictogram = pictogram;

        self.SetImageFromComposerContinue();
    }

    void SetImageFromComposerContinue()
    {
        // Reads the width and height SetImageFromComposer stored, then clears args so a stale size
        // cannot carry over.
        int widthForNew = (int)self.args[0];
        int heightForNew = (int)self.args[1];
        self.args.Clear();
        // Three cases: when ImageUtility.ServerImagesReco accepts the image string and the color
        // mode is 1, a black-and-white texture is requested; otherwise a non-empty image string is
        // loaded from cache or requested; an empty one opens a blank canvas.
        if (ImageUtility.ServerImagesReco(pictogram.GetImage()) && ImageUtility.GetColorMode() == 1)
        {
            ImageUtility.GetBlackAndWhiteTexture(pictogram, (Texture2D texture)=> 
            {
                if (texture != null)
                {
                    PictogramComposer.Open(pictogram.GetName(), texture, ChangeImageAndName, false);
                }
                else
                {
                    // A failed black-and-white fetch falls back to a blank canvas of the requested
                    // size.
                    PictogramComposer.Open(pictogram.GetName(), widthForNew, heightForNew, ChangeImageAndName);
                }
            });
        }
        else if (!string.IsNullOrEmpty(pictogram.GetImage()))
        {
            string url = pictogram.GetImage();
            string name = pictogram.GetName();
            // A texture ImageUtility already holds opens the composer at once, without a request.
            Texture2D texture = ImageUtility.GetExistingTexture(url);
            
            if (texture != null)
            {
                PictogramComposer.Open(name, texture, ChangeImageAndName, true);
            }
            else
            {
                // Request state that OpenComposerWithPictogram reads back by position: [0] is the
                // fallback canvas size, [1] the pictogram name.
                List<object> raw = new List<object>();
                raw.Add(new Vector2int(widthForNew, heightForNew));
                raw.Add(name);

                // Asks for the _1000 variant; OpenComposerWithPictogram then receives the bytes,
                // or null, together with raw.
                ImageUtility.AddRequest(url, OpenComposerWithPictogram, ImageUtility.ImageSize._1000, raw, true);
            }
        }
        else
        {
            PictogramComposer.Open(pictogram.GetName(), widthForNew, heightForNew, ChangeImageAndName);
        }
    }

    /// <summary>
    /// Request completion: decodes the bytes into a texture for the composer, or on null bytes
    /// opens a blank canvas sized from obj[0].
    /// </summary>
    void OpenComposerWithPictogram(byte[] bytes, object obj)
    {
        if (bytes != null)
        {
            // The 1x1 size is only a placeholder; LoadImage resizes the texture to the decoded
            // image.
            Texture2D texture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
            texture.LoadImage(bytes);

            PictogramComposer.Open((obj as List<object>)[1] as string, texture, ChangeImageAndName, true);

            Destroy(texture);
        }
        else
        {    
            List<object> args = obj as List<object>;
            Vector2int size = args[0] as Vector2int;
            
            PictogramComposer.Open(args[1] as string, size.x, size.y, ChangeImageAndName);
        }
    }
    #endregion

    #region BINARYS
    /// <summary>
    /// Decodes bytes into a texture and sends it through ScaleAndSet to become pictogram's image;
    /// Callback gets true after ImageSetter saves. With null bytes only a log line is written and
    /// Callback is not called.
    /// </summary>
    public static void SetImageFromBytes(Pictogram pictogram, BoolMethod Callback, byte[] bytes)
    {
        if (bytes != null)
        {
            self.pictogram = pictogram;
            self.Callback = Callback;
            Texture2D texture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
            texture.LoadImage(bytes);
            bytes = new byte[0];
            self.ScaleAndSet(texture);
        }
        else
        {
            UnityEngine.Debug.Log("Brak bajtów");
        }
    }
    #endregion

    #region CATALOGUE
    /// <summary>
    /// Imports a chosen folder tree: each directory becomes a pictogram under containerID,
    /// subfolders under their parent folder's pictogram, and each image file in it a child
    /// pictogram; Callback runs once the whole tree is done or stopped. An empty directory choice
    /// shows the failure dialog instead.
    /// </summary>
    public static void SetCatalogue(int containerID, UnityAction Callback)
    {
        string path = IO.FileBrowser.GetDirectory();
        if (string.IsNullOrEmpty(path))
        {
            self.LogFailedImgPick();
            return;
        }
        DirectoryInfo dif = new DirectoryInfo(path);

        LoadBar.Run(MyExtensions.LangGet("pleaseWait"));
        // Cancel asks for confirmation; the dialog's second action clears multiSetterRun, which
        // SetCatalogueCo and MultiSetter check before their next item. Both actions invoke
        // callback.
        LoadBar.CancelAction = (UnityAction callback) =>
        {
            PELVIREX.UI.Dialogs.PopUpYesNo.Create(MyExtensions.LangGet("attention") + " " + MyExtensions.LangGet("Czy chcesz zatrzymać aktualną operację?"), ()=>
            {
                callback.Invoke();
            },()=>
            {
                self.multiSetterRun = false;
                callback.Invoke();
            });
        };

        // Started by name so the completion lambda can stop it with
        // StopCoroutine("KeepCataloguesCo"), which only stops coroutines started by name.
        self.StartCoroutine("KeepCataloguesCo");
        self.StartCoroutine(self.SetCatalogueCo(new DirectoryInfo[]{dif}, 0, containerID, ()=> 
        {
            LoadBar.CancelAction = null;
            LoadBar.Stop();
            Callback();
            Debug.Log("DONE");
            // Re-arms multiSetterRun so a cancelled import does not block the next batch.
            self.multiSetterRun = true;
            self.StopCoroutine("KeepCataloguesCo");
        }));
    }

    /// <summary>
    /// Pending step for KeepCataloguesCo; SetCatalogueCo stores the start of the next directory
    /// here instead of starting it inside the current callback chain.
    /// </summary>
    UnityAction NextCatalogueSetCo = null;
    Queue<UnityAction> CatalogueSetCallbacks;
    /// <summary>
    /// Polls every frame, runs a pending step once and clears it. Clearing after the call does not
    /// lose a newer step, because SetCatalogueCo yields before any work and so sets nothing during
    /// the StartCoroutine call.
    /// </summary>
    IEnumerator KeepCataloguesCo()
    {
        while(true)
        {
            if (NextCatalogueSetCo != null)
            {
                NextCatalogueSetCo();
                NextCatalogueSetCo = null;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Handles dis[i]: makes its pictogram, imports its image files, recurses into its
    /// subdirectories with the new pictogram as container, then moves on to dis[i + 1]. After the
    /// last sibling it stops the load bar and calls Callback, which for a subfolder list is the
    /// continuation of the parent's level.
    /// </summary>
    IEnumerator SetCatalogueCo(DirectoryInfo[] dis, int i, int containerID, UnityAction Callback)
    {
        yield return null;

        // Once customPictogramsLimit is reached in demo mode, this level ends at once through
        // Callback.
        if (CyrorixDemo.IsDemo() && CyrorixDemo.Instance.customPictogramsLimit <= Data.customData.customPictograms.Count)
        {
            CyrorixDemo.Instance.Open("Liczba własnych piktogramów jest ograniczona w tej wersji.");
            LoadBar.Stop();
            Callback();
            yield break;
        }

        if (!multiSetterRun) 
        {
            LoadBar.Stop();
            Callback();
            yield break;
        }

        DirectoryInfo di = dis[i];
        // The folder's own pictogram is added before its files are listed, so a folder without
        // images still appears.
        int id = Data.AddPictogram(containerID);
        Data.pictograms[id].name = di.Name;
        UnityEngine.Debug.Log(di.FullName);

        try
        {
            // Keeps top-level files whose extension matches the list exactly: ".jpg" and ".JPG"
            // pass, but ".Jpg" does not.
            string[] files = System.IO.Directory.GetFiles(di.FullName, "*.*", System.IO.SearchOption.TopDirectoryOnly).Where(file => new string[] { ".jpg", ".jpeg", ".emf", ".png", ".JPG", ".JPEG", ".EMF", ".PNG" }.Contains(Path.GetExtension(file))).ToArray();
            // Trims to the remaining allowance: with a limit of 10, 7 custom pictograms and 5
            // files, allowed is 3 and only the first three files are imported.
            if (CyrorixDemo.IsDemo() && CyrorixDemo.Instance.customPictogramsLimit < Data.customData.customPictograms.Count + files.Length)
            {
                int allowed =  CyrorixDemo.Instance.customPictogramsLimit - Data.customData.customPictograms.Count;
                string[] mallowed = new string[allowed];
                for (int a = 0; a < allowed; a++)
                {
                    mallowed[a] = files[a];
                }
                files = mallowed;
                CyrorixDemo.Instance.Open("Liczba własnych piktogramów jest ograniczona w tej wersji.");
            }

            if (files != null && files.Length > 0)
            {
                MultiSetter(files, (bool succes)=>
                {
                    // Walks ids from this folder's pictogram down to just above
                    // customData.GetLastId(); each existing pictogram whose name contains "folder"
                    // is written to the folder pictogram's AltImagePic, so the lowest matching id
                    // is what remains.
                    for (int altId = id; altId > Data.customData.GetLastId(); altId--)
                    {
                        if (Data.pictograms.ContainsKey(altId) && Data.pictograms[altId].name.Contains("folder"))
                        {
                            Data.pictograms[id].AltImagePic = altId;
                        }
                    }

                    // Subfolders are processed before the next sibling, so the tree is imported
                    // depth first.
                    DirectoryInfo[] udis = di.GetDirectories();
                    if (udis.Length > 0)
                    {
                        NextCatalogueSetCo = ()=> 
                        {
                            StartCoroutine(SetCatalogueCo(udis, 0, id, ()=>
                            {
                                if (i + 1 < dis.Length)
                                {
                                    NextCatalogueSetCo = () => StartCoroutine(SetCatalogueCo(dis, i + 1, containerID, Callback));
                                }
                                else
                                {
                                    LoadBar.Stop();
                                    Callback();
                                }
                            }));
                        };
                    }
                    else if (i + 1 < dis.Length)
                    {
                        NextCatalogueSetCo = () => StartCoroutine(SetCatalogueCo(dis, i + 1, containerID, Callback));
                    }
                    else
                    {
                        LoadBar.Stop();
                        Callback();
                    }
                }, Data.pictograms[id], 0);
            }
            else
            {
                // Without image files, the same subfolders-then-sibling order applies.
                DirectoryInfo[] sdi = di.GetDirectories();
                if (sdi.Length > 0)
                {
                    NextCatalogueSetCo = ()=> 
                    {
                        StartCoroutine(SetCatalogueCo(sdi, 0, id, ()=>
                        {
                            if (i + 1 < dis.Length)
                            {
                                NextCatalogueSetCo = () => StartCoroutine(SetCatalogueCo(dis, i + 1, containerID, Callback));
                            }
                            else
                            {
                                LoadBar.Stop();
                                Callback();
                            }
                        }));
                    };
                }
                else
                {
                    if (i + 1 < dis.Length)
                    {
                        NextCatalogueSetCo = () => StartCoroutine(SetCatalogueCo(dis, i + 1, containerID, Callback));
                    }
                    else
                    {
                        LoadBar.Stop();
                        Callback();
                    }
                }
            }
        }
        catch (Exception e)
        {
            // Any IO error for this folder is logged and the level ends through Callback, so the
            // levels above still continue.
            UnityEngine.Debug.Log(e.ToString());
            LoadBar.Stop();
            Callback();
        } 
    }
    #endregion

    #region FILEBROWSER
    /// <summary>
    /// Picks images from the file browser with no new target; this overload leaves multiCheck at
    /// its default of true, so all chosen paths are used, and pictogram keeps whatever the previous
    /// request stored.
    /// </summary>
    public static void SetImageFromGallery(BoolMethod Callback)
    {
        self.Callback = Callback;
        
        self.StartCoroutine(self.SetImageFromGalleryContinue());        
    }
    
    /// <summary>
    /// Same with a target pictogram; here multiCheck defaults to false, so only the first chosen
    /// path is used unless the caller asks for more.
    /// </summary>
    public static void SetImageFromGallery(Pictogram pictogram, BoolMethod Callback, bool multiCheck = false)
    {
        Debug.Log("multiCheck: " + multiCheck.ToString());
        self.pictogram = pictogram;
        self.Callback = Callback;
        self.StartCoroutine(self.SetImageFromGalleryContinue(multiCheck));
    }   

    IEnumerator SetImageFromGalleryContinue(bool multiCheck = true)
    {
        LoadBar.Run(MyExtensions.LangGet("pleaseWait"));
        // Yields one frame so the load bar can be drawn before the file browser call.
        yield return null;

        string[] paths = IO.FileBrowser.GetImagesPaths();
        // With multiCheck false, Take(1) keeps at most the first path; an empty selection reaches
        // OnImagePickedMulti as an empty array and ends in the failure dialog.
        OnImagePickedMulti(true, multiCheck ? paths : paths.Take(1).ToArray());
    }
    #endregion

    #region CAMERA
    /// <summary>
    /// The camera overloads mirror the gallery ones; the texture WebCamera hands back, or null,
    /// goes to OnImagePicked.
    /// </summary>
    public static void SetImageFromCamera(BoolMethod Callback)
    {
        self.Callback = Callback;
        self.StartCoroutine(self.SetImageFromCameraContinue());
    }

    public static void SetImageFromCamera(Pictogram pictogram, BoolMethod Callback)
    {
        self.pictogram = pictogram;
        self.Callback = Callback;
        self.StartCoroutine(self.SetImageFromCameraContinue());
    }

    IEnumerator SetImageFromCameraContinue()
    {
        LoadBar.Run(MyExtensions.LangGet("pleaseWait"));
        yield return null;
        WebCamera.Create(OnImagePicked);
    }
    #endregion

    #region ON IMAGE PICK FUNCTIONS
    /// <summary>
    /// With one path, the picked image replaces pictogram's image; with several, MultiSetter
    /// creates one child pictogram per file under pictogram. It also re-arms multiSetterRun for the
    /// new batch.
    /// </summary>
    void OnImagePickedMulti(bool success, string[] media)
    {
        multiSetterRun = true;
        if (media.Length > 1)
        {
            // Copied to locals because each SetImageFromBytes call made by MultiSetter overwrites
            // this.Callback and pictogram.
            BoolMethod Callback = this.Callback;
            Pictogram parentPictogram = pictogram;

            if (success)
            {
                // Same trimming as in SetCatalogueCo; the resulting count picks the path: none
                // reports true, several go through MultiSetter, one replaces pictogram's image
                // directly.
                if (CyrorixDemo.IsDemo() && CyrorixDemo.Instance.customPictogramsLimit < Data.customData.customPictograms.Count + media.Length)
                {
                    int allowed =  CyrorixDemo.Instance.customPictogramsLimit - Data.customData.customPictograms.Count;
                    string[] mallowed = new string[allowed];
                    for (int a = 0; a < allowed; a++)
                    {
                        mallowed[a] = media[a];
                    }
                    media = mallowed;
                    if (media.Length == 0)
                    {
                        LoadBar.Stop();
                        CyrorixDemo.Instance.Open("Liczba własnych piktogramów jest ograniczona w tej wersji.");
                        Callback(true);
                        return;
                    }
                    else if (media.Length > 1)
                    {
                        MultiSetter(media, (bool setsuccess)=> {
                            LoadBar.Stop();
                            Callback(setsuccess);
                            CyrorixDemo.Instance.Open("Liczba własnych piktogramów jest ograniczona w tej wersji.");
                        }, parentPictogram, 0);
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(media[0]) && File.Exists(media[0]))
                        {
                            Texture2D texture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
                            texture.LoadImage(IO.GetImageFileBytes(media[0]));
                            texture.Apply();
                            OnImagePicked(texture);
                            CyrorixDemo.Instance.Open("Liczba własnych piktogramów jest ograniczona w tej wersji.");
                        }
                        else
                        {
                            LogFailedImgPick();
                        }
                    }
                }
                else
                {
                    // The batch result goes to the caller's Callback; MultiSetter reports true
                    // even when files were skipped.
                    MultiSetter(media, (bool setsuccess)=> {
                        LoadBar.Stop();
                        Callback(setsuccess);
                    }, parentPictogram, 0);
                }
            }
            else
            {
                LogFailedImgPick();
            }
        }
        else
        {
            if (media.Length > 0 && !string.IsNullOrEmpty(media[0]) && File.Exists(media[0]))
            {
                Texture2D texture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
                texture.LoadImage(IO.GetImageFileBytes(media[0]));
                texture.Apply();
                OnImagePicked(texture);
            }
            else
            {
                LogFailedImgPick();
            }
        }
    }

    /// <summary>
    /// Imports media[i] as a new child of parentPictogram, then recurses with i + 1 from
    /// SetImageFromBytes' callback, so files are handled strictly one after another. Missing or
    /// empty paths are skipped without a pictogram. Callback gets true after the last file, or at
    /// once when multiSetterRun has been cleared.
    /// </summary>
    void MultiSetter(string[] media, BoolMethod Callback, Pictogram parentPictogram, int i)
    {
        if (!multiSetterRun) 
        {
            Callback(true);
            return;
        }

        CommonManager.Coroutine(() => 
        {      
            LoadBar.LogOperation($"{MyExtensions.LangGet("loading", Lang.CaseType.Firstletter)}: {System.IO.Path.GetFileName(media[i])}");
            int id;

            if (!string.IsNullOrEmpty(media[i]) && File.Exists(media[i]))
            {
                id = Data.AddPictogram(parentPictogram.id);
                // The name is the file name without extension, so "cat.png" gives "cat".
                Data.pictograms[id].name = Path.GetFileNameWithoutExtension(media[i]);

                // The new pictogram becomes the target; the chain ends in AcceptImage, which calls
                // this lambda through Callback.
                SetImageFromBytes(Data.pictograms[id], (bool success)=> 
                {
                    // Frees the previous file's memory before the next one is loaded.
                    GC.Collect();
                    Resources.UnloadUnusedAssets();
                    i += 1;
                    if (i < media.Length)
                    {
                        MultiSetter(media, Callback, parentPictogram, i);
                    }
                    else
                    {
                        Callback(true);
                    }
                }, IO.GetImageFileBytes(media[i]));
            }
            else
            {
                i += 1;
                if (i < media.Length)
                {
                    MultiSetter(media, Callback, parentPictogram, i);
                }
                else
                {
                    Callback(true);
                }
            }
        });
    }

    /// <summary>
    /// Shared end point for camera and single-file picks: stops the load bar and either scales and
    /// stores the texture or shows the failure dialog.
    /// </summary>
    void OnImagePicked(Texture2D texture)
    {
        LoadBar.Stop();
        if (texture != null)
        {
            ScaleAndSet(texture);
        }
        else
        {
            LogFailedImgPick();
        }
    }

    /// <summary>
    /// A texture with either side above 1000 is scaled in place to the UICalc.MatchAspectUpTo fit
    /// for a 1000 by 1000 bound before saving: 1200 by 800 is scaled, 1000 by 1000 is not.
    /// </summary>
    void ScaleAndSet(Texture2D texture)
    {
        if (texture.width > 1000 || texture.height > 1000)
        {
            Vector2 size = UICalc.MatchAspectUpTo(texture.width, texture.height, 1000, 1000);                    
            LoadBar.Run(MyExtensions.LangGet("scaling"));
            CommonManager.Coroutine(()=> 
            {
                TextureScale.Scale(texture, (int)size.x, (int)size.y, FilterMode.Bilinear);
                LoadBar.Stop();
                ChangeImage(texture);
            });
        }
        else
        {
            ChangeImage(texture);
        }
    }

    /// <summary>
    /// Passes the texture to ImageSetter for the current pictogram with AcceptImage as completion;
    /// a null texture reports false through DismissImage.
    /// </summary>
    void ChangeImage(Texture2D texture)
    {
        if (texture != null)
        {
            new ImageSetter(pictogram, texture, null, AcceptImage);
        }
        else
        {
            DismissImage();
        }
    }

    /// <summary>
    /// Composer result handler: like ChangeImage, but pName, when it is a string, also renames the
    /// pictogram.
    /// </summary>
    void ChangeImageAndName(Texture2D texture, object pName)
    {
        if (texture != null)
        {
            new ImageSetter(pictogram, texture, pName as string, AcceptImage);
        }
        else
        {
            DismissImage();
        }
    }

    /// <summary>
    /// Failure path: shows the information dialog and stops the load bar; Callback is not called.
    /// </summary>
    void LogFailedImgPick()
    {
        PELVIREX.UI.Dialogs.Information.Create(MyExtensions.LangGet("information"), MyExtensions.LangGet("pickImgFailed"));
        LoadBar.Stop();
    }
    #endregion

    /// <summary>
    /// Stores a texture directly with the caller's callback, bypassing the bool Callback; with
    /// orgImgPath set, the file at that path is moved into place for the size equal to the
    /// texture's longer side instead of being re-encoded.
    /// </summary>
    public static void SetImage(Pictogram pictogram, Texture2D texture, VoidMethod callback = null, string orgImgPath = null)
    {
        self.pictogram = pictogram;
        new ImageSetter(pictogram, texture, null, callback, orgImgPath);
    }

    /// <summary>
    /// Writes one texture as the pictogram's image files, one per entry of
    /// ImageUtility.ImageSizesPaths that fits, records their byte counts in pictogram.imagesizes,
    /// saves Data and then runs Callback. It destroys the texture when done.
    /// </summary>
    public class ImageSetter
    {
        VoidMethod Callback;
        Pictogram pictogram;
        Texture2D texture;
        /// <summary>
        /// Byte length of each saved file in save order; SavesDone sorts it ascending into
        /// pictogram.imagesizes.
        /// </summary>
        List<int> newSizes;

        public ImageSetter(Pictogram myPictogram, Texture2D myTex, string name, VoidMethod callback = null, string orgImgPath = null)
        {
            pictogram = myPictogram;
            if (texture != null)
                Destroy(texture);
            texture = myTex;
            Callback = callback;

            LoadBar.Run(MyExtensions.LangGet("pleaseWait"));
            if (pictogram != null)
            {
                newSizes = new List<int>(ImageUtility.ImageSizesPaths.Length);
                // The file name comes from the id: id 42 gives "42.jpg".
                pictogram.image = $"{pictogram.id}.jpg";

                if (name != null)
                    pictogram.SetName(name);
                
                // ImageSizesPaths entries are numeric strings; entry 0 is treated as the smallest
                // size, minSize.
                int minSize = int.Parse(ImageUtility.ImageSizesPaths[0]);
                // Called with opaque white before any JPG encoding, which keeps no alpha channel.
                Extensions.AlphaToColor(texture, new Color32(255, 255, 255, 255));

                // maxSize comes from the original dimensions and stays fixed while later steps
                // scale the texture down.
                int maxSize = Mathf.Max(texture.width, texture.height);
                // An image whose longer side exceeds minSize gets every fitting size; any other
                // gets only the minSize file.
                if (maxSize > minSize)
                {
                    ProcceedLarge(orgImgPath, minSize, maxSize, ImageUtility.ImageSizesPaths.Length - 1);
                }
                else
                {
                    ProcceedSmall(minSize);
                }
            }
        }

        /// <summary>
        /// Works from the largest size index down to 0. The texture is scaled in place, so each
        /// smaller size is made from the previous result and the order must be descending. Sizes
        /// above maxSize are skipped; a size equal to maxSize is saved unscaled. With entries 50,
        /// 500 and 1000 and a 700-pixel image: 1000 is skipped, 500 is scaled and saved, then 50 is
        /// scaled from the 500 result.
        /// </summary>
        void ProcceedLarge(string orgImgPath, int minSize, int maxSize, int id)
        {
            if (id < 0)
            {
                SavesDone();
            }
            else
            {
                int size = int.Parse(ImageUtility.ImageSizesPaths[id]);
                if (maxSize == size)
                {
                    // Without orgImgPath the unscaled texture is encoded at quality 100; with it
                    // the existing file is moved and its byte count taken from imagesizes[id] when
                    // that entry exists.
                    if (string.IsNullOrEmpty(orgImgPath))
                    {
                        byte[] bytes = texture.EncodeToJPG(100);
                        newSizes.Add(bytes.Length);
                        IO.SaveToFile(ImageUtility.GetCustomImagePath(pictogram.image, (ImageUtility.ImageSize)id), bytes);
                    }
                    else
                    {
                        if (id <= pictogram.imagesizes.Count - 1)
                        {
                            newSizes.Add(pictogram.imagesizes[id]);
                        }
                        else
                        {
                            newSizes.Add(texture.EncodeToJPG(100).Length);
                        }
                        IO.MoveFile(orgImgPath, ImageUtility.GetCustomImagePath(pictogram.image, (ImageUtility.ImageSize)id));
                    }
                    ProcceedLarge(orgImgPath, minSize, maxSize, --id);
                }
                else if (maxSize > size)
                {
                    Vector2 newSize = UICalc.MatchAspectUpTo(texture.width, texture.height, size, size);
                    // Scaling, saving and the recursion run inside CommonManager.Coroutine, so the
                    // next size follows this one.
                    CommonManager.Coroutine(()=> 
                    {
                        TextureScale.Scale(texture, (int)newSize.x, (int)newSize.y, FilterMode.Bilinear);
                        byte[] bytes = texture.EncodeToJPG(100);
                        newSizes.Add(bytes.Length);
                        IO.SaveToFile(ImageUtility.GetCustomImagePath(pictogram.image, (ImageUtility.ImageSize)id), bytes);
                        ProcceedLarge(orgImgPath, minSize, maxSize, --id);
                    });
                }
                else
                {
                    ProcceedLarge(orgImgPath, minSize, maxSize, --id);
                }
            }
        }

        /// <summary>
        /// For images no larger than minSize: fits the texture to minSize with
        /// UICalc.MatchAspectUpTo and saves only the ImageSize._50 file.
        /// </summary>
        void ProcceedSmall(int minSize)
        {
            Vector2 newSize = UICalc.MatchAspectUpTo(texture.width, texture.height, minSize, minSize);
            TextureScale.Scale(texture, (int)newSize.x, (int)newSize.y, FilterMode.Bilinear);
            byte[] bytes = texture.EncodeToJPG(100);   
            newSizes.Add(bytes.Length);
            IO.SaveToFile(ImageUtility.GetCustomImagePath(pictogram.image, ImageUtility.ImageSize._50), bytes);
            SavesDone();
        }

        /// <summary>
        /// Releases the texture, stores the sorted byte counts and saves Data; memory cleanup, the
        /// pictogram's texture refresh, the callback and stopping the load bar then run inside
        /// CommonManager.Coroutine.
        /// </summary>
        void SavesDone()
        {
            if (texture != null)
            {
                Destroy(texture);
                texture = null;
            }
            pictogram.imagesizes = newSizes;
            pictogram.imagesizes.Sort();
            Data.Save();

            CommonManager.Coroutine(()=> 
            {
                GC.Collect();
                Resources.UnloadUnusedAssets();
                ImageUtility.ForceTextureUpdate(pictogram);
                if (Callback != null)
                    Callback();
                LoadBar.Stop(MyExtensions.LangGet("pleaseWait"));
            });
        }
    }

    /// <summary>
    /// Completion ChangeImage and ChangeImageAndName hand to ImageSetter; it turns into
    /// Callback(true).
    /// </summary>
    void AcceptImage()
    {
        if (Callback != null)
            Callback(true);
    }

    /// <summary>
    /// Reports false when no texture was produced.
    /// </summary>
    void DismissImage()
    {
        if (Callback != null)
            Callback(false);
    }

    /// <summary>
    /// Cleared by the cancel dialog in SetCatalogue; while false, MultiSetter and SetCatalogueCo
    /// stop before their next item. It is set back to true when a new pick starts or a folder
    /// import ends.
    /// </summary>
    bool multiSetterRun = true;

    /// <summary>
    /// Drops the current target and result handler and closes the composer.
    /// </summary>
    public static void Clear()
    {
        self.pictogram = null;
        self.Callback = null;
        PictogramComposer.Close();
    }
}
