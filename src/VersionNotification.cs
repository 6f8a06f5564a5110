/*
 * Offers a lazily found shared instance and a one-time yes/no pop-up: yes quits the application,
 * and no stores the given PlayerPrefs key so later calls skip the prompt.
 */
using System.IO;
using UnityEngine;
using PELVIREX;
using UnityEngine.UI;

public class VersionNotification : MonoBehaviour
{
    static VersionNotification instance;
    public static VersionNotification Instance
    {
        get
        {
            // FindObjectsOfTypeAll also returns inactive objects, and the first match is cached
            // for later calls.
            if (instance == null)
            {
                instance = Resources.FindObjectsOfTypeAll(typeof(VersionNotification))[0] as VersionNotification;
            }
            return instance;
        }
    }

    public void DisplayMessages()
    {
    }

    private void DisplayCriticalMessage(string key, string title, string message)
    {
        if (!PlayerPrefs.HasKey(key))
        {
            PELVIREX.UI.Dialogs.PopUpYesNo.Create(message, () => {
                Application.Quit();
            }, () => {
                PlayerPrefs.SetInt(key, 1);
            });
        }
    }
}
