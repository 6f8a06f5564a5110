/*
 * An information dialog. Create translates the title and message, instantiates the
 * "Dialogs/Information" prefab from Resources, places it in the canvas and calls Enable. Enable
 * fills the texts and picks the bar color by InfoType. When a View_LeftMenu exists, its return
 * action is pointed at AcceptAction, so going back acts as accepting. AcceptAction runs the
 * optional callback, destroys the dialog and unbinds the return action.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PELVIREX.UI.Dialogs
{
    public class Information : MonoBehaviour
    {
        public Text title;
        public Text message;
        public InfoType type;
        public Image colorBar;
        public Color[] colorTypes;
        public AcceptFunction acceptCallback;
        public delegate void AcceptFunction();

        public enum InfoType
        {
            Info = 0,
            Warning = 1,
            Error = 2
        }

        public static GameObject Create(string _title, string _message, AcceptFunction _acceptCallback = null, InfoType type = InfoType.Info)
        {
            _title = TextTranslationModule.GetWord(_title);
            _message = TextTranslationModule.GetWord(_message);

            GameObject go = Instantiate(Resources.Load<GameObject>("Dialogs/Information"));
            UniversalElements.ResetElementInCanvas(go.GetComponent<RectTransform>());
            go.GetComponent<Information>().Enable(_title, _message, _acceptCallback, type);

            return go;
        }

        public void Enable(string _title, string _message, AcceptFunction _acceptCallback, InfoType type)
        {
            acceptCallback = _acceptCallback;
            title.text = _title;
            message.text = _message;
            // colorTypes is indexed by the enum value (Info 0, Warning 1, Error 2), so it needs
            // three entries for Error to work.
            colorBar.color = colorTypes[(int)type];

            // FindObjectsOfTypeAll also finds inactive objects. The check keeps
            // View_LeftMenu.Instance from being used when no menu exists.
            if (Resources.FindObjectsOfTypeAll(typeof(View_LeftMenu)).Length > 0)
            {
                View_LeftMenu.Instance.SetReturnMethod(AcceptAction);
            }
        }

        public void ReadMessage()
        {
            // The title and message are read as one string, joined with no separator.
            SpeakerController.Read(title.text + message.text, true);
        }

        public void AcceptAction()
        {
            // The callback runs before the dialog is destroyed.
            if (acceptCallback != null)
                acceptCallback();
            Disable();

            if (Resources.FindObjectsOfTypeAll(typeof(View_LeftMenu)).Length > 0)
            {
                View_LeftMenu.Instance.SetReturnMethod(null);
            }
        }

        void Disable()
        {
            AudioController.Instance.ClickSound();
            SpeakerController.Silencio();
            Destroy(gameObject);
        }
    }
}
