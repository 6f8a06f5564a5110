using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PELVIREX {

    /// <summary>
    /// Base class for all settings. Use this to create custom setting scripts.
    /// </summary>
    public abstract class SettingObj {
        /// <summary>
        /// List of parent settings that share which settings to be hide or not hide.
        /// </summary>
        public List<ExpectedParent> parents;
        /// <summary>
        /// Display name for settings.
        /// </summary>
        public string name;
        /// <summary>
        /// The setting typee.
        /// </summary>
        public Settings.Type type; //Strictly to be set only on the constructor. No other scripts should be modifying this value.

        /// <summary>
        /// The version of one setting. Mainly to check if the value saved is outdated.
        /// </summary>
        public int version;

        /// <summary>
        /// String used to identify and name the setting uniquelly. Mainly this is to be able to translate the setting.
        /// If you don't want to below to the external translation, change to true.
        /// </summary>
        public bool getExternalTranslation;

        /// <summary>
        /// If one or parents meet this requirement, the setting will be shown.
        /// </summary>
        /// <param name="expecteds"></param>
        /// <returns></returns>
        public abstract bool CheckExpected(List<string> expecteds);

        /// <summary>
        /// View external name instead.
        /// </summary>
        public string externalName = "";

        //Json and Constructors

        /// <summary>
        /// Empty SettingObj constructor. Generally this is used for json parsers.
        /// </summary>
        public SettingObj() { }
        /// <summary>
        /// This will give all the children from the parent.
        /// </summary>
        /// <param name="json"></param>
        public SettingObj(JSONObject json) {
            if (json.HasField("parents")) {
                if (json["parents"].list != null) {
                    parents = new List<ExpectedParent>();
                    foreach (var parentJson in json["parents"].list) {
                        parents.Add(new ExpectedParent(parentJson.ToString()));
                    }
                }
            }
        }

        /// <summary>
        /// Name of the setting to be shown and parent (with all acceptable values) to show the setting.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="parentName"></param>
        /// <param name="parentValues"></param>
        public SettingObj(string name, string parentName, params string[] parentValues) {
            this.name = name;
            if (!string.IsNullOrEmpty(parentName)) {
                parents = new List<ExpectedParent>();
                parents.Add(new ExpectedParent(parentName, parentValues));
            }
        }

        /// <summary>
        /// Name of the setting and the parent of the setting.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="parents"></param>
        public SettingObj(string name, params ExpectedParent[] parents) {
            this.name = name;
            this.parents = parents.ToList();
        }

        /// <summary>
        /// Gets settings obj through json.
        /// </summary>
        /// <returns></returns>
        public virtual string GetJson() {
            var json = new JSONObject(JsonUtility.ToJson(this));
            var jsonparents = new JSONObject();
            if (parents != null && parents.Count > 0) {            
                foreach (var p in parents) {
                    jsonparents.Add(new JSONObject(p.GetJson()));
                }
                json.AddField("parents", jsonparents);
            }
            return json.ToString();
        }

        /// <summary>
        /// Checks the parent name and how you select (string format)
        /// </summary>
        public class ExpectedParent {
            /// <summary>
            /// Name of the parent that refers on SettingObj.name
            /// </summary>
            public string parentName;
            /// <summary>
            /// The expected value for the parent
            /// </summary>
            public List<string> parentExpectedValues;
            /// <summary>
            /// The expected value for the parent
            /// </summary>
            /// <param name="parentName">Name of the parent that refers on SettingObj.name</param>
            /// <param name="parentExpectedValues">The expected value for the parent</param>
            public ExpectedParent(string parentName, params string[] parentExpectedValues) {
                this.parentName = parentName;
                this.parentExpectedValues = parentExpectedValues.ToList();
            }

            /// <summary>
            /// Load directly through json
            /// </summary>
            /// <param name="jsonstring"></param>
            public ExpectedParent(string jsonstring) {
                JsonUtility.FromJsonOverwrite(jsonstring, this);
            }

            /// <summary>
            /// Gets ExpectedParent through json
            /// </summary>
            /// <returns></returns>
            public virtual string GetJson() {
                return JsonUtility.ToJson(this);
            }
        }
    }
}
