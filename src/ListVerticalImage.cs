/*
 * List row with a picture before the text: a ListVerticalTextElement whose image shows the given
 * pictogram (a book's avatar) through ImageUtility. The title is shown as it is given, and the
 * picture is released when the row is cleared.
 */
using PELVIREX;
using UnityEngine;
using UnityEngine.UI;

public class ListVerticalImage : ListVerticalTextElement
{
    public Image image;

    ulong? imageID;

    public void Initialize(string text, ObjectMethod onDelete, int? pictogramId, ObjectMethod onClick, object data = null)
    {
        Initialize(text, onDelete, onClick, data, null, null, null, false);

        if (pictogramId.HasValue && Data.pictograms.ContainsKey(pictogramId.Value))
            imageID = ImageUtility.AddImage(Data.pictograms[pictogramId.Value], image, null, ImageUtility.ImageSize._50);
    }

    public override void Clear()
    {
        if (imageID != null)
        {
            ImageUtility.RemoveImage(imageID);
            imageID = null;
        }
        base.Clear();
    }
}
