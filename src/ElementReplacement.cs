/*
 * Drags an element of a container with the pointer (the EventSystem's drag events drive it).
 * Every IMovable in the scene with the same shift id that is interactable takes part: each gets
 * OnStart when the drag begins and OnEnd when it ends; the one under the pointer (other than the
 * dragged element) gets OnHoverStart / OnHover / OnHoverEnd while it is under it, and OnDrop with
 * the dragged element when the element is let go over it. The element goes back to its place in
 * the container before OnDrop, so the target decides where it ends up. With onTop the element is
 * drawn above the whole canvas while it is dragged.
 */
using System.Collections.Generic;
using PELVIREX;
using UnityEngine;
using UnityEngine.EventSystems;

public class ElementReplacement : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    GameObject container;
    GameObject element;
    int shiftID;
    bool onTop;

    List<IMovable> movables = new List<IMovable>();
    IMovable hovered;
    Canvas canvas;
    Vector3 grabOffset;
    Vector3 startPosition;
    int startSibling;

    public void Initialize(GameObject container, GameObject element, int shiftID, bool onTop)
    {
        this.container = container;
        this.element = element;
        this.shiftID = shiftID;
        this.onTop = onTop;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        movables.Clear();
        foreach (MonoBehaviour mb in FindObjectsOfType<MonoBehaviour>())
        {
            IMovable movable = mb as IMovable;
            if (movable != null && movable.GetShiftID() == shiftID && movable.IsInteractable())
                movables.Add(movable);
        }
        foreach (IMovable movable in movables)
            movable.OnStart();

        canvas = UICalc.FindMyCanvas(container.transform);
        startPosition = element.transform.localPosition;
        startSibling = element.transform.GetSiblingIndex();
        grabOffset = element.transform.position - UICalc.ScreenToUIposition(eventData.position, canvas);

        CanvasGroup group = element.GetComponent<CanvasGroup>();
        if (group == null)
            group = element.AddComponent<CanvasGroup>();
        group.blocksRaycasts = false;

        if (onTop)
        {
            element.transform.SetParent(canvas.transform, true);
            element.transform.SetAsLastSibling();
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        element.transform.position = UICalc.ScreenToUIposition(eventData.position, canvas) + grabOffset;

        IMovable target = FindTarget(eventData);
        if (target != hovered)
        {
            if (hovered != null)
                hovered.OnHoverEnd(element);
            hovered = target;
            if (hovered != null)
                hovered.OnHoverStart(element);
        }
        if (hovered != null)
            hovered.OnHover(element);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        IMovable target = FindTarget(eventData);
        if (hovered != null)
            hovered.OnHoverEnd(element);
        hovered = null;

        element.transform.SetParent(container.transform, false);
        element.transform.SetSiblingIndex(startSibling);
        element.transform.localPosition = startPosition;
        element.GetComponent<CanvasGroup>().blocksRaycasts = true;

        if (target != null)
            target.OnDrop(element);
        foreach (IMovable movable in movables)
            movable.OnEnd();
        movables.Clear();
    }

    /// <summary>
    /// The first taking part IMovable met going up from the UI under the pointer, the dragged
    /// element excluded.
    /// </summary>
    IMovable FindTarget(PointerEventData eventData)
    {
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, results);

        foreach (RaycastResult result in results)
        {
            for (Transform t = result.gameObject.transform; t != null; t = t.parent)
            {
                if (t.IsChildOf(element.transform))
                    break;

                foreach (MonoBehaviour mb in t.GetComponents<MonoBehaviour>())
                {
                    IMovable movable = mb as IMovable;
                    if (movable != null && movables.Contains(movable))
                        return movable;
                }
            }
        }
        return null;
    }
}
