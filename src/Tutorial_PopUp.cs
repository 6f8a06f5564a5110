/*
 * A tutorial hint shown over a screen; going home closes it.
 */
using UnityEngine;

/// <summary>
/// Instance uses Resources.FindObjectsOfTypeAll, which also returns inactive objects, so it finds
/// the hint while it is hidden. IsActive checks only the hint's own active flag, not its parents'.
/// </summary>
public class Tutorial_PopUp : MonoBehaviour
{
    private static Tutorial_PopUp instance;

    public static Tutorial_PopUp Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Resources.FindObjectsOfTypeAll(typeof(Tutorial_PopUp))[0] as Tutorial_PopUp;
            }
            return instance;
        }
    }

    public bool IsActive()
    {
        return gameObject.activeSelf;
    }

    public void Disable()
    {
        gameObject.SetActive(false);
    }
}
