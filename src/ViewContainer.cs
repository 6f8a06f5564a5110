/*
 * A view that wraps a GridContainer. In switch mode its selectables are the base view's buttons
 * plus the container's visible buttons, and the selector restarts whenever the container goes back
 * or changes. Disabling clears the container.
 */
using System.Collections.Generic;
using UnityEngine;
using PELVIREX;
using UnityEngine.Events;

public class ViewContainer : View
{
    public GridContainer container;

    public override void Enable()
    {
        base.Enable();
        inEditMode = false;
        gameObject.SetActive(true);

        // Scroll-style containers take no part in switch selection, so the listeners are attached
        // only for non-scroll containers.
        if (VirtualMouse.IfSwitch() && !container.CheckIfScrollStyle())
        {
            container.OnBackEvent.AddListener(() =>
            {
                TimeButtonsSelector.Instance.StartSelector(GetSelectables());
            });
            container.OnContainerChange.AddListener(() =>
            {
                TimeButtonsSelector.Instance.StartSelector(GetSelectables());
            });
        }
    }
    
    public override List<GameObject> GetSelectables()
    {
        List<GameObject> list = new List<GameObject>();

        if (VirtualMouse.IfSwitch())
        {
            list.AddRange(base.GetSelectables());
            // Container buttons are added only when the container exists, has visible buttons and
            // is not scroll-style; a scroll-style container shows a toast instead.
            if (container != null && container.GetVisibleButtons() != null &&  container.GetVisibleButtons().Count > 0)
            {
                if (!container.CheckIfScrollStyle())
                {
                    list.AddRange(container.GetVisibleButtons());
                }
                else
                {
                    PELVIREX.UI.Dialogs.Toast.Create("Kontener w trybie przewijania - switch nieaktywny", false);
                }
            }
            else
            {
                Extensions.Log("container null or empty", "");
            }
        }
        
        return list;
    }
    
    public override void Disable()
    {
        base.Disable();
        if (container != null)
        {
            container.Clear();
        }
        gameObject.SetActive(false);
    }
}
