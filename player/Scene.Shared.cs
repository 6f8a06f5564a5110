// The start's scene part: pickers, list rows, pictogram tiles, render canvas and the dialog prefabs the screens share.
using PELVIREX;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    public static void Shared()
    {
    }
}
