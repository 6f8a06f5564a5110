/*
 * Lets a component be handed the ListController it should use.
 */
using UnityEngine;
using PELVIREX.UI;

public interface IListControllerChanger
{
    void SetList(ListController list);
}
