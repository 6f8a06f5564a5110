/*
 * Plays the entertainment screen and its three games (candy, puzzle and ninja) through the app,
 * driving taps, drags and slices, then checking moves, points, wins and the saved top ten.
 * OpenEntertainment starts the app and opens the screen; Play then opens a game's page, picks a
 * level and starts it. Top-ten lists are JSON files under GameSaves, named by game plus level,
 * such as Puzzle0; Save writes one before a test and Saved reads one back. The candy tests
 * overwrite the board with a fixed layout once it settles, so a known swap scores.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PELVIREX;
using PELVIREX.UI.Dialogs;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class GamesTests : AppTest
{
    /// <summary>
    /// The entertainment view set by OpenEntertainment, read by Tile, Play and the assertions.
    /// </summary>
    View_Entertaiment ent;

    public override void Dispose()
    {
        // The out-of-time puzzle test sets a 10-second frame, so a 1/30 s frame is restored for
        // the tests that follow.
        EngineHost.DeltaTime = 1f / 30f;
        base.Dispose();
    }

    // The entertainment screen as the main menu opens it, once the speech voices are ready.
    void OpenEntertainment()
    {
        StartApp(demo: true);
        // Waits for the voices row, then accepts the startup dialogs so none of them is still open
        // during the test.
        Frames(() => Settings.GetVariantsObj("voices") != null);
        EngineHost.Step(2);
        foreach (Information info in Object.FindObjectsOfType<Information>())
            info.AcceptAction();
        View_Menu.Instance.GoToEnterteinment();
        ent = View_Entertaiment.Instance;
        EngineHost.Step();
    }

    EntertaimentElement Tile(string name)
    {
        // Single fails when no tile, or several, carry the name.
        return ent.firstView.GetComponentsInChildren<EntertaimentElement>().Single(e => e.name == name);
    }

    // Opens a game's page, chooses the level and presses Play.
    void Play(string game, int level)
    {
        // The level index counts from 0 and goes into the save file's name, so level 1 of Puzzle
        // uses Puzzle1.
        Tap(Tile(game));
        ent.levelsBtns[level].btn.onClick.Invoke();
        ent.playBtn.onClick.Invoke();
        EngineHost.Step();
    }

    static void Drag(Component piece, Component place)
    {
        // One event data object serves all four events; the drop reaches the place before endDrag
        // reaches the piece, the order Unity's event system uses for a real drag.
        PointerEventData data = new PointerEventData(EventSystem.current);
        ExecuteEvents.Execute(piece.gameObject, data, ExecuteEvents.beginDragHandler);
        ExecuteEvents.Execute(piece.gameObject, data, ExecuteEvents.dragHandler);
        ExecuteEvents.Execute(place.gameObject, data, ExecuteEvents.dropHandler);
        ExecuteEvents.Execute(piece.gameObject, data, ExecuteEvents.endDragHandler);
    }

    static PopUpText NicknameDialog()
    {
        // Null when no nickname dialog is open; more than one fails the test.
        return Object.FindObjectsOfType<PopUpText>().SingleOrDefault();
    }

    List<string[]> Saved(string file)
    {
        // Each saved row as nickname, points and unit, all as strings, in file order.
        return new JSONObject(File.ReadAllText(PathOf("GameSaves", file))).list.Select(j => new[] { j["nickName"].str, j["points"].str, j["unit"].str }).ToList();
    }

    void Save(string file, params string[] points)
    {
        // Rows are named Gracz0, Gracz1 and so on, with unit s, in the given order; the directory
        // is made first in case no game has saved yet.
        JSONObject json = new JSONObject();
        for (int i = 0; i < points.Length; i++)
        {
            JSONObject row = new JSONObject();
            row.AddField("nickName", "Gracz" + i);
            row.AddField("points", points[i]);
            row.AddField("unit", "s");
            json.Add(row);
        }
        Directory.CreateDirectory(PathOf("GameSaves"));
        File.WriteAllText(PathOf("GameSaves", file), json.ToString());
    }

    static int Number(Text text)
    {
        // Keeps only the digits of the text, so a label around one number gives that number;
        // digits in two places would be joined, and a text with none throws.
        return int.Parse(new string(text.text.Where(char.IsDigit).ToArray()));
    }

    // Job 39: the list shows every game; a game's page lists its levels and, per level, its top ten or "none".
    [Fact]
    public void TheScreenListsTheGamesTheirLevelsAndEachLevelsTopTen()
    {
        OpenEntertainment();
        // Three scores for Puzzle level 1, the 4 x 4 level; level 0 has no file.
        Save("Puzzle1", "12", "30", "45");

        Assert.True(ent.firstView.activeSelf);
        Assert.Equal(new[] { "Candy", "Puzzle", "Ninja" }, ent.firstView.GetComponentsInChildren<EntertaimentElement>().Select(e => e.name));
        Tap(Tile("Puzzle"));

        Assert.False(ent.firstView.activeSelf);
        Assert.Equal("Puzzle", ent.titleTxt.text);
        Assert.Equal(new[] { "3 x 3", "4 x 4", "5 x 5" }, ent.levelsBtns.Where(b => b.gameObject.activeSelf).Select(b => b.descriptionTxt.text));
        // Play stays disabled until a level is picked.
        Assert.False(ent.playBtn.interactable);

        ent.levelsBtns[1].btn.onClick.Invoke();
        Assert.True(ent.playBtn.interactable);
        Assert.Equal(new[] { "Gracz0 12", "Gracz1 30", "Gracz2 45" }, ent.positions.Where(p => p.gameObject.activeSelf).Select(p => p.nickNameTxt.text + " " + p.pointsTxt.text));
        // Ranks are shown counting from 1, so the third row reads 3.
        Assert.Equal("3", ent.positions[2].idTxt.text);

        ent.levelsBtns[0].btn.onClick.Invoke();
        // Level 0 has no saves, so it shows a single row with the localized none.
        EntertaimentPosition none = ent.positions.Single(p => p.gameObject.activeSelf);
        Assert.Equal("none".LangGet(Lang.CaseType.Firstletter), none.nickNameTxt.text);
        Assert.Equal(ent.selectedColor, ent.levelsBtns[0].btn.image.color);
        Assert.Equal(ent.unselectedColor, ent.levelsBtns[1].btn.image.color);
    }
    CandyGame candy;

    Dictionary<Vector2, CandyElement> Cells()
    {
        // Cells keyed by board position; ToDictionary would throw on two cells with one position.
        return candy.placeContainer.GetComponentsInChildren<CandyElement>().ToDictionary(c => c.myVector);
    }

    // Runs frames until the board is full and stays so past the game's 0.5 s check for new rows.
    void Settled()
    {
        // quiet counts consecutive frames with all 25 cells filled and none being cleared, and any
        // other frame resets it. It must pass 16, which at 1/30 s per frame is 17 frames, about
        // 0.57 s, longer than the game's 0.5 s check.
        int quiet = 0;
        Frames(() =>
        {
            CandyElement[] cells = candy.placeContainer.GetComponentsInChildren<CandyElement>();
            quiet = cells.Length == 25 && cells.All(c => !c.isEmpty && !c.duringClear) ? quiet + 1 : 0;
            return quiet > 16;
        }, 2000);
    }

    // Lays out the 5 x 5 board: no three alike in a row yet, and swapping (0,2) with (0,3) makes one.
    void SetBoard()
    {
        // The first three texture ids are used as A, B and C.
        List<int> ids = candy.textures.Keys.Take(3).ToList();
        // Rows are indexed by x and letters by y. Swapping (0,2), a B, with (0,3), an A, turns row
        // 0 from AABAC into AAABC, three A at y 0 to 2.
        string[] rows = { "AABAC", "BCACA", "CABBC", "ABCAB", "BCABC" };
        foreach (KeyValuePair<Vector2, CandyElement> cell in Cells())
            cell.Value.Initialize(ids[rows[(int)cell.Key.x][(int)cell.Key.y] - 'A']);
    }

    void Swap(Vector2 a, Vector2 b)
    {
        Tap(Cells()[a]);
        Tap(Cells()[b]);
        // Three frames let the swap, or its undoing, run before the checks.
        EngineHost.Step(3);
    }

    void StartCandy()
    {
        OpenEntertainment();
        Play("Candy", 0);
        candy = CandyGame.Instance;
        // The generated board is left to settle before it is overwritten, so no refill lands on
        // the fixed layout.
        Settled();
        SetBoard();
    }

    // Job 40: a swap that makes no row is taken back; one that makes three alike scores, and the board refills.
    [Fact]
    public void ASwapThatMakesThreeInARowScoresAndTheBoardRefills()
    {
        StartCandy();
        Assert.True(candy.gameObject.activeSelf);
        Assert.False(ent.gameObject.activeSelf);
        // Row 4, BCABC, becomes CBABC when its first two cells swap, with no three alike in the
        // row or in columns 0 and 1, so the swap is taken back and costs no move.
        int a = Cells()[new Vector2(4, 0)].GetID(), b = Cells()[new Vector2(4, 1)].GetID();
        int points = Number(candy.pointsText);

        Swap(new Vector2(4, 0), new Vector2(4, 1));
        Assert.Equal(a, Cells()[new Vector2(4, 0)].GetID());
        Assert.Equal(b, Cells()[new Vector2(4, 1)].GetID());
        Assert.Equal(40, Number(candy.movesText));
        Assert.Equal(points, Number(candy.pointsText));

        // The scoring swap costs one move, from 40 to 39; once the board settles the points have
        // grown by at least 30.
        Swap(new Vector2(0, 2), new Vector2(0, 3));
        Assert.Equal(39, Number(candy.movesText));
        Settled();
        Assert.True(Number(candy.pointsText) >= points + 30);
        Assert.True(Cells().Values.All(c => candy.textures.ContainsKey(c.GetID())));
    }
    // Jobs 40 and 39: once the 40 moves are spent, declining a new game offers the score to the top ten under a nickname.
    [Fact]
    public void WhenTheMovesRunOutTheScoreGoesToTheTopTenUnderANickname()
    {
        StartCandy();
        // Each round resets the board and makes the same scoring swap, spending all 40 moves; no
        // end dialog may appear before the last one.
        for (int i = 0; i < 40; i++)
        {
            Assert.Empty(Object.FindObjectsOfType<PopUpYesNo>());
            Settled();
            SetBoard();
            Swap(new Vector2(0, 2), new Vector2(0, 3));
        }
        Frames(() => Object.FindObjectsOfType<PopUpYesNo>().Length > 0, 2000);
        int points = Number(candy.pointsText);
        Assert.Contains("Wynik: " + points, Object.FindObjectOfType<PopUpYesNo>().title.text);

        // Declining the new game closes the board, returns to the screen and opens the nickname
        // dialog, filled in with the name setting.
        Object.FindObjectOfType<PopUpYesNo>().BackAction();
        EngineHost.Step();
        Assert.False(candy.gameObject.activeSelf);
        Assert.True(ent.gameObject.activeSelf);
        PopUpText nickname = NicknameDialog();
        Assert.Equal(Settings.GetInputFieldObj("name").value, nickname.iField.text);
        nickname.iField.text = "Ala";
        nickname.AcceptAction();
        EngineHost.Step();

        // Candy scores are saved with an empty unit.
        Assert.Equal(new[] { "Ala", points.ToString(), "" }, Saved("Candy0").Single());
        Assert.Equal("Ala", ent.positions[0].nickNameTxt.text);
    }
    PuzzleManager StartPuzzle()
    {
        OpenEntertainment();
        Play("Puzzle", 0);
        Pick(1);
        PuzzleManager puzzle = PuzzleGame.Instance.puzzle;
        // Level 0 makes a 3 x 3 puzzle, so the test waits for its 9 pieces.
        Frames(() => PuzzleManager.puzzles.Count == 9);
        EngineHost.Step();
        return puzzle;
    }

    static PuzzlePlace PlaceOf(PuzzlePiece piece)
    {
        // The place whose column and row match the piece's own.
        return PuzzleManager.places.Select(p => p.GetComponent<PuzzlePlace>()).Single(p => p.myColumn == piece.myColumn && p.myRow == piece.myRow);
    }

    // Jobs 41 and 39: a piece dropped on a taken place sends the other one back; with every piece in place the
    // game is won and its time, lower being better, takes its rank in the top ten.
    [Fact]
    public void APuzzleWithEveryPieceInPlaceIsWonAndItsTimeRanked()
    {
        // Ten saved times, 1 to 90, fill the top ten before the game starts.
        Save("Puzzle0", "1", "10", "20", "30", "40", "50", "60", "70", "80", "90");
        PuzzleManager puzzle = StartPuzzle();
        Assert.True(PuzzleGame.Instance.gameObject.activeSelf);
        List<PuzzlePiece> pieces = PuzzleManager.puzzles.Select(g => g.GetComponent<PuzzlePiece>()).ToList();

        // Piece 1 is dropped on piece 0's place, then piece 0 takes it: piece 1 loses the place
        // and goes back to the pieces container.
        Drag(pieces[1], PlaceOf(pieces[0]));
        Drag(pieces[0], PlaceOf(pieces[0]));
        Assert.Null(pieces[1].myPlace);
        Assert.Equal(puzzle.puzzlesContainer, pieces[1].transform.parent);
        // Sixty frames, about 2 s at 1/30 s each, so the winning time is at least 2.
        EngineHost.Step(60);
        foreach (PuzzlePiece piece in pieces.Skip(1))
            Drag(piece, PlaceOf(piece));
        Frames(() => NicknameDialog() != null, 200);

        Information bravo = Object.FindObjectsOfType<Information>().Single();
        Assert.Equal("Brawo!", bravo.title.text);
        string time = new string(bravo.message.text.Where(char.IsDigit).ToArray());
        Assert.True(int.Parse(time) >= 2);
        Assert.False(PuzzleGame.Instance.gameObject.activeSelf);
        NicknameDialog().iField.text = "Ola";
        NicknameDialog().AcceptAction();
        EngineHost.Step();

        List<string[]> saved = Saved("Puzzle0");
        // A time of at least 2 and below 10 ranks second, behind 1; the list stays at ten, so 90
        // drops off and 80 is last.
        Assert.Equal(10, saved.Count);
        Assert.Equal(new[] { "Ola", time, "s" }, saved[1]);
        Assert.Equal("80", saved[9][1]);
        Assert.Equal("Ola", ent.positions[1].nickNameTxt.text);
    }

    // Running out of time is no win: no praise and nothing for the top ten (MENDS B18).
    [Fact]
    public void APuzzleOutOfTimeIsNotSavedAsAScore()
    {
        StartPuzzle();
        // A 10 s frame uses up the game's time within a few frames.
        EngineHost.DeltaTime = 10f;
        Frames(() => !PuzzleGame.Instance.gameObject.activeSelf, 60);
        EngineHost.Step(2);

        Assert.True(ent.gameObject.activeSelf);
        Assert.Empty(Object.FindObjectsOfType<Information>());
        Assert.Null(NicknameDialog());
        // No score file for level 0 is written.
        Assert.False(File.Exists(PathOf("GameSaves", "Puzzle0")));
    }
    static List<T> Flying<T>() where T : Component
    {
        // drops may hold destroyed objects, which Unity's != null check filters out; only drops
        // carrying a T component are returned.
        return NinjaGame.Instance.drops.Where(d => d != null && d.GetComponent<T>() != null).Select(d => d.GetComponent<T>()).ToList();
    }

    // Job 42, started from the entertainment screen: slicing a picture scores, slicing a bomb ends the game and
    // the score is offered to the top ten. The sword's trigger is what calls ISlashable.Slash.
    [Fact]
    public void NinjaStartedFromTheScreenScoresASliceAndEndsOnABomb()
    {
        OpenEntertainment();
        // Level 1 with Pick(3) gives three pictures, as the textures count shows.
        Play("Ninja", 1);
        Pick(3);
        NinjaGame ninja = NinjaGame.Instance;
        Frames(() => ninja.gameObject.activeSelf);
        Assert.True(StaticElements.Instance.ninjaCanvas.gameObject.activeSelf);
        Assert.Equal(3, ninja.textures.Count);

        Frames(() => Flying<NinjaDrop>().Count > 0, 300);
        NinjaDrop drop = Flying<NinjaDrop>()[0];
        ((ISlashable)drop).Slash(drop.transform.position);
        // One sliced picture scores 2 points.
        Assert.Equal("Punkty: <b>2</b>", ninja.pointsUI.text);

        Frames(() => Flying<NinjaBomb>().Count > 0, 1800);
        NinjaBomb bomb = Flying<NinjaBomb>()[0];
        ((ISlashable)bomb).Slash(bomb.transform.position);
        EngineHost.Step();
        // A sliced bomb slows time to 0.1; the game ends within 120 frames, putting the time scale
        // back to 1 and hiding the ninja canvas.
        Assert.Equal(0.1f, Time.timeScale);
        Frames(() => !ninja.gameObject.activeSelf, 120);

        Assert.Equal(1f, Time.timeScale);
        Assert.False(StaticElements.Instance.ninjaCanvas.gameObject.activeSelf);
        Assert.True(ent.gameObject.activeSelf);
        NicknameDialog().iField.text = "Ela";
        NicknameDialog().AcceptAction();
        // Ninja scores are saved to Ninja1 with an empty unit.
        Assert.Equal(new[] { "Ela", "2", "" }, Saved("Ninja1").Single());
    }

    // A slice flings the picture's halves opposite ways, and splashes use every sprite, the last too (MENDS B19).
    [Fact]
    public void ASliceFlingsTheHalvesApartAndSplashesUseEverySprite()
    {
        OpenEntertainment();
        NinjaGame ninja = NinjaGame.Instance;
        // Starts the game directly with one 8 by 8 picture, skipping the screen's level page.
        ninja.StartGame(1, o => { }, new List<Texture2D> { new Texture2D(8, 8) });
        Frames(() => Flying<NinjaDrop>().Count > 0, 300);
        NinjaDrop drop = Flying<NinjaDrop>()[0];
        // Two frames move the mouse right and up, from (600, 300) to (700, 340), giving the slice
        // its direction.
        EngineHost.MousePosition = new Vector3(600, 300, 0);
        EngineHost.Step();
        EngineHost.MousePosition = new Vector3(700, 340, 0);
        EngineHost.Step();

        drop.Slash(drop.transform.position);
        Vector2 left = drop.lContainer.GetComponent<Rigidbody2D>().totalForce;
        Vector2 right = drop.rContainer.GetComponent<Rigidbody2D>().totalForce;
        // The left half is pushed right and up, the right half left and down.
        Assert.True(left.x > 0 && left.y > 0);
        Assert.True(right.x < 0 && right.y < 0);

        // Forty splashes, enough for every sprite to come up, the last one included, so the count
        // of distinct sprites must equal the length of spots.
        for (int i = 0; i < 40; i++)
            ninja.GenerateSpot(Vector3.zero, Color.red);
        List<Sprite> used = Flying<NinjaSpot>().Select(s => s.GetComponent<Image>().sprite).Distinct().ToList();
        Assert.Equal(ninja.spots.Length, used.Count);
    }
}
