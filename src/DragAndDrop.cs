/*
 * Defines a result pairing an integer ID with a double comparison level, and DropArea, an IMovable
 * component whose defaults report its shiftID, always allow interaction, and ignore drop, hover
 * and start/end events unless a subclass overrides them.
 */
using UnityEngine;

public class PictogramCompareResult
{
    public int ID;
    public double compareLevel;

    public PictogramCompareResult(int ID, double compareLevel)
    {
        this.ID = ID;
        this.compareLevel = compareLevel;
    }


}



public class DropArea : MonoBehaviour, IMovable
{
    public int shiftID = 1;

    public virtual int GetShiftID()
    {
        return shiftID;
    }

    public virtual bool IsInteractable()
    {
        return true;
    }

    public virtual void OnDrop(GameObject target)
    {

    }

    public virtual void OnHover(GameObject target)
    {

    }

    public virtual void OnHoverStart(GameObject target)
    {

    }

    public virtual void OnHoverEnd(GameObject target)
    {

    }

    public virtual void OnStart()
    {

    }

    public virtual void OnEnd()
    {

    }
}
