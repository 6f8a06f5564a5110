/*
 * Edits a pictogram reference's name, extra text, font and background color indices and
 * visibility, with a live preview. Initialize clears the fields, loads the referenced pictogram's
 * image, copies the reference's values into the inputs and color buttons, and lays out the preview
 * from the "pictogram_display" setting. The color buttons and name input update the preview only.
 * AcceptButton releases the loaded image and passes the edited values to
 * Controller_PictogramReferenceEditor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class View_PictogramReferenceEditor : MonoBehaviour {
    public List<Button> colorsFont_buttons;
    public List<Button> colorsSymbols_buttons;

    //extras -----------------
    public Toggle variantSymbol_toggle;

    //auxiliary --------------
    public Toggle visible_toggle;

    public InputField extraString_inpurField;
    public InputField name_InputField;
    public Image pictogramImage_image;
    public Image pictogramBackground_image;
    public Text pictogramText_text;

    public Sprite buttonSelected;
    public Sprite buttonIdle;

    /// <summary>
    /// Both color IDs index ColorsController.Instance.colors and the matching button list.
    /// </summary>
    private int currentBackgroundColorID;
    private int currentFontColorID;
    /// <summary>
    /// Handle to the image loaded in Initialize, released in AcceptButton.
    /// </summary>
    private ulong? imageID;

    private PictogramReference myReference;
    Shadow pictogramShadow_shadow;

    public void Initialize(PictogramReference reference) {
        ResetFields();

        myReference = reference;

        // Loads the image of the pictogram the reference points to, at size 150.
        imageID = ImageUtility.AddImage(Data.pictograms[reference.pictogramID], pictogramImage_image, null, ImageUtility.ImageSize._150);

        pictogramShadow_shadow = pictogramBackground_image.GetComponent<Shadow>();
        if (pictogramShadow_shadow != null) {
            // The shadow is shown only for references that have children.
            pictogramShadow_shadow.enabled = reference.Children.Count > 0;
        }

        pictogramText_text.text = reference.GetName();

        name_InputField.text = reference.GetName();
        extraString_inpurField.text = reference.extraString;
        currentBackgroundColorID = reference.bgColor;
        currentFontColorID = reference.fontColor;
        visible_toggle.isOn = reference.visible;
        ResetButtonsState();
        SetActiveButtons();

        SetDisplayType();
    }

    void SetDisplayType() {
        // Variant 0 puts the text at the bottom and the image at the top, 1 swaps them, 2 hides
        // the text and lets the image fill the area, and other values change nothing. The
        // alignment set in 1 and the text disabled in 2 are not restored by the other cases.
        switch (PELVIREX.Settings.GetVariantsObj("pictogram_display").current) {
            case 0:
                pictogramText_text.transform.parent.GetComponent<RectTransform>().anchorMin = new Vector2(PictogramSettings.textBottomAnchors.x, PictogramSettings.textBottomAnchors.y);
                pictogramText_text.transform.parent.GetComponent<RectTransform>().anchorMax = new Vector2(PictogramSettings.textBottomAnchors.z, PictogramSettings.textBottomAnchors.w);

                pictogramImage_image.GetComponent<RectTransform>().anchorMin = new Vector2(PictogramSettings.imageToTopAnchors.x, PictogramSettings.imageToTopAnchors.y);
                pictogramImage_image.GetComponent<RectTransform>().anchorMax = new Vector2(PictogramSettings.imageToTopAnchors.z, PictogramSettings.imageToTopAnchors.w);
                break;
            case 1:
                pictogramText_text.transform.parent.GetComponent<RectTransform>().anchorMin = new Vector2(PictogramSettings.textTopAnchors.x, PictogramSettings.textTopAnchors.y);
                pictogramText_text.transform.parent.GetComponent<RectTransform>().anchorMax = new Vector2(PictogramSettings.textTopAnchors.z, PictogramSettings.textTopAnchors.w);

                pictogramImage_image.GetComponent<RectTransform>().anchorMin = new Vector2(PictogramSettings.imageToBottomAnchors.x, PictogramSettings.imageToBottomAnchors.y);
                pictogramImage_image.GetComponent<RectTransform>().anchorMax = new Vector2(PictogramSettings.imageToBottomAnchors.z, PictogramSettings.imageToBottomAnchors.w);
                pictogramText_text.alignment = TextAnchor.UpperCenter;
                break;
            case 2:
                pictogramText_text.enabled = false;
                pictogramImage_image.GetComponent<RectTransform>().anchorMin = new Vector2(PictogramSettings.imageFullAnchors.x, PictogramSettings.imageFullAnchors.y);
                pictogramImage_image.GetComponent<RectTransform>().anchorMax = new Vector2(PictogramSettings.imageFullAnchors.z, PictogramSettings.imageFullAnchors.w);
                break;
            default:
                break;
        }
    }

    private void ResetFields() {
        pictogramText_text.text = extraString_inpurField.text = name_InputField.text = "";
        currentBackgroundColorID = currentFontColorID = 0;
    }

    /// <summary>
    /// Each button gets the idle sprite and a swatch color from the palette entry at its own index,
    /// so button 3 always shows colors[3].
    /// </summary>
    private void ResetButtonsState() {
        foreach (var b in colorsFont_buttons) {
            b.image.sprite = buttonIdle;
            b.transform.GetChild(0).GetComponent<Image>().color = ColorsController.Instance.colors[colorsFont_buttons.IndexOf(b)];
        }

        foreach (var b in colorsSymbols_buttons) {
            b.image.sprite = buttonIdle;
            b.transform.GetChild(0).GetComponent<Image>().color = ColorsController.Instance.colors[colorsSymbols_buttons.IndexOf(b)];
        }
    }

    /// <summary>
    /// An ID outside a button list selects no button and leaves that preview color unchanged; the
    /// background color also sets the shadow color when there is a shadow.
    /// </summary>
    private void SetActiveButtons() {
        if (colorsFont_buttons.Count > currentFontColorID) {
            colorsFont_buttons[currentFontColorID].image.sprite = buttonSelected;
            pictogramText_text.color = ColorsController.Instance.colors[currentFontColorID];
        }

        if (colorsSymbols_buttons.Count > currentBackgroundColorID) {
            colorsSymbols_buttons[currentBackgroundColorID].image.sprite = buttonSelected;
            pictogramBackground_image.color = ColorsController.Instance.colors[currentBackgroundColorID];

            if (pictogramShadow_shadow != null) {
                pictogramShadow_shadow.effectColor = ColorsController.Instance.colors[currentBackgroundColorID];
            }
        }
    }

    public void Toggle_Click() {
    }

    public void OnNameEdit() {
        pictogramText_text.text = name_InputField.text;

        // Only the preview is shortened: a 25-character name shows its first 18 characters plus
        // "...", while the input keeps the full text.
        if (pictogramText_text.text.Length > 20) {
            pictogramText_text.text = pictogramText_text.text.Substring(0, 18) + "...";
        }
    }

    public void OnVisibleToggleClick() {
    }

    /// <summary>
    /// Clears every highlight first, so only the new font color and the current background color
    /// show as selected.
    /// </summary>
    public void ColorFont_Click(int id) {
        ResetButtonsState();

        currentFontColorID = id;

        SetActiveButtons();
    }

    public void ColorBackground_Click(int id) {
        ResetButtonsState();

        currentBackgroundColorID = id;

        SetActiveButtons();
    }

    /// <summary>
    /// The image is released before the controller receives the values, all read from the inputs
    /// and color IDs.
    /// </summary>
    public void AcceptButton() {
        if (imageID.HasValue) {
            ImageUtility.RemoveImage(imageID, true);
        }

        Controller_PictogramReferenceEditor.Instance.AcceptButton(name_InputField.text, currentBackgroundColorID, currentFontColorID, extraString_inpurField.text, visible_toggle.isOn);
    }
}
