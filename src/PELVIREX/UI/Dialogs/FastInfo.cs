/*
 * Coloured info bar that destroys itself when tapped, when cleared through IClear, or after a
 * delay. Create instantiates the shared prefab, and Enable sets the text, the colour and an
 * optional tap callback.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PELVIREX.UI.Dialogs
{
    public class FastInfo : MonoBehaviour, PELVIREX.IClear
    {
        public Text message;
        public Image background;

        public delegate void MyFunction();
        public MyFunction onClickEvent;

        public static GameObject Create(string _message, Color _color, float time = 2, MyFunction e = null)
        {
            GameObject o = Instantiate(UniversalElements.Instance.fastInfo);
            UniversalElements.ResetElementInCanvas(o.GetComponent<RectTransform>());
            o.GetComponent<FastInfo>().Enable(_message, _color, time, e);
            return o;
        }

        public void OnClick()
        {
            // The callback runs before the bar is destroyed.
            if (onClickEvent != null)
                onClickEvent();

            Disable();
        }

        public void Enable(string _message, Color _color, float time, MyFunction e)
        {
            message.text = _message;
            background.color = _color;
            this.onClickEvent = e;

            // A time of zero or less schedules nothing, so the bar stays until it is tapped or
            // cleared.
            if (time > 0)
                Invoke("Disable", time);
        }

        public void ReadMessage()
        {
            SpeakerController.Read(message.text, true);
        }

        void Disable()
        {
            Destroy(this.gameObject);
        }

        public void Clear()
        {
            Disable();
        }
    }
}
