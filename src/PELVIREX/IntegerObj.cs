/*
 * Integer slider setting that holds min, max and a current value. Set clamps any input into [min,
 * max], and the float overload truncates toward zero first. With min 0 and max 10, 12.7 becomes 12
 * and then 10, and -0.5 becomes 0. Constructors store value without clamping.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PELVIREX {
    ///<summary>
    /// Integer Slider script.
    /// </summary>
    public class IntegerObj : SettingObj {

        /// <summary>
        /// Minimum value allowed for slider
        /// </summary>
        public int min;

        /// <summary>
        /// Maximum value allowed for slider
        /// </summary>
        public int max;

        /// <summary>
        /// Current value of the slider.
        /// </summary>
        public int value;

        public IntegerObj(string jsonstring) : base(new JSONObject(jsonstring)) {
            JsonUtility.FromJsonOverwrite(jsonstring, this);
        }
        /// <summary>
        /// The empty constructor gives a 0 to 10 range but does not assign type, so it suits JSON
        /// parsing or later filling.
        /// </summary>
        public IntegerObj() {
            min = 0;
            max = 10;
            value = 0;
        }

        public IntegerObj(string name, int min, int max, int value, params ExpectedParent[] parents) : base(name, parents) {
            type = Settings.Type.Integer;
            this.min = min;
            this.max = max;
            this.value = value;
        }

        public IntegerObj(string name, int min, int max, int value, string parentName = null, params string[] parentValue) : base(name, parentName, parentValue) {
            type = Settings.Type.Integer;
            this.min = min;
            this.max = max;
            this.value = value;
        }

        public void Set(float value) {
            Set((int)value);
        }

        public void Set(int value) {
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

        /// <summary>
        /// Matches by the decimal text of value, so 7 matches "7" but not "07" or "7.0".
        /// </summary>
        public override bool CheckExpected(List<string> expecteds) {
            return expecteds.Contains(value.ToString());
        }
    }
}
