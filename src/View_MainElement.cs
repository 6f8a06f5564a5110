/*
 * Grid cell for a pictogram or reference on the main sentence screen. Init sets up its look for
 * normal or edit mode. OnPointerDown and OnPointerUp switch Update on and off, so holding the cell
 * for more than half a second opens the pictogram in View_OneElement.
 */
using PELVIREX;
using UnityEngine;
using UnityEngine.UI;

public class View_MainElement : GridElement, IGridElement
{
    [SerializeField]
    public Image invisible_image;
    public float timer = 0;

    public void Init(object ob, GridContainer container, ObjectMethod onClick)
    {
        // Update stays off until OnPointerDown, so the long-press timer does not run on its own.
        enabled = false;
        IPictogramElement pl = ob as IPictogramElement;
        // A hidden reference outside edit mode skips component setup.
        if (ob is PictogramReference && !(ob as PictogramReference).visible && !View_Main.Instance.inEditMode)
        {
            avoidComponentsInitialization = true;
        }
        Initialize(ob, container, onClick);
        // A drop shadow marks an element with children, whether a pictogram in Data.pictograms or
        // a reference in the current view.
        if (pl.IsPictogram() && Data.pictograms[pl.GetPictogramID()].Children.Count > 0 || !pl.IsPictogram() && Data.GetCurrentView().references[pl.GetReferenceID()].Children.Count > 0)
        {
            Shadow shadow = GetComponent<Shadow>();
            if (shadow != null)
            {
                shadow.enabled = true;
            }
        }

        SelectMode(View_Main.Instance.inEditMode);
        if (View_Main.Instance.inEditMode)
        {
            if (View_Main.Instance.selectedReferences.Contains(pl.GetReferenceID()))
            {
                Mark();
            }
            if (preference != null && !preference.visible)
            {
                invisible_image.gameObject.SetActive(true);
            }

        }
        else if (preference != null && !preference.visible)
        {
            DisableDisplaying();
        }
        checkPlace.gameObject.AddComponent<Button>().onClick.AddListener(() => { View_Main.Instance.OnCheckmarkClick(this); });
    }

    void Update()
    {
        // Opening the view calls OnPointerUp, which stops the timer and resets it. So one hold
        // opens the view only once.
        timer += Time.deltaTime;
        if (timer > 0.5f)
        {
            View_OneElement.Enable(pictogram);
            OnPointerUp();
        }
    }

    public void OnPointerUp()
    {
        enabled = false;
        timer = 0;
    }

    public void OnPointerDown()
    {
        timer = 0;
        enabled = true;
    }
}
