/*
 * Runs the app's pictogram database features end to end through its Unity views. It covers
 * browsing and searching the book and adding pictograms from the gallery, the camera, folders and
 * the composer. It also covers editing, moving, deleting and duplicating pictograms, the shared
 * image cache, and the symbol pack, screenshot and PDF exports. Each test builds the scene with
 * OpenDatabase, drives the views with the static helpers below (answering pop-ups, tapping grid
 * cells, picking pictograms), then checks the pictogram data and the files written. Tests set
 * APP_FILE_DIALOG before an action that opens a file dialog, and add cameras to
 * WebCamTexture.HostDevices.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PELVIREX;
using PELVIREX.UI.Dialogs;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class DatabaseTests : AppTest
{
    public override void Dispose()
    {
        // HostDevices is static, so a camera added by one test would otherwise stay visible to the
        // tests that run after it.
        WebCamTexture.HostDevices.Clear();
        base.Dispose();
    }

    // The app's scene without its login path (the state after a registered user's login), with the
    // pictogram data loaded.
    void OpenDatabase(bool demo = false)
    {
        // The language is set before the scene is built, so names and texts the tests look for,
        // such as "Nowy " or the pack listing, come out in Polish.
        PlayerPrefs.SetString("Lang", "Polish");
        EngineHost.BuildScene(() =>
        {
            Scene.Build(demo);
            // Hiding the login view inside the build callback makes the scene start as if the user
            // were already logged in.
            View_Login.Instance.gameObject.SetActive(false);
        });
        // One step lets the freshly built scene run a frame before the pictogram data is loaded
        // into it.
        EngineHost.Step();
        bool loaded = false;
        // The assert right after this call only passes if AppStart calls back with true before
        // returning; a later or failed callback leaves loaded false.
        Data.AppStart(ok => loaded = ok);
        Assert.True(loaded);
    }

    static void Answer(string text)
    {
        // FindObjectOfType returns null when no text pop-up is open, so calling Answer without one
        // throws; with several open, it is not defined which one is answered.
        PopUpText popup = Object.FindObjectOfType<PopUpText>();
        popup.iField.text = text;
        popup.AcceptAction();
        // The step lets the accepted answer take effect before the test inspects data.
        EngineHost.Step();
    }

    static void Confirm()
    {
        // Accepts the open yes/no pop-up and steps one frame so its action has run.
        Object.FindObjectOfType<PopUpYesNo>().AcceptAction();
        EngineHost.Step();
    }

    static string ImageFile(string path, int width, int height)
    {
        // Parent folders are created first, so nested paths such as a subfolder inside an imported
        // tree can be written directly.
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        Texture2D texture = new Texture2D(width, height);
        // Only the size and format of the file matter to the tests: a ".jpg" path gets JPEG at
        // quality 90, any other path gets PNG.
        File.WriteAllBytes(path, path.EndsWith(".jpg") ? texture.EncodeToJPG(90) : texture.EncodeToPNG());
        return path;
    }

    static Vector2Int SizeOf(string path)
    {
        Texture2D texture = new Texture2D(1, 1);
        // LoadImage resizes the 1x1 placeholder to the decoded picture, so the returned size is
        // the pixel size of the file on disk.
        texture.LoadImage(File.ReadAllBytes(path));
        return new Vector2Int(texture.width, texture.height);
    }

    static Pictogram Child(int parent, string name)
    {
        // SingleOrDefault gives null when no child has the name and throws when two children share
        // it.
        return Data.pictograms[parent].GetChildren().SingleOrDefault(p => p.GetName() == name);
    }

    // Taps the cell showing the pictogram, as a user does.
    static void Tap(GridContainer grid, int pictogramID)
    {
        // Cells with no pictogram element are skipped; First throws if the pictogram is not among
        // the grid's shown cells, for example when a search has hidden it.
        GridElement cell = grid.content.GetComponentsInChildren<GridElement>().First(e => e.pictogramElement != null && e.pictogramElement.GetPictogramID() == pictogramID);
        // A fresh PointerEventData is sent to the cell's click handlers, the same entry point a
        // real tap reaches.
        ExecuteEvents.Execute(cell.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
    }

    static string[] Names(GridContainer grid)
    {
        // Names are read from initList in its stored order, so comparing them also checks the
        // grid's sorting; Cast throws if the list holds a non-Pictogram item.
        return grid.initList.Cast<Pictogram>().Select(p => p.GetName()).ToArray();
    }

    // Gives a worker thread time between frames.
    static bool Wait()
    {
        System.Threading.Thread.Sleep(5);
        // Returning false lets a caller write a condition followed by an or-Wait: the result stays
        // the same, and each failed check sleeps 5 ms.
        return false;
    }

    static T Panel<T>() where T : Component
    {
        // FindObjectsOfTypeAll also finds inactive objects, so panels can be fetched while closed
        // and their activeSelf checked; Single requires exactly one instance.
        return Resources.FindObjectsOfTypeAll<T>().Single();
    }

    static void CropAccept()
    {
        // Asserting that the crop panel is open first makes a step that never reached cropping
        // fail here, rather than silently accepting nothing.
        Assert.True(Panel<PictogramCrop>().gameObject.activeSelf);
        Panel<PictogramCrop>().Accept();
        EngineHost.Step();
    }

    // Picks one pictogram in the picker: searched by name and tapped, then accepted.
    static void PickByName(int pictogramID)
    {
        View_PickElements picker = View_PickElements.Instance;
        // Typing the full name narrows the picker grid so the wanted cell is among the shown cells
        // Tap searches.
        picker.searchInput.text = Data.pictograms[pictogramID].GetName();
        Tap(picker.container, pictogramID);
        picker.Complete();
        EngineHost.Step();
    }

    static int CustomPictogram(int parent, string name)
    {
        int id = Data.AddPictogram(parent);
        // The new pictogram is added under the parent and then named through its name field
        // directly, with no dialog involved.
        Data.pictograms[id].name = name;
        return id;
    }

    // The book in edit mode inside a catalog, with the given pictograms ticked.
    static View_Book BookSelecting(int catalog, params int[] ids)
    {
        View_Book book = View_Book.Instance;
        book.Enable();
        book.EditMode();
        // Tapping the catalog in edit mode opens it, so the ticked ids must be children of that
        // catalog to be found.
        Tap(book.container, catalog);
        foreach (int id in ids)
            book.container.content.GetComponentsInChildren<GridElement>().First(e => e.pictogramElement.GetPictogramID() == id).checkPlace.GetComponent<Button>().onClick.Invoke();
        return book;
    }

    // Job 23: the book lists a catalog's pictograms in the chosen order, opens catalogs, searches all.
    [Fact]
    public void BookBrowseSortAndSearch()
    {
        Directory.CreateDirectory(PathOf("GridsConfig"));
        // The grid config is written before OpenDatabase so the book starts with Z-A sorting; that
        // is why every expectation below uses OrderByDescending.
        File.WriteAllText(PathOf("GridsConfig", "bookGrid"), "{\"rowsNumber\":\"4\",\"colsNumber\":\"5\",\"spacing\":\"5\",\"style\":\"5\",\"sorting\":\"Z-A\"}");
        OpenDatabase();
        View_Book book = View_Book.Instance;

        book.Enable();
        // At first the book shows the root pictogram's children.
        Assert.Equal(Data.pictograms[0].GetChildren().Select(p => p.GetName()).OrderByDescending(n => n), Names(book.container));

        Tap(book.container, 1000);
        Assert.Equal(Data.pictograms[1000].GetChildren().Select(p => p.GetName()).OrderByDescending(n => n), Names(book.container));

        string part = Data.pictograms[1072].GetName().Substring(0, 2);
        book.searchInput.text = part;
        // The search covers every pictogram that has a parent, not only the open catalog, and
        // matches the first two letters of one name without regard to case.
        Assert.Equal(Data.pictograms.Values.Where(p => p.Parents.Count > 0 && p.GetName().ToLower().Contains(part.ToLower())).Select(p => p.GetName()).OrderByDescending(n => n), Names(book.container));

        book.searchInput.text = "";
        // Clearing the search and going back returns the grid to the root list, which the count
        // check confirms.
        book.container.ChangeBack();
        Assert.Equal(Data.pictograms[0].Children.Count, book.container.initList.Count);
    }

    // Job 23: "all" lists every pictogram that is not a catalog, and select all takes what the search found.
    [Fact]
    public void BookShowAllAndSelectAllFound()
    {
        OpenDatabase();
        View_Book book = View_Book.Instance;
        book.Enable();

        book.ShowAll();
        // "All" counts pictograms with a parent and no children, so catalogs such as 1000 are left
        // out.
        Assert.Equal(Data.pictograms.Values.Count(p => p.Parents.Count > 0 && p.Children.Count == 0), book.container.initList.Count);
        Assert.DoesNotContain(Data.pictograms[1000], book.container.initList);

        string part = Data.pictograms[1072].GetName().Substring(0, 2);
        book.searchInput.text = part;
        book.EditMode();
        // Select all is applied after the search, so it must take exactly the found items.
        book.SelectAll();
        Assert.Equal(book.container.initList.Cast<IPictogramElement>(), book.selectedUnits);
        // Fewer than half of all pictograms selected shows that the search really narrowed the
        // list.
        Assert.True(book.selectedUnits.Count < Data.pictograms.Count / 2);
        Assert.Equal(book.selectedUnits.Count.ToString(), book.editMenu.counter.text);
    }

    // Job 24: a new pictogram from the gallery gets the picked picture in every size up to its own.
    [Fact]
    public void NewPictogramFromGallery()
    {
        OpenDatabase();
        // A 300x200 PNG is prepared as the gallery's answer.
        Environment.SetEnvironmentVariable("APP_FILE_DIALOG", ImageFile(Path.Combine(data, "kot.png"), 300, 200));
        bool closed = false;

        // The callback marks the new-pictogram view as closed; 1000 is the catalog that receives
        // the new pictogram.
        View_NewPictogramType.Instance.EnableFromContainer(() => closed = true, 1000);
        View_NewPictogramType.Instance.AddFromGallery();
        Answer("kot");
        Frames(() => closed);

        Pictogram kot = Child(1000, "kot");
        Assert.True(kot.IsCustom());
        // The stored image is named after the id with ".jpg", even though the source file was a
        // PNG.
        Assert.Equal(kot.id + ".jpg", kot.image);
        // Worked sizes: 300x200 scaled to width 150 gives 150x100, and scaled to width 50 gives
        // 50x33, since 200*50/300 is 33.3.
        Assert.Equal(new Vector2Int(150, 100), SizeOf(PathOf("CustomImages", "150", kot.image)));
        Assert.Equal(new Vector2Int(50, 33), SizeOf(PathOf("CustomImages", "50", kot.image)));
        // No 400 file exists because the picture is only 300 wide, so sizes above its own are not
        // written.
        Assert.False(File.Exists(PathOf("CustomImages", "400", kot.image)));
        // The custom structure file is written after the view closes, so the test waits for it
        // before reading the new name from it.
        Frames(() => File.Exists(PathOf("CustomAppStruct")));
        Assert.Contains("\"kot\"", File.ReadAllText(PathOf("CustomAppStruct")));
    }

    // Job 24: a new pictogram from the camera takes the captured frame.
    [Fact]
    public void NewPictogramFromCamera()
    {
        OpenDatabase();
        // The host device list acts as the camera: a device with a 640x480 frame.
        WebCamTexture.HostDevices.Add(("Kamera", new Texture2D(640, 480)));
        bool closed = false;

        View_NewPictogramType.Instance.EnableFromContainer(() => closed = true, 1000);
        View_NewPictogramType.Instance.AddFromCamera();
        Answer("zdjęcie");
        // The camera view appears only after the name is answered, so the test waits for it before
        // capturing.
        Frames(() => Object.FindObjectOfType<WebCamera>() != null);
        Object.FindObjectOfType<WebCamera>().Capture();
        Frames(() => closed);

        Pictogram photo = Child(1000, "zdjęcie");
        // The 640x480 frame fits width 400 as 400x300; there is no 700 file because the frame is
        // narrower than 700.
        Assert.Equal(new Vector2Int(400, 300), SizeOf(PathOf("CustomImages", "400", photo.image)));
        Assert.False(File.Exists(PathOf("CustomImages", "700", photo.image)));
        // The camera object is gone once the view has closed.
        Assert.Null(Object.FindObjectOfType<WebCamera>());
    }

    // Job 24: a folder tree becomes catalogs of pictograms; a "folder ..." picture is the catalog's picture.
    [Fact]
    public void ImportFolderTree()
    {
        OpenDatabase();
        string root = Path.Combine(data, "Zwierzęta");
        ImageFile(Path.Combine(root, "kot.png"), 60, 60);
        ImageFile(Path.Combine(root, "pies.jpg"), 60, 60);
        ImageFile(Path.Combine(root, "folder zwierzęta.png"), 60, 60);
        ImageFile(Path.Combine(root, "Ptaki", "wróbel.png"), 60, 60);
        // A text file in the folder must not become a pictogram.
        File.WriteAllText(Path.Combine(root, "notatki.txt"), "-");
        Environment.SetEnvironmentVariable("APP_FILE_DIALOG", root);
        bool closed = false;

        View_NewPictogramType.Instance.EnableFromContainer(() => closed = true, 0);
        View_NewPictogramType.Instance.AddDirectory();
        Frames(() => closed);

        Pictogram folder = Child(0, "Zwierzęta");
        // Four children mean the text file was skipped; ordinal order puts the capitalised
        // subfolder first; the subfolder became a catalog.
        Assert.Equal(new[] { "Ptaki", "folder zwierzęta", "kot", "pies" }, folder.GetChildren().Select(p => p.GetName()).OrderBy(n => n, StringComparer.Ordinal));
        // The catalog's picture comes from its child whose name starts with "folder".
        Assert.Equal(Child(folder.id, "folder zwierzęta").id, folder.AltImagePic);
        Pictogram sparrow = Child(Child(folder.id, "Ptaki").id, "wróbel");
        // Pictures nested one level down get their own resized images too.
        Assert.True(File.Exists(PathOf("CustomImages", "50", sparrow.image)));
        Assert.False(LoadBar.IsActive());
    }

    // Job 24 in the demo: the folder import stops at the demo's custom pictogram limit.
    [Fact]
    public void DemoFolderImportStopsAtTheLimit()
    {
        OpenDatabase(demo: true);
        string root = Path.Combine(data, "Dużo");
        // Twelve pictures are written so the import runs past the demo limit.
        for (int i = 0; i < 12; i++)
            ImageFile(Path.Combine(root, "obraz" + i + ".png"), 20, 20);
        Environment.SetEnvironmentVariable("APP_FILE_DIALOG", root);
        bool closed = false;

        View_NewPictogramType.Instance.EnableFromContainer(() => closed = true, 0);
        View_NewPictogramType.Instance.AddDirectory();
        Frames(() => closed);

        Assert.Equal(CyrorixDemo.Instance.customPictogramsLimit, Data.customData.customPictograms.Count);
        // The imported folder itself counts as one custom pictogram, so with a limit of 10 it
        // would hold 9 children.
        Assert.Equal(CyrorixDemo.Instance.customPictogramsLimit - 1, Child(0, "Dużo").Children.Count);
        // The import stops with a yes/no pop-up left open.
        Assert.NotNull(Object.FindObjectOfType<PopUpYesNo>());
    }

    // Jobs 24 and 25: a cancelled file dialog tells the user and changes nothing.
    [Fact]
    public void CancelledDialogsChangeNothing()
    {
        OpenDatabase();
        int count = Data.pictograms.Count;
        View_NewPictogramType.Instance.EnableFromContainer(null, 0);
        View_NewPictogramType.Instance.AddDirectory();
        Assert.Equal(count, Data.pictograms.Count);
        // A cancelled import must add nothing and show an Information pop-up; accepting it clears
        // the way for the editor part.
        Object.FindObjectOfType<Information>().AcceptAction();
        EngineHost.Step();

        View_EditElement.Instance.EnableFromView(Data.pictograms[CustomPictogram(1000, "kot")]);
        View_EditElement.Instance.GetFromGallery();
        Frames(() => Object.FindObjectOfType<Information>() != null);
        // After a cancelled gallery pick the pictogram still has no image, the load bar is off,
        // and the editor stays open.
        Assert.Null(View_EditElement.Instance.currentPictogram.image);
        Assert.False(LoadBar.IsActive());
        Assert.True(View_EditElement.Instance.gameObject.activeSelf);
    }

    // Job 27: cells showing one picture share one texture, read from the best local size not above
    // the one asked for; black-and-white mode restyles official pictures only, and back.
    [Fact]
    public void ImageCacheAndBlackAndWhiteMode()
    {
        OpenDatabase();
        Pictogram official = Data.pictograms[1071];
        // The 400 file is deleted and a 6x6 file is put at size 150, so a width of 6 proves the
        // 400 request fell back to the 150 file.
        File.Delete(ImageUtility.GetServerImagePath(official.image, ImageUtility.ImageSize._400));
        ImageFile(ImageUtility.GetServerImagePath(official.image, ImageUtility.ImageSize._150), 6, 6);
        Image first = Ui.Image("First", Scene.canvas.transform);
        Image second = Ui.Image("Second", Scene.canvas.transform);

        // AddImage returns an id, which RemoveImage takes later to release this image's hold on
        // the texture.
        ulong? firstID = ImageUtility.AddImage(official, first, null, ImageUtility.ImageSize._400);
        Frames(() => first.sprite != null);
        // The second request is made after the first load has finished, so it must reuse the
        // cached texture.
        ImageUtility.AddImage(official, second, null, ImageUtility.ImageSize._400);

        Assert.Same(first.sprite.texture, second.sprite.texture);
        Assert.Equal(6, first.sprite.texture.width);

        // Black-and-white mode gives official pictures a material whose edge is the pictogram's
        // threshold, adds an Outline, and moves the image under another parent.
        Settings.self.Set("picsColors 1");
        Assert.Equal(official.GetTreshold(), first.material.GetFloat("_Edge0"));
        Assert.NotNull(first.GetComponent<Outline>());
        Assert.NotSame(Scene.canvas.transform, first.transform.parent);

        // Turning the mode off restores the normal material and the original parent.
        Settings.self.Set("picsColors 0");
        Assert.Same(ImageUtility.self.normal, first.material);
        Assert.Same(Scene.canvas.transform, first.transform.parent);

        Texture2D shared = first.sprite.texture;
        ImageUtility.RemoveImage(firstID);
        EngineHost.Step(10);
        // The Unity null check also detects destroyed objects, so this shows the texture survives
        // while another image still uses it.
        Assert.True(shared != null);
        Assert.Same(shared, second.sprite.texture);
    }

    // Job 28: the symbol pack mirrors the official pictogram tree as JPEG files (a picture larger
    // than the logo too), with a listing.
    [Fact]
    public void SymbolPackExport()
    {
        OpenDatabase();
        int custom = CustomPictogram(1000, "własny");
        // The custom pictogram gets a real image file, so its absence from the pack shows custom
        // pictograms are excluded rather than unreadable.
        Data.pictograms[custom].image = custom + ".jpg";
        ImageFile(ImageUtility.GetCustomImagePath(custom + ".jpg", ImageUtility.ImageSize._400), 10, 10);
        ImageFile(ImageUtility.GetServerImagePath(Data.pictograms[1071].image, ImageUtility.ImageSize._400), 100, 100);
        string pack = PathOf("symbole CYRORIX");
        string info = Path.Combine(pack, "symbole - informacje.txt");

        // Activating the export object starts the export; the test waits for the listing file to
        // contain its content heading.
        Resources.FindObjectsOfTypeAll<ExportImages>().Single().gameObject.SetActive(true);
        Frames(() => File.Exists(info) && File.ReadAllText(info).Contains("Zawartość paczki"));

        // Folder and file names in the pack are lowercase pictogram names.
        Func<int, string> name = id => Data.pictograms[id].GetName().ToLower();
        // The path nests catalog 1220, then catalog 1000, then the picture, whose 100x100 size is
        // kept.
        Assert.Equal(new Vector2Int(100, 100), SizeOf(Path.Combine(pack, name(1220), name(1000), name(1071) + ".jpg")));
        // A catalog's picture is saved inside its own folder as "folder " plus its name.
        Assert.True(File.Exists(Path.Combine(pack, name(1220), "folder " + name(1220) + ".jpg")));
        Assert.True(File.Exists(Path.Combine(pack, name(1230), name(1232) + ".jpg")));
        Assert.Empty(Directory.GetFiles(pack, "własny*", SearchOption.AllDirectories));
        Assert.Contains("Ilość unikalnych symboli: 31", File.ReadAllText(info));
    }

    // Jobs 24 and 26: an own pictogram is drawn in the composer from layers of every source; the
    // accepted picture is saved in every size and the editor closes back to the book.
    [Fact]
    public void OwnPictogramComposedFromLayers()
    {
        OpenDatabase();
        // A 200x100 gallery picture and a 64x48 camera frame are both prepared, so every layer
        // source has input.
        Environment.SetEnvironmentVariable("APP_FILE_DIALOG", ImageFile(Path.Combine(data, "zdjęcie.png"), 200, 100));
        WebCamTexture.HostDevices.Add(("Kamera", new Texture2D(64, 48)));
        bool closed = false;
        View_NewPictogramType.Instance.EnableFromContainer(() => closed = true, 1000);

        View_NewPictogramType.Instance.AddMyPictogram();
        Answer("rysunek");
        PictogramComposer composer = PictogramComposer.self;
        Assert.True(View_EditElement.Instance.gameObject.activeSelf && composer.gameObject.activeSelf);
        // The composer opens on a sheet 1000 pixels wide, with the answered name already filled
        // in.
        Assert.Equal(1000, composer.Texture.width);
        Assert.Equal("rysunek", composer.nameField.text);

        composer.GetImageFromGallery();
        CropAccept();
        composer.GetImageFromPainter();
        Panel<Painter>().Accept();
        CropAccept();
        composer.GetImageFromCamera();
        Object.FindObjectOfType<WebCamera>().Capture();
        CropAccept();
        composer.GetImageFromPictograms();
        PickByName(1072);
        // A picked pictogram loads asynchronously, so the test waits for the crop panel before
        // accepting.
        Frames(() => Panel<PictogramCrop>().gameObject.activeSelf);
        CropAccept();
        // Layers are kept in the order they were added: gallery, painter, camera, pictogram.
        Assert.Equal(new[] { 200, 1024, 64, 4 }, composer.layers.Select(l => l.GetComponent<Image>().sprite.texture.width));

        composer.Accept();
        // Accepting the composer asks for confirmation before saving.
        Confirm();
        Frames(() => closed);

        Pictogram drawing = Child(1000, "rysunek");
        foreach (string size in ImageUtility.ImageSizesPaths)
            Assert.Equal(new Vector2Int(int.Parse(size), int.Parse(size)), SizeOf(PathOf("CustomImages", size, drawing.image)));
        Assert.False(View_EditElement.Instance.gameObject.activeSelf);
        Assert.Empty(errors);
    }

    // Job 26: a frame drawn over the picture in the crop tool cuts that part, 1000 px high.
    [Fact]
    public void CropFrameCutsTheFramedPart()
    {
        OpenDatabase();
        View_EditElement.Instance.EnableFromView(Data.pictograms[CustomPictogram(1000, "kadr")]);
        PictogramComposer composer = PictogramComposer.self;
        composer.GetImageFromPainter();
        Panel<Painter>().Accept();
        // Two steps let the crop panel open before the frame is dragged.
        EngineHost.Step(2);

        FrameCtrl frame = Panel<PictogramCrop>().frame;
        EngineHost.SetMouseButton(0, true);
        EngineHost.MousePosition = new Vector3(440, 260);
        frame.PointerDown();
        EngineHost.MousePosition = new Vector3(840, 460);
        // The drag spans 400x200 screen pixels, a 2:1 frame; cut to 1000 pixels high it becomes
        // 2000x1000.
        frame.PointerDrag();
        EngineHost.SetMouseButton(0, false);
        Panel<PictogramCrop>().Accept();
        Frames(() => composer.layers.Count == 1);

        Texture2D cut = composer.layers[0].GetComponent<Image>().sprite.texture;
        Assert.Equal(new Vector2Int(2000, 1000), new Vector2Int(cut.width, cut.height));
        Assert.False(Panel<PictogramCrop>().gameObject.activeSelf);
    }

    // Job 26: a layer is moved with the left button held; the picture is painted (brush, colour
    // from the picker, fill), then rotated and flipped.
    [Fact]
    public void PaintMoveRotateAndFlip()
    {
        OpenDatabase();
        View_EditElement.Instance.EnableFromView(Data.pictograms[CustomPictogram(1000, "obraz")]);
        PictogramComposer composer = PictogramComposer.self;
        composer.GetImageFromPainter();
        Panel<Painter>().Accept();
        CropAccept();
        ImageLayer layer = composer.layers[0];
        Vector3 start = layer.transform.position;
        // A pointer-down on the layer starts the move; the mouse then goes from (640,360) to
        // (740,300) with the left button held.
        ExecuteEvents.Execute(layer.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
        EngineHost.SetMouseButton(0, true);
        EngineHost.MousePosition = new Vector3(640, 360);
        EngineHost.Step();
        EngineHost.MousePosition = new Vector3(740, 300);
        EngineHost.Step();
        EngineHost.SetMouseButton(0, false);
        EngineHost.Step();
        // The layer must have moved by the same delta, (100,-60).
        Assert.True((start + new Vector3(100, -60, 0) - layer.transform.position).magnitude < 0.01f);
        // After the move the layer is still a child of the sheet.
        Assert.Same(composer.sheet.transform, layer.transform.parent);

        composer.EditImageInPainter();
        Painter painter = Panel<Painter>();
        EngineHost.SetMouseButton(0, true);
        EngineHost.MousePosition = new Vector3(320, 180);
        // A brush press at (320,180) paints with the current colour.
        painter.PointerDown();
        painter.PointerUp();
        painter.ChooseColor();
        ColorPicker picker = painter.GetComponentInChildren<ColorPicker>();
        // Red is raised to full on the picker before it is closed, and the fill that follows uses
        // that colour.
        picker.ColorSliderChangedRed(1f);
        picker.Done();
        painter.SetFill();
        EngineHost.MousePosition = new Vector3(960, 540);
        painter.PointerDown();
        EngineHost.SetMouseButton(0, false);
        // The fill finishes on a worker thread, so each frame check sleeps through Wait until
        // pixel (750,750) turns red.
        Frames(() => ((Texture2D)painter.img.texture).GetPixel(750, 750) == Color.red || Wait());
        painter.Accept();
        // The brush mark shows up in the composer texture at (250,250) in black.
        Assert.Equal(Color.black, composer.Texture.GetPixel(250, 250));

        composer.Rotate(true);
        // Rotating moves the mark from (250,250) to (250,749); flipping then moves it to
        // (749,749), and (250,250) then shows red from the fill.
        Assert.Equal(Color.black, composer.Texture.GetPixel(250, 749));
        composer.Flip(true);
        Assert.Equal(Color.black, composer.Texture.GetPixel(749, 749));
        Assert.Equal(Color.red, composer.Texture.GetPixel(250, 250));
        Assert.True(PictogramComposer.HasChanges());
    }

    // Job 25: the editor of a pictogram chosen in the book changes its picture, synonyms and
    // suggestions; a declined suggestion picker keeps the suggestions.
    [Fact]
    public void EditPictogramPictureSynonymsAndSuggestions()
    {
        OpenDatabase();
        int id = CustomPictogram(1000, "kot");
        // EditSelected opens the editor on the one pictogram ticked in catalog 1000.
        BookSelecting(1000, id).EditSelected();
        View_EditElement edit = View_EditElement.Instance;
        Assert.True(edit.gameObject.activeSelf);
        Assert.Same(Data.pictograms[id], edit.currentPictogram);
        edit.EnableEditor();
        Assert.True(edit.editorGO.activeSelf);

        Environment.SetEnvironmentVariable("APP_FILE_DIALOG", ImageFile(Path.Combine(data, "kot.png"), 160, 160));
        edit.GetFromGallery();
        // The 160x160 gallery picture reaches the composer 150 wide, and the 50 size is written
        // under the pictogram's id.
        Frames(() => PictogramComposer.self.gameObject.activeSelf && PictogramComposer.self.Texture.width == 150);
        Assert.True(File.Exists(PathOf("CustomImages", "50", id + ".jpg")));

        edit.AddSynonym();
        // A synonym is added through the list's add button and then the name pop-up.
        Object.FindObjectOfType<PELVIREX.UI.ListController>().AddButton();
        Answer("kotek");
        Assert.Equal(new[] { "kotek" }, Data.pictograms[id].GetSynonyms());
        // The synonym text starts with the count of synonyms.
        Assert.StartsWith("1 ", edit.synonimsText.text);

        edit.AddSugestions();
        PickByName(1072);
        Assert.Equal(new[] { 1072 }, Data.pictograms[id].Suggestions.Keys);
        // Suggestions are saved to suggestions.cfg as well as kept on the pictogram.
        Assert.Contains("\"ID\":1072", File.ReadAllText(PathOf("CONFIG", "suggestions.cfg")));
        edit.AddSugestions();
        // Declining the picker must leave both the suggestions and the saved file as they were.
        View_PickElements.Instance.Decline();
        Assert.Equal(new[] { 1072 }, Data.pictograms[id].Suggestions.Keys);
        Assert.Contains("\"ID\":1072", File.ReadAllText(PathOf("CONFIG", "suggestions.cfg")));
    }

    // Job 25: rename, move and delete act on custom pictograms only.
    [Fact]
    public void RenameMoveAndDeleteOnlyCustomPictograms()
    {
        OpenDatabase();
        int id = CustomPictogram(1000, "kot");
        View_Book book = BookSelecting(1000, id);
        book.AdditionalFunctionsForSelected();
        // The first list text element found is taken as the rename entry.
        ListVerticalTextElement rename = Object.FindObjectOfType<ListVerticalTextElement>();
        ExecuteEvents.Execute(rename.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        Answer("kotek");
        Assert.Equal("kotek", Data.pictograms[id].GetName());

        // One custom and one official pictogram are ticked, so the checks below show that only the
        // custom one moves.
        book = BookSelecting(1000, id, 1071);
        book.MoveSelected();
        Tap(View_PlacePicker.Instance.container, 1230);
        View_PlacePicker.Instance.Complete();
        Assert.Equal(new[] { 1230 }, Data.pictograms[id].Parents);
        Assert.Equal(new[] { 1000 }, Data.pictograms[1071].Parents);
        // An Information pop-up is left open after moving the selection.
        Assert.NotNull(Object.FindObjectOfType<Information>());

        book = BookSelecting(1230, id, 1231);
        book.DeleteSelected();
        Confirm();
        Assert.False(Data.pictograms.ContainsKey(id));
        // Official 1231 survives the delete, while the custom pictogram is removed from the data
        // and from its parent's children.
        Assert.True(Data.pictograms.ContainsKey(1231));
        Assert.DoesNotContain(id, Data.pictograms[1230].Children);
    }

    // Jobs 24 and 25: a pictogram is duplicated into a catalog with its picture, and the copy,
    // duplicated again in its editor, is named "Nowy ..." and opened there.
    [Fact]
    public void DuplicatePictograms()
    {
        OpenDatabase();
        bool closed = false;
        View_NewPictogramType.Instance.EnableFromContainer(() => closed = true, 1230);
        View_NewPictogramType.Instance.Duplicate();
        PickByName(1072);
        // Picking the pictogram finishes the duplicate and closes the new-pictogram view at once.
        Assert.True(closed);
        // The copy is the only custom child of 1230; it keeps the original's name and gets a 1000
        // image.
        Pictogram copy = Data.pictograms[1230].GetChildren().Single(p => p.IsCustom());
        Assert.Equal(Data.pictograms[1072].GetName(), copy.GetName());
        Assert.True(File.Exists(PathOf("CustomImages", "1000", copy.image)));

        View_EditElement.Instance.EnableFromView(copy, null, View_Book.Instance.container);
        View_EditElement.Instance.EditDuplicate();
        // EditDuplicate replaces the editor's current pictogram, so the test waits for the switch
        // before reading it.
        Frames(() => View_EditElement.Instance.currentPictogram != copy);
        Pictogram second = View_EditElement.Instance.currentPictogram;
        Assert.Equal("Nowy " + copy.GetName(), second.GetName());
        Assert.True(File.Exists(PathOf("CustomImages", "50", second.image)));
    }

    // Job 27 with a cached picture: the editor of an official pictogram in black-and-white mode
    // opens the composer on the black-and-white render.
    [Fact]
    public void BlackAndWhiteComposerFromACachedPicture()
    {
        OpenDatabase();
        // Black-and-white mode is on before the picture is shown, so the cached render is the
        // black-and-white one.
        Settings.self.Set("picsColors 1");
        Image shown = Ui.Image("Shown", Scene.canvas.transform);
        ImageUtility.AddImage(Data.pictograms[1071], shown, null, ImageUtility.ImageSize._1000);
        Frames(() => shown.sprite != null);

        View_EditElement.Instance.EnableFromView(Data.pictograms[1071]);
        Frames(() => PictogramComposer.self.gameObject.activeSelf);

        // The composer opened on the official pictogram gets a texture 1000 pixels high, and
        // nothing was logged as an error.
        Assert.Equal(1000, PictogramComposer.self.Texture.height);
        Assert.Empty(errors);
    }

    // Job 19: a screenshot of a part of the board (here its book picture) is rendered 1000 px high
    // and saved as a PNG where the user chooses.
    [Fact]
    public void ScreenshotSavedAsPng()
    {
        OpenDatabase();
        // The dialog answer is the data folder, where the PNG is then looked for.
        Environment.SetEnvironmentVariable("APP_FILE_DIALOG", data);
        RectTransform part = View_Main.Instance.viewImage.rectTransform;

        View_Main.Instance.TakseScreenshot(part);
        Frames(() => Object.FindObjectOfType<YesNoImage>() != null);
        Object.FindObjectOfType<YesNoImage>().AcceptAction();

        string file = Directory.GetFiles(data, "CYRORIX-*.png").Single();
        // The height is fixed at 1000 and the width follows the part's ratio; for example, a
        // 300x200 rect gives 1500x1000.
        Assert.Equal(new Vector2Int(Mathf.RoundToInt(1000 * part.rect.width / part.rect.height), 1000), SizeOf(file));
    }

    // Job 20: a grid of the book becomes a PDF with one picture per page.
    [Fact]
    public void GridToPdf()
    {
        OpenDatabase();
        Environment.SetEnvironmentVariable("APP_FILE_DIALOG", data);
        View_Book.Instance.Enable();

        // ExportPDF opens the PDF panel for the book's grid.
        View_Book.Instance.container.ExportPDF();
        GridToPDF pdf = Panel<GridToPDF>();
        Assert.True(pdf.gameObject.activeSelf);
        pdf.rowsSlider.value = 2;
        pdf.colsSlider.value = 2;
        // With 2 rows and 2 columns the panel reports two pages for the grid.
        Assert.Equal("2", pdf.pagesTxt.text);
        string file = Path.Combine(data, "cyrorixPDF.pdf");
        foreach (bool vertical in new[] { true, false })
        {
            Tap(pdf.transform.Find(vertical ? "Vertical" : "Horizontal"));
            pdf.Generate();
            // The open button becoming interactable marks the end of generation.
            Frames(() => pdf.openBtn.interactable);

            using (PdfSharp.Pdf.PdfDocument document = PdfSharp.Pdf.IO.PdfReader.Open(file, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import))
            {
                Assert.Equal(2, document.PageCount);
                foreach (PdfSharp.Pdf.PdfPage page in document.Pages)
                {
                    // Each page holds exactly one image object, and its orientation matches the
                    // chosen layout.
                    Assert.Single(page.Resources.Elements.GetDictionary("/XObject").Elements);
                    Assert.Equal(vertical, page.Height.Point > page.Width.Point);
                }
            }
        }
        // The generated file is expected among the URLs the engine was asked to open.
        Assert.Contains(file, EngineHost.OpenedUrls);
        Assert.Empty(errors);
    }
}
