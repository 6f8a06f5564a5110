/*
 * Tints registered images with a skin colour. AddToList applies the Instance's skinColor and
 * outline setting to an image, then keeps the image in a static list. ChangeColor recolours every
 * listed image but leaves skinColor unchanged, so images added later still take skinColor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkinController : MonoBehaviour
{
    static SkinController instance;

    public static List<Image> list = new List<Image>();

    public static void AddToList(Image img)
    {
        img.color = Instance.skinColor;
        var outline = img.GetComponent<Outline>();
        if (outline != null)
            outline.enabled = Instance.turnOnOutline;

        list.Add(img);
    }

    public static void ChangeColor(Color c)
    {
        list.ForEach(image =>
        {
            image.color = c;
        });
    }

    public static SkinController Instance
    {
        get
        {
            if (instance == null)
                instance = (SkinController)Resources.FindObjectsOfTypeAll(typeof(SkinController))[0];

            return instance;
        }
    }

    public bool turnOnOutline = true;
    public Color skinColor;
}
