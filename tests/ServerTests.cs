/*
 * Drives the app through its views against a local server that the base AppTest provides, stepping
 * frames until the UI settles, then checks both the UI and what the server recorded.
 * StartAtRegistration seeds two befriended users and starts the full edition. Registered writes
 * the settings and player prefs of registered user 7. StartRegistered joins the two and waits for
 * the idle menu. Dialog, Accept, AcceptYesNo, Choose and PickNamed wait for popups, lists and the
 * picker and answer them. Received and Post read the server's request log and write to it as
 * another client.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using PELVIREX;
using PELVIREX.UI;
using PELVIREX.UI.Dialogs;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ServerTests : AppTest
{
    /// <summary>
    /// Used both as the key typed into the form and as the stored hidden setting; tests compare the
    /// CheckSerial request's serial field with it.
    /// </summary>
    const string Serial = "PL-1234-5678-9012";

    // The full edition stops at registration: the licence server stand-in refuses every key.
    void StartAtRegistration()
    {
        // The server runs before the app starts, so the app's first requests already reach it.
        StartServer();
        server.AddUser(7, "ola", "Ola", "fk7");
        // Only user 8 gets a push id; chat tests expect pushes addressed to "os-8" and no other.
        server.AddUser(8, "jan", "Jan", "fk8").OneSignal = "os-8";
        // Makes Jan user 7's only contact, which the contact list, mailer and composer tests count
        // on.
        server.AddFriendship(7, 8);
        StartApp(demo: false);
    }

    // What RegisterSerial and UserForm leave behind for a registered user (the stand-in never accepts a key).
    static void Registered()
    {
        // Stored as a hidden password-type setting, the same key a real registration leaves.
        Settings.AddInputFieldObj(new InputFieldObj("serial", Serial, InputFieldObj.InputFieldType.Password), "hidden", true);
        Settings.AddInputFieldObj(new InputFieldObj("name", "Ola", InputFieldObj.InputFieldType.Name), "hidden", true);
        // Both values are strings; the licence-return test checks USER_ID is still "7" after a
        // refusal.
        PlayerPrefs.SetString("USER_ID", "7");
        PlayerPrefs.SetString("USER_FK", "fk7");
    }

    // A registered user's start: the app goes on from registration as UserForm does after it.
    void StartRegistered()
    {
        StartAtRegistration();
        Registered();
        // Registration is closed and login opened in this order before waiting, so the app goes on
        // as after UserForm.
        RegisterSerial.Instance.Disable();
        View_Login.Instance.Enable();
        // Waits until the menu is shown and the load bar is gone, so every test begins from an
        // idle menu.
        Frames(() => View_Menu.Instance.gameObject.activeSelf && !LoadBar.IsActive());
    }

    /// <summary>
    /// Steps frames until some component of type T exists and returns the first one found; with
    /// several open, which one comes back is not fixed.
    /// </summary>
    static T Dialog<T>() where T : Component
    {
        Frames(() => Object.FindObjectOfType<T>() != null);
        return Object.FindObjectOfType<T>();
    }

    static void Accept(string text)
    {
        PopUpText popUp = Dialog<PopUpText>();
        // The text is set before AcceptAction so the popup's accept handler reads it; one extra
        // frame lets the result go on.
        popUp.iField.text = text;
        popUp.AcceptAction();
        EngineHost.Step();
    }

    static void AcceptYesNo()
    {
        Dialog<PopUpYesNo>().AcceptAction();
        EngineHost.Step();
    }



    // Finds each pictogram in the picker by its name, taps it and accepts.
    static void PickNamed(params int[] ids)
    {
        View_PickElements picker = View_PickElements.Instance;
        foreach (int id in ids)
        {
            // Typing the name filters the grid; the filter takes effect over frames, hence the
            // wait that follows.
            picker.searchInput.text = Data.pictograms[id].GetName();
            // Null checks skip grid slots whose objects were destroyed while the filter rebuilt
            // the list.
            Frames(() => picker.container.Elements.Any(e => e != null && e.GetComponent<GridElement>().pictogramElement.GetID() == id));
            Tap(picker.container.Elements.First(e => e != null && e.GetComponent<GridElement>().pictogramElement.GetID() == id).GetComponent<GridElement>());
        }
        // Complete runs once after all taps, so every id is in the picked set, in the order given.
        picker.Complete();
        EngineHost.Step();
    }

    // Taps the row of the open list that has the title.
    static void Choose(string title)
    {
        Frames(() => Object.FindObjectOfType<ListController>() != null);
        // Picks the first row whose title matches exactly; if none matches, First throws and the
        // test fails.
        Tap(Object.FindObjectOfType<ListController>().myList.Select(g => g.GetComponent<ListVerticalTextElement>()).First(r => r.title.text == title));
    }

    ReceivedRequest Received(string method)
    {
        // The lock guards the request list while the server may add to it; LastOrDefault gives the
        // newest request of that method, or null when none was sent, which Assert.Null uses.
        lock (server.Requests)
            return server.Requests.LastOrDefault(r => r.Method == method);
    }

    // The friend's side: a message sent to the server as another client would.
    void Post(string method, params string[] fields)
    {
        // Fields come in key/value pairs: ("from_user","8","to_user[]","7") becomes {from_user: 8,
        // to_user[]: 7}; an odd count runs past the array and a repeated key throws in Add.
        Dictionary<string, string> form = new Dictionary<string, string>();
        for (int i = 0; i < fields.Length; i += 2)
            form.Add(fields[i], fields[i + 1]);
        // Blocks on Result; EnsureSuccessStatusCode throws on a non-success status, failing the
        // test.
        using (HttpClient http = new HttpClient())
            http.PostAsync(server.Url + "/api/get?method=" + method, new FormUrlEncodedContent(form)).Result.EnsureSuccessStatusCode();
    }

    // --- Registration and licence (job 2) ---

    [Fact]
    public void RefusedSerialKeepsTheFormLocked()
    {
        // A refused serial must leave the form locked: no check mark, no submit, no stored serial
        // setting, no menu.
        StartAtRegistration();
        UserForm form = UserForm.Instance;
        form.serialField.text = Serial;
        form.SerialEditEnd();

        Information info = Dialog<Information>();
        // The dialog title is compared with the translated word, so the check holds in any UI
        // language.
        Assert.Equal(TextTranslationModule.GetWord("Błąd bazy"), info.title.text);
        Assert.Equal(Serial, Received("CheckSerial").Field("serial"));
        Assert.False(form.serialCorrect.gameObject.activeSelf);
        Assert.False(form.submit.interactable);
        Assert.Null(Settings.GetInputFieldObj("serial"));
        Assert.False(View_Menu.Instance.gameObject.activeSelf);
    }

    [Fact]
    public void RefusedRegistrationSendsTheUserIdAndGoesNoFurther()
    {
        StartAtRegistration();
        // Registered runs before Open so the form has user id 7, which AddDataAfterRegister must
        // send as id.
        Registered();
        UserForm form = UserForm.Instance;
        form.Open(true);
        form.nameField.text = "Ola Nowak";
        form.NameEditEnd();
        form.Submit();

        // Waiting for the dialog first makes sure the request was already recorded.
        Dialog<Information>();
        ReceivedRequest request = Received("AddDataAfterRegister");
        Assert.Equal("7", request.Field("id"));
        Assert.Equal("Ola Nowak", request.Field("name"));
        Assert.False(View_Login.Instance.gameObject.activeSelf);
        Assert.False(View_Menu.Instance.gameObject.activeSelf);
    }

    [Fact]
    public void RefusedLicenceReturnKeepsTheUserAndTheData()
    {
        StartRegistered();
        // ReturnLicense asks yes/no, then a text prompt; a refused FreeLicense must leave USER_ID
        // and the Views folder in place, and accepting the dialog must not quit.
        UserForm.Instance.ReturnLicense();
        AcceptYesNo();
        Accept("1ab4gf");

        Information info = Dialog<Information>();
        Assert.Equal("7", Received("FreeLicense").Field("userID"));
        Assert.Equal("7", PlayerPrefs.GetString("USER_ID"));
        Assert.True(Directory.Exists(PathOf("Views")));
        info.AcceptAction();
        Assert.False(EngineHost.QuitRequested);
    }

    [Fact]
    public void DeadlineSerialRefusedByTheLicenceServerClosesTheApp()
    {
        StartAtRegistration();
        // The serial joins deadlineSerials before Registered stores it; the expected result is a
        // CheckSerial request, a warning dialog, and a quit request once that dialog is accepted.
        Object.FindObjectOfType<SerialDeadline>().deadlineSerials.Add(Serial);
        Registered();

        Information info = Dialog<Information>();
        Assert.Equal(Serial, Received("CheckSerial").Field("serial"));
        Assert.Equal(TextTranslationModule.GetWord("Uwaga!"), info.title.text);
        info.AcceptAction();
        Assert.True(EngineHost.QuitRequested);
    }

    // --- Login (job 3) ---

    [Fact]
    public void LoginStoresTheUserFromTheServer()
    {
        StartAtRegistration();
        // Registration is skipped and login shown directly; "jan" is user 8's login, so id, name
        // and friend key must come from the server, and the login button is enabled again
        // afterwards.
        RegisterSerial.Instance.Disable();
        View_Login.Instance.Show();
        View_Login.Instance.LoginButton();
        Accept("jan");
        Frames(() => View_Menu.Instance.gameObject.activeSelf && !LoadBar.IsActive());

        Assert.Equal(8, UserConfig.USER_ID);
        Assert.Equal("Jan", UserConfig.USER_NAME);
        Assert.Equal("fk8", UserConfig.USER_FRIEND_KEY);
        Assert.True(View_Login.Instance.loginBtn.interactable);
    }

    [Fact]
    public void LoginWithAnUnknownNameShowsTheServerMessage()
    {
        StartAtRegistration();
        RegisterSerial.Instance.Disable();
        View_Login.Instance.Show();
        View_Login.Instance.LoginButton();
        // An unknown login shows the server's message verbatim, the menu stays closed and the
        // login button stays usable.
        Accept("nikt");

        Information info = Dialog<Information>();
        Assert.Equal("Nie znaleziono użytkownika o podanym loginie.", info.message.text);
        Assert.False(View_Menu.Instance.gameObject.activeSelf);
        Assert.True(View_Login.Instance.loginBtn.interactable);
    }

    // --- Passport (job 33) ---

    static void SpeechReady()
    {
        // Waits for the voices setting, then two more frames, then clears Spoken so Spoken() sees
        // only what is said afterwards.
        Frames(() => Settings.GetVariantsObj("voices") != null);
        EngineHost.Step(2);
        Crosstales.RTVoice.Speaker.Spoken.Clear();
    }

    static string Spoken()
    {
        // Waits until something was spoken and returns the newest line.
        Frames(() => Crosstales.RTVoice.Speaker.Spoken.Count > 0);
        return Crosstales.RTVoice.Speaker.Spoken.Last().Text;
    }

    [Fact]
    public void PassportKeepsLikesAndDislikes()
    {
        StartRegistered();
        View_Menu.Instance.GoToPassport();
        View_Passport passport = View_Passport.Instance;
        // The title carries the user name in bold rich-text tags.
        Assert.Contains("<b>Ola</b>", passport.title.text);
        passport.AddLikeElement();
        List<int> liked = Pick(2);
        passport.AddNotLikeElement();
        List<int> disliked = Pick(1);
        passport.description.text = "Lubię spacery.";
        // Disable writes the passport file, so the JSON can be read back right after.
        passport.Disable();

        JSONObject saved = new JSONObject(File.ReadAllText(PathOf("Passport", "passport.cyrorix")));
        // Pictogram ids are stored as JSON numbers, read through the float field and cast back to
        // int.
        Assert.Equal(liked, saved["pictogramsLike"].list.Select(j => (int)j.f));
        Assert.Equal(disliked, saved["pictogramsNotLike"].list.Select(j => (int)j.f));
        Assert.Equal("Lubię spacery.", saved["description"].str);

        // Enable reloads from the saved file; the like list and description must come back
        // unchanged.
        passport.Enable();
        Assert.Equal(2, passport.contentLike.Count);
        Assert.Equal("Lubię spacery.", passport.description.text);
        SpeechReady();
        passport.ReadBottomBar();
        // Reading the bottom bar speaks the translated dislike heading followed by the one
        // disliked pictogram's name.
        Assert.Equal(TextTranslationModule.GetWord("Nie lubię") + " " + Data.pictograms[disliked[0]].GetName(), Spoken());
    }

    [Fact]
    public void CancelledPickerKeepsTheList()
    {
        StartRegistered();
        View_Menu.Instance.GoToPassport();
        View_Passport passport = View_Passport.Instance;
        passport.AddLikeElement();
        List<int> liked = Pick(2);

        // A second picker opened and declined must leave both the on-screen list and the saved
        // file as they were.
        passport.AddLikeElement();
        View_PickElements.Instance.Decline();

        Assert.Equal(2, passport.contentLike.Count);
        JSONObject saved = new JSONObject(File.ReadAllText(PathOf("Passport", "passport.cyrorix")));
        Assert.Equal(liked, saved["pictogramsLike"].list.Select(j => (int)j.f));
    }

    [Fact]
    public void NewNameIsSavedAndSentAndRead()
    {
        StartRegistered();
        View_Menu.Instance.GoToPassport();
        View_Passport passport = View_Passport.Instance;
        passport.ChangeName();
        Accept("Ola Nowak");
        // Waits until server user 7 holds the new name; then config, settings, title and spoken
        // title must all end with it.
        Frames(() => server.Users[7].Name == "Ola Nowak");

        Assert.Equal("Ola Nowak", UserConfig.USER_NAME);
        Assert.Equal("Ola Nowak", Settings.GetInputFieldObj("name").value);
        Assert.EndsWith("Ola Nowak", passport.title.text);
        SpeechReady();
        passport.ReadTitle();
        Assert.EndsWith(" Ola Nowak", Spoken());
    }

    string Picture(int width, int height)
    {
        // Writes a blank PNG of the given size into the base class's data folder and returns its
        // path.
        string path = Path.Combine(data, "photo.png");
        File.WriteAllBytes(path, new Texture2D(width, height).EncodeToPNG());
        return path;
    }

    [Fact]
    public void AvatarFromTheGalleryIsScaledSavedAndSent()
    {
        StartRegistered();
        View_Menu.Instance.GoToPassport();
        // The picture's path is put in APP_FILE_DIALOG before the gallery entry is chosen.
        System.Environment.SetEnvironmentVariable("APP_FILE_DIALOG", Picture(400, 300));
        View_Passport.Instance.AddAvatar();
        Choose(TextTranslationModule.GetWord("Galeria"));
        // Waits until the server holds an avatar for user 7, i.e. the upload has finished.
        Frames(() => server.Users[7].Avatar != "");

        Texture2D avatar = new Texture2D(1, 1);
        avatar.LoadImage(File.ReadAllBytes(PathOf("Messanger", "Contacts", "7.png")));
        // 400×300 is expected to come back as 200×150: both sides halved, aspect ratio kept.
        Assert.Equal((200, 150), (avatar.width, avatar.height));
        // The server must hold exactly the bytes saved locally, under files/contacts/7.png.
        Assert.Equal(File.ReadAllBytes(PathOf("Messanger", "Contacts", "7.png")), server.StoredFiles["files/contacts/7.png"]);
    }

    [Fact]
    public void CancelledCameraOrGalleryKeepsTheAvatar()
    {
        StartRegistered();
        View_Menu.Instance.GoToPassport();
        // An existing 200×200 avatar is placed first; neither the gallery nor the camera choice
        // may remove it or send AddAvatar.
        File.Copy(Picture(200, 200), PathOf("Messanger", "Contacts", "7.png"));
        View_Passport.Instance.AddAvatar();
        Choose(TextTranslationModule.GetWord("Galeria"));
        View_Passport.Instance.AddAvatar();
        Choose(TextTranslationModule.GetWord("Aparat"));
        // Choosing the camera shows an information dialog; three frames after accepting it the
        // file must still be there.
        Dialog<Information>().AcceptAction();
        EngineHost.Step(3);

        Assert.True(File.Exists(PathOf("Messanger", "Contacts", "7.png")));
        Assert.Null(Received("AddAvatar"));
    }

    // --- Statistics (job 35) ---

    [Fact]
    public void StatisticsKeptOfflineAreUploadedAfterARestart()
    {
        // Demo edition with no server running: the upload fails and the nine entries must be
        // saved.
        StartApp(demo: true);
        for (int i = 0; i < 9; i++)
            ServerStatistics.Instance.AddStatistic("pictogram_add", "p" + i);
        // No server: the upload fails and the queue is saved.
        Frames(() => File.ReadAllText(PathOf("statistics.cfg")).Contains("pictogram_add"), 400);

        StartServer();
        // Reloading the scene after the server starts stands for a restart; the saved queue must
        // then be uploaded.
        Config_CYRORIX.ReloadScene();
        EngineHost.Step();
        Frames(() => server.Statistics.Count(s => s.Action == "pictogram_add") == 9, 400);

        List<AppServer.Statistic> starts = server.Statistics.Where(s => s.Action == "application_start").ToList();
        // One application_start per start, so two are expected, both marked as demo.
        Assert.Equal(2, starts.Count);
        Assert.All(starts, s => Assert.Contains("\"applicationType\":\"demo\"", s.Message));
        // The first recorded statistic carries user -1, as in the demo no user is registered.
        Assert.Equal(-1, server.Statistics.First().User);
        // Once uploaded, the entries must also leave statistics.cfg.
        Frames(() => !File.ReadAllText(PathOf("statistics.cfg")).Contains("pictogram_add"));
    }

    [Fact]
    public void FewStatisticsWaitForABatch()
    {
        StartServer();
        StartApp(demo: true);
        ServerStatistics.Instance.AddStatistic("pictogram_add", "p");
        // After 400 frames the single added entry is still unsent, and two entries stay queued: it
        // and one other.
        EngineHost.Step(400);

        Assert.DoesNotContain(server.Statistics, s => s.Action == "pictogram_add");
        Assert.Equal(2, ServerStatistics.Instance.statisticsList.Count);
    }

    // --- Cloud resources (job 37) ---

    [Fact]
    public void BookUploadedToTheCloudIsListedAndImported()
    {
        StartRegistered();
        // A book package as Data.ImportDrtPackage reads it: the book's file under Views/.
        DataReferenceTree book = Data.GetCurrentView();
        // The name is kept before packing, since the import is later counted by name.
        string name = book.Name;
        book.SaveNow();
        // The package holds only the book's file at Views/<StructID>, the layout the importer
        // reads.
        Archivizer.PackArchive(new Dictionary<string, object>(), Application.persistentDataPath, new[] { "Views/" + book.StructID }, PathOf("book.gzip"), null, o => { }, false);
        byte[] package = File.ReadAllBytes(PathOf("book.gzip"));
        bool? sent = null;
        View_Resources.Instance.SendResourceToServer(name, "", 1, package, "book.gzip", "4", b => sent = b, package.Length);
        Frames(() => sent != null);

        View_Menu.Instance.GoToResources();
        Resources_Mine mine = Resources_Mine.Instance;
        Frames(() => mine.resources.Count == 1);
        // After this one upload, freeSpace equals the package size.
        Assert.Equal(package.Length, mine.freeSpace);
        bool imported = false;
        View_Resources.Instance.DownloadResourceFromServer(mine.resources[0], b => imported = b);
        AcceptYesNo();
        Frames(() => imported);

        // The imported copy sits beside the original, so two views share the name; the temporary
        // download file must be gone.
        Assert.Equal(2, Data.GetViewsIDs().Count(id => Data.GetView(id).Name == name));
        Assert.False(File.Exists(PathOf("tempBookDownload.gzip")));
    }

    // Uploads the resource as the user and gives back the server's listing of it.
    ServerResource Upload(string name, int type, params ResourceFileServer[] files)
    {
        bool? sent = null;
        // The overload taking a file list is used, with the total size the sum of all files'
        // lengths.
        View_Resources.Instance.SendResourceToServer(name, "", type, files.ToList(), b => sent = b, files.Sum(f => f.file.Length));
        Frames(() => sent != null);
        // Enabling Resources_Mine reloads the listing; the first resource with the name is
        // returned, so names should be unique.
        Resources_Mine.Instance.Enable();
        Frames(() => Resources_Mine.Instance.resources.Any(r => r.name == name));
        return Resources_Mine.Instance.resources.First(r => r.name == name);
    }

    static bool Download(ServerResource resource)
    {
        bool done = false;
        // Confirms the yes/no prompt and waits until the callback reports true.
        View_Resources.Instance.DownloadResourceFromServer(resource, b => done = b);
        AcceptYesNo();
        Frames(() => done);
        return done;
    }

    [Fact]
    public void TablePictogramAndTaskResourcesAreDownloaded()
    {
        StartRegistered();
        View_Menu.Instance.Communicator();
        // Packs the Commands folder as a communication-table resource.
        Archivizer.PackArchive(new Dictionary<string, object>(), Application.persistentDataPath, new[] { "Commands" }, PathOf("table.gzip"), null, o => { }, false);
        // A leaf pictogram (no children) other than id 0 is used for both the pictogram and the
        // task.
        Pictogram leaf = Data.pictograms.Values.First(p => p.Children.Count == 0 && p.id != 0);
        ServerResource table = Upload("Tablica", 2, new ResourceFileServer(File.ReadAllBytes(PathOf("table.gzip")), "table.gzip", "4"));
        // A pictogram resource has two files: the image full.png and the pictogram's JSON
        // exec.json.
        ServerResource pictogram = Upload("Piktogram", 4, new ResourceFileServer(new Texture2D(64, 64).EncodeToPNG(), "full.png", "1"),
            new ResourceFileServer(System.Text.Encoding.UTF8.GetBytes(leaf.GetJson().ToString()), "exec.json", "2"));
        Task washing = new Task { name = "Mycie rąk" };
        washing.pictograms.Add(new TaskPictogram(leaf));
        ServerResource task = Upload("Zadanie", 3, new ResourceFileServer(System.Text.Encoding.UTF8.GetBytes(washing.GetJson().ToString()), "task.json", "2"));
        // The custom-pictogram count is taken before the downloads so exactly one added copy can
        // be checked.
        int customs = Data.customData.customPictograms.Count;

        Download(table);
        Download(pictogram);
        Assert.True(Download(task));

        // The downloaded table is added beside the existing one, giving two tables named
        // "Standard".
        Assert.Equal(2, UserConfig.GetCommunicationTables().Count(t => t.name == "Standard"));
        Pictogram copy = Data.customData.customPictograms.Values.Last();
        Assert.Equal(customs + 1, Data.customData.customPictograms.Count);
        Assert.Equal(leaf.GetName(), copy.GetName());
        // The copy's 50-size image is written after the download returns, hence the wait.
        Frames(() => File.Exists(ImageUtility.GetCustomImagePath(copy.image, ImageUtility.ImageSize._50)));
        JSONObject templates = new JSONObject(File.ReadAllText(PathOf("Tasks", "templates")));
        Assert.Equal("Mycie rąk", templates[0]["name"].str);
        // The task template keeps the leaf's id as its first pictogram.
        Assert.Equal(leaf.id, (int)templates[0]["pictograms"][0]["pictogram"].f);
    }

    [Fact]
    public void ResourceAboveTheCloudSpaceIsNotSent()
    {
        StartRegistered();
        // Only 10 bytes stay below the limit, so a 20-byte resource must be refused locally with a
        // dialog and no AddSingleResource request.
        Resources_Mine.Instance.freeSpace = Resources_Mine.Instance.maxSpace - 10;
        View_Resources.Instance.SendResourceToServer("Kot", "", 2, new byte[20], "kot.dat", "2", b => { }, 20);

        Dialog<Information>();
        Assert.Null(Received("AddSingleResource"));
    }

    // --- Messenger (job 38) ---

    Sub_Mailer OpenMailer()
    {
        View_Menu.Instance.GoToResources();
        View_Resources.Instance.EnableMailer();
        // The mailer is cast to Sub_Mailer; a different mailer type would give null.
        return View_Resources.Instance.mailer as Sub_Mailer;
    }

    static ChatUnitExpendable[] Units(ChatController chat)
    {
        // Units come in hierarchy order, so index 0 is the first shown message.
        return chat.container.GetComponentsInChildren<ChatUnitExpendable>();
    }

    [Fact]
    public void ChatShowsTheConversationAndSendsText()
    {
        StartRegistered();
        // Cleared so that Single below sees only this test's push.
        OneSignal.Posted.Clear();
        Post("AddMessage", "from_user", "8", "to_user[]", "7", "content", "Cześć Ola");
        Sub_Mailer mailer = OpenMailer();
        ChatController chat = mailer.chat;
        Frames(() => Units(chat).Length == 1);

        // The contact label shows the sender's name with a count of one message.
        Assert.Equal("Jan [1]", mailer.container.GetComponentInChildren<MessangerClient_Prefab>().label.text);
        Assert.Equal("Cześć Ola", Units(chat)[0].contentUI.text);
        // A received message has no delete button, while the user's own reply does.
        Assert.False(Units(chat)[0].deleteButton.activeSelf);
        Assert.Contains("\"client\":\"8\"", File.ReadAllText(PathOf("receivedMessages.cfg")));

        chat.fastResponseIF.text = "Dzień dobry";
        chat.SendText();
        Frames(() => Units(chat).Length == 2);

        AppServer.Message sent = server.Messages.Last();
        // The reply goes from user 7 to user 8 with the typed text; the push carries user 8's push
        // id and from = 7.
        Assert.Equal((7, 8, "Dzień dobry"), (sent.From, sent.To, sent.Content));
        Assert.True(Units(chat)[1].deleteButton.activeSelf);
        Dictionary<string, object> push = OneSignal.Posted.Single();
        Assert.Equal(new List<string>() { "os-8" }, push["include_player_ids"]);
        Assert.Equal(7, ((Dictionary<string, object>)push["data"])["from"]);
    }

    [Fact]
    public void ChatPagesGoBackToOlderMessages()
    {
        StartRegistered();
        // Twelve messages m0 to m11 from Jan.
        for (int i = 0; i < 12; i++)
            Post("AddMessage", "from_user", "8", "to_user[]", "7", "content", "m" + i);
        ChatController chat = OpenMailer().chat;
        Frames(() => Units(chat).Length == 10);
        // The first page holds the ten newest, m2 to m11, labelled "0-10", with m2 first.
        Assert.Equal("0-10", chat.messagesRange.text);
        Assert.Equal("m2", Units(chat)[0].contentUI.text);

        // The next page holds the remaining two, m0 and m1, labelled "10-12".
        chat.ShowNext();
        Frames(() => Units(chat).Length == 2);
        Assert.Equal("10-12", chat.messagesRange.text);
        Assert.Equal(new[] { "m0", "m1" }, Units(chat).Select(u => u.contentUI.text));
    }

    [Fact]
    public void ComposerSendsToChosenContactsWithResources()
    {
        StartRegistered();
        // Ewa is added as a second friend and has no push id.
        server.AddUser(9, "ewa", "Ewa");
        server.AddFriendship(7, 9);
        bool? uploaded = null;
        // The first resource uploaded on this server, so its id is expected to be 1 in the
        // messages.
        View_Resources.Instance.SendResourceToServer("Tablica", "", 2, new byte[] { 1, 2, 3 }, "tablica.dat", "2", b => uploaded = b, 3);
        Frames(() => uploaded != null);
        Sub_Mailer mailer = OpenMailer();
        // Waits until the chat has an address and the corner loader is hidden, so the conversation
        // has loaded.
        Frames(() => mailer.chat.currentAddress != null && !StaticElements.Instance.cornerLoader.activeSelf);

        mailer.chat.OpenComposer();
        MailComposer composer = mailer.mailComposer;
        composer.AddContact();
        Choose("Ewa");
        composer.AddResource();
        Choose("Tablica");
        Assert.Equal("Tablica", composer.resourcesContainter.GetComponentInChildren<UniversalResource>().label.text);
        composer.titleIF.text = "Plan";
        composer.contentIF.text = "Nowa tablica";
        composer.Accept();
        Frames(() => !composer.gameObject.activeSelf);

        // The composer starts with the open chat's contact 8 and Ewa is added, so one message goes
        // to each recipient, in that order.
        Assert.Equal(new[] { 8, 9 }, server.Messages.Select(m => m.To));
        Assert.All(server.Messages, m => Assert.Equal(("Plan", "Nowa tablica", 1), (m.Title, m.Content, m.ResourceIds.Single())));
    }

    [Fact]
    public void PictogramSentenceIsSentAsAPicture()
    {
        StartRegistered();
        Post("AddMessage", "from_user", "8", "to_user[]", "7", "content", "Co robisz?");
        ChatController chat = OpenMailer().chat;
        Frames(() => Units(chat).Length == 1);

        // Opens the picker for a sentence; two leaf pictograms are picked by name.
        chat.SendPecsSentence();
        int[] ids = Data.pictograms.Values.Where(p => p.Children.Count == 0 && p.id != 0).Select(p => p.id).Take(2).ToArray();
        PickNamed(ids);
        Frames(() => Units(chat).Length == 2);

        AppServer.Message sent = server.Messages.Last();
        // The message text is each name preceded by a space, with surrounding newlines trimmed; an
        // image file is attached too.
        Assert.Equal(string.Concat(ids.Select(id => " " + Data.pictograms[id].GetName())), sent.Content.Trim('\n'));
        Assert.NotEqual("", sent.File);
        Frames(() => Units(chat)[1].sentenceImage.sprite != null);
    }

    [Fact]
    public void DeletingOwnMessageRemovesItFromTheChat()
    {
        StartRegistered();
        Post("AddMessage", "from_user", "8", "to_user[]", "7", "content", "Pytanie");
        // Posted as user 7, so the second unit is the user's own message and can be deleted.
        Post("AddMessage", "from_user", "7", "to_user[]", "8", "content", "Pomyłka");
        ChatController chat = OpenMailer().chat;
        Frames(() => Units(chat).Length == 2);

        // Deleting removes the unit locally and the message on the server.
        Units(chat)[1].Delete();
        Frames(() => Units(chat).Length == 1);

        Assert.Equal("Pytanie", Units(chat)[0].contentUI.text);
        Assert.DoesNotContain(server.Messages, m => m.Content == "Pomyłka");
    }

    [Fact]
    public void DeletingAFriendRemovesTheContact()
    {
        StartRegistered();
        View_Menu.Instance.GoToResources();
        // Jan is the only contact, so one unit is expected before deletion and none after.
        Frames(() => Resources_Mine.Instance.contactsContainer.childCount == 1);
        ContactUnit jan = Resources_Mine.Instance.contactsContainer.GetComponentInChildren<ContactUnit>();
        Assert.Equal("Jan", jan.title.text);

        jan.DeleteContact();
        AcceptYesNo();
        // A yes/no prompt confirms the deletion and an information dialog follows it.
        Dialog<Information>();
        Frames(() => Resources_Mine.Instance.contactsContainer.childCount == 0);

        Assert.Empty(server.Users[7].Friends);
    }

    [Fact]
    public void NewMessageIsFoundByPollingAndMarked()
    {
        StartRegistered();
        Post("AddMessage", "from_user", "8", "to_user[]", "7", "content", "Jesteś?");
        GameObject button = MessangerService.Instance.newMessageButton;
        // The message is found only by polling, so up to 700 frames are allowed.
        Frames(() => button.activeSelf, 700);
        Assert.Equal("7", Received("CheckForNewMessage").Field("user"));
        // Pending messages are keyed by the sender's id.
        Assert.Equal(new[] { "8" }, MessangerService.newMessages.Keys);

        // Acting on the button opens the mailer, marks Jan's conversation and empties the pending
        // messages.
        MessangerService.Instance.NewMessageAction();
        Sub_Mailer mailer = View_Resources.Instance.mailer as Sub_Mailer;
        Frames(() => Units(mailer.chat).Length == 1);
        Assert.True(mailer.container.GetComponentInChildren<MessangerClient_Prefab>().right_sign.gameObject.activeSelf);
        Assert.Equal(new[] { "8" }, mailer.markedNewConversations);
        Assert.Empty(MessangerService.newMessages);

        // Read now: a reload of the conversations keeps no stale mark.
        mailer.GetReceived(false);
        // Waits for the reload to finish before checking the marks and the button.
        Frames(() => !StaticElements.Instance.cornerLoader.activeSelf);
        Assert.Empty(mailer.markedNewConversations);
        Assert.False(button.activeSelf);
    }

    [Fact]
    public void ReplyAfterReadingCanAddContactsAndResources()
    {
        StartRegistered();
        Sub_Mailer mailer = OpenMailer();
        MailComposer composer = mailer.mailComposer;
        // Built locally, so reading needs no server; from_user_id "8" is what the reply addresses.
        MessageServer message = new MessageServer() { id = 1, content = "Cześć", title = "", from_user = "Jan", from_user_id = "8" };
        composer.EnableRead(message);
        // A read-only message cannot have contacts added until Response switches to a reply.
        Assert.False(composer.plus_client.interactable);

        composer.Response();

        Assert.True(composer.plus_client.interactable);
        Assert.True(composer.plus_resource.interactable);
        Assert.Equal(new[] { "8" }, composer.contacts);
    }

    [Fact]
    public void ClientListFailureIsReported()
    {
        StartRegistered();
        // With the server stopped, the client list request fails and a dialog with the translated
        // error title must appear.
        server.Stop();
        View_SendMessage.Instance.Accept();

        Information info = Dialog<Information>();
        Assert.Equal(TextTranslationModule.GetWord("Błąd"), info.title.text);
    }

    [Fact]
    public void PickerEmptiedOfLikesAndDislikesLeavesNoneToRead()
    {
        StartRegistered();
        View_Menu.Instance.GoToPassport();
        View_Passport passport = View_Passport.Instance;
        View_PickElements picker = View_PickElements.Instance;
        // The same steps run for both the like and the dislike list.
        foreach (System.Action add in new System.Action[] { passport.AddLikeElement, passport.AddNotLikeElement })
        {
            add();
            Pick(1);
            add();
            // choosenGO[0] is the one picked item; tapping it deselects it before Complete.
            Tap(picker.choosenGO[0].GetComponent<ContainerElement>());
            picker.Complete();
            add();
            // Reopened, the picker must show nothing chosen, so nothing is left to read.
            Assert.Empty(picker.choosenGO);
            picker.Decline();
        }
    }

    // --- Messenger, login and statistics when the server fails or answers late ---

    [Fact]
    public void ChatClosedBeforeTheAnswerStillSendsThePush()
    {
        StartRegistered();
        Post("AddMessage", "from_user", "8", "to_user[]", "7", "content", "Cześć Ola");
        ChatController chat = OpenMailer().chat;
        Frames(() => Units(chat).Length == 1);
        OneSignal.Posted.Clear();
        chat.fastResponseIF.text = "Pa";
        chat.SendText();
        // The chat closes right after sending, before the server answers.
        chat.Disable();

        // The push must still be posted once, to user 8, and nothing may land in errors.
        Frames(() => OneSignal.Posted.Count == 1);
        Assert.Equal(new List<string>() { "os-8" }, OneSignal.Posted[0]["include_player_ids"]);
        Assert.Empty(errors);
    }

    [Fact]
    public void ComposerKeepsAMessageThatFailedToSend()
    {
        StartRegistered();
        Sub_Mailer mailer = OpenMailer();
        Frames(() => mailer.chat.currentAddress != null && !StaticElements.Instance.cornerLoader.activeSelf);
        mailer.chat.OpenComposer();
        MailComposer composer = mailer.mailComposer;
        composer.contentIF.text = "Nowa tablica";
        // The server stops only after the composer is filled, so the send itself fails.
        server.Stop();
        composer.Accept();

        Dialog<Information>();
        // After the failure the composer stays open, keeping contact 8 and the typed text.
        Assert.True(composer.gameObject.activeSelf);
        Assert.Equal(new[] { "8" }, composer.contacts);
        Assert.Equal("Nowa tablica", composer.contentIF.text);
    }

    [Fact]
    public void ClientListRefusedByTheServerIsReported()
    {
        StartRegistered();
        // With user 7 removed, the server refuses the client list and its message is shown
        // verbatim.
        server.Users.Remove(7);
        View_SendMessage.Instance.Accept();

        Assert.Equal("Nie ma takiego użytkownika.", Dialog<Information>().message.text);
    }

    [Fact]
    public void FailedLoginOnANewDeviceFreesTheButtons()
    {
        StartAtRegistration();
        RegisterSerial.Instance.Disable();
        View_Login.Instance.Show();
        // Login on a device with no stored user fails; both login and exit buttons must become
        // usable again.
        server.Stop();
        View_Login.Instance.LoginButton();
        Accept("jan");

        Dialog<Information>();
        Assert.True(View_Login.Instance.loginBtn.interactable);
        Assert.True(View_Login.Instance.exitBtn.interactable);
    }

    [Fact]
    public void StatisticAddedDuringAnUploadIsKept()
    {
        StartServer();
        StartApp(demo: true);
        ServerStatistics statistics = ServerStatistics.Instance;
        // The test takes the place of the five-second timer.
        statistics.StopCoroutine("SyncedSend");
        for (int i = 0; i < 10; i++)
            statistics.AddStatistic("pictogram_add", "p" + i);
        statistics.SendStatistics();
        // Added while the upload of the ten is still in flight.
        statistics.AddStatistic("pictogram_add", "late");

        // Exactly ten pictogram_add entries reach the server and only "late" stays queued, so the
        // entry added during sending is neither lost nor sent.
        Frames(() => statistics.statisticsList.Count <= 1);
        Assert.Equal(10, server.Statistics.Count(s => s.Action == "pictogram_add"));
        Assert.Equal(new[] { "late" }, statistics.statisticsList.Select(u => u.message));
    }

    [Fact]
    public void MessageDateIsReadOnAnyCalendar()
    {
        StartApp(demo: true);
        System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
        // ar-SA uses a non-Gregorian default calendar, so a date read with the current culture
        // would differ from 2024-05-01.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("ar-SA");
        try
        {
            // A MessageUnit is built by hand with its own date and message Text objects, outside
            // any chat.
            GameObject go = new GameObject("Message", typeof(RectTransform), typeof(Image), typeof(LayoutElement));
            MessageUnit unit = go.AddComponent<MessageUnit>();
            unit.date = new GameObject("Date").AddComponent<Text>();
            unit.message = new GameObject("Text").AddComponent<Text>();
            unit.Initialize(new JSONObject("{\"date\":\"2024-05-01 10:20:30\",\"content\":\"Hej\"}"), true);

            // The expected text is formatted under the same culture, so the check is that the
            // stored date was read as 1 May 2024 10:20:30, with a period appended.
            Assert.Equal(new System.DateTime(2024, 5, 1, 10, 20, 30).ToString("MMMM dd, yyyy HH:mm:ss") + ".", unit.date.text);
        }
        finally
        {
            // The original culture comes back even on failure, so later tests are unaffected.
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
    }
}
