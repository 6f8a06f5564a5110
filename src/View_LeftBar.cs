/*
 * Shows the given view's title and icon in a bar, reached through a lazily found singleton that
 * includes inactive objects.
 */
using UnityEngine;
using UnityEngine.UI;
using PELVIREX;

public class View_LeftBar : MonoBehaviour
{
    public Image iconImage;
    public Text titleText;

    #region Singleton

    private static View_LeftBar instance;

    public static View_LeftBar Instance
    {
        get
        {
            if (instance == null)
                instance = (View_LeftBar)Resources.FindObjectsOfTypeAll(typeof(View_LeftBar))[0];
            return instance;
        }
    }

    #endregion


    public void Enable(View v)
    {
        titleText.text = v.viewTitle;
        iconImage.sprite = v.viewIcon;
    }
}
