// The start's scene part: the entertainment screen and the games.
using PELVIREX;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    public static void Games()
    {
    }
}
