/*
 * The scene's shared prefabs for lists, list rows, dialogs and the render canvas, and the
 * on-screen hint shown while an element is moved and scaled. ResetElementInCanvas puts a created
 * element on top of the main canvas, stretched over it.
 */
using UnityEngine;

public class UniversalElements : MonoBehaviour
{
    public GameObject list;
    public GameObject listVerticalPrefab;
    public GameObject listVerticalImage;
    public GameObject fastInfo;
    public GameObject popUpRecord;
    public GameObject yesNoImage;
    public GameObject rectRenderPrefab;
    public GameObject pcsPCinfo;

    private static UniversalElements instance;

    public static UniversalElements Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Resources.FindObjectsOfTypeAll(typeof(UniversalElements))[0] as UniversalElements;
            }
            return instance;
        }
    }

    public static void ResetElementInCanvas(RectTransform rt)
    {
        rt.SetParent(StaticElements.Instance.mainCanvas.transform, false);
        rt.SetAsLastSibling();
        rt.localScale = Vector3.one;
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;
        rt.offsetMin = Vector2.zero;
        rt.offsetMax = Vector2.zero;
    }
}
