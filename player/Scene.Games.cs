// The start's scene part: the entertainment screen and the games.
using PELVIREX;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>
    /// Builds the three game screens, then the entertainment view, which holds one tile per game
    /// and an info panel with level buttons, a play button and a ten-row high score table.
    /// </summary>
    public static void Games()
    {
        // The game screens are made first because each tile takes its game's GameObject.
        // CandyScreen and PuzzleScreen hang theirs on the main canvas, while NinjaScreen uses a
        // canvas of its own.
        CandyGame candy = CandyScreen();
        PuzzleGame puzzle = PuzzleScreen();
        NinjaGame ninja = NinjaScreen();

        View_Entertaiment v = ClosedScreen<View_Entertaiment>("View_Entertaiment");
        v.viewTitle = "Rozrywka";
        v.selectedColor = new Color(0.4f, 0.8f, 0.4f);
        v.unselectedColor = Color.white;
        // firstView is the tile strip, a HorizontalLayoutGroup's object stretched over the whole
        // view; Stretch returns the group, hence the .gameObject.
        v.firstView = Stretch(Ui.Go("Games", v.transform).AddComponent<HorizontalLayoutGroup>()).gameObject;
        // Each tile pairs a level label with the value at the same index, so for Candy the values
        // 5, 6 and 7 go with the three board labels. The last argument is the tile's horizontal
        // anchor, which puts the three tiles at a quarter, a half and three quarters of the width.
        GameTile(v.firstView.transform, "Candy", "Cukierki", "Zamieniaj sąsiednie obrazki, aby ułożyć trzy takie same w rzędzie lub w kolumnie.", candy.gameObject,
            new[] { "Plansza 5 x 5", "Plansza 6 x 6", "Plansza 7 x 7" }, new[] { 5, 6, 7 }, 0.25f);
        GameTile(v.firstView.transform, "Puzzle", "Puzzle", "Wybierz piktogram i ułóż jego obrazek z kawałków.", puzzle.gameObject,
            new[] { "3 x 3", "4 x 4", "5 x 5" }, new[] { 3, 4, 5 }, 0.5f);
        GameTile(v.firstView.transform, "Ninja", "Ninja", "Wybierz piktogramy i tnij wylatujące obrazki, omijając bomby.", ninja.gameObject,
            new[] { "Łatwy", "Średni", "Trudny" }, new[] { 1, 2, 3 }, 0.75f);

        // The info panel is created with the same false flag the screens from ClosedScreen get,
        // and is stretched over the view. Title, description, back, levels, play and scores all
        // live inside it.
        v.infoView = Ui.Go("Info", v.transform, false);
        Stretch(v.infoView.GetComponent<RectTransform>());
        v.titleTxt = Ui.Text("Title", v.infoView.transform);
        v.descriptionTxt = Ui.Text("Description", v.infoView.transform);
        // Back sits at (0.2, 0.15) and calls OpenSelf on the same view.
        ScanButton(v.infoView.transform, "Back", v.OpenSelf, 0.2f, 0.15f);
        GameObject levels = Stretch(Ui.Go("Levels", v.infoView.transform).GetComponent<RectTransform>()).gameObject;
        // Four level buttons are anchored along y 0.35 at x = 0.2 + 0.2 i, so i = 0 to 3 gives
        // 0.2, 0.4, 0.6 and 0.8.
        for (int i = 0; i < 4; i++)
        {
            Button b = Ui.Button("Level" + i, levels.transform);
            Place(b, 0.2f + 0.2f * i, 0.35f);
            // Each button gets an EntertaimentLvlBtn that keeps the Button and its text.
            // levelsBtns is filled in creation order, so list index i is the object named "Level"
            // + i.
            EntertaimentLvlBtn level = b.gameObject.AddComponent<EntertaimentLvlBtn>();
            level.btn = b;
            level.descriptionTxt = Ui.Text("Text", b.transform);
            Click(b, level.OnClick);
            v.levelsBtns.Add(level);
        }
        // Play sits at (0.8, 0.15), under the column of the last level button, and calls v.Play.
        v.playBtn = Ui.Button("Play", v.infoView.transform);
        Place(v.playBtn, 0.8f, 0.15f);
        Click(v.playBtn, v.Play);
        // The high score table stacks its rows with a VerticalLayoutGroup.
        GameObject table = Ui.Go("HighScores", v.infoView.transform);
        table.AddComponent<VerticalLayoutGroup>();
        // The ten rows are created with the false flag and appended to positions in order, so
        // positions[0] is Position0. Each row carries id, nickname, points and unit texts.
        for (int i = 0; i < 10; i++)
        {
            EntertaimentPosition row = Ui.Add<EntertaimentPosition>("Position" + i, table.transform, false);
            row.idTxt = Ui.Text("Id", row.transform);
            row.nickNameTxt = Ui.Text("NickName", row.transform);
            row.pointsTxt = Ui.Text("Points", row.transform);
            row.unitTxt = Ui.Text("Unit", row.transform);
            v.positions.Add(row);
        }
    }

    // A game's tile on the entertainment screen; its name prefixes the game's score files.
    static void GameTile(Transform parent, string name, string title, string description, GameObject game, string[] levels, int[] values, float x)
    {
        // The element is the tile's root under the strip. A Button and an Image are added to it,
        // and the Image becomes the graphic the Button reacts with.
        EntertaimentElement e = Ui.Add<EntertaimentElement>(name, parent);
        Button tile = e.gameObject.AddComponent<Button>();
        tile.targetGraphic = e.gameObject.AddComponent<Image>();
        // Place also tags the tile selectableButton and sizes it 200 × 100.
        Place(tile, x, 0.5f);
        // Only the title is shown on the tile itself; title, description and the game object are
        // stored on the element.
        Ui.Text("Title", e.transform).text = title;
        e.title = title;
        e.description = description;
        e.enterteimentObject = game;
        // levels and values are read by the same index. values needs at least levels.Length
        // entries or values[i] throws, and any extra values are ignored.
        for (int i = 0; i < levels.Length; i++)
            e.levels.Add(new EntertaimentLevel() { description = levels[i], value = values[i] });
    }

    static CandyGame CandyScreen()
    {
        CandyGame candy = ClosedScreen<CandyGame>("CandyGame");
        candy.viewTitle = "Cukierki";
        candy.rightAmount = 3;
        candy.categories = new[] { 1000, 1001, 1002, 1003 };
        // The cross colours go by size: normal and 3 share pale yellow, 4 is orange, and 5 and
        // 6-or-more share red. Color is a struct, so these copies are independent values.
        candy.normalCross = new Color(1f, 1f, 0.6f);
        candy.cross3 = candy.normalCross;
        candy.cross4 = new Color(1f, 0.7f, 0.3f);
        candy.cross5 = new Color(1f, 0.4f, 0.4f);
        candy.cross6andmore = candy.cross5;
        candy.pointsText = Ui.Text("Points", candy.transform);
        candy.movesText = Ui.Text("Moves", candy.transform);
        candy.timeText = Ui.Text("Time", candy.transform);
        // scoreState is a Filled image, so its fillAmount can show a fraction.
        candy.scoreState = Ui.Image("ScoreState", candy.transform);
        candy.scoreState.type = Image.Type.Filled;
        ButtonGo(candy.transform, "Back", candy.ConfirmBack);
        GameObject board = Ui.Go("Board", candy.transform);
        // The board takes anchors (0.2, 0) to (0.8, 0.9): the middle 60% of the width and the
        // lower 90% of the height.
        Stretch(board.GetComponent<RectTransform>(), 0.2f, 0f, 0.8f, 0.9f);
        candy.group = Stretch(Ui.Add<GridLayoutGroup>("Places", board.transform));
        // Only the constraint kind is set here, not constraintCount. placeContainer is the grid
        // itself, so places put there are laid out as its cells.
        candy.group.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
        candy.placeContainer = candy.group.transform;
        // The place prefab is built by the callback: an Image background on the root, a RawImage
        // picture stretched over it, and a points text.
        candy.place = Ui.Prefab("Games/CandyPlace", go =>
        {
            CandyElement e = go.AddComponent<CandyElement>();
            e.background = go.AddComponent<Image>();
            e.picture = Stretch(Ui.Add<RawImage>("Picture", go.transform));
            e.pointsTxt = Ui.Text("Points", go.transform);
        });
        return candy;
    }

    static PuzzleGame PuzzleScreen()
    {
        PuzzleGame game = ClosedScreen<PuzzleGame>("PuzzleGame");
        game.viewTitle = "Puzzle";
        game.background = new Texture2D(1000, 1000);
        // PuzzleManager fills the game screen. Its marked and unmarked images are two separate
        // blank sprites from BlankSprite.
        PuzzleManager m = Stretch(Ui.Add<PuzzleManager>("Puzzle", game.transform));
        game.puzzle = m;
        m.markedImage = BlankSprite();
        m.unmarkedImage = BlankSprite();
        m.timeUI = Ui.Text("Time", m.transform);

        // The left drop area is anchored (0.05, 0.1) to (0.45, 0.9) and holds the loose pieces.
        // Its Image gives the EventSystem something to raycast against, so drops there reach
        // collector.OnDrop.
        DropCollector collector = Ui.Add<DropCollector>("Pieces", m.transform);
        Stretch(collector.GetComponent<RectTransform>(), 0.05f, 0.1f, 0.45f, 0.9f);
        collector.gameObject.AddComponent<Image>();
        OnEvent(collector.gameObject, EventTriggerType.Drop, collector.OnDrop);
        m.puzzlesContainer = collector.transform;

        // The board mirrors the drop area on the right, from (0.5, 0.1) to (0.95, 0.9), with a
        // fixed-column grid whose count is not set here.
        Image board = Ui.Image("Board", m.transform);
        Stretch(board.rectTransform, 0.5f, 0.1f, 0.95f, 0.9f);
        m.group = Stretch(Ui.Add<GridLayoutGroup>("Places", board.transform));
        m.group.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
        m.placeContainer = m.group.transform;

        // Each place needs its Image so raycasts can hit it. Its three entries share one
        // EventTrigger, because OnEvent reuses the component.
        m.place = Ui.Prefab("Games/PuzzlePlace", go =>
        {
            go.AddComponent<Image>();
            PuzzlePlace p = go.AddComponent<PuzzlePlace>();
            OnEvent(go, EventTriggerType.Drop, p.OnDrop);
            OnEvent(go, EventTriggerType.PointerEnter, p.PointerEnter);
            OnEvent(go, EventTriggerType.PointerExit, p.PointerExit);
        });
        m.puzzle = Ui.Prefab("Games/PuzzlePiece", go =>
        {
            PuzzlePiece p = go.AddComponent<PuzzlePiece>();
            p.background = go.AddComponent<Image>();
            // The piece's inner image ignores raycasts, so pointer and drag events land on the
            // root, where the background Image and the EventTrigger are.
            p._image = Stretch(Ui.Image("Image", go.transform));
            p._image.raycastTarget = false;
            // The Animator is added without a controller.
            go.AddComponent<Animator>();
            OnEvent(go, EventTriggerType.BeginDrag, p.OnBeginDrag);
            OnEvent(go, EventTriggerType.Drag, p.OnDrag);
            OnEvent(go, EventTriggerType.EndDrag, p.EndDrag);
            OnEvent(go, EventTriggerType.PointerClick, p.OnClick);
        });
        return game;
    }

    static NinjaGame NinjaScreen()
    {
        // StaticElements must already be in the scene; it receives the Ninja canvas and camera.
        StaticElements statics = Object.FindObjectOfType<StaticElements>();
        // The Ninja game gets its own root canvas, created with the false flag. GraphicRaycaster
        // lets the UI on this canvas receive clicks.
        Canvas ninjaCanvas = Ui.Add<Canvas>("NinjaCanvas", null, false);
        ninjaCanvas.gameObject.AddComponent<GraphicRaycaster>();
        Camera camera = Ui.Add<Camera>("NinjaCamera", ninjaCanvas.transform);
        // The canvas is drawn in ScreenSpaceCamera mode by its own orthographic camera, and
        // sortingOrder 1 puts it above canvases with a lower order.
        camera.orthographic = true;
        ninjaCanvas.renderMode = RenderMode.ScreenSpaceCamera;
        ninjaCanvas.worldCamera = camera;
        ninjaCanvas.sortingOrder = 1;
        statics.ninjaCanvas = ninjaCanvas;
        statics.ninjaCamera = camera;

        // The game object is stretched over the Ninja canvas and keeps references to both the
        // canvas and the camera.
        NinjaGame ninja = Ui.Add<NinjaGame>("NinjaGame", ninjaCanvas.transform, false);
        Stretch(ninja.GetComponent<RectTransform>());
        ninja.viewTitle = "Ninja";
        ninja.myCanvas = ninjaCanvas;
        ninja.myCamera = camera;
        ninja.spots = new[] { BlankSprite(), BlankSprite(), BlankSprite() };
        ninja.boomSprite = BlankSprite();
        // StartSpawn is placed inside the panel.
        ninja.panel = Stretch(Ui.Go("Panel", ninja.transform).GetComponent<RectTransform>());
        ninja.startSpawn = Ui.Go("StartSpawn", ninja.panel).GetComponent<RectTransform>();
        ninja.timeUI = Ui.Text("Time", ninja.transform);
        ninja.pointsUI = Ui.Text("Points", ninja.transform);
        ninja.exitButton = Ui.Button("Exit", ninja.transform);
        Click(ninja.exitButton, ninja.Disable);

        // The sword has a kinematic body, so physics does not move it, yet its trigger collider
        // still reports contacts with the colliders of drops and bombs. The TrailRenderer draws
        // its path.
        GameObject sword = Ui.Go("Sword", ninja.transform);
        sword.AddComponent<TrailRenderer>();
        sword.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        sword.AddComponent<CircleCollider2D>().isTrigger = true;
        sword.AddComponent<SwordPointer>();

        // A drop gets a default Rigidbody2D, which is dynamic, so gravity acts on it. It also gets
        // a circle collider of radius 50.
        ninja.dropPrefab = Ui.Prefab("Games/NinjaDrop", go =>
        {
            go.AddComponent<Rigidbody2D>();
            go.AddComponent<CircleCollider2D>().radius = 50f;
            NinjaDrop d = go.AddComponent<NinjaDrop>();
            // The drop's picture is split into four quarter images over two kinematic halves:
            // upper-left and lower-left go under Left, upper-right and lower-right under Right.
            // The images array runs clockwise: UL, UR, LR, LL.
            d.lContainer = Ui.Go("Left", go.transform).transform;
            d.rContainer = Ui.Go("Right", go.transform).transform;
            d.lContainer.gameObject.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            d.rContainer.gameObject.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            d.images = new[] { Ui.Image("UpperLeft", d.lContainer), Ui.Image("UpperRight", d.rContainer), Ui.Image("LowerRight", d.rContainer), Ui.Image("LowerLeft", d.lContainer) };
        });
        // A bomb has the same dynamic body and radius-50 collider as a drop, but only a single
        // Image.
        ninja.bomb = Ui.Prefab("Games/NinjaBomb", go =>
        {
            go.AddComponent<Image>();
            go.AddComponent<Rigidbody2D>();
            go.AddComponent<CircleCollider2D>().radius = 50f;
            go.AddComponent<NinjaBomb>();
        });
        ninja.bonusText = Ui.Prefab("Games/NinjaBonus", go =>
        {
            go.AddComponent<Text>();
            go.AddComponent<NinjaBonus>();
        });
        // Spots and scratches ignore raycasts, so they do not block clicks on whatever lies under
        // them.
        ninja.spot = Ui.Prefab("Games/NinjaSpot", go =>
        {
            go.AddComponent<Image>().raycastTarget = false;
            go.AddComponent<NinjaSpot>();
        });
        ninja.scratch = Ui.Prefab("Games/NinjaScratch", go =>
        {
            Image image = go.AddComponent<Image>();
            image.raycastTarget = false;
            go.AddComponent<NinjaScratch>().image = image;
        });
        return ninja;
    }

    // An EventTrigger entry (an inspector listener, kept by copies) that calls action.
    static void OnEvent(GameObject go, EventTriggerType type, UnityAction action)
    {
        // An object that already has an EventTrigger keeps it, so several calls on one object add
        // entries to a single trigger.
        EventTrigger trigger = go.GetComponent<EventTrigger>();
        if (trigger == null)
            trigger = go.AddComponent<EventTrigger>();
        EventTrigger.Entry entry = new EventTrigger.Entry() { eventID = type };
        // The void form registers action as a persistent call with no argument, so the
        // BaseEventData the trigger raises is not passed on.
        UnityEventTools.AddVoidPersistentListener(entry.callback, action);
        trigger.triggers.Add(entry);
    }
}
