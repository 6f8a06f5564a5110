/*
 * Drag-and-drop contract with start, end, drop and three hover events against a target object,
 * plus an id and an interactable check.
 */
using UnityEngine;

public interface IMovable
{
    void OnDrop(GameObject target);
    void OnStart();
    void OnEnd();

    int GetShiftID();
    bool IsInteractable();

    void OnHover(GameObject target);
    void OnHoverStart(GameObject target);
    void OnHoverEnd(GameObject target);
}
