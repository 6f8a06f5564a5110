using UnityEngine;
using UnityEngine.UI;

public class OutlineObject : MonoBehaviour, PELVIREX.IClear
{
    GameObject img;
    Outline outline;
    void Start()
    {
        img = new GameObject();

        img.transform.SetParent(transform);
        
        img.name = "outline_image";

        img.transform.SetAsLastSibling();

        img.transform.localScale = Vector3.one * 1;

        var image = img.AddComponent<Image>();
        image.sprite = TimeButtonsSelector.Instance.outlineSprite;
        image.fillCenter = false;
        image.color = GetColorFromSettings();
        image.type = Image.Type.Sliced;

        var layout = img.AddComponent<LayoutElement>();

        layout.ignoreLayout = true;

        var outline = img.AddComponent<Outline>();
        outline.effectColor = GetColorFromSettings();

        switch (PELVIREX.Settings
            .GetVariantsObj(TimeButtonsSelector.settingsVariants.switch_width.ToString()).current)
        {
            case 0:
                outline.effectDistance = Vector2.one * 1;
                break;
            case 1:
                outline.effectDistance = Vector2.one * 2;
                break;
            case 2:
                outline.effectDistance = Vector2.one * 3;
                break;
        }

        img.GetComponent<RectTransform>().ResetPositionsFit();
    }

    public void Clear()
    {
        if (img != null)
        {
            Destroy(img);
        }

        if (outline != null)
        {
            Destroy(outline);
        }

        Destroy(this);
    }

    public Color GetColorFromSettings()
    {
        switch (PELVIREX.Settings
            .GetVariantsObj(TimeButtonsSelector.settingsVariants.switch_color.ToString()) .current)
        {
            case 0:
                return Color.red;
            case 1:
                return Color.green;
            case 2:
                return Color.white;
        }

        return Color.red;
    }
}
