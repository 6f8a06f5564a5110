/*
 * Each on-screen keyboard key goes through this code. Init sets the label, sprite and aspect and
 * remembers the owning Keyboard. MouseDown starts a timer coroutine that runs for
 * keyboard.keepPressedTime seconds. A release before the timer ends fires clickEvent. A longer
 * hold instead spawns copies of this key, one per additional key, in a row inside the keyboard's
 * additional keyboard container, and the release then sends no click. Copies are set up with
 * InitAsAdditional. Their Click closes the additional keyboard and then passes their string to
 * Keyboard.InvokeClick.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PELVIREX
{
    public class Key : MonoBehaviour
    {
        public Text textfield;
        public Image imagefield;
        public AspectRatioFitter aspectRatioFitter;
        private Keyboard keyboard;
        public UnityEngine.Events.UnityEvent clickEvent;
        string key;
        string[] additionalKeys;

        private bool isAdditional;
        public bool IsAdditional { get { return isAdditional; } }

        private bool additionalBtnsAlive;


        /// <summary>
        /// Same as the colored overload, with the image tint fixed to white.
        /// </summary>
        public void Init(string text, float aspect, Sprite sprite, Keyboard keyboard, bool showText = true, params string[] additionalKeys)
        {
            Init(text, aspect, sprite, keyboard, Color.white, showText, additionalKeys);
        }

        public void Init(string text, float aspect, Sprite sprite, Keyboard keyboard, Color color, bool showText = true, params string[] additionalKeys)
        {
            // The key string is stored even when the label is hidden, so Click still sends it.
            key = text;
            this.additionalKeys = additionalKeys;

            // The label is hidden when showText is false or the text is null or empty.
            if (showText && !string.IsNullOrEmpty(text))
            {
                textfield.gameObject.SetActive(true);
                textfield.text = text;
            }
            else
                textfield.gameObject.SetActive(false);

            if (sprite != null)
            {
                imagefield.gameObject.SetActive(true);
                imagefield.sprite = sprite;
                imagefield.color = color;
            }
            else
                imagefield.gameObject.SetActive(false);

            aspectRatioFitter.aspectRatio = aspect;

            this.keyboard = keyboard;
        }

        /// <summary>
        /// The image and aspect are not touched, so a clone keeps the visuals copied from the
        /// pressed key. Setting isAdditional stops a clone from opening its own additional keys.
        /// </summary>
        public void InitAsAdditional(string text, Keyboard keyboard)
        {
            isAdditional = true;
            key = text;
            textfield.text = text;
            this.keyboard = keyboard;
        }

        public void Clear()
        {

        }

        public void MouseDown()
        {
            // Reset on every press so an earlier long press does not suppress this click.
            additionalBtnsAlive = false;
            KeepPressedStart();
        }

        public void MouseUp()
        {
            KeepPressedStop();

            // A click fires only on a short press. Once the hold timer has elapsed, the press
            // counts as opening additional keys.
            if (!additionalBtnsAlive)
                clickEvent.Invoke();
        }

        void KeepPressedStart()
        {
            // The string form of StartCoroutine lets KeepPressedStop cancel the coroutine by the
            // same name.
            if (!IsAdditional)
                StartCoroutine("AdditionalButtons");
        }

        void KeepPressedStop()
        {
            if (!IsAdditional)
                StopCoroutine("AdditionalButtons");
        }

        IEnumerator AdditionalButtons()
        {
            yield return new WaitForSeconds(keyboard.keepPressedTime);
            // This is set even when additionalKeys is empty, so a long press on a key without
            // extras still sends no click on release.
            additionalBtnsAlive = true;

            if (additionalKeys.Length > 0)
            {
                RectTransform rect = GetComponent<RectTransform>();

                float width = 0;

                // The extras grow toward the screen centre. For example, on a 1080-wide screen a
                // key at x=300 gets a positive width and its extras go to the right.
                if (UICalc.UItoScreenPosition(rect).x < Screen.width / 2)
                    width = rect.rect.width;
                else
                    width = -rect.rect.width;

                Canvas canvas = UICalc.FindMyCanvas(transform);
                // The rect width is in canvas units and is scaled to screen units for position. A
                // width of 80 at scaleFactor 1.5 gives a 120 step, so the clones sit at +120, +240
                // and so on.
                width *= canvas.scaleFactor;

                List<RectTransform> list = new List<RectTransform>();

                for (int i = 0; i < additionalKeys.Length; i++)
                {
                    float rectHeight = GetComponent<RectTransform>().rect.height;
                    // This clones the whole key, including this Key component. The clone's
                    // AspectRatioFitter is then destroyed so the square sizeDelta set below is
                    // kept.
                    GameObject go = Instantiate(gameObject, keyboard.additionalkeyboard.container);
                    go.GetComponent<Key>().InitAsAdditional(additionalKeys[i], keyboard);
                    RectTransform goRect = go.GetComponent<RectTransform>();
                    Destroy(go.GetComponent<AspectRatioFitter>());

                    goRect.sizeDelta = new Vector2(rectHeight, rectHeight);
                    goRect.position = new Vector3(rect.position.x + (width * (i + 1)), rect.position.y, rect.position.z);

                    list.Add(goRect);
                }

                // The clone rects are handed to the additional keyboard, which shows them.
                keyboard.additionalkeyboard.Open(list);
            }
        }

        private void Update()
        {
            // Turns off this component's Update once the left mouse button is no longer held.
            if (!Input.GetMouseButton(0))
                this.enabled = false;
        }

        public void Click()
        {
            // An additional key first closes the popup row, then reports its string like any other
            // key.
            if (isAdditional)
            {
                keyboard.additionalkeyboard.Close();
            }

            if (keyboard != null)
            {
                keyboard.InvokeClick(key);
            }
        }
    }
}
