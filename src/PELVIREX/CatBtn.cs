/*
 * A settings tab button: shows the translated category name and opens its category panel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PELVIREX {
    /// <summary>
    /// A settings tab button that names its category and hands that category to
    /// Settings.ShowCategory when pressed.
    /// </summary>
    public class CatBtn : MonoBehaviour {
        public Text text;
        public Image image;
        [HideInInspector] public string category;

        public void Init(string category) {
            this.category = category;
            // The label shows the category key through a LanguageTextUnit, in its original case.
            text.gameObject.AddComponent<LanguageTextUnit>().parameters.Add(new LanguageTextUnitParam(category, Lang.CaseType.original));
            // Init needs a Button on this same object, because GetComponent<Button>() is used
            // without a null check.
            GetComponent<Button>().onClick.AddListener(Click);
        }

        public void Click() {
            Settings.ShowCategory(category);
        }

        public void SetImageColor(Color color) {
            image.color = color;
        }
    }
}
