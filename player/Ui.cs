// The start's scene part: small builders for the GameObjects a scene file would hold.
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Every builder here goes through Go, so each object it makes carries a RectTransform.
/// </summary>
public static class Ui
{
    public static GameObject Go(string name, Transform parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<RectTransform>();
        // SetParent with false keeps the new object's local values instead of preserving its world
        // position under the parent.
        if (parent != null) go.transform.SetParent(parent, false);
        // Deactivation comes after parenting, so an object asked to be inactive is never active
        // under its parent.
        if (!active) go.SetActive(false);
        return go;
    }

    public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
    {
        return Go(name, parent, active).AddComponent<T>();
    }

    public static Text Text(string name, Transform parent) { return Add<Text>(name, parent); }
    public static Image Image(string name, Transform parent) { return Add<Image>(name, parent); }
    public static Button Button(string name, Transform parent)
    {
        Button b = Add<Button>(name, parent);
        // The button gets an Image as its targetGraphic, so it has a graphic to tint on hover and
        // press.
        b.targetGraphic = b.gameObject.AddComponent<Image>();
        return b;
    }

    public static InputField Input(string name, Transform parent)
    {
        InputField field = Add<InputField>(name, parent);
        field.targetGraphic = field.gameObject.AddComponent<Image>();
        field.textComponent = Text("Text", field.transform);
        // The placeholder is always a Text, which the casts in Scene depend on.
        field.placeholder = Text("Placeholder", field.transform);
        return field;
    }

    public static GameObject Prefab(string path, Action<GameObject> build)
    {
        return EngineHost.BuildPrefab(path, go =>
        {
            // The RectTransform is added before build runs, so the children that build creates sit
            // under a UI transform.
            go.AddComponent<RectTransform>();
            build(go);
        });
    }
}
