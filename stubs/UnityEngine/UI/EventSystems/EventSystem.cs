// Part of the engine stand-in: UnityEngine.EventSystems.EventSystem (selection and a plain raycast over the UI graphics).
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> m_EventSystems = new List<EventSystem>();

        [SerializeField] private GameObject m_FirstSelected;
        [SerializeField] private bool m_sendNavigationEvents = true;
        [SerializeField] private int m_DragThreshold = 10;
        private GameObject m_CurrentSelected;
        private bool m_SelectionGuard;

        public static EventSystem current
        {
            get
            {
                m_EventSystems.RemoveAll(e => e == null);
                return m_EventSystems.Count > 0 ? m_EventSystems[0] : null;
            }
            set
            {
                m_EventSystems.Remove(value);
                m_EventSystems.Insert(0, value);
            }
        }

        public bool sendNavigationEvents { get { return m_sendNavigationEvents; } set { m_sendNavigationEvents = value; } }
        public int pixelDragThreshold { get { return m_DragThreshold; } set { m_DragThreshold = value; } }
        public GameObject firstSelectedGameObject { get { return m_FirstSelected; } set { m_FirstSelected = value; } }
        public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }
        public bool alreadySelecting { get { return m_SelectionGuard; } }
        /// <summary>
        /// This is always true in this stub, whereas Unity's isFocused follows whether the
        /// application has focus.
        /// </summary>
        public bool isFocused { get { return true; } }

        protected override void OnEnable()
        {
            base.OnEnable();
            m_EventSystems.Add(this);
        }

        protected override void OnDisable()
        {
            m_EventSystems.Remove(this);
            base.OnDisable();
        }

        protected override void Start()
        {
            base.Start();
            if (m_FirstSelected != null && m_CurrentSelected == null)
                SetSelectedGameObject(m_FirstSelected);
        }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            if (selected != m_CurrentSelected)
            {
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            m_SelectionGuard = false;
        }

        public bool IsPointerOverGameObject() { return IsPointerOverGameObject(-1); }

        /// <summary>
        /// The pointerId is ignored here, and a fresh raycast is made from the mouse position;
        /// Unity asks the current input module whether the pointer with that id is over an object,
        /// using its last processed pointer data.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId)
        {
            PointerEventData data = new PointerEventData(this);
            data.position = Input.mousePosition;
            List<RaycastResult> results = new List<RaycastResult>();
            RaycastAll(data, results);
            return results.Count > 0;
        }

        // Hits are the active raycast-target graphics whose rectangle holds the pointer (and every
        // mask above them does too, and no canvas group above blocks raycasts); the topmost first.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            // Graphics are found across the whole scene here, even on canvases with no
            // GraphicRaycaster, and are ordered by their root canvas's sortingOrder and then by
            // sibling-index path; Unity takes hits only from active raycasters and sorts them by
            // raycaster priority, sorting layer and order, depth and distance.
            raycastResults.Clear();
            List<KeyValuePair<Graphic, List<int>>> hits = new List<KeyValuePair<Graphic, List<int>>>();
            foreach (Graphic g in FindObjectsOfType<Graphic>())
            {
                if (!g.raycastTarget || !g.isActiveAndEnabled)
                    continue;
                Canvas canvas = g.canvas;
                Camera cam = canvas != null && canvas.renderMode != RenderMode.ScreenSpaceOverlay ? canvas.worldCamera : null;
                if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventData.position, cam) || !RaycastAllowed(g.transform, eventData.position, cam))
                    continue;
                List<int> order = new List<int>();
                order.Add(canvas != null ? canvas.rootCanvas.sortingOrder : 0);
                List<int> path = new List<int>();
                for (Transform t = g.transform; t != null; t = t.parent)
                    path.Insert(0, t.GetSiblingIndex());
                order.AddRange(path);
                hits.Add(new KeyValuePair<Graphic, List<int>>(g, order));
            }
            hits.Sort((a, b) => CompareOrder(b.Value, a.Value));
            for (int i = 0; i < hits.Count; i++)
            {
                Graphic g = hits[i].Key;
                Canvas canvas = g.canvas;
                raycastResults.Add(new RaycastResult
                {
                    gameObject = g.gameObject,
                    module = g.GetComponentInParent<GraphicRaycaster>(),
                    index = i,
                    depth = hits[i].Value.Count - 1,
                    sortingOrder = canvas != null ? canvas.sortingOrder : 0,
                    screenPosition = eventData.position,
                    worldPosition = g.transform.position
                });
            }
        }

        private static bool RaycastAllowed(Transform t, Vector2 position, Camera cam)
        {
            bool groupsChecked = false;
            for (; t != null; t = t.parent)
            {
                RectTransform rt = t as RectTransform;
                foreach (Component c in t.GetComponents<Component>())
                {
                    bool clips = (c is Mask mask && mask.isActiveAndEnabled) || (c is RectMask2D rectMask && rectMask.isActiveAndEnabled);
                    if (clips && rt != null && !RectTransformUtility.RectangleContainsScreenPoint(rt, position, cam))
                        return false;
                    if (!groupsChecked && c is CanvasGroup group && group.enabled)
                    {
                        if (!group.blocksRaycasts)
                            return false;
                        if (group.ignoreParentGroups)
                            groupsChecked = true;
                    }
                }
            }
            return true;
        }

        private static int CompareOrder(List<int> a, List<int> b)
        {
            for (int i = 0; i < a.Count && i < b.Count; i++)
                if (a[i] != b[i])
                    return a[i].CompareTo(b[i]);
            return a.Count.CompareTo(b.Count);
        }

        public override string ToString() { return "<b>Selected:</b>" + currentSelectedGameObject; }
    }
}
