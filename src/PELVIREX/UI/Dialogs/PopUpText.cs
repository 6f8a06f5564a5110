/*
 * A single-line text prompt. Create translates the title and placeholder, loads the
 * "Dialogs/TextPopUp" prefab, places it in the canvas and calls Enable. Enable sets the input's
 * content type, character limit and starting text, and binds the left menu's return to BackAction.
 * AcceptAction calls acceptCallback only for non-empty text and then closes. BackAction runs the
 * optional back callback and then closes. Both clear the return binding.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PELVIREX.UI.Dialogs
{
    public class PopUpText : MonoBehaviour
    {
        public Text title;
        public InputField iField;
        public Text placeholder;
        bool isPassword;
        public VoidMethod backCallback;
        public StringMethod acceptCallback;

        public static void Create(string _title, string _placeholder, VoidMethod _backCallback, StringMethod _acceptCallback, string _textField = "", int siblingIndex = 0, int _characterLimit = 200, InputField.ContentType _contentType = InputField.ContentType.Standard)
        {
            _title = TextTranslationModule.GetWord(_title);
            _placeholder = TextTranslationModule.GetWord(_placeholder);
            GameObject go = Instantiate(Resources.Load<GameObject>("Dialogs/TextPopUp"));
            UniversalElements.ResetElementInCanvas(go.GetComponent<RectTransform>());
            go.GetComponent<PopUpText>().Enable(_title, _placeholder, _backCallback, _acceptCallback, _textField, _characterLimit, _contentType);
        }

        public void Enable(string _title, string _placeholder, VoidMethod _backCallback, StringMethod _acceptCallback, string _textField = "", int _characterLimit = 200, InputField.ContentType _contentType = InputField.ContentType.Standard)
        {
            // The content type is set before the text is assigned, so the starting text is shown
            // in the chosen input mode.
            iField.contentType = _contentType;
            iField.characterLimit = _characterLimit;
            iField.text = _textField;
            title.text = _title;
            placeholder.text = _placeholder;
            backCallback = _backCallback;
            acceptCallback = _acceptCallback;

            if (!Cyrorix.KeyboardField.Use)
                iField.Select();

            // The left menu's return acts as cancel while this prompt is open.
            View_LeftMenu.Instance.SetReturnMethod(BackAction);
        }

        public void AcceptAction()
        {
            // With empty text the prompt stays open and no callback runs.
            if (!string.IsNullOrEmpty(iField.text))
            {
                acceptCallback(iField.text);
                Disable();
                // Destroy is deferred until the end of the frame, so this line still runs after
                // Disable.
                View_LeftMenu.Instance.SetReturnMethod(null);
            }
        }

        public void BackAction()
        {
            // backCallback is optional, unlike acceptCallback, which is called without a check.
            if (backCallback != null)
                backCallback();
            Disable();
            View_LeftMenu.Instance.SetReturnMethod(null);
        }

        void Disable()
        {
            AudioController.Instance.ClickSound();
            SpeakerController.Silencio();
            Destroy(gameObject);
        }
    }
}
