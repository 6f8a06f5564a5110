/*
 * Drives the app's device features through the engine host's fakes: the pointer moved by keys, BLE
 * packets and screen edges, eye control, switch scanning, the on-screen keyboard, speech, camera
 * and microphone. Each test starts the app and picks variants through the settings rows as a user
 * would. It then advances frames with EngineHost.Step and checks positions, outlines, dialogs or
 * saved output. The fakes are static, so the constructor resets them before every test. The
 * helpers below build buttons on the canvas, hold keys for a count of frames and press on-screen
 * keys by their label.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BLE;
using Crosstales.RTVoice;
using Crosstales.RTVoice.Model;
using PELVIREX;
using PELVIREX.UI.Dialogs;
using Tobii.Gaming;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class DevicesTests : AppTest
{
    public DevicesTests()
    {
        // The host's fake speaker, cameras, microphones, eye tracker and BLE link are static and
        // outlive a test, so each is emptied or switched off here; without this one test's plugged
        // camera or voice list would leak into the next.
        Speaker.Spoken.Clear();
        Speaker.Voices.Clear();
        // Two known voices in a fixed order; the speech tests expect exactly these as the voices
        // setting's variants, with English at index 1.
        Speaker.Voices.Add(new Voice("Polski", "pl-PL"));
        Speaker.Voices.Add(new Voice("English", "en-US"));
        WebCamTexture.HostDevices = new List<(string name, Texture2D frame)>();
        Microphone.HostDevices = new List<string>();
        TobiiAPI.HostTrackerPresent = false;
        BleDevice.Stop();
    }

    // The scene of a full edition after a registered user's login: no login path, the settings rows built.
    void StartFull()
    {
        EngineHost.BuildScene(() =>
        {
            Scene.Core(false);
            Scene.SettingsPanel();
            Scene.StartScreens();
            Scene.Shared();
            Scene.Devices();
            View_Login.Instance.gameObject.SetActive(false);
        });
        // Choose reads the row from Settings.self.instances, so the scene is stepped until the
        // virtualMouse row exists before any choice is made.
        Frames(() => Settings.self.instances.ContainsKey("virtualMouse"));
    }

    // A variant chosen on the settings screen's row.
    static void Choose(string setting, int variant)
    {
        // Calls the dropdown's change handler directly, so the variant takes effect as if picked
        // on screen; a row that is not built yet fails the lookup.
        Settings.self.instances[setting].GetComponent<DropdownSet>().OnValueChange(variant);
    }

    static Button NewButton(string name, float x, float y, System.Action onClick)
    {
        // Puts a 200 by 100 button on the shared canvas at screen point (x, y), so a test knows
        // where the pointer must be to rest on it.
        Button button = Ui.Button(name, Scene.canvas.transform);
        RectTransform rt = button.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(200, 100);
        rt.position = new Vector3(x, y, 0);
        // The lambda wraps onClick because UnityEvent listeners take a UnityAction, not a
        // System.Action.
        button.onClick.AddListener(() => onClick());
        return button;
    }

    static void Hold(KeyCode key, int frames)
    {
        // Keeps the key down for the given number of frames, then releases it and runs one more
        // frame so the release is seen before the next check; Hold(KeyCode.D, 10) therefore takes
        // 11 frames.
        EngineHost.SetKey(key, true);
        EngineHost.Step(frames);
        EngineHost.SetKey(key, false);
        EngineHost.Step();
    }

    static bool Informed(string message)
    {
        // True when any open Information dialog shows exactly this text.
        return Object.FindObjectsOfType<Information>().Any(i => i.message.text == message);
    }

    // Job 43: the joystick's keys move the pointer onto a button and resting on it clicks it.
    [Fact]
    public void JoystickKeysMoveThePointerAndDwellClicks()
    {
        StartApp(demo: true);
        int clicks = 0;
        // The button sits at (50, 610), near where the key moves below leave the pointer.
        NewButton("Target", 50, 610, () => clicks++);
        // The shortest dwell time, so a resting click falls within the frame counts checked below.
        Settings.self.Set("mouseSelectTime min");
        Choose("virtualMouse", 1);
        Assert.True(VirtualMouse.IsReady());
        // The pointer starts at (0, 720); every key move below is measured from there.
        Assert.Equal(new Vector3(0, 720, 0), VirtualMouse.VirtualPosition);

        // The expected positions amount to 5 units per frame a key is held: 10 frames of D give x
        // 50, 20 of S take y from 720 to 620, and 2 of W add 10 back to 630.
        Hold(KeyCode.D, 10);
        Assert.Equal(new Vector3(50, 720, 0), VirtualMouse.VirtualPosition);
        Hold(KeyCode.S, 20);
        Assert.Equal(new Vector3(50, 620, 0), VirtualMouse.VirtualPosition);
        Hold(KeyCode.W, 2);
        Assert.Equal(new Vector3(50, 630, 0), VirtualMouse.VirtualPosition);

        // Resting on the button gives no click within 20 frames; the click comes within the next
        // 20, and 60 more frames on the button add no second click.
        EngineHost.Step(20);
        Assert.Equal(0, clicks);
        Frames(() => clicks > 0, 20);
        EngineHost.Step(60);
        Assert.Equal(1, clicks);
    }

    // Job 43: with the BLE joystick chosen, its packets move the pointer until a stop packet; keys do not.
    [Fact]
    public void BlePacketsMoveThePointer()
    {
        StartApp(demo: true);
        Choose("virtualMouse", 1);
        // ctrlWith variant 1 hands the pointer to the BLE joystick, which starts the BLE listener.
        Choose("ctrlWith", 1);
        Assert.True(BleDevice.IsListening);

        // Each motion packet keeps moving the pointer until the three-byte stop packet; by the
        // expected positions, B:2 moves right 50 units over 10 frames and B:1 down 20 over 4, the
        // same 5 units per frame as the keys.
        BleDevice.HostReceive(Encoding.ASCII.GetBytes("B:2"));
        EngineHost.Step(10);
        BleDevice.HostReceive(new byte[] { 0, 0, 0 });
        EngineHost.Step(10);
        Assert.Equal(new Vector3(50, 720, 0), VirtualMouse.VirtualPosition);

        BleDevice.HostReceive(Encoding.ASCII.GetBytes("B:1"));
        EngineHost.Step(4);
        BleDevice.HostReceive(new byte[] { 0, 0, 0 });
        // With BLE in control the D key is ignored, so x stays at 50.
        Hold(KeyCode.D, 10);
        Assert.Equal(new Vector3(50, 700, 0), VirtualMouse.VirtualPosition);
    }

    // Job 43: pushing the pointer against the screen's bottom edge scrolls the nearest scrolling grid after the select time.
    [Fact]
    public void EdgeScrollingScrollsTheNearestGrid()
    {
        StartApp(demo: true);
        // A scrolling grid of 60 pictograms; its ScrollRect starts at the top, normalized position
        // 1.
        GridContainer grid = Scene.Grid("DevicesGrid", Scene.canvas.transform, Scene.gridCell);
        grid.Init("devicesGrid", id => Data.pictograms.Values.Cast<object>().Take(60).ToList(), 0, 2, 2, GridContainer.SpacingSize.small, o => { }, 0, false, null, GridContainer.PaginationStyle.scroll);
        ScrollRect scroll = grid.content.parent.GetComponent<ScrollRect>();
        Settings.self.Set("mouseSelectTime min");
        // mouseAutoReturn variant 2 puts the pointer at (640, 0), the middle of the bottom edge,
        // as the next assertion checks.
        Choose("mouseAutoReturn", 2);
        Choose("virtualMouse", 1);
        Assert.Equal(new Vector3(640, 0, 0), VirtualMouse.VirtualPosition);
        Assert.Equal(1f, scroll.verticalNormalizedPosition);

        // Holding S pushes the pointer against the bottom edge: nothing scrolls for the first 20
        // frames, scrolling starts within the next 20, and it goes on each frame while the key is
        // down.
        EngineHost.SetKey(KeyCode.S, true);
        EngineHost.Step(20);
        Assert.Equal(1f, scroll.verticalNormalizedPosition);
        Frames(() => scroll.verticalNormalizedPosition < 1f, 20);
        float scrolled = scroll.verticalNormalizedPosition;
        EngineHost.Step();
        Assert.True(scroll.verticalNormalizedPosition < scrolled);
        // After the release and two frames to settle, five more frames leave the position
        // unchanged, so scrolling stops with the key.
        EngineHost.SetKey(KeyCode.S, false);
        EngineHost.Step(2);
        scrolled = scroll.verticalNormalizedPosition;
        EngineHost.Step(5);
        Assert.Equal(scrolled, scroll.verticalNormalizedPosition);
    }

    // Job 43: eye control needs the licence's module; the licence grants none, so the choice is refused.
    [Fact]
    public void EyeControlIsRefusedWithoutTheLicenceModule()
    {
        StartFull();
        // The fake tracker is present, so the refusal comes from the licence, not from a missing
        // device.
        TobiiAPI.HostTrackerPresent = true;

        // After the refusal the setting is back at variant 0 and IfEyes stays false.
        Choose("virtualMouse", 3);
        EngineHost.Step();

        Assert.True(Informed("Twoja licencja nie posiada funkcji sterowania wzrokiem."));
        Assert.Equal(0, Settings.GetVariantsObjCurrentID("virtualMouse"));
        Assert.False(VirtualMouse.IfEyes());
    }

    static Key KeyOf(string text)
    {
        // Single fails when no on-screen key, or more than one, shows this label, so a tap never
        // picks between duplicates.
        return Object.FindObjectsOfType<Key>().Single(k => k.textfield.text == text);
    }

    static void Tap(string text, int frames = 1)
    {
        GameObject key = KeyOf(text).gameObject;
        // The mouse button is held down across the press so the key sees a press lasting the given
        // number of frames; a large count, as in Tap("a", 70), makes a long press.
        EngineHost.SetMouseButton(0, true);
        ExecuteEvents.Execute(key, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
        EngineHost.Step(frames);
        // Release and one more frame let the key act on pointer-up before the caller checks the
        // text.
        ExecuteEvents.Execute(key, new PointerEventData(EventSystem.current), ExecuteEvents.pointerUpHandler);
        EngineHost.SetMouseButton(0, false);
        EngineHost.Step();
    }

    // Job 44: keys type, shift makes one capital, backspace removes, a long press offers the diacritics, accept returns the text.
    [Fact]
    public void OnScreenKeyboardTypesAndReturnsTheText()
    {
        StartApp(demo: true);
        string accepted = null;
        // The keyboard opens with "Al" already typed, so each tap appends to it.
        MyKeyboard.Create("Al", s => accepted = s);
        EngineHost.Step();
        MyKeyboard keyboard = MyKeyboard.currentKeyboard;

        // a gives "Ala"; shift then k gives "AlaK", and shift applies to that one letter only, so
        // o stays lower case.
        Tap("a");
        Tap("⇧");
        Tap("k");
        Tap("o");
        Assert.Equal("AlaKo", keyboard.textField.text);
        // Backspace leaves "AlaK"; the 70-frame press on a then opens the diacritics row instead
        // of typing a.
        Tap("⌫");
        Tap("a", 70);
        Assert.Equal("AlaK", keyboard.textField.text);
        Assert.True(keyboard.keyboard.additionalkeyboard.gameObject.activeSelf);

        Tap("ą");
        Assert.Equal("AlaKą", keyboard.textField.text);
        Assert.False(keyboard.keyboard.additionalkeyboard.gameObject.activeSelf);
        Assert.DoesNotContain(Object.FindObjectsOfType<Key>(), k => k.textfield.text == "ą");

        keyboard.Accept();
        EngineHost.Step();
        Assert.Equal("AlaKą", accepted);
        Assert.Null(MyKeyboard.currentKeyboard);
        // Unity's overloaded == reports a destroyed object as null while the C# reference itself
        // is not null, so Assert.Null would not see the keyboard's destruction.
        Assert.True(keyboard == null);
    }

    // Job 44: a text field opens the on-screen keyboard only when the cyrorixKeyboard setting says so.
    [Fact]
    public void KeyboardFieldFollowsTheSetting()
    {
        StartApp(demo: true);
        string answer = null;
        PopUpText.Create("Imię", "Wpisz imię", null, s => answer = s, "Al");
        PopUpText popUp = Object.FindObjectOfType<PopUpText>();
        // By default a click on the field opens no on-screen keyboard and leaves the field
        // enabled.
        ExecuteEvents.Execute(popUp.iField.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        Assert.True(MyKeyboard.currentKeyboard == null);
        Assert.True(popUp.iField.enabled);

        // cyrorixKeyboard variant 0 turns the on-screen keyboard on: the click then opens it and
        // disables the field, so typing goes through the keys.
        Choose("cyrorixKeyboard", 0);
        ExecuteEvents.Execute(popUp.iField.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        Assert.NotNull(MyKeyboard.currentKeyboard);
        Assert.False(popUp.iField.enabled);
        EngineHost.Step();
        Tap("a");
        // Accepting writes "Ala" back into the field; the pop-up's own accept then passes it to
        // the caller.
        MyKeyboard.currentKeyboard.Accept();
        Assert.Equal("Ala", popUp.iField.text);
        popUp.AcceptAction();
        Assert.Equal("Ala", answer);
    }

    static List<Button> ScanButtons(List<int> clicks)
    {
        List<Button> buttons = new List<Button>();
        for (int i = 0; i < 3; i++)
        {
            // Each closure needs its own copy of i; capturing the loop variable would give every
            // listener the final value 3.
            int id = i;
            // Three buttons in a row at x 200, 450 and 700, y 300, each recording its index when
            // clicked.
            buttons.Add(NewButton("Scan" + i, 200 + 250 * i, 300, () => clicks.Add(id)));
        }
        return buttons;
    }

    static string Outlined()
    {
        // The name of the object carrying the scan outline, or null when nothing is outlined.
        OutlineObject outline = Object.FindObjectOfType<OutlineObject>();
        return outline == null ? null : outline.name;
    }

    // Job 45 from the start: the dialog over the menu takes the scan and the switch answers it; then the outline moves
    // over the menu's buttons every switch_speed seconds, passing hidden ones, and the switch opens the outlined screen.
    [Fact]
    public void SwitchScanningAnswersTheDialogAndOpensAScreenFromTheMenu()
    {
        StartApp(demo: true);
        // virtualMouse variant 2 is switch scanning; switch_color 1 gives a green outline drawn 2
        // units wide.
        Choose("virtualMouse", 2);
        Choose("switch_color", 1);
        EngineHost.Step(2);

        // The startup Information dialog takes the scan first, with its Accept button outlined.
        Transform outline = Object.FindObjectOfType<Information>().transform.Find("Accept/outline_image");
        Assert.Equal(Color.green, outline.GetComponent<Image>().color);
        Assert.Equal(new Vector2(2, 2), outline.GetComponent<Outline>().effectDistance);
        // One Space press acts as the switch and answers the dialog.
        Hold(KeyCode.Space, 1);
        Assert.Null(Object.FindObjectOfType<Information>());

        EngineHost.Step();
        Assert.Equal("SentenceMaker", Outlined());
        // With Book hidden, the outline stays on SentenceMaker through 29 frames and is on
        // ShowBook two frames later, so one scan step lasts about 30 frames.
        View_Menu.Instance.mainPanel.Find("Book").gameObject.SetActive(false);
        EngineHost.Step(28);
        Assert.Equal("SentenceMaker", Outlined());
        EngineHost.Step(2);
        Assert.Equal("ShowBook", Outlined());
        // The outline keeps cycling until it reaches ShowTasks; a switch press there opens the
        // task manager and closes the menu.
        Frames(() => Outlined() == "ShowTasks", 200);
        Hold(KeyCode.Space, 1);
        Assert.True(View_TaskManager.Instance.gameObject.activeSelf);
        Assert.False(View_Menu.Instance.gameObject.activeSelf);
    }

    // Job 45: with the reversed switch each press moves the outline and a pause of switch_speed clicks.
    [Fact]
    public void ReversedSwitchMovesOnPressAndClicksOnPause()
    {
        StartApp(demo: true);
        // The startup dialog is accepted by hand so the scan can start on the test's buttons.
        Object.FindObjectOfType<Information>().AcceptAction();
        EngineHost.Step();
        List<int> clicks = new List<int>();
        List<Button> buttons = ScanButtons(clicks);
        Choose("virtualMouse", 2);
        Choose("reversed_switch", 1);

        TimeButtonsSelector.Instance.StartSelector(buttons.ConvertAll(b => b.gameObject));
        // With the reversed switch the outline does not move by itself: after 60 frames it is
        // still on Scan0 and nothing is clicked.
        EngineHost.Step(60);
        Assert.Equal("Scan0", Outlined());
        Assert.Empty(clicks);

        // Two presses move the outline two steps, from Scan0 to Scan2.
        Hold(KeyCode.Space, 1);
        Hold(KeyCode.Space, 1);
        Assert.Equal("Scan2", Outlined());
        // The pause click comes after 20 frames but by 35, and it clicks the outlined button,
        // index 2.
        EngineHost.Step(20);
        Assert.Empty(clicks);
        EngineHost.Step(15);
        Assert.Equal(new List<int> { 2 }, clicks);
    }

    // Job 48: the device's voices become the voices setting; Read speaks with the chosen volume and tempo and reports reading until silenced.
    [Fact]
    public void SpeechReadsWithTheChosenVoiceVolumeAndTempo()
    {
        StartApp(demo: true);
        // The voices row appears only once the speaker's voices are read, so the test waits for
        // it.
        Frames(() => Settings.GetVariantsObj("voices") != null);
        VariantsObj voices = Settings.GetVariantsObj("voices");
        // Each variant is the voice's name with its culture in brackets, in the speaker's order.
        Assert.Equal(new List<string> { "Polski (pl-PL)", "English (en-US)" }, voices.variants);
        Choose("voices", 1);
        // By the expected speech, volume variant 1 gives volume 0.5 and readingTempo variant 2
        // gives rate 1.3.
        Choose("volume", 1);
        Choose("readingTempo", 2);

        SpeakerController.Read("Ala ma kota");
        // Read reports reading at once, and still does two frames later.
        Assert.True(SpeakerController.IsReading());
        EngineHost.Step(2);
        Assert.True(SpeakerController.IsReading());
        Wrapper spoken = Speaker.Spoken.Last();
        Assert.Equal("Ala ma kota", spoken.Text);
        Assert.Equal("English", spoken.Voice.Name);
        Assert.Equal(0.5f, spoken.Volume);
        Assert.Equal(1.3f, spoken.Rate);

        // Silencio ends reading at once; a second Read finishes on its own within 60 frames, and
        // the speaker has been given the text twice.
        SpeakerController.Silencio();
        Assert.False(SpeakerController.IsReading());
        SpeakerController.Read("Ala ma kota");
        EngineHost.Step(60);
        Assert.False(SpeakerController.IsReading());
        Assert.Equal(2, Speaker.Spoken.Count(w => w.Text == "Ala ma kota"));
    }

    // Job 48: when the device's voices change, the saved list is replaced and the chosen voice is found again by name.
    [Fact]
    public void ChangedDeviceVoicesReplaceTheSavedList()
    {
        StartApp(demo: true);
        Frames(() => Settings.GetVariantsObj("voices") != null);
        Choose("voices", 1);
        EngineHost.Step(40);

        // A new voice goes first, so English moves from index 1 to 2; after the reload the saved
        // list is replaced and the chosen voice is matched by name, giving current 2 rather than
        // the old index 1.
        Speaker.Voices.Insert(0, new Voice("Deutsch", "de-DE"));
        Config_CYRORIX.ReloadScene();
        EngineHost.Step();
        Frames(() => Settings.GetVariantsObj("voices") != null && Settings.GetVariantsObj("voices").variants.Count == 3);

        VariantsObj voices = Settings.GetVariantsObj("voices");
        Assert.Equal(new List<string> { "Deutsch (de-DE)", "Polski (pl-PL)", "English (en-US)" }, voices.variants);
        Assert.Equal(2, voices.current);
        SpeakerController.Read("Hello");
        Assert.Equal("English", Speaker.Spoken.Last().Voice.Name);
    }

    // Job 49: without a camera the user is told so and gets nothing; with one, Capture hands over its frame.
    [Fact]
    public void CameraCaptureGivesTheCamerasFrame()
    {
        StartApp(demo: true);
        bool called = false;
        Texture2D picture = null;
        // With no camera, Create returns null and shows the noWebCam warning; the callback runs,
        // with null, only when the warning is accepted.
        Assert.Null(WebCamera.Create(t => { called = true; picture = t; }));
        Information info = Object.FindObjectsOfType<Information>().Single(i => i.message.text == Lang.Get("noWebCam"));
        Assert.False(called);
        info.AcceptAction();
        Assert.True(called);
        Assert.Null(picture);

        // An 8 by 6 frame has 48 pixels, all set to one colour, so the capture's first pixel can
        // be compared.
        Texture2D frame = new Texture2D(8, 6);
        frame.SetPixels32(Enumerable.Repeat(new Color32(200, 10, 10, 255), 48).ToArray());
        WebCamTexture.HostDevices.Add(("Kamera", frame));
        GameObject camera = WebCamera.Create(t => picture = t);
        // Three frames let the preview start before Capture.
        EngineHost.Step(3);
        camera.GetComponent<WebCamera>().Capture();
        EngineHost.Step();

        Assert.Equal(8, picture.width);
        Assert.Equal(6, picture.height);
        Assert.Equal(new Color32(200, 10, 10, 255), picture.GetPixels32()[0]);
        // Capturing closes the preview; the == check relies on Unity's null for destroyed objects.
        Assert.True(camera == null);
    }

    // Job 49: the microphone pop-up records from the plugged microphone and hands over a WAV file under Audios/.
    [Fact]
    public void MicrophoneRecordingSavesAWav()
    {
        StartApp(demo: true);
        // One plugged fake microphone, named so IsRecording can be asked about it.
        Microphone.HostDevices = new List<string> { "Mikrofon" };
        string path = null;
        PopUpMicrophone.Create("Nagraj dźwięk dla wyrażenia.", p => path = p);
        PopUpMicrophone popUp = Object.FindObjectOfType<PopUpMicrophone>();

        // The pop-up's record and stop buttons are clicked through their onClick events, with 30
        // frames of recording in between.
        popUp.recordGO.GetComponent<Button>().onClick.Invoke();
        Assert.True(Microphone.IsRecording("Mikrofon"));
        EngineHost.Step(30);
        popUp.stopGO.GetComponent<Button>().onClick.Invoke();
        EngineHost.Step();

        Assert.False(Microphone.IsRecording("Mikrofon"));
        Assert.Equal(PathOf("Audios"), Path.GetDirectoryName(path));
        byte[] wav = File.ReadAllBytes(path);
        // A WAV file opens with RIFF at byte 0 and WAVE at byte 8, and in the usual 44-byte header
        // bytes 24 to 27 hold the sample rate, here expected as 10000.
        Assert.Equal("RIFF", Encoding.ASCII.GetString(wav, 0, 4));
        Assert.Equal("WAVE", Encoding.ASCII.GetString(wav, 8, 4));
        Assert.Equal(10000, System.BitConverter.ToInt32(wav, 24));
        Assert.True(popUp == null);
    }

    // Job 43: among the scrolling grids of the highest level, the pointer's edge scrolls the nearest one.
    [Fact]
    public void EdgeScrollingTakesTheNearestGridOfTheHighestLevel()
    {
        StartApp(demo: true);
        List<ScrollRect> scrolls = new List<ScrollRect>();
        // Low has order 0 at y 360; Near and Far have order 1 at y 150 and 600. With the pointer
        // at the bottom edge only Near scrolls, while Low, of a lower order, and the farther Far
        // stay at 1.
        foreach ((string name, int order, float y) in new[] { ("Low", 0, 360f), ("Near", 1, 150f), ("Far", 1, 600f) })
        {
            GridContainer grid = Scene.Grid(name, Scene.canvas.transform, Scene.gridCell);
            RectTransform rt = grid.GetComponent<RectTransform>();
            // With both anchors at one point, sizeDelta is the grid's actual size, 400 by 250.
            rt.anchorMin = rt.anchorMax = Vector2.zero;
            rt.sizeDelta = new Vector2(400, 250);
            rt.position = new Vector3(640, y, 0);
            grid.order = order;
            grid.Init(name, id => Data.pictograms.Values.Cast<object>().Take(60).ToList(), 0, 2, 2, GridContainer.SpacingSize.small, o => { }, 0, false, null, GridContainer.PaginationStyle.scroll);
            scrolls.Add(grid.content.parent.GetComponent<ScrollRect>());
        }
        Settings.self.Set("mouseSelectTime min");
        Choose("mouseAutoReturn", 2);
        Choose("virtualMouse", 1);

        EngineHost.SetKey(KeyCode.S, true);
        // S is held until any grid scrolls, for at most 40 frames.
        Frames(() => scrolls.Any(s => s.verticalNormalizedPosition < 1f), 40);
        EngineHost.SetKey(KeyCode.S, false);
        Assert.Equal(new[] { 1f, 1f }, new[] { scrolls[0].verticalNormalizedPosition, scrolls[2].verticalNormalizedPosition });
        Assert.True(scrolls[1].verticalNormalizedPosition < 1f);
    }

    // A control that counts the pointer-ups it gets, as a pressed control needs them to be released.
    class Lifted : MonoBehaviour, IPointerUpHandler
    {
        /// <summary>
        /// The count of OnPointerUp calls this object has received.
        /// </summary>
        public int ups;
        public void OnPointerUp(PointerEventData eventData) { ups++; }
    }

    // Job 43: S moves the pointer down and A left; a pointer that leaves a button for empty space does not dwell-click
    // it, and a joystick press slid off the button still lifts it there.
    [Fact]
    public void PointerKeysLeavingAButtonAndAPressSlidOffIt()
    {
        StartApp(demo: true);
        int clicks = 0;
        // Lifted goes on the button itself, so the pointer-ups sent to the button are counted.
        Lifted button = NewButton("Target", 250, 620, () => clicks++).gameObject.AddComponent<Lifted>();
        Settings.self.Set("mouseSelectTime min");
        Choose("virtualMouse", 1);

        // At 5 units per frame, 40 of D and 20 of S put the pointer at (200, 620), on the button;
        // 40 of A then take it to x 0, off it.
        Hold(KeyCode.D, 40);
        Hold(KeyCode.S, 20);
        Assert.Equal(new Vector3(200, 620, 0), VirtualMouse.VirtualPosition);
        Hold(KeyCode.A, 40);
        Assert.Equal(new Vector3(0, 620, 0), VirtualMouse.VirtualPosition);
        // 60 frames in empty space after leaving the button give no click.
        EngineHost.Step(60);
        Assert.Equal(0, clicks);

        Hold(KeyCode.D, 40);
        // Alpha1 is held as the joystick press while A moves the pointer 50 units left; its
        // release must still reach the button as one pointer-up.
        EngineHost.SetKey(KeyCode.Alpha1, true);
        EngineHost.Step();
        Hold(KeyCode.A, 10);
        EngineHost.SetKey(KeyCode.Alpha1, false);
        EngineHost.Step();
        Assert.Equal(1, button.ups);
    }

    // Job 49: a running preview stays while its camera is plugged; unplugged, it closes with one null and one warning.
    [Fact]
    public void UnpluggingTheCameraClosesThePreviewOnce()
    {
        StartApp(demo: true);
        // Any startup dialogs are accepted so the final check counts only the camera warning.
        foreach (Information info in Object.FindObjectsOfType<Information>())
            info.AcceptAction();
        List<Texture2D> given = new List<Texture2D>();
        WebCamTexture.HostDevices.Add(("Kamera", new Texture2D(8, 6)));
        GameObject camera = WebCamera.Create(t => given.Add(t));
        // With the camera plugged, the preview survives 3 frames and has given nothing yet.
        EngineHost.Step(3);
        Assert.True(camera != null);
        Assert.Empty(given);

        // Removing every device unplugs the camera: within 3 frames the preview is destroyed, the
        // callback has had exactly one null, and exactly one noWebCam warning is open.
        WebCamTexture.HostDevices.Clear();
        EngineHost.Step(3);
        Assert.True(camera == null);
        Assert.Equal(new List<Texture2D> { null }, given);
        Assert.Single(Object.FindObjectsOfType<Information>(), i => i.message.text == Lang.Get("noWebCam"));
    }
}
