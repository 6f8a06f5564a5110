/*
 * Small labelled tile (a contact, a conversation, a sender) that calls its callback when tapped.
 * data is what the caller keeps for it, img an optional picture (an avatar). Clear removes it.
 */
using PELVIREX;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UniversalBreak : MonoBehaviour, IClear, IPointerClickHandler
{
    public Text label;
    public Image img;
    public object data;

    VoidMethod onClick;

    public void Init(string label, VoidMethod onClick, object data = null)
    {
        this.label.text = label;
        this.onClick = onClick;
        this.data = data;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (onClick != null)
            onClick();
    }

    public virtual void Clear()
    {
        Destroy(gameObject);
    }
}
