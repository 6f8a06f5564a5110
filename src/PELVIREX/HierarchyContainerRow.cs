/*
 * One row of a HierarchyContainer: the element made for an init object (the object's own prefab
 * for a CustomHI that has one, else the container's element prefab, else its text panel),
 * indented by its level, with a sprite saying whether it is a leaf, closed or opened. Toggle
 * opens or closes the row's children in the container; tapping the element passes its init
 * object to the container's OnClick. A row is reused for other objects as the list scrolls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PELVIREX
{
    public class HierarchyContainerRow : MonoBehaviour, IPointerClickHandler
    {
        public RectTransform elementPlace;
        public Image stateImage;
        public Button toggleButton;

        private HierarchyContainer container;
        private HierarchyContainerElement element;
        private List<object> children = new List<object>();
        private int level;

        public HierarchyContainerElement Element { get { return element; } }
        public List<object> Children { get { return children; } }
        public int Level { get { return level; } }

        void Awake()
        {
            if (toggleButton != null)
                toggleButton.onClick.AddListener(Toggle);
        }

        public void Init(HierarchyContainer container, object o, int level)
        {
            this.container = container;
            this.level = level;
            children = container.GetInitObjectChildren(o);

            if (element != null)
                UnityEngine.Object.Destroy(element.gameObject);

            GameObject prefab = container.elementPrefab != null ? container.elementPrefab : container.textpanelPrefab;
            CustomHI custom = o as CustomHI;
            if (custom != null && custom.customPrefab != null)
                prefab = custom.customPrefab;

            GameObject go = Instantiate(prefab, elementPlace, false);
            go.SetActive(true);
            element = go.GetComponent<HierarchyContainerElement>();
            if (element == null)
                element = go.AddComponent<HierarchyContainerElement>();
            foreach (IHierarchyElement e in go.GetComponents<IHierarchyElement>())
                e.Init(o, container);

            Text label = go.GetComponentInChildren<Text>();
            if (label != null)
                label.text = container.GetInitObjectName(o);

            elementPlace.offsetMin = new Vector2(level * container.levelSpacing, elementPlace.offsetMin.y);

            if (children.Count == 0)
                stateImage.sprite = container.leaf;
            else if (container.openedDictionary.Contains(container.GetInitObjectID(o)))
                stateImage.sprite = container.opened;
            else
                stateImage.sprite = container.closed;
        }

        public void Toggle()
        {
            if (children.Count == 0)
                return;

            int id = container.GetInitObjectID(element.initObject);
            if (container.openedDictionary.Remove(id))
            {
                stateImage.sprite = container.closed;
                container.RemoveRows(this);
            }
            else
            {
                container.openedDictionary.Add(id);
                stateImage.sprite = container.opened;
                container.InsertRows(this);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (container.OnClick != null)
                container.OnClick(element.initObject);
        }

        public void Destroy()
        {
            UnityEngine.Object.Destroy(gameObject);
        }
    }
}
