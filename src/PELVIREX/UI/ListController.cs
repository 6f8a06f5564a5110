/*
 * A scrollable list dialog. Both Create overloads instantiate UniversalElements' list prefab and
 * call Enable. Enable sets the row height, shows the add button when a delegate is given, adds
 * each object through AddElement and binds the left menu's return to Disable. AddElement reparents
 * a row, sizes it, records it in myList and wires up optional IListControllerChanger and
 * IScrollNested components. Disable runs the optional additional callback and then Clear, which
 * clears every row, destroys the dialog and unbinds the return action. The search field filters
 * rows by title.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PELVIREX.UI
{
    public class ListController : MonoBehaviour, IClear
    {
        public Text title;
        public GameObject addButton;
        public GameObject searchButton;
        public GameObject scrollBar;
        public RectTransform container;
        public InputField searchIF;

        float elementsHeight;
        public ObjectMethod addDelegate;
        public VoidMethod additional;

        public List<GameObject> myList = new List<GameObject>();

        //BEGIN STATIC METHODS

        public static GameObject Create(string title, List<SimpleListElement> elements)
        {
            title = TextTranslationModule.GetWord(title);

            // An empty element list creates no dialog and returns null.
            if (elements.Count > 0)
            {
                GameObject go = Instantiate(UniversalElements.Instance.list);
                UniversalElements.ResetElementInCanvas(go.GetComponent<RectTransform>());
                List<object> list = new List<object>();

                foreach (var element in elements)
                {
                    // Each element becomes a row built from View_EditElement's listVerticalPrefab.
                    // Tapping a row runs element.callback when it is set.
                    GameObject lineObj = Instantiate(View_EditElement.Instance.listVerticalPrefab);
                    lineObj.GetComponent<ListVerticalTextElement>().Initialize(element.title, (o) =>
                    {
                        if (element.callback != null)
                        {
                            element.callback();
                        }
                    }, true);
                    list.Add(lineObj);
                }

                // This overload has no search and no add button, and each row is 1/6 of the
                // container height.
                go.GetComponent<ListController>().Enable(title, list, null, false, false, null, false, 6);
                return go;
            }

            return null;
        }

        /// <summary>
        /// Rows are passed as objects, and AddElement casts each one back to GameObject.
        /// </summary>
        public static GameObject Create(string title, List<object> list, ObjectMethod addDelegate = null,
            bool searchEnabled = true,
            bool fillAll = false, VoidMethod additional = null, bool nestedScroll = false, float elementsVisibleAtOnce = 6)
        {
            title = TextTranslationModule.GetWord(title);

            GameObject go = Instantiate(UniversalElements.Instance.list);
            UniversalElements.ResetElementInCanvas(go.GetComponent<RectTransform>());
            go.GetComponent<ListController>().Enable(title, list, addDelegate, searchEnabled, fillAll, additional, nestedScroll, elementsVisibleAtOnce);
            return go;
        }

        //END STATIC METHODS
        //-------------------------------------------------------------------------------------------

        //BEGIN PUBLIC METHODS

        public void AddButton()
        {
            // The list passes itself so the delegate can call AddElement on it.
            addDelegate(this);
        }

        public void AddElement(object o)
        {
            // o must be a GameObject with a LayoutElement, because its preferred height is set
            // below.
            GameObject go = o as GameObject;
            go.transform.SetParent(container);
            // SetParent keeps the world transform by default, so the scale is reset to match the
            // container.
            go.transform.localScale = Vector3.one;
            go.GetComponent<LayoutElement>().preferredHeight = elementsHeight;
            myList.Add(go);

            // A row that implements IListControllerChanger is given a reference back to this list.
            IListControllerChanger changer = go.GetComponent<IListControllerChanger>();

            if (changer != null)
            {
                changer.SetList(this);
            }

            // nestedScroll is read here, so Enable sets it before adding any rows.
            if (nestedScroll)
            {
                IScrollNested nested = go.GetComponent<IScrollNested>();

                if (nested != null)
                {
                    // The ScrollRect is taken from the container's parent, the same one fillAll
                    // turns off.
                    nested.SetNestedContainer(container.parent.GetComponent<ScrollRect>());
                }

                else
                    "Null".Log();
            }
        }

        bool nestedScroll;
        public void Enable(string title, List<object> list, ObjectMethod addDelegate, bool searchEnabled,
            bool fillAll, VoidMethod additional, bool nestedScroll, float elementsVisibleAtOnce)
        {
            this.additional = additional;
            this.nestedScroll = nestedScroll;

            if (!searchEnabled)
                searchButton.SetActive(false);

            // With fillAll, every row fits without scrolling. A 600-high container with 5 rows
            // gives 600/5-2 = 118 per row, and scrolling is turned off.
            if (fillAll)
            {
                elementsHeight = container.rect.height / list.Count -2;
                container.parent.GetComponent<ScrollRect>().enabled = false;
            }
            else
            {
                // Otherwise a fixed number of rows fit in view. For example, 600 / 6 gives 100 per
                // row.
                elementsHeight = container.rect.height / elementsVisibleAtOnce;
            }

            if (addDelegate != null)
            {
                this.addDelegate = addDelegate;
                addButton.SetActive(true);
                // The add button is sized like a row.
                addButton.GetComponent<LayoutElement>().preferredHeight = elementsHeight;
            }
            this.title.text = title;
            foreach (object o in list)
            {
                AddElement(o);
            }

            if (Resources.FindObjectsOfTypeAll(typeof(View_LeftMenu)).Length > 0)
            {
                View_LeftMenu.Instance.SetReturnMethod(Disable);
            }
        }

        public void Clear()
        {
            foreach (GameObject go in myList)
            {
                if (go != null)
                {
                    // Rows already destroyed compare equal to null and are skipped. Every
                    // remaining row must have an IClear component.
                    go.GetComponent<IClear>().Clear();
                }
            }
            Destroy(gameObject);

            if (Resources.FindObjectsOfTypeAll(typeof(View_LeftMenu)).Length > 0)
            {
                View_LeftMenu.Instance.SetReturnMethod(null);
            }
        }

        public void Disable()
        {
            // The additional callback runs before the rows and the dialog are cleared.
            if (additional != null)
            {
                additional();
            }

            Clear();
        }

        #region Search module
        public void SearchButton()
        {
            searchIF.gameObject.SetActive(!searchIF.gameObject.activeSelf);

            // Hiding the field clears the query and refilters, so every row becomes visible again.
            if (!searchIF.gameObject.activeSelf)
            {
                searchIF.text = "";
                OnSearchEdit();
            }
            else
                searchIF.Select();
        }

        public void OnSearchEdit()
        {
            foreach (var item in myList)
            {
                ISearchable searchable = item.GetComponent<ISearchable>();

                if (searchable != null)
                {
                    // The match is a case-insensitive substring test, so "App" matches "apple
                    // pie". An empty query shows every row, and rows without ISearchable are
                    // always shown.
                    if (searchable.GetTitle().ToLower().Contains(searchIF.text.ToLower()) ||
                        string.IsNullOrEmpty(searchIF.text))
                        item.SetActive(true);
                    else
                        item.SetActive(false);
                }

                else
                    item.SetActive(true);
            }
        }

        #endregion
        //END PUBLIC METHODS
        //-------------------------------------------------------------------------------------------
    }
}
