using System.Collections.Generic;
using UnityEngine;

namespace PELVIREX {
    ///<summary>
    ///Default variant script.
    /// </summary>
    public class VariantsObj : SettingObj {
        /// <summary>
        /// List of variants to be used on SwitchSet, RadioSet and DropdownSet
        /// </summary>
       public List<string> variants; //In case of value is selected, it needs a list.

        /// <summary>
        /// Current variant selected
        /// </summary>
        public int current;

        public VariantsObj() { variants = new List<string>(); }
        public VariantsObj(string jsonstring) : base(new JSONObject(jsonstring)) {
            JsonUtility.FromJsonOverwrite(jsonstring, this);
            current = Mathf.Clamp(current, 0, variants.Count - 1);
        }

        public VariantsObj(string name, List<string> variants) : this(name, variants, 0, new ExpectedParent[0]) { }
        public VariantsObj(string name, List<string> variants, int current, params ExpectedParent[] parents) : base(name, parents) {
            if (variants == null) {
                Debug.LogError("Created variants list " + name + " is null");
            }
            type = Settings.Type.Variants;
            this.variants = variants;
            this.current = Mathf.Clamp(current, 0, variants.Count - 1);
        }
        public VariantsObj(string name, List<string> variants, int current, string parentName = null, params string[] parentValue) : base(name, parentName, parentValue) {
            if (variants == null) {
                Debug.LogError("Created variants list " + name + " is null");
            }
            type = Settings.Type.Variants;
            this.variants = variants;
            this.current = Mathf.Clamp(current, 0, variants.Count - 1);

        }

        /// <summary>
        /// Gets current variant on string format
        /// </summary>
        /// <returns></returns>
        public string GetCurrentVariant() {
            return variants[current];
        }

        /// <summary>
        /// Sets current variant
        /// </summary>
        /// <param name="current"></param>
        public void Set(int current) {
            this.current = Mathf.Clamp(current, 0, variants.Count - 1);
        }

        public override bool CheckExpected(List<string> expecteds) {
            return expecteds.Contains(variants[current]);
        }

    }
}
