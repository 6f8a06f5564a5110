/*
 * Shows one pictogram large: Enable loads its image at the 400 size into img, speaks its name and
 * shows the name upper-cased, AddToExpression appends it to the main sentence bar and closes, and
 * Disable releases the loaded image.
 */
using PELVIREX;
using UnityEngine;
using UnityEngine.UI;

public class View_OneElement : SubView
{
    public Image img;
    public Text txt;

    /// <summary>
    /// Handle from ImageUtility.AddImage, kept so Disable can release that image; null until the
    /// first Enable.
    /// </summary>
    private ulong? imageID;
    private Pictogram currentPictogram;

    private static View_OneElement instance;

    public static View_OneElement Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Resources.FindObjectsOfTypeAll(typeof(View_OneElement))[0] as View_OneElement;
            }
            return instance;
        }
    }

    public static void Enable(Pictogram p)
    {
        Instance.Enable();
        Instance.imageID = ImageUtility.AddImage(p, Instance.img, null, ImageUtility.ImageSize._400);
        Instance.currentPictogram = p;
        SpeakerController.Read(p.GetName());
        Instance.txt.text = p.GetName().ToUpper();
        Instance.gameObject.SetActive(true);
    }

    public override void Disable()
    {
        if (imageID.HasValue)
        {
            ImageUtility.RemoveImage(imageID);
        }
        base.Disable();
    }

    public void AddToExpression()
    {
        View_Main.Instance.sentenceBar.AddToBar(currentPictogram);
        Instance.Disable();
    }
}
