/*
 * Pictogram tile outside the grids: the sentence bar, the suggestions, the picker's chosen bar,
 * the passport lists and message units. It is a GridElement without a container; textIsHidden
 * shows the picture alone, and elementFromKeyboard marks a tile typed on the keyboard, whose
 * text the sentence takes as it is.
 */
using PELVIREX;
using UnityEngine;

public class ContainerElement : GridElement, IClear
{
    public bool textIsHidden;
    public bool elementFromKeyboard;

    protected override int GetDisplayType()
    {
        return textIsHidden ? 2 : base.GetDisplayType();
    }
}
