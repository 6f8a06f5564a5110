/*
 * Runs a jigsaw game. StartGame clears the previous round and calls Generate, which cuts the
 * texture into rows × columns sprites, creates a matching grid of places and scatters the pieces
 * at random in the pieces container. Update counts elapsed time and ends the game as a failure
 * after maxGameTimeSeconds. Pieces call CheckResult after each drop, and when every piece sits on
 * its matching place, EndGame reports the whole seconds taken through the callback and shows the
 * full picture as the background. The pieces and places lists, the selection fields and _this are
 * static, shared with PuzzlePiece and, for places, with PuzzlePlace.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class PuzzleManager : MonoBehaviour
{
    /// <summary>
    /// Static copy of size, set in Generate and read by PuzzlePiece when it resets its size.
    /// </summary>
    public static int miniSize = 100;
    [Header("Puzzle")]
    public int size = 100;

    [Header("General")]
    public int columns;
    public int rows;
    public Sprite markedImage;
    public Sprite unmarkedImage;

    public int maxGameTimeSeconds = 360;

    /// <summary>
    /// Static copies of the grid size that CheckResult uses as the number of pieces needed for a
    /// win.
    /// </summary>
    public static int sCol;
    public static int sRow;

    [Header("Images")]
    public Texture2D myTexture;

    [Header("Prefabs")]
    public GameObject puzzle;
    public GameObject place;

    public static List<GameObject> puzzles = new List<GameObject>();
    public static List<GameObject> places = new List<GameObject>();

    [Header("Other")]
    public GridLayoutGroup group;
    public Transform puzzlesContainer;
    public Transform placeContainer;
    public Text timeUI;
    public GameObject messageBox;

    /// <summary>
    /// Set by PuzzlePiece when a drag begins.
    /// </summary>
    public static GameObject selectodOne;
    public static PuzzlePiece selectedPiece;

    private float myTimer;
    public static PuzzleManager _this;

    public delegate void MyDelegate(int result);
    private MyDelegate g_callback;
    private int pictogramID;

    public static bool selected = false;

    /// <summary>
    /// A rows or columns value of 0 or below keeps the inspector value. ClearTexture destroys the
    /// previous texture, so each texture passed in is destroyed when the next game starts.
    /// </summary>
    public void StartGame(Texture2D tex, MyDelegate callback, int rows = -1, int columns = -1, int pictogramID = -1)
    {
        if (rows > 0)
            this.rows = rows;
        if (columns > 0)
            this.columns = columns;

        ClearGame();
        ClearTexture();

        myTexture = tex;
        g_callback = callback;
        this.pictogramID = pictogramID;
        Generate();
    }

    public void RebuildContainers()
    {
    }

    void Generate()
    {
        _this = this;

        enabled = true;
        // Places fill the parent's rect evenly; for example, a 600×400 parent with 3 columns and 2
        // rows gives 200×200 cells.
        group.cellSize = new Vector2(placeContainer.parent.GetComponent<RectTransform>().rect.width / columns, placeContainer.parent.GetComponent<RectTransform>().rect.height / rows);
        group.constraintCount = rows;
        miniSize = size;
        sCol = columns;
        sRow = rows;

        // For example, a 300-pixel-wide texture with 4 columns gives 75-pixel-wide slices.
        float cellWidth = (float)myTexture.width / columns;
        float cellHeight = (float)myTexture.height / rows;

        int ID = 0;

        for (int r = 0; r < rows; r++)
        {
            for (int c = 0; c < columns; c++)
            {
                GameObject p = Instantiate(place);
                p.transform.SetParent(placeContainer);
                p.GetComponent<PuzzlePlace>().myColumn = c;
                p.GetComponent<PuzzlePlace>().myRow = r;
                p.transform.localScale = Vector3.one;
                places.Add(p);

                GameObject g = Instantiate(puzzle);
                g.transform.SetParent(puzzlesContainer);
                // Pieces land at a random point inside the container, at least 50 units from each
                // edge.
                g.transform.localPosition = new Vector3(UnityEngine.Random.Range(-1 * puzzlesContainer.GetComponent<RectTransform>().rect.width / 2 + 50f, puzzlesContainer.GetComponent<RectTransform>().rect.width / 2 - 50f), UnityEngine.Random.Range(-1 * puzzlesContainer.GetComponent<RectTransform>().rect.height / 2 + 50f, puzzlesContainer.GetComponent<RectTransform>().rect.height / 2 - 50f), 0);
                g.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
                g.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
                g.GetComponent<RectTransform>().sizeDelta = new Vector2(miniSize, miniSize);
                // The integer overload of Random.Range excludes its maximum, so the tilt is
                // between -10 and 9 degrees.
                g.GetComponent<RectTransform>().localEulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(-10, 10));
                PuzzlePiece piece = g.GetComponent<PuzzlePiece>();

                piece.container = puzzlesContainer;
                piece.ID = ID;
                piece.myColumn = c;
                // Sprite rects count pixel rows from the bottom of the texture, while places are
                // created with r = 0 first, so the row is flipped. With 3 rows, the bottom strip
                // (r = 0) belongs to place row 2.
                piece.myRow = rows - r - 1;
                puzzles.Add(g);

                Sprite subSprite = Sprite.Create(myTexture, new Rect(c * cellWidth, r * cellHeight, cellWidth - 1, cellHeight - 1), new Vector2(0, 0));
                piece._image.overrideSprite = subSprite;
                ID++;
            }
        }
    }

    /// <summary>
    /// Resets the timer and destroys every piece and place, but does not turn off Update.
    /// </summary>
    public void ClearGame()
    {
        myTimer = 0;
        if (places.Count > 0)
        {
            places.ForEach(DeleteGameObject);
            places.Clear();
        }
        if (puzzles.Count > 0)
        {
            puzzles.ForEach(DeleteGameObject);
            puzzles.Clear();
        }
    }

    public void ClearTexture()
    {
        if (myTexture != null)
        {
            Destroy(myTexture);
        }
        if (placeContainer.parent.GetComponent<Image>().overrideSprite != null)
        {
            placeContainer.parent.GetComponent<Image>().overrideSprite = null;
        }
    }

    void DeleteGameObject(GameObject g)
    {
        Destroy(g);
    }

    /// <summary>
    /// Runs only while the component is enabled. EndGame sets enabled to false before its first
    /// yield, so a timeout starts one coroutine and Update stops on the same frame.
    /// </summary>
    void Update()
    {
        myTimer = myTimer + Time.deltaTime;
        if (myTimer > maxGameTimeSeconds)
        {
            Extensions.Log("TimeLess", "");
            StartCoroutine(EndGame(false));
        }
        timeUI.text = GetTimeFromFloat(myTimer);
    }

    string GetTimeFromFloat(float timer)
    {
        // For example, 125.7 seconds is shown as 02:05.
        int minutes = ((int)timer) / 60;
        int seconds = ((int)timer) % 60;
        return (string.Format("{0:00}", minutes) + ":" + string.Format("{0:00}", seconds));
    }

    public void CheckResult()
    {
        int piecesInPlace = 0;
        foreach (GameObject g in puzzles)
        {
            PuzzlePiece p = g.GetComponent<PuzzlePiece>();
            if (p.myPlace != null)
            {
                if (p.myColumn == p.myPlace.myColumn && p.myRow == p.myPlace.myRow)
                    piecesInPlace++;
            }
        }
        // The count reaches sCol × sRow only when every piece has a place whose column and row
        // both match its own.
        if (piecesInPlace == sCol * sRow)
        {
            StartCoroutine(EndGame(true));
        }
    }

    public void ClearPlacesBackground()
    {
        foreach (GameObject g in places)
        {
            g.GetComponent<PuzzlePlace>().ClearBackground();
        }
    }

    /// <summary>
    /// Piece IDs start at 0, so an exception of -1 applies the value to every piece.
    /// </summary>
    public void SetRaycastOn(int exception, bool value)
    {
        foreach (GameObject g in puzzles)
        {
            if (g.GetComponent<PuzzlePiece>().ID != exception)
            {
                g.GetComponent<PuzzlePiece>().background.raycastTarget = value;
            }
        }
    }

    public System.Collections.IEnumerator EndGame(bool result)
    {
        enabled = false;
        // On success with a known pictogram, its name is read aloud and the callback waits 2
        // seconds; on failure the callback gets 0.
        if (result && Data.pictograms.ContainsKey(pictogramID))
        {
            SpeakerController.Read(Data.pictograms[pictogramID].GetName(), true);
            yield return new WaitForSeconds(2f);
        }
        yield return new WaitForEndOfFrame();
        g_callback(result ? (int)myTimer : 0);
        ClearGame();
        // After the pieces are cleared, the whole texture is shown as the background of the place
        // grid.
        placeContainer.parent.GetComponent<Image>().overrideSprite = Sprite.Create(myTexture, new Rect(0, 0, myTexture.width, myTexture.height), new Vector2(0, 0));
        enabled = false;
    }
}
