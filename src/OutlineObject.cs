/*
 * Draws a frame around this UI element. On Start it adds a child holding a hollow sliced Image and
 * an Outline effect, with colour and thickness taken from two settings variants. Clear destroys
 * that child, then this component.
 */
using UnityEngine;
using UnityEngine.UI;

public class OutlineObject : MonoBehaviour, PELVIREX.IClear
{
    GameObject outlineImage;
    Outline outline;
    void Start()
    {
        outlineImage = new GameObject();

        outlineImage.transform.SetParent(transform);
        
        outlineImage.name = "outline_image";

        // Placing the child last makes it render above its siblings.
        outlineImage.transform.SetAsLastSibling();

        outlineImage.transform.localScale = Vector3.one * 1;

        var image = outlineImage.AddComponent<Image>();
        image.sprite = TimeButtonsSelector.Instance.outlineSprite;
        // With the centre unfilled, only the sliced border of the sprite shows.
        image.fillCenter = false;
        image.color = GetColorFromSettings();
        image.type = Image.Type.Sliced;

        var layout = outlineImage.AddComponent<LayoutElement>();

        // Keeps a parent layout group from treating the frame as another child to arrange.
        layout.ignoreLayout = true;

        var outline = outlineImage.AddComponent<Outline>();
        outline.effectColor = GetColorFromSettings();

        // Variants 0, 1 and 2 give an outline distance of 1, 2 and 3 on both axes; any other value
        // keeps the Outline default.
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

        outlineImage.GetComponent<RectTransform>().ResetPositionsFit();
    }

    public void Clear()
    {
        if (outlineImage != null)
        {
            Destroy(outlineImage);
        }

        if (outline != null)
        {
            Destroy(outline);
        }

        // Removes only this component; the host GameObject stays.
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

        // Values outside 0 to 2 fall back to red, the same as variant 0.
        return Color.red;
    }
}
