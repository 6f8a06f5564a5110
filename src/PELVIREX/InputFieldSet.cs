/*
 * Binds one text setting to a row: a translated name label and an InputField whose content type
 * follows the setting's type. An ended edit goes to settings.BeforeValueChanged with the typed
 * text (a password confirmation may hold it); once allowed, the value is set and ValueChanged
 * reported. Cancel and Accept close an edit session around entryValue.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PELVIREX {
    /// <summary>
    /// Init must run before anything else is used: every other method reads inputFieldObj and
    /// settings, and only Init sets them.
    /// </summary>
    public class InputFieldSet : InstanceSet, ISetMenuElement {
        public Text nameText;
        public InputField inputField;
        public Text placeholder;

        InputFieldObj inputFieldObj;
        /// <summary>
        /// The value when the current edit session began: Cancel returns to it and Accept moves it
        /// forward.
        /// </summary>
        string entryValue;
        bool initialized;

        public void Init(InputFieldObj inputFieldObj, Settings settings) {
            this.inputFieldObj = inputFieldObj;
            this.settings = settings;

            // The external name is used only when the object asks for it and it is non-empty; the
            // unit has no key, so the Text shows only this one translated parameter.
            string label = inputFieldObj.getExternalTranslation && !string.IsNullOrEmpty(inputFieldObj.externalName) ? inputFieldObj.externalName : inputFieldObj.name;
            nameText.gameObject.AddComponent<LanguageTextUnit>().parameters.Add(new LanguageTextUnitParam(label, Lang.CaseType.original));
            if (placeholder != null && !string.IsNullOrEmpty(inputFieldObj.placeholder))
                placeholder.gameObject.AddComponent<LanguageTextUnit>().parameters.Add(new LanguageTextUnitParam(inputFieldObj.placeholder, Lang.CaseType.original));

            inputField.contentType = GetContentType(inputFieldObj.inputFieldType);
            entryValue = inputFieldObj.GetValue();
            inputField.text = entryValue;
            // Reports when editing ends, not on each typed character.
            inputField.onEndEdit.AddListener(OnValueChange);

            initialized = true;
            ParentCtrl(inputFieldObj);
        }

        InputField.ContentType GetContentType(InputFieldObj.InputFieldType type) {
            switch (type) {
                case InputFieldObj.InputFieldType.Name:
                    return InputField.ContentType.Name;
                case InputFieldObj.InputFieldType.Email:
                    return InputField.ContentType.EmailAddress;
                case InputFieldObj.InputFieldType.Integer:
                case InputFieldObj.InputFieldType.Phone:
                    // Phone shares the integer content type with Integer, and any type not listed
                    // falls back to Standard.
                    return InputField.ContentType.IntegerNumber;
                case InputFieldObj.InputFieldType.Float:
                    return InputField.ContentType.DecimalNumber;
                case InputFieldObj.InputFieldType.Password:
                    return InputField.ContentType.Password;
                default:
                    return InputField.ContentType.Standard;
            }
        }

        public void OnValueChange(string value) {
            // Returns before Init and when the edit left the value as it was, so settings hear
            // only of real changes.
            if (!initialized || value == inputFieldObj.GetValue()) return;
            // The value is set and reported only when settings calls this callback; until then the
            // field shows the typed text while the object keeps its old value.
            settings.BeforeValueChanged(inputFieldObj.name, value, delegate () {
                inputFieldObj.SetValue(value);
                settings.ValueChanged(inputFieldObj.name);
            });
        }

        public void Cancel() {
            inputField.text = entryValue;
            // Example: the session began at a and b was set; Cancel shows a, sets a back and
            // reports one change. With no change, nothing is reported.
            if (inputFieldObj.GetValue() != entryValue) {
                inputFieldObj.SetValue(entryValue);
                settings.ValueChanged(inputFieldObj.name);
            }
        }

        public void Accept() {
            string value = inputFieldObj.GetValue();
            // ValueAccepted is reported only when the value differs from the session start; either
            // way the current value becomes the start for the next Cancel.
            if (entryValue != value) {
                settings.ValueAccepted(inputFieldObj.name);
            }
            entryValue = value;
        }

        public void SetActive(bool active) {
            gameObject.SetActive(active);
        }
    }
}
