/*
 * The on-screen keyboard is built as rows of keys under keysrt. NewLine adds a row, and NewKey
 * appends a key to the last row. RemoveKey, RemoveLine and Clear remove rows or keys from the end.
 * Each of these calls Recalculate, which runs a coroutine that waits for the end of the frame,
 * measures the widest row and resizes keysrt to fit within the size rect. A key press comes back
 * through InvokeClick to the single listener set by SetListener. OnInit runs once, after the first
 * finished recalculation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PELVIREX
{
    public class Keyboard : MonoBehaviour
    {
        /// <summary>
        /// Seconds a key must be held before its additional keys open. Key.AdditionalButtons reads
        /// this value.
        /// </summary>
        public float keepPressedTime = 2;
        /// <summary>
        /// keysrt holds the rows and is the rect that gets resized. size is the reference area that
        /// bounds the result, and its Image is shown only while a recalculation runs.
        /// </summary>
        public RectTransform keysrt, size;
        public GameObject linePrefab;
        public GameObject keyPrefab;
        public AdditionalKeyboard additionalkeyboard;
        List<Line> lines = new List<Line>();
        /// <summary>
        /// One row of the keyboard. keys and keysGo are kept in the same order, and go is the row
        /// object that the keys are parented to.
        /// </summary>
        public class Line
        {
            public List<Key> keys;
            public List<GameObject> keysGo;
            public GameObject go;

            public Line(GameObject go)
            {
                keys = new List<Key>();
                keysGo = new List<GameObject>();
                this.go = go;
            }

            public void Clear()
            {
                foreach (Key key in keys)
                {
                    key.Clear();
                }

                // Destroying the row object also destroys its keys, because NewKey creates them as
                // children of it.
                Destroy(go);
            }

            public void RemoveLast()
            {
                // On an empty row this only logs and returns, leaving the lists unchanged.
                if (keys.Count <= 0)
                {
                    Debug.Log("There is no key!");
                    return;
                }

                Key key = keys.Last();
                key.Clear();
                keys.RemoveAt(keys.Count - 1);
                keysGo.Remove(key.gameObject);
                Destroy(key.gameObject);
            }
        }

        /// <summary>
        /// Only one listener is kept, and SetListener replaces it rather than adding another.
        /// </summary>
        UnityAction<string> ClickAction;
        public UnityAction OnInit;

        public void SetListener(UnityAction<string> action)
        {
            ClickAction = action;
        }

        public void InvokeClick(string content)
        {
            if (ClickAction != null)
            {
                ClickAction(content);
            }
        }

        public void NewLine()
        {
            GameObject line = Instantiate(linePrefab, keysrt.transform);
            line.SetActive(true);
            lines.Add(new Line(line));
            Recalculate();
        }

        public void RemoveLine()
        {
            if (lines.Count > 0)
            {
                lines.Last().Clear();
                lines.RemoveAt(lines.Count - 1);
                Debug.Log("Line removed!");
            }
            Recalculate();
        }

        public void NewKey(string content, float aspect = 1, Sprite sprite = null, bool showText = true, params string[] additionalKeys)
        {
            NewKey(content, aspect, sprite, Color.white, showText, additionalKeys);
        }

        public void NewKey(string content, float aspect, Sprite sprite, Color color, bool showText = true, params string[] additionalKeys)
        {
            // With no rows, the key is not created and only a log is written. Recalculate still
            // runs.
            if (lines.Count == 0)
            {
                Debug.Log("Create line first!");
            }

            else
            {
                // New keys always go into the last row created.
                GameObject key = Instantiate(keyPrefab, lines.Last().go.transform);
                key.SetActive(true);
                Key k = key.GetComponent<Key>();
                k.Init(content, aspect, sprite, this, color, showText, additionalKeys);
                lines.Last().keys.Add(k);
                lines.Last().keysGo.Add(key);
            }

            Recalculate();
        }

        public void RemoveKey()
        {
            if (lines.Count == 0)
            {
                Debug.Log("There is no line!");
            }

            else
            {
                lines.Last().RemoveLast();
            }
            Recalculate();
        }

        public void Clear()
        {
            foreach (Line line in lines)
            {
                line.Clear();
            }

            lines.Clear();
            Recalculate();
        }

        bool recalculating;

        public void Recalculate()
        {
            // A call made while a pass is running is dropped. The running pass measures only after
            // the end of the frame, so changes made earlier in the same frame are still included.
            if (!recalculating)
                StartCoroutine(RecalculateSize());
        }

        public bool IsRecalculating { get { return recalculating; } }

        private IEnumerator RecalculateSize()
        {
            recalculating = true;
            // Before layout, the height is set to 70% of the size rect's height, so a height of
            // 400 becomes 280.
            keysrt.sizeDelta = new Vector2(0, size.rect.height * 0.7f);
            size.GetComponent<Image>().enabled = true;

            // Waiting for the end of the frame lets objects created or destroyed this frame settle
            // before measuring.
            yield return new WaitForEndOfFrame();

            LayoutRebuilder.ForceRebuildLayoutImmediate(keysrt);

            // GetComponentsInChildren returns every descendant, including keysrt itself and each
            // key. The filter below keeps only direct children of keysrt, which are the rows.
            RectTransform[] lines = keysrt.transform.GetComponentsInChildren<RectTransform>();
            float largest = 0;

            for (int i = 0; i < lines.Length; i++)
            {
                if (lines[i].rect.width > largest && lines[i] != keysrt && lines[i].parent == keysrt.transform)
                {
                    largest = lines[i].rect.width;
                }
            }

            // The widest row's width and the current height are passed to UICalc.MatchAspectUpTo
            // along with the size rect's width and height, and the result becomes the new size.
            keysrt.sizeDelta = UICalc.MatchAspectUpTo(largest, keysrt.rect.height, size.rect.width, size.rect.height);
            size.GetComponent<Image>().enabled = false;

            LayoutRebuilder.ForceRebuildLayoutImmediate(keysrt);
            recalculating = false;

            // OnInit is cleared after running, so later recalculations do not call it again.
            if (OnInit != null)
            {
                OnInit();
                OnInit = null;
            }
        }

        /// <summary>
        /// Returns the key objects row by row, in the order they were added.
        /// </summary>
        public List<GameObject> GetKeys()
        {
            List<GameObject> list = new List<GameObject>();

            foreach (Line line in lines)
            {
                list.AddRange(line.keysGo);
            }

            return list;
        }
    }
}
