/*
 * The panel of View_EditElement that edits a custom pictogram's data, shown and hidden with the
 * editor button.
 */
using UnityEngine;

public class EditData : MonoBehaviour
{
    public void Enable()
    {
        gameObject.SetActive(true);
    }

    public void Disable()
    {
        gameObject.SetActive(false);
    }
}
