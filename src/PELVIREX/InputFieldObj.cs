/*
 * Text-input setting that keeps one string value plus a field kind that decides how the value is
 * held. SetValue and GetValue are the paired way in and out: for a Password field a non-empty
 * value is stored as Cryptography.Encrypt output and read back through Cryptography.Decrypt, while
 * other kinds pass through unchanged. Constructors fill name and parents through SettingObj, then
 * set type, placeholder and kind before SetValue.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PELVIREX {
    ///<summary>
    /// Input field script.
    /// </summary>
    public class InputFieldObj : SettingObj {
        /// <summary>
        /// The type of field. Standard, Name, Email, Integer, Float, Password or Phone.
        /// </summary>
        public enum InputFieldType {
            Standard, 
            Name,
            Email, 
            Integer, 
            Float,
            Password,
            Phone

        }

        /// <summary>
        /// The type of field.
        /// </summary>
        public InputFieldType inputFieldType;

        /// <summary>
        /// Current value selected.
        /// </summary>
        public string value;
        /// <summary>
        /// When empty and needs placeholder.
        /// </summary>
        public string placeholder;

        public InputFieldObj() { inputFieldType = InputFieldType.Standard; }
        /// <summary>
        /// Fields are copied straight from the JSON without SetValue, so a stored Password value is
        /// taken as already in its stored form; the base call reads the parents array first.
        /// </summary>
        public InputFieldObj(string jsonstring) : base(new JSONObject(jsonstring)) {
            JsonUtility.FromJsonOverwrite(jsonstring, this);
        }

        /// <summary>
        /// The single-name base call binds to the ExpectedParent overload with no arguments, so
        /// parents becomes an empty list.
        /// </summary>
        public InputFieldObj(string name, string value, InputFieldType inputFieldType) : base(name) {
            type = Settings.Type.InputField;
            placeholder = "enterText";
            this.inputFieldType = inputFieldType;
            SetValue(value);
        }

        public InputFieldObj(string name, string value, InputFieldType inputFieldType, string placeholder, params ExpectedParent[] parents) : base(name, parents) {
            type = Settings.Type.InputField;
            // A null placeholder falls back to "enterText"; an empty string is kept as given.
            if (placeholder == null) { this.placeholder = "enterText"; }
            else { this.placeholder = placeholder; }
            // The kind must be set before SetValue, since SetValue reads it to choose whether to
            // encrypt.
            this.inputFieldType = inputFieldType;
            SetValue(value);
        }
        public InputFieldObj(string name, string value, InputFieldType inputFieldType, string placeholder, string parentName, params string[] parentValue) : base(name, parentName, parentValue) {
            type = Settings.Type.InputField;
            if (placeholder == null) { this.placeholder = "enterText"; }
            else { this.placeholder = placeholder; }
            this.inputFieldType = inputFieldType;
            SetValue(value);

        }

        public void SetValue(string value) {
             if (inputFieldType == InputFieldType.Password && !string.IsNullOrEmpty(value)) {
                this.value = Cryptography.Encrypt(value);
                return;
            }
            this.value = value;
        }

        public string GetValue() {
            if (inputFieldType == InputFieldType.Password && !string.IsNullOrEmpty(value)) {
                return Cryptography.Decrypt(value);
            }
            return value;
        }

        public override bool CheckExpected(List<string> expecteds) {
            return expecteds.Contains(value);
        }
    }
}
