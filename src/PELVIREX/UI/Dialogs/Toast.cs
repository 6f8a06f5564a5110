/*
 * Shows a short message that waits, then fades out and destroys itself. Create removes any toast
 * that is still alive and translates the text unless told not to. It then instantiates the prefab
 * and calls Enable, which sets the static currentToast, makes sure a CanvasGroup exists and sets
 * the wait from the text length. Update counts the wait down, then fades the alpha and destroys
 * the object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PELVIREX.UI.Dialogs
{
    public class Toast : MonoBehaviour
    {
        public Text message;
        private CanvasGroup canvasGroup;


        public AcceptFunction acceptCallback;

        public delegate void AcceptFunction();

        private float showTime = 2;

        public enum InfoType
        {
            Info,
            Warning,
            Error
        }

        /// <summary>
        /// Holds the latest toast. Once that toast is destroyed, Unity's overloaded null check
        /// treats it as null, so Create skips Disable.
        /// </summary>
        public static Toast currentToast;

        public static GameObject Create(string _message, bool avoidTranslation = false)
        {
            if (currentToast != null)
            {
                currentToast.Disable();
            }

            if (!avoidTranslation)
                _message = TextTranslationModule.GetWord(_message);

            GameObject o = Instantiate(Resources.Load<GameObject>("Dialogs/Toast"));
            UniversalElements.ResetElementInCanvas(o.GetComponent<RectTransform>());
            o.GetComponent<Toast>().Enable(_message);
            return o;
        }

        private void Update()
        {
            if (showTime > 0)
            {
                showTime -= Time.deltaTime;
            }
            else
            {
                // Each frame the alpha moves 2·deltaTime of the way toward 0, which decays roughly
                // as e^(-2t). Reaching 0.1 takes about 1.15 seconds.
                canvasGroup.alpha = Mathf.Lerp(canvasGroup.alpha, 0, Time.deltaTime * 2);

                // Lerp never reaches exactly 0, so a threshold ends the fade.
                if (canvasGroup.alpha <= 0.1f)
                {
                    Disable();
                }
            }
        }


        public void Enable(string _message)
        {
            currentToast = this;

            if (GetComponent<CanvasGroup>() != null)
            {
                canvasGroup = GetComponent<CanvasGroup>();
            }
            else
            {
                canvasGroup = this.gameObject.AddComponent<CanvasGroup>();
            }

            // An empty message keeps the default wait of 2 seconds.
            if (_message.Length > 0)
            {
                // For example, 40 characters give 1 + 40/20 = 3 seconds.
                showTime = 1 + (_message.Length / 20f);
            }


            message.text = _message;
        }

        public void ReadMessage()
        {
        }

        public void AcceptAction()
        {
            Disable();
        }

        private void Disable()
        {
            Destroy(this.gameObject);
        }
    }
}
