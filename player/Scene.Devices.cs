// The start's scene part: the keyboard, switch scanning, speech, camera and microphone parts.
using PELVIREX;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    public static void Devices()
    {
        VirtualMouse mouse = Ui.Add<VirtualMouse>("VirtualMouse", canvas.transform);
        mouse.canvas = canvas;
        mouse.fillImage0 = Ui.Image("Fill0", mouse.transform);
        mouse.fillImage1 = Ui.Image("Fill1", mouse.transform);
    }
}
