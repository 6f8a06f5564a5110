// The start's scene part: the virtual mouse, the eye tracker's frame, the on-screen keyboard and switch scanning.
using Cyrorix;
using PELVIREX;
using PELVIREX.UI.Dialogs;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>
    /// Builds the input aids on the canvas: the virtual mouse, the eye tracker's frame and the
    /// keyboard prefabs, and gives the scene's TimeButtonsSelector a blank outline sprite.
    /// </summary>
    public static void Devices()
    {
        VirtualMouse mouse = Ui.Add<VirtualMouse>("VirtualMouse", canvas.transform);
        mouse.canvas = canvas;
        mouse.workspace = canvas.GetComponent<RectTransform>();
        mouse.fillImage0 = CursorImage("Fill0", mouse.transform);
        mouse.fillImage1 = CursorImage("Fill1", mouse.transform);
        // FindObjectsOfTypeAll also returns inactive objects; at least one GCScrollHelper must
        // exist or indexing [0] throws. Each bound event of the mouse is forwarded to the helper
        // method for the same side, with its argument passed through.
        GCScrollHelper scrollHelper = (GCScrollHelper)Resources.FindObjectsOfTypeAll(typeof(GCScrollHelper))[0];
        UnityEventTools.AddPersistentListener(mouse.OnBoundUp, scrollHelper.OnBoundUp);
        UnityEventTools.AddPersistentListener(mouse.OnBoundDown, scrollHelper.OnBoundDown);
        UnityEventTools.AddPersistentListener(mouse.OnBoundLeft, scrollHelper.OnBoundLeft);
        UnityEventTools.AddPersistentListener(mouse.OnBoundRight, scrollHelper.OnBoundRight);

        TobiiEyeTracker eyes = Ui.Go("TobiiEyeTracker").AddComponent<TobiiEyeTracker>();
        // The eye frame is a cursor-style image on the canvas, hidden at start.
        eyes.frame = CursorImage("EyesFrame", canvas.transform).rectTransform;
        eyes.frame.gameObject.SetActive(false);

        Object.FindObjectOfType<TimeButtonsSelector>().outlineSprite = BlankSprite();

        KeyboardPrefab();
    }

    /// <summary>
    /// Cursor images take no raycasts, so they never block pointer events on the UI beneath them,
    /// and use the Filled type so their fillAmount can show partial fill.
    /// </summary>
    static Image CursorImage(string name, Transform parent)
    {
        Image image = Ui.Image(name, parent);
        image.raycastTarget = false;
        image.type = Image.Type.Filled;
        return image;
    }

    /// <summary>
    /// Builds the line and key prefabs first, then the MyKeyboard prefab whose Keyboard receives
    /// them as linePrefab and keyPrefab.
    /// </summary>
    static void KeyboardPrefab()
    {
        GameObject line = Ui.Prefab("Prefabs/KeyboardLine", go => go.AddComponent<HorizontalLayoutGroup>());
        GameObject key = Ui.Prefab("Prefabs/KeyboardKey", go =>
        {
            go.AddComponent<Image>();
            Key k = go.AddComponent<Key>();
            k.aspectRatioFitter = go.AddComponent<AspectRatioFitter>();
            k.imagefield = Ui.Image("Image", go.transform);
            // The key's image and text take no raycasts, so presses land on the key object itself
            // and reach its EventTrigger.
            k.imagefield.raycastTarget = false;
            k.textfield = Ui.Text("Text", go.transform);
            k.textfield.raycastTarget = false;
            EventTrigger trigger = go.AddComponent<EventTrigger>();
            trigger.triggers.Add(Trigger(EventTriggerType.PointerDown, k.MouseDown));
            trigger.triggers.Add(Trigger(EventTriggerType.PointerUp, k.MouseUp));
            // clickEvent is wired to the key's own Click, with the event's argument passed on.
            UnityEventTools.AddPersistentListener(k.clickEvent, k.Click);
        });

        Ui.Prefab("Prefabs/MyKeyboard", go =>
        {
            go.AddComponent<Image>();
            MyKeyboard my = go.AddComponent<MyKeyboard>();
            my.textField = Ui.Input("Text", go.transform);
            Click(Ui.Button("Accept", go.transform), my.Accept);
            Click(Ui.Button("Cancel", go.transform), my.Cancel);

            Keyboard keyboard = Ui.Add<Keyboard>("Keyboard", go.transform);
            Stretch(keyboard.GetComponent<RectTransform>(), 0f, 0f, 1f, 0.8f);
            keyboard.size = Ui.Image("Size", keyboard.transform).rectTransform;
            Stretch(keyboard.size, 0f, 0f, 1f, 1f);
            keyboard.keysrt = Ui.Add<VerticalLayoutGroup>("Keys", keyboard.transform).GetComponent<RectTransform>();
            keyboard.linePrefab = line;
            keyboard.keyPrefab = key;
            AdditionalKeyboard additional = Ui.Add<AdditionalKeyboard>("AdditionalKeyboard", keyboard.transform, false);
            Stretch(additional.GetComponent<RectTransform>());
            additional.container = additional.transform;
            keyboard.additionalkeyboard = additional;
            my.keyboard = keyboard;
        });
    }
}
