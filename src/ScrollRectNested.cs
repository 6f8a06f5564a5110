/*
 * ScrollRect inside another ScrollRect: a drag or wheel turn along the axis this one does not
 * scroll (or any, when it scrolls neither way) goes to parentScrollRect instead, so the outer
 * list still scrolls when the pointer is over the inner one.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollRectNested : ScrollRect
{
    public ScrollRect parentScrollRect;

    bool routeToParent;

    bool ForParent(Vector2 delta)
    {
        if (parentScrollRect == null)
            return false;
        if (!horizontal && Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
            return true;
        if (!vertical && Mathf.Abs(delta.y) > Mathf.Abs(delta.x))
            return true;
        return !horizontal && !vertical;
    }

    public override void OnInitializePotentialDrag(PointerEventData eventData)
    {
        if (parentScrollRect != null)
            parentScrollRect.OnInitializePotentialDrag(eventData);
        base.OnInitializePotentialDrag(eventData);
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        routeToParent = ForParent(eventData.delta);
        if (routeToParent)
            parentScrollRect.OnBeginDrag(eventData);
        else
            base.OnBeginDrag(eventData);
    }

    public override void OnDrag(PointerEventData eventData)
    {
        if (routeToParent)
            parentScrollRect.OnDrag(eventData);
        else
            base.OnDrag(eventData);
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        if (routeToParent)
            parentScrollRect.OnEndDrag(eventData);
        else
            base.OnEndDrag(eventData);
        routeToParent = false;
    }

    public override void OnScroll(PointerEventData data)
    {
        if (ForParent(data.scrollDelta))
            parentScrollRect.OnScroll(data);
        else
            base.OnScroll(data);
    }
}
