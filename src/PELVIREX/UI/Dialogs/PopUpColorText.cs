/*
 * A text prompt with a row of color buttons. Enable plays the "Show" animation, tints the buttons
 * and outlines the button at the starting index. ChangeColor moves the outline to the chosen
 * button. AcceptAction sends the text and color index only when the text is non-empty. BackAction
 * runs the back callback. Either action destroys the dialog. Unlike the other dialogs, this one
 * has no Create method and does not hook into View_LeftMenu.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PELVIREX.UI.Dialogs
{
    public class PopUpColorText : MonoBehaviour
    {
        public delegate void AcceptFunction(string text, int color);

        public Text title;
        public InputField iField;
        public Text txt_btnAccept;
        public Text txt_btnBack;
        public Text placeholder;
        public Image[] colorsBtn;

        int color;

        public VoidMethod backCallback;
        public AcceptFunction acceptCallback;

        public void Enable(string _title, string _placeholder, string btnAccept, string btnBack, int _color, Color[] colors, VoidMethod _backCallback, AcceptFunction _acceptCallback, string _textField = "", int _characterLimit = 200)
        {
            GetComponent<Animator>().SetBool("Show" ,true);
            iField.characterLimit = _characterLimit;
            color = _color;
            // _color must be a valid index into colorsBtn.
            colorsBtn[color].GetComponent<Outline>().enabled = true;

            for (int i = 0; i < colorsBtn.Length; i++)
            {
                // Given colors are made fully opaque, and buttons past the end of colors get
                // colors[0] as given. With 5 buttons and 3 colors, buttons 3 and 4 repeat
                // colors[0], so colors must not be empty.
                if (i < colors.Length)
                {
                    Color c = colors[i];
                    c.a = 1;
                    colorsBtn[i].color = c;
                }
                else
                {
                    colorsBtn[i].color = colors[0];
                }
            }

            iField.text = _textField;
            title.text = _title;
            placeholder.text = _placeholder;
            txt_btnAccept.text = btnAccept;
            txt_btnBack.text = btnBack;
            backCallback = _backCallback;
            acceptCallback = _acceptCallback;
        }

        public void AcceptAction()
        {
            // With empty text nothing happens and the popup stays open.
            if (!string.IsNullOrEmpty(iField.text))
            {
                acceptCallback(iField.text, color);
                Disable();
            }
        }

        public void BackAction()
        {
            // backCallback is called without a null check, so Enable must be given one.
            backCallback();
            Disable();
        }

        public void ChangeColor(int _color)
        {
            color = _color;

            foreach (var c in colorsBtn)
            {
                c.GetComponent<Outline>().enabled = false;
            }

            // Every outline is cleared first, so only the chosen button stays outlined.
            colorsBtn[_color].GetComponent<Outline>().enabled = true;
        }

        void Disable()
        {
            Destroy(gameObject);
        }
    }
}
