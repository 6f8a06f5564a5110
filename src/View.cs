/*
 * Base screen behaviour for the app's views. Enabling clears the switch-access selector, activates
 * the object, registers the view with the left menu and recolours the edit icon from inEditMode.
 * Subclasses override Enable, Disable and GetSelectables and call the base versions. ChangeView
 * toggles a fullscreen layout by moving RectTransform anchors, then runs Disable and Enable so the
 * view rebuilds in its new layout.
 */
using System.Collections.Generic;
using PELVIREX;
using PELVIREX.UI;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class View : PELVIREX.MonoBehaviourPELVIREX
{
    public Sprite viewIcon;
    public string viewTitle;
    public GameObject viewMenu;
    public RectTransform top;
    public RectTransform content;
    public bool editable;
    [HideInInspector] public bool inEditMode;
    public bool fullscreenMode;
    public TutorialList tutorialList;
    public string tutorialLink;
    
    /// <summary>
    /// Resources.FindObjectsOfTypeAll also returns inactive objects, so the left menu is told about
    /// this view whenever a View_LeftMenu exists, even a hidden one.
    /// </summary>
    public virtual void Enable()
    {
        TimeButtonsSelector.Instance.Clear();
        gameObject.SetActive(true);
        if(Resources.FindObjectsOfTypeAll(typeof(View_LeftMenu)).Length > 0)
           View_LeftMenu.Instance.Enable(this);
        RefreshEditButton();
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns an empty list unless switch mode is on; then it gathers every child Button that is
    /// active in the hierarchy and tagged selectableButton.
    /// </summary>
    public virtual List<GameObject> GetSelectables()
    {
        List<GameObject> list = new List<GameObject>();

        if (VirtualMouse.IfSwitch())
        {
            var buttons = GetComponentsInChildren<Button>();
            foreach (var button in buttons)
            {
                if (button != null && button.gameObject.activeInHierarchy &&
                    button.transform.tag == "selectableButton")
                    list.Add(button.gameObject);
            }
        }
        
        return list;
    }
    
    public virtual void Show()
    {
        gameObject.SetActive(true);
    }

    public virtual void Disable()
    {
        gameObject.SetActive(false);
        SpeakerController.Silencio();
    }

    public void RefreshEditButton()
    {
        View_LeftMenu.Instance.editIcon.GetComponent<Image>().color = inEditMode ? 
            ColorsController.Instance.selectedButton : 
            ColorsController.Instance.outstanding;
    }
    
    public virtual void EditMode()
    {
        RefreshEditButton();
        if (inEditMode)
            PELVIREX.UI.Dialogs.Toast.Create("Włączono tryb edycji");
    }

    public void ChangeView()
    {
        if (top != null && content != null)
        {
            // A top bar whose lower anchor is 0.9 means the normal layout. The bar is then hidden
            // and collapsed to zero anchors, and the content takes the whole 0–1 rect. Otherwise
            // the bar goes back to the upper tenth and the content to the lower 0.9.
            if (top.anchorMin.y == 0.9f)
            {
                top.gameObject.SetActive(false);
                top.anchorMin = Vector2.zero;
                top.anchorMax = Vector2.zero;
                content.anchorMin = new Vector2(0f, 0f);
                content.anchorMax = new Vector2(1f, 1f);
                fullscreenMode = true;
                PELVIREX.UI.Dialogs.Toast.Create("Włączono tryb pełnoekranowy");
            }
            else
            {
                fullscreenMode = false;
                top.gameObject.SetActive(true);
                top.anchorMin = new Vector2(0f, 0.9f);
                top.anchorMax = Vector2.one;
                content.anchorMin = new Vector2(0f, 0f);
                content.anchorMax = new Vector2(1f, 0.9f);
                PELVIREX.UI.Dialogs.Toast.Create("Wyłączono tryb pełnoekranowy");
            }
            // Disable then Enable re-runs the view's setup, including any subclass overrides,
            // under the new layout.
            Disable();
            Enable();
        }
        RefreshEditButton();
    }
}
