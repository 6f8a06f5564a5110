// The start's scene part: the pictogram board (View_Main) with its sentence bar, side panels and editors.
using PELVIREX;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    public static void Board()
    {
        View_Main main = Ui.Add<View_Main>("View_Main", canvas.transform, false);
        main.readBtnBig = Ui.Go("ReadBig", main.transform).GetComponent<RectTransform>();
        main.readBtnSmall = Ui.Go("ReadSmall", main.transform).GetComponent<RectTransform>();
        main.sentencePanel = Ui.Go("SentencePanel", main.transform).GetComponent<RectTransform>();
    }
}
