/*
 * Cell of a communication table: it shows the pictogram of a CommandPictogram with the phrase
 * as its text. With respectEditMode it follows View_Communicate's edit mode (checkPlace shown,
 * selected phrases marked, the checkPlace Button toggling the selection); a copy used only to
 * pick a place (View_Communicate.ReplaceSelected) turns it off.
 */
using PELVIREX;
using UnityEngine;

public class PCommand : GridElement, IGridElement
{
    public bool respectEditMode = true;

    public void Init(object ob, GridContainer container, ObjectMethod onClick)
    {
        Initialize(ob, container, onClick);

        CommandPictogram command = (CommandPictogram)myObject;
        text.text = GetStringWithDisplayType(command.command);

        bool editMode = respectEditMode && View_Communicate.Instance.inEditMode;
        SelectMode(editMode);
        if (editMode && View_Communicate.Instance.selected.Contains(command))
            Mark();
    }

    protected override void CheckmarkClick()
    {
        if (respectEditMode)
            View_Communicate.Instance.OnCheckmarkClick(this);
    }
}
