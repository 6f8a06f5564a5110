/*
 * Binds one variants setting to a row: a translated name label and a Dropdown of the translated
 * variants (SwitchSet, a subclass, shows a yes/no switch instead and has no Dropdown). A change
 * goes to settings.BeforeValueChanged with the variant index; once allowed, the index is set and
 * ValueChanged reported. Cancel and Accept close an edit session around entryValue.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PELVIREX {
    public class DropdownSet : InstanceSet, ISetMenuElement {
        public Text nameText;
        public Dropdown dropdown;

        protected int currentValue;
        protected List<string> variants;

        VariantsObj variantsObj;
        int entryValue;
        bool initialized;

        public void Init(VariantsObj variantsObj, Settings settings) {
            this.variantsObj = variantsObj;
            this.settings = settings;
            variants = variantsObj.variants;
            currentValue = variantsObj.current;
            entryValue = currentValue;

            string label = variantsObj.getExternalTranslation && !string.IsNullOrEmpty(variantsObj.externalName) ? variantsObj.externalName : variantsObj.name;
            nameText.gameObject.AddComponent<LanguageTextUnit>().parameters.Add(new LanguageTextUnitParam(label, Lang.CaseType.original));

            if (dropdown != null) {
                // The options get their translated names in Start, when the language is chosen.
                dropdown.ClearOptions();
                dropdown.AddOptions(variants);
                dropdown.value = currentValue;
                dropdown.onValueChanged.AddListener(OnDropdownChange);
            }

            OnInit();
            initialized = true;
            ParentCtrl(variantsObj);
        }

        public virtual void OnInit() {
        }

        void Start() {
            if (dropdown != null) {
                for (int i = 0; i < variants.Count && i < dropdown.options.Count; i++) {
                    dropdown.options[i].text = variants[i].LangGet(Lang.CaseType.original);
                }
                dropdown.RefreshShownValue();
            }
        }

        void OnDropdownChange(int value) {
            if (value == currentValue) return;
            OnValueChange(value);
            // A refused change puts the shown variant back.
            if (currentValue != value) dropdown.value = currentValue;
        }

        public void OnValueChange(int value) {
            if (initialized)
            settings.BeforeValueChanged(variantsObj.name, value, delegate () {
                currentValue = value;
                variantsObj.Set(value);
                settings.ValueChanged(variantsObj.name);
            });
        }

        public void Cancel() {
            if (currentValue != entryValue) {
                currentValue = entryValue;
                variantsObj.Set(entryValue);
                if (dropdown != null) dropdown.value = entryValue;
                OnInit();
                settings.ValueChanged(variantsObj.name);
            }
        }

        public void Accept() {
            if (entryValue != currentValue) {
                settings.ValueAccepted(variantsObj.name);
            }
            entryValue = currentValue;
        }

        public void SetActive(bool active) {
            gameObject.SetActive(active);
        }
    }
}
