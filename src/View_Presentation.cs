/*
 * Closes the menu, then sizes the image using the parent's width and the texture's aspect ratio
 * with its height multiplied by number; a 400x300 texture with number 3 uses 400:900.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using PELVIREX;

public class View_Presentation : View {
    public Image img;

    public int number;

    public override void Enable() {
        View_Menu.Instance.Disable();

        img.GetComponent<RectTransform>().sizeDelta = UICalc.MatchAspectUpTo(img.sprite.texture.width, img.sprite.texture.height * number, img.transform.parent.GetComponent<RectTransform>().rect.width, 100000f);

        base.Enable();
    }

    public override void Disable() {
        base.Disable();
    }
}
