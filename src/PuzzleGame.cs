//Class used to display proper puzzle game with optional selecting pictogram from picker.

using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using PELVIREX;

/// <summary>
/// Implements IEntertiment, so the entertainment view can start it through StartGame with a level
/// value and a ParamsMethod callback.
/// </summary>
public class PuzzleGame : View, IEntertiment
{
    #region public variables
    public PuzzleManager puzzle;
    public Texture2D background;
    #endregion

    #region private variables
    private MyDelegate p_callback;
    private static PuzzleGame instance;
    ParamsMethod EndCallback;
    int puzzleLevel;
    #endregion

    public delegate void MyDelegate(int result);

    /// <summary>
    /// Finds the first PuzzleGame, including inactive ones; indexing [0] throws if there is none.
    /// </summary>
    public static PuzzleGame Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Resources.FindObjectsOfTypeAll(typeof(PuzzleGame))[0] as PuzzleGame;
            }
            return instance;
        }
    }
    public void StartGame(int value, ParamsMethod EndCallback)
    {
        this.EndCallback = EndCallback;
        PuzzleLevel(value);
    }
    /// <summary>
    /// Stores the level, builds one picker category of all pictograms whose GetImage is not null,
    /// and opens the picker with PickCallback.
    /// </summary>
    void PuzzleLevel(int value)
    {
        puzzleLevel = value;
        List<PickerCategory> catList = new List<PickerCategory>();
        catList.Add(new PickerCategory(Data.pictograms.Values.ToList().FindAll(x => x.GetImage() != null), "Piktogramy", ColorsController.Instance.picotgramColor));
        View_PickElements.Instance.Enable(catList, null, PickCallback, false, false, true, "Wybierz piktogram", false, true, true);
    }


    void PickCallback(object o)
    {
        // The picker returns a List<int> of pictogram ids, and only the first is used. A null or
        // empty result disables the view and reports 0 through EndCallback.
        var choosen = o as System.Collections.Generic.List<int>;
        if (choosen != null && choosen.Count > 0)
        {
            // If the chosen pictogram has no image, the game ends with 0 after an information
            // dialog.
            if(Data.pictograms[choosen[0]].GetImage() == null)
            {
                PELVIREX.UI.Dialogs.Information.Create("Uwaga!", "Brak obrazu w piktogramie.", null, PELVIREX.UI.Dialogs.Information.InfoType.Info);
                Disable();
                EndCallback(0f);
                return;
            }
            // The statistic is recorded before the texture loads.
            UserConfig.AddStatistic(choosen[0], 3);
            ImageUtility.GetTextureSeparated(Data.pictograms[choosen[0]], (b,ob)=> 
            {
                // LoadImage replaces the 100x100 placeholder size with the decoded image's size.
                Texture2D tex = new Texture2D(100,100);
                tex.LoadImage(b);
                // puzzleLevel is passed as both rows and columns, so level 3 gives a 3x3 grid.
                Instance.EnableGame(tex, (int result) => 
                {
                    result.ToString().Log();
                    PELVIREX.UI.Dialogs.Information.Create("Brawo!", string.Format(TextTranslationModule.GetWord("Ukończyłeś grę w {0} sekund."), result.ToString()), null, PELVIREX.UI.Dialogs.Information.InfoType.Info);
                    AudioController.Instance.ding.Play();
                }, puzzleLevel, puzzleLevel, choosen[0]); 
            }, ImageUtility.ImageSize._1000, null);
        }
        else
        {
            Disable();
            EndCallback(0f);
        }
    }

    public void ForceClearGame()
    {
        puzzle.ClearTexture();
        puzzle.ClearGame();
        puzzle.ClearPlacesBackground();
        gameObject.SetActive(false);
    }


    /// <summary>
    /// rows, columns and pictogramID default to -1 and are passed unchanged to PuzzleManager.
    /// </summary>
    public void EnableGame(Texture2D tex, MyDelegate callback, int rows = -1, int columns = -1, int pictogramID = -1)
    {
        Enable();
        gameObject.SetActive(true);
        this.p_callback = callback;
        // The texture is watermarked before the puzzle gets it; AddWatermark destroys the texture
        // passed in, so callers must not reuse tex.
        puzzle.StartGame(AddWatermark(tex, background), EndGame, rows, columns, pictogramID);
    }
    /// <summary>
    /// p_callback, which plays the success message, runs only for a positive result. EndCallback
    /// always gets the result as a float, false for descending order and the unit "s". The
    /// scoreboard therefore ranks smaller times higher.
    /// </summary>
    private void EndGame(int result)
    {
        puzzle.ClearPlacesBackground();
        if (result > 0) p_callback(result);    //Callback
        if (EndCallback != null)
        {
            EndCallback((float)result, false, "s");
        }
        Disable();
    }

    /// <summary>
    /// Does not call base.Disable; it clears the puzzle and deactivates the GameObject.
    /// </summary>
    public override void Disable()
    {
        ForceClearGame();
    }

    public void Refresh()
    {
        ForceClearGame();
    }


    /// <summary>
    /// Blends the texture over the background using the texture's alpha. For alpha 64 (0.251),
    /// texture r 200 and background r 0, the result is 50. The background is indexed with the
    /// texture's coordinates, so it must be at least as wide and tall as the texture.
    /// </summary>
    public Texture2D AddWatermark(Texture2D texture, Texture2D background)
    {
        Color32[] bg = background.GetPixels32();
        Color32[] tex = texture.GetPixels32();
        for (int i = 0; i < texture.width; i++)
        {
            for (int j = 0; j < texture.height; j++)
            {
                int xid = j * texture.width + i;
                int bgID = j * background.width + i;

                float alpha = tex[xid].a / 255f;
                tex[xid].r = (byte)(tex[xid].r * alpha + bg[bgID].r * (1 - alpha));
                tex[xid].g = (byte)(tex[xid].g * alpha + bg[bgID].g * (1 - alpha));
                tex[xid].b = (byte)(tex[xid].b * alpha + bg[bgID].b * (1 - alpha));
                tex[xid].a = 255;
            }
        }
        Texture2D resTex = new Texture2D(texture.width, texture.height);
        resTex.SetPixels32(tex);
        resTex.Apply();
        // The input texture is destroyed; only the returned copy stays valid.
        Destroy(texture);
        return resTex;
    }
}
