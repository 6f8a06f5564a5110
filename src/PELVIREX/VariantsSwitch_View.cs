/*
 * A switch between a fixed list of variants (set in the scene), stepped with its arrow buttons;
 * the current variant is shown translated.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PELVIREX {
    public class VariantsSwitch_View : MonoBehaviour {
        public List<string> variants = new List<string>();
        public Text valueText;
        int current;

        public void SetByValue(string value) {
            int id = variants.IndexOf(value);
            if (id >= 0) {
                current = id;
                Show();
            }
        }

        public string GetCurrentValue() {
            return variants[current];
        }

        public void Next() {
            current = (current + 1) % variants.Count;
            Show();
        }

        public void Previous() {
            current = (current + variants.Count - 1) % variants.Count;
            Show();
        }

        void Show() {
            valueText.text = variants[current].LangGet(Lang.CaseType.original);
        }
    }
}
