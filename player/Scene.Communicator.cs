// The start's scene part: the communicator (View_Communicate) and its tables.
using PELVIREX;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    public static void Communicator()
    {
    }
}
