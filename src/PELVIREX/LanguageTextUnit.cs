/*
 * Keeps a Text translated: registered with Lang, Reload writes Lang.Get(key) into the Text, with
 * the translated parameters put into its {0}, {1}... places. Without a key the translated
 * parameters are written one after another.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PELVIREX {
    [RequireComponent(typeof(Text))]
    public class LanguageTextUnit : MonoBehaviour {
        public string key;
        public Lang.CaseType caseType;
        public List<LanguageTextUnitParam> parameters = new List<LanguageTextUnitParam>();

        // Registered in Start, not Awake: parameters are added right after AddComponent.
        void Start() {
            Lang.AddUIText(this);
        }

        public void Reload() {
            string[] values = new string[parameters.Count];
            for (int i = 0; i < parameters.Count; i++) {
                values[i] = Lang.Get(parameters[i].key, parameters[i].caseType);
            }

            string str;
            if (string.IsNullOrEmpty(key)) {
                str = string.Join(" ", values);
            } else {
                str = Lang.Get(key, caseType);
                if (values.Length > 0) str = string.Format(str, values);
            }
            GetComponent<Text>().text = str;
        }
    }
}
