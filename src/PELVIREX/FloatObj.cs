using System.Collections.Generic;
using UnityEngine;

namespace PELVIREX {

    ///<summary>
    ///Float slider script
    /// </summary>
    public class FloatObj : SettingObj {
        /// <summary>
        /// Minimum value allowed for slider
        /// </summary>
        public float min;
        /// <summary>
        /// Maximum value allowed for slider
        /// </summary>
        public float max;
        /// <summary>
        /// Current value of the slider.
        /// </summary>
        public float value;
        /// <summary>
        /// Format method to show the float. (Example of format 000) will give numbers with three digits.
        /// </summary>
        public string format;

        public FloatObj(string jsonstring) : base(new JSONObject(jsonstring)) {
            JsonUtility.FromJsonOverwrite(jsonstring, this);
        }

        public FloatObj(string name, float min, float max, float value, string format, params ExpectedParent[] parents) : base(name, parents) {
            type = Settings.Type.Float;
            this.min = min;
            this.max = max;
            this.value = value;
            this.format = format;
        }

        public FloatObj(string name, float min, float max, float value, string format, string parentName = null, params string[] parentValue) : base(name, parentName, parentValue) {
            type = Settings.Type.Float;
            this.min = min;
            this.max = max;
            this.value = value;
            this.format = format;
        }
        public FloatObj() {
            min = 0;
            max = 10;
            value = 0;
            format = "";
        }

        public void Set(float value) {
            if (value < min) {
                this.value = min;
            }
            else if (value > max) {
                this.value = max;
            }
            else {
                this.value = value;
            }
        }



        public override bool CheckExpected(List<string> expecteds) {
            return expecteds.Contains(value.ToString());
        }
    }
}
