/*
 * Float slider setting that also carries a unit string; range, value, format and type all come
 * from FloatObj.
 */
using UnityEngine;


namespace PELVIREX {
    ///<summary>
    ///Float slider script
    /// </summary>
    public class UnitObj : FloatObj {

        public string unit;

        /// <summary>
        /// After FloatObj reads parents and fields, the same JSON is applied once more to this
        /// object.
        /// </summary>
        public UnitObj(string jsonstring) : base(jsonstring) {
            JsonUtility.FromJsonOverwrite(jsonstring, this);
        }

        public UnitObj() {}

        public UnitObj(string name, float min, float max, float value, string format, string unit, params ExpectedParent[] parents) : base(name, min, max, value, format, parents) {
            this.unit = unit;
        }

        public UnitObj(string name, float min, float max, float value, string format, string unit, string parentName = null, params string[] parentValue) : base(name, min, max, value, format, parentName, parentValue) {
            this.unit = unit;
        }
    }
}
