/*
 * A panel inside a screen (a tab, an editor, the chat): it is shown and hidden on its own, without
 * becoming the left menu's current view as a View does.
 */
using UnityEngine;

public class SubView : MonoBehaviour
{
    public virtual void Enable()
    {
        gameObject.SetActive(true);
    }

    public virtual void Disable()
    {
        gameObject.SetActive(false);
    }

    public bool IsActive()
    {
        return gameObject.activeInHierarchy;
    }
}
