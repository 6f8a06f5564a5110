/*
 * The help screen opened from the main menu.
 */
using UnityEngine;

public class Tutorial : View
{
    private static Tutorial instance;

    public static Tutorial Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Resources.FindObjectsOfTypeAll(typeof(Tutorial))[0] as Tutorial;
            }
            return instance;
        }
    }
}
