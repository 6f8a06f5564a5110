using PELVIREX;
using UnityEngine;
using UnityEngine.UI;

// The demo edition's lock: the scene sets demo in the demo build; the limits bound what a demo user may create.
public class CyrorixDemo : DemoLock
{
    public int booksLimit = 2;
    public int tablesLimit = 2;
    public int tablesUnitsLimit = 20;
    public int customPictogramsLimit = 10;
    public int favouritesLimit = 3;

    private static CyrorixDemo instance;
    public static CyrorixDemo Instance
    {
        get
        {
            if (instance == null)
                instance = Resources.FindObjectsOfTypeAll(typeof(CyrorixDemo))[0] as CyrorixDemo;
            return instance;
        }
    }

    public static bool IsDemo()
    {
        return Instance.demo;
    }

    // In the demo an overlay covers every locked button: a click shows the notice, or asks the condition first.
    public void Enable()
    {
        if (!demo)
            return;

        foreach (LockedButton locked in lockedButtons)
        {
            string description = locked.description;
            Cover(lockOverlay, locked.button).onClick.AddListener(() => Open(description));
        }

        for (int i = 0; i < conditionedButtons.Count; i++)
        {
            int id = i;
            Cover(conditionOverlay, conditionedButtons[i].button).onClick.AddListener(() => InvokeID(id));
        }
    }

    Button Cover(GameObject overlay, Button button)
    {
        GameObject cover = Instantiate(overlay, button.transform, false);
        cover.SetActive(true);
        return cover.GetComponent<Button>();
    }
}
