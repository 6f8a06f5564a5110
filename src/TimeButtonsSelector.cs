/*
 * Switch scanning: while the "switchCtrl" control is set, the outline moves through the screen's
 * buttons every switch_speed seconds and a press of the switch (Space or Enter for "button", a
 * joystick button for "joystick") clicks the outlined button. With reversed_switch the roles swap:
 * each press moves the outline, and the outlined button is clicked after switch_speed seconds
 * without a press. A dialog put over the screens takes the scan with its buttons tagged
 * "selectableButton"; when the scanned buttons are gone (the dialog closed, the screen changed)
 * the scan goes over the current screen's selectables.
 */
using System;
using System.Collections.Generic;
using PELVIREX;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TimeButtonsSelector : MonoBehaviour
{
    // The names are the keys of the settings.
    public enum settingsVariants
    {
        switch_speed,
        reversed_switch,
        switch_type,
        switch_color,
        switch_width
    }

    public Sprite outlineSprite;

    List<GameObject> buttons = new List<GameObject>();
    int currentID = -1;
    OutlineObject outline;
    float timer;
    bool stepped;
    // Set when the screen changed or its scanned buttons went away.
    bool rescan;

    private static TimeButtonsSelector instance;

    public static TimeButtonsSelector Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Resources.FindObjectsOfTypeAll(typeof(TimeButtonsSelector))[0] as TimeButtonsSelector;
            }
            return instance;
        }
    }

    public void StartSelector(List<GameObject> list)
    {
        Clear();
        if (list == null || !VirtualMouse.IfSwitch())
            return;

        buttons = new List<GameObject>(list);
        Next();
        rescan = false;
    }

    public void Clear()
    {
        if (outline != null)
            outline.Clear();
        outline = null;
        buttons.Clear();
        currentID = -1;
        timer = 0;
        stepped = false;
        rescan = true;
    }

    void Update()
    {
        if (!VirtualMouse.IfSwitch())
        {
            if (currentID >= 0)
                Clear();
            return;
        }

        List<GameObject> dialog = DialogButtons();
        if (dialog.Count > 0 && !buttons.Contains(dialog[0]))
        {
            StartSelector(dialog);
            return;
        }

        if (currentID < 0)
        {
            View current = View_LeftMenu.Instance.GetCurrentView();
            if (rescan && current != null)
                StartSelector(current.GetSelectables());
            return;
        }

        if (!IsSelectable(buttons[currentID]))
        {
            Next();
            return;
        }

        float speed = 1;
        Settings.CheckFloat(settingsVariants.switch_speed.ToString(), (float v) => speed = v);
        bool pressed = SwitchPressed();

        if (Settings.GetVariantsObjCurrentID(settingsVariants.reversed_switch.ToString()) == 1)
        {
            if (pressed)
            {
                Next();
                stepped = true;
            }
            else if (stepped)
            {
                timer += Time.deltaTime;
                if (timer >= speed)
                {
                    stepped = false;
                    Click();
                }
            }
        }
        else
        {
            if (pressed)
            {
                Click();
            }
            else
            {
                timer += Time.deltaTime;
                if (timer >= speed)
                    Next();
            }
        }
    }

    bool SwitchPressed()
    {
        if (Settings.GetVariantsObjCurrentID(settingsVariants.switch_type.ToString()) == 1)
        {
            foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
                if (key.ToString().Contains("Joystick") && Input.GetKeyDown(key))
                    return true;
            return false;
        }

        return Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return);
    }

    void Next()
    {
        timer = 0;
        for (int i = 1; i <= buttons.Count; i++)
        {
            int id = (currentID + i) % buttons.Count;
            if (IsSelectable(buttons[id]))
            {
                currentID = id;
                Highlight(buttons[id]);
                return;
            }
        }
        Clear();
    }

    void Highlight(GameObject button)
    {
        if (outline != null)
            outline.Clear();
        OutlineObject old = button.GetComponent<OutlineObject>();
        if (old != null && old != outline)
            old.Clear();
        outline = button.AddComponent<OutlineObject>();
    }

    void Click()
    {
        timer = 0;
        ExecuteEvents.Execute(buttons[currentID], new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
    }

    // Dialogs are put last on the main canvas, after every screen.
    List<GameObject> DialogButtons()
    {
        List<GameObject> list = new List<GameObject>();
        Transform canvas = StaticElements.Instance.mainCanvas.transform;
        for (int i = canvas.childCount - 1; i >= 0 && list.Count == 0; i--)
        {
            Transform child = canvas.GetChild(i);
            if (child.GetComponent<View>() != null)
                break;
            foreach (Button button in child.GetComponentsInChildren<Button>())
                if (button.CompareTag("selectableButton"))
                    list.Add(button.gameObject);
        }
        return list;
    }

    bool IsSelectable(GameObject button)
    {
        return button != null && button.activeInHierarchy;
    }
}
