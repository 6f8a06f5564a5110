// The start's scene part: the pictogram database (View_Book), the pictogram editors and the picture composer.
using PELVIREX;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    public static void Database()
    {
    }
}
