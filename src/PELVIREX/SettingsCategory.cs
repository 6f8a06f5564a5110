/*
 * Groups setting references under a category name as an ordered list of SettingsOrder entries,
 * each holding a setting name and its type. GetJsonString writes the name and a list array. The
 * JSONObject constructor reads them back, turning each list element into a string for the
 * SettingsOrder JSON constructor.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PELVIREX {

    public class SettingsCategory {
        public string categoryName;
        public List<SettingsOrder> list = new List<SettingsOrder>();


        public SettingsCategory(string catName) {
            categoryName = catName;
        }

        public SettingsCategory(JSONObject json) {
            categoryName = json["categoryName"].str;
            // A missing list field or a null list leaves the category empty rather than failing.
            if (json.HasField("list")) {
                var ls = json["list"].list;
                if (ls != null) {
                    foreach (var orderJson in ls) {
                        list.Add(new SettingsOrder(orderJson.ToString()));
                    }
                }
            }
        }

        public JSONObject GetJsonString() {
            JSONObject json = new JSONObject();
            json.AddField("categoryName", categoryName);
            var jsonList = new JSONObject();
            for (int i = 0; i < list.Count; i++) {
                jsonList.Add(new JSONObject(list[i].GetJson()));
            }
            // The list field is written even when empty, so a round trip still finds it.
            json.AddField("list", jsonList);
            return json;
        }

        /// <summary>
        /// Removes a setting from the category table.
        /// </summary>
        /// <param name="name">Name of the setting.</param>
        /// <returns></returns>
        public bool RemoveSettings(string name) {
            // Only the first entry with a matching name is removed; later duplicates stay.
            for (int i = 0; i < list.Count; i++) {
                if (list[i].name == name) {
                    list.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }
    }

    public class SettingsOrder {
        public string name;
        public Settings.Type type;

        public SettingsOrder(string name, Settings.Type type) {
            this.name = name;
            this.type = type;
        }


        public SettingsOrder(string jsonstring) {
            try {
                JsonUtility.FromJsonOverwrite(jsonstring, this);
            } catch (System.ArgumentException e) //This to be able to flag on re-import "double quote"
              {
                // A JSON object wrapped in double quotes, such as {...} with a quote mark at each
                // end, has the outer pair stripped and is parsed again; a failure on that retry is
                // not caught here.
                if (jsonstring.Length > 0 && jsonstring[0] == '\"' && jsonstring[jsonstring.Length - 1] == '\"') {
                    jsonstring = jsonstring.Substring(1, jsonstring.Length - 2);
                    JsonUtility.FromJsonOverwrite(jsonstring, this);
                }
                else {
                    UnityEngine.Debug.LogError(e);
                }
            }
        }


        public string GetJson() {
            return JsonUtility.ToJson(this);
        }
    }
}
