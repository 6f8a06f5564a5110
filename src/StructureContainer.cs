/*
 * A SubView that adds references to an area object, a grid container and a search input field.
 */
using PELVIREX;
using UnityEngine;
using UnityEngine.UI;

public class StructureContainer : SubView
{
    [Header("Special for struct")]
    public GameObject area;
    public GridContainer container;
    public InputField searchIF;
}
