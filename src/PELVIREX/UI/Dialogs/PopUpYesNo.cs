/*
 * A yes/no confirmation dialog. Create translates the title, loads the "Dialogs/PopUpYesNo" prefab
 * and calls Enable, which binds the left menu's return to BackAction. AcceptAction or BackAction
 * runs its callback, then Disable plays a click, silences speech, destroys the dialog and unbinds
 * the return action.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PELVIREX.UI.Dialogs
{
    public class PopUpYesNo : MonoBehaviour
    {
        public Text title;
        public Text placeholder;
        public VoidMethod acceptCallback;
        public VoidMethod backCallback;

        public static void Create(string _title, VoidMethod _backCallback, VoidMethod _acceptCallback, int siblingIndex = 0)
        {
            _title = TextTranslationModule.GetWord(_title);

            GameObject go = Instantiate(Resources.Load<GameObject>("Dialogs/PopUpYesNo"));
            UniversalElements.ResetElementInCanvas(go.GetComponent<RectTransform>());
            go.GetComponent<PopUpYesNo>().Enable(_title, _backCallback, _acceptCallback);
        }

        public void Enable(string _title, VoidMethod _backCallback, VoidMethod _acceptCallback)
        {
            title.text = _title;
            backCallback = _backCallback;
            acceptCallback = _acceptCallback;

            View_LeftMenu.Instance.SetReturnMethod(BackAction);
        }

        public void ReadMessage()
        {
            SpeakerController.Read(title.text, true);
        }

        public void AcceptAction()
        {
            // acceptCallback is called without a null check, so Create must be given one. The back
            // callback may be null.
            acceptCallback();
            Disable();
        }

        public void BackAction()
        {
            if (backCallback != null)
                backCallback();
            Disable();
        }

        void Disable()
        {
            AudioController.Instance.ClickSound();
            SpeakerController.Silencio();
            Destroy(gameObject);

            // This still runs after Destroy, because destruction is deferred until the end of the
            // frame.
            View_LeftMenu.Instance.SetReturnMethod(null);
        }
    }
}
