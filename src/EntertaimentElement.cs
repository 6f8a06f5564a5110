/*
 * Tile of one game on the entertainment screen: its title, description and levels, and the object
 * that holds the game (an IEntertiment). The tile's name is the prefix of the game's score files.
 * Tapping the tile opens the game's page.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class EntertaimentElement : MonoBehaviour, IPointerClickHandler
{
    public string title;
    public string description;
    public List<EntertaimentLevel> levels = new List<EntertaimentLevel>();
    public GameObject enterteimentObject;

    public void OnPointerClick(PointerEventData eventData)
    {
        View_Entertaiment.OpenInfo(this);
    }
}
