/*
 * Receives the ScrollRect that an element sits inside, so it can handle nested scrolling.
 */
using UnityEngine.UI;

public interface IScrollNested
{
    void SetNestedContainer(ScrollRect t);
}
