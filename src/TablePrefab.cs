/*
 * Grid tile for a CommandView. Init stores the view and click handler, and labels the tile with
 * the view's name. It shows the image of the first command whose pictogram is loaded and has a
 * non-null image, or the placeholder sprite if there is none.
 */
using PELVIREX;
using UnityEngine;
using UnityEngine.UI;

public class TablePrefab : GridElement, IGridElement
{
    public Image fillImage;

    CommandView myView;
    public Sprite placeholderForImage;

    public void Init(object ob, GridContainer container, ObjectMethod onClick)
    {
        this.myView = ob as CommandView;
        this.respectHierarchy = false;
        this.container = container;
        this.onClick = onClick;
        myObject = ob;
        iData = myView;
        text.text = GetStringWithDisplayType(myView.name);


        bool isInitialized = false;
        // Stops at the first usable command; ID keeps the value returned by ImageUtility.AddImage.
        foreach(CommandPictogram command in myView.commands)
        {
            if(Data.pictograms.ContainsKey(command.pictogramID) && Data.pictograms[command.pictogramID].GetImage() != null)
            {
                ID = ImageUtility.AddImage(container, Data.pictograms[command.pictogramID], image, null,imageSize);
                isInitialized = true;
                break;
            }
        }

        if (!isInitialized)
        {
            image.sprite = placeholderForImage;
        }
    }
}
