/*
 * The app's on-screen keyboard: a panel made from the prefab Resources/Prefabs/MyKeyboard, with a
 * text field and a Polish layout built on Keyboard (a long press on a letter offers its diacritic
 * forms). Accept gives the typed text to the caller; opened without a caller, Accept reads the
 * text aloud. Only one keyboard is open at a time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PELVIREX
{
    public class MyKeyboard : MonoBehaviour
    {
        /// <summary>
        /// The open keyboard, or null; Create replaces it and Close clears it.
        /// </summary>
        public static MyKeyboard currentKeyboard;

        public Keyboard keyboard;
        public InputField textField;

        StringMethod acceptCallback;
        /// <summary>
        /// One-shot shift: the shift key toggles it, and the next typed key clears it.
        /// </summary>
        bool shift;

        const string backspaceKey = "⌫";
        const string shiftKey = "⇧";

        /// <summary>
        /// Long-press alternatives for each lowercase letter, with two for z. The keys are
        /// lowercase because the lookup happens when the layout is built, before any shift.
        /// </summary>
        static readonly Dictionary<string, string[]> diacritics = new Dictionary<string, string[]>()
        {
            { "a", new[] { "ą" } },
            { "c", new[] { "ć" } },
            { "e", new[] { "ę" } },
            { "l", new[] { "ł" } },
            { "n", new[] { "ń" } },
            { "o", new[] { "ó" } },
            { "s", new[] { "ś" } },
            { "z", new[] { "ż", "ź" } }
        };

        public static void Create(string text, StringMethod _acceptCallback = null)
        {
            // An open keyboard is cancelled first, so its caller gets no text.
            if (currentKeyboard != null)
                currentKeyboard.Cancel();

            GameObject go = Instantiate(Resources.Load<GameObject>("Prefabs/MyKeyboard"));
            UniversalElements.ResetElementInCanvas(go.GetComponent<RectTransform>());
            currentKeyboard = go.GetComponent<MyKeyboard>();
            currentKeyboard.Enable(text, _acceptCallback);
        }

        void Enable(string text, StringMethod _acceptCallback)
        {
            acceptCallback = _acceptCallback;
            textField.text = text;
            keyboard.SetListener(OnKey);

            // Each AddLetters call starts a new row, so backspace ends the zxcvbnm row and the
            // following NewLine starts the bottom row of shift, comma, space and period.
            AddLetters("1234567890");
            AddLetters("qwertyuiop");
            AddLetters("asdfghjkl");
            AddLetters("zxcvbnm");
            keyboard.NewKey(backspaceKey, 1.5f);
            keyboard.NewLine();
            keyboard.NewKey(shiftKey, 1.5f);
            keyboard.NewKey(",");
            keyboard.NewKey(" ", 5);
            // The period key offers question and exclamation marks on a long press.
            keyboard.NewKey(".", 1, null, true, "?", "!");
        }

        void AddLetters(string letters)
        {
            keyboard.NewLine();
            foreach (char c in letters)
            {
                string letter = c.ToString();
                string[] additional;
                // Letters without diacritics get an empty array, not null.
                if (!diacritics.TryGetValue(letter, out additional))
                    additional = new string[0];
                keyboard.NewKey(letter, 1, null, true, additional);
            }
        }

        void OnKey(string key)
        {
            switch (key)
            {
                case backspaceKey:
                    // Backspace on empty text does nothing.
                    if (textField.text.Length > 0)
                        textField.text = textField.text.Substring(0, textField.text.Length - 1);
                    break;
                case shiftKey:
                    shift = !shift;
                    break;
                default:
                    // Example: shift then a gives A and the next a stays lowercase; shift then ą
                    // gives Ą.
                    textField.text += shift ? key.ToUpper() : key;
                    shift = false;
                    break;
            }
        }

        public void Accept()
        {
            if (acceptCallback != null)
            {
                // With a caller, the text is handed over and the keyboard closes; without one, the
                // text is spoken and the keyboard stays open.
                acceptCallback(textField.text);
                Close();
            }
            else
                SpeakerController.Read(textField.text);
        }

        public void Cancel()
        {
            // Cancel calls no callback.
            Close();
        }

        void Close()
        {
            // The static is cleared only while it still points here, so closing this keyboard
            // cannot clear a newer one.
            if (currentKeyboard == this)
                currentKeyboard = null;
            Destroy(gameObject);
        }
    }
}
