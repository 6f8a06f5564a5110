/*
 * A map view whose Enable hides the main menu view before running the base View enabling, while
 * Disable only defers to the base.
 */
using UnityEngine;
using PELVIREX;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class View_AACMAP : View
{
    public Image[] img;
    public RectTransform container;

    public override void Enable()
    {
        View_Menu.Instance.Disable();
        base.Enable();
    }

    public override void Disable()
    {
        base.Disable();
    }
}
