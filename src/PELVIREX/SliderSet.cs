/*
 * Binds one numeric setting to a UI slider, a localized name label and a value text. An Init
 * overload copies the setting's name, range and current value into the slider and stores the
 * setting's setter as Callback. After that, each slider move goes to settings.BeforeValueChanged
 * with a delegate that rewrites the text, calls the setter and reports ValueChanged. Cancel and
 * Accept close an edit session around entryValue.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PELVIREX{
    public class SliderSet: InstanceSet, ISetMenuElement{
        public Text nameText;
        public Text valueText;
        public Slider slider;

        FloatMethod Callback;
        float entryValue;
        string format;
        bool initialized;
        string key;

        /// <summary>
        /// Integer settings turn on wholeNumbers so the slider snaps to integers, and they leave
        /// format unset.
        /// </summary>
        public void Init(IntegerObj integerObj, Settings settings){
            key = integerObj.name;
            nameText.gameObject.AddComponent<LanguageTextUnit>().parameters.Add(new LanguageTextUnitParam(integerObj.name, Lang.CaseType.original));
            entryValue = integerObj.value;
            slider.minValue = integerObj.min;
            slider.maxValue = integerObj.max;
            slider.value = integerObj.value;
            slider.wholeNumbers = true;
            Callback = integerObj.Set;
            Write();
            // initialized is set only after slider.value is assigned, so OnValueChange ignores any
            // change raised during setup.
            this.settings = settings;
            initialized = true;
            ParentCtrl(integerObj);
        }

        public void Init(FloatObj floatObj, Settings settings){
            key = floatObj.name;
            nameText.gameObject.AddComponent<LanguageTextUnit>().parameters.Add(new LanguageTextUnitParam(floatObj.name, Lang.CaseType.original));
            entryValue = floatObj.value;
            slider.minValue = floatObj.min;
            slider.maxValue = floatObj.max;
            slider.value = floatObj.value;
            format = floatObj.format;
            slider.wholeNumbers = false;
            Callback = floatObj.Set;
            Write();
            this.settings = settings;
            initialized = true;
            ParentCtrl(floatObj);
        }
        string valueUnit = "";
        /// <summary>
        /// The unit must be stored before delegating, because the float Init calls Write, which
        /// appends valueUnit.
        /// </summary>
        public void Init(UnitObj unitObj, Settings settings){
            valueUnit = unitObj.unit;
            Init((FloatObj)unitObj, settings);
        }

        public void OnValueChange(float value){
            // Changes arriving before Init finishes are dropped, while settings may still be
            // unassigned.
            if(initialized)
            settings.BeforeValueChanged(key, value, delegate(){
                Write();
                Callback(value);
                settings.ValueChanged(key);
            });
        }

        public void Cancel(){
            // Cancel calls the setter and ValueChanged directly, without going through
            // BeforeValueChanged.
            slider.value = entryValue;
            Write();
            Callback(entryValue);
            settings.ValueChanged(key);       
        }

        public void Accept(){
            // Only the final value counts: moving from 0.5 to 0.8 and back to 0.5 reports nothing.
            if(entryValue != slider.value){
                settings.ValueAccepted(key);
            }
            // entryValue is updated even when unchanged, so a later Cancel restores the last
            // accepted value.
            entryValue = slider.value;
        }

        void Write(){
            valueText.text = slider.value.ToString(format) + valueUnit;
        }

        public new void SetActive(bool active){
            gameObject.SetActive(active);
        }
    }
}
