/*
 * Bar of a screen's edit tools, shown in edit mode, with the number of selected elements.
 */
using UnityEngine;
using UnityEngine.UI;

public class PictogramEditMenu : MonoBehaviour
{
    public Text counter;

    public void Set(bool active)
    {
        gameObject.SetActive(active);
    }

    public void SetText(string text)
    {
        counter.text = text;
    }

    public void Disable()
    {
        gameObject.SetActive(false);
    }
}
