/*
 * The pop-up with a key's extra variants (diacritics), opened by a long press on the key. The keys
 * are made by Key under container; Close removes them and hides the pop-up.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PELVIREX
{
    public class AdditionalKeyboard : MonoBehaviour
    {
        public Transform container;
        List<RectTransform> keys = new List<RectTransform>();

        public void Open(List<RectTransform> keys)
        {
            RemoveKeys();
            this.keys = keys;
            gameObject.SetActive(true);
        }

        public void Close()
        {
            RemoveKeys();
            gameObject.SetActive(false);
        }

        void RemoveKeys()
        {
            foreach (RectTransform key in keys)
            {
                if (key != null)
                    Destroy(key.gameObject);
            }
            keys = new List<RectTransform>();
        }
    }
}
