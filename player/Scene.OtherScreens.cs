// The start's scene part: passport, settings screen, backups list, statistics, tasks, founder label and the remaining menu screens.
using PELVIREX;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    public static void OtherScreens()
    {
        Ui.Add<View_TaskManager>("View_TaskManager", canvas.transform, false);
    }
}
