// The start's scene part: cloud resources and the messenger.
using PELVIREX;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    public static void Messenger()
    {
    }
}
