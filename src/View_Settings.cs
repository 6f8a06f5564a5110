/*
 * Settings screen that opens its Settings object on Enable and saves and closes it on Disable.
 * Accept and Decline both return to the main menu; Decline calls Cancel first.
 */
using PELVIREX;
using UnityEngine;
using UnityEngine.UI;
using Application = UnityEngine.Application;

public class View_Settings : View
{
    public Settings settings;
    private static View_Settings instance;

    public static View_Settings Instance
    {
        get
        {
            if (instance == null)
                instance = Resources.FindObjectsOfTypeAll(typeof(View_Settings))[0] as View_Settings;
            return instance;
        }
    }

    public override void Enable()
    {
        base.Enable();
        settings.Open();
    }

    public override void Disable()
    {
        base.Disable();
        settings.SaveAndClose();
    }

    public void Accept()
    {
        settings.SaveAndClose();
        Disable();
        View_Menu.Instance.Enable();
    }

    public void Decline()
    {
        settings.Cancel();
        Disable();
        View_Menu.Instance.Enable();
    }
}
