/*
 * Draggable top-bar item whose only active hook is the drop, which has the sentence bar replace
 * this object with the target.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopBarReplace : MonoBehaviour, IMovable
{
    public void OnHover(GameObject target)
    {
    }

    public void OnHoverStart(GameObject target)
    {
    }

    public void OnHoverEnd(GameObject target)
    {
    }

    public void OnDrop(GameObject target)
    {
        View_Main.Instance.sentenceBar.Replace(gameObject, target);
    }

    public void OnStart()
    {
    }

    /// <summary>
    /// The item is always reported as interactable.
    /// </summary>
    public bool IsInteractable()
    {
        return true;
    }

    public void OnEnd()
    {
    }

    public int GetShiftID()
    {
        return 3;
    }
}
