/*
 * A chip for a cloud resource attached to a message: its name, size and icon. A tap removes it
 * (the caller's onRemove). externalImage marks an icon downloaded for it, which Clear frees.
 */
using PELVIREX;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UniversalResource : MonoBehaviour, IClear, IPointerClickHandler
{
    public Text label;
    public Text sizeLabel;
    public Image img;
    public bool externalImage;

    VoidMethod onRemove;

    public void Init(string name, int size, VoidMethod onRemove)
    {
        label.text = name;
        sizeLabel.text = size < 1048576 ? (size / 1024f).ToString("0.0") + " KB" : (size / 1048576f).ToString("0.0") + " MB";
        this.onRemove = onRemove;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (onRemove != null)
            onRemove();
    }

    public void Clear()
    {
        if (externalImage)
            img.ClearSelf();
        Destroy(gameObject);
    }
}
