// The start's scene part: the pictogram database (View_Book), the pictogram editors and the picture composer.
using System.Collections.Generic;
using PELVIREX;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>
    /// Builds the database side: separate ImageEditor and FloodFill objects, the book screen and
    /// the editors and panels below, then gives the scene's ImageUtility three materials and adds
    /// an ExportImages with a 64 by 64 RGBA32 logo texture without mipmaps.
    /// </summary>
    public static void Database()
    {
        Ui.Go("ImageEditor").AddComponent<ImageEditor>();
        Ui.Go("FloodFill").AddComponent<FloodFill>();

        BookScreen();
        PictogramEditor();
        CropTool();
        PainterPanel();
        WebCamPrefab();
        PdfExportPanel();

        ImageUtility images = Object.FindObjectOfType<ImageUtility>();
        // Each material takes a shader found by name; Shader.Find returns null when that shader is
        // not included in the build.
        images.normal = new Material(Shader.Find("UI/Default"));
        images.bnw = new Material(Shader.Find("UI/BlackAndWhite"));
        images.bnww = new Material(Shader.Find("UI/BlackAndWhiteOutline"));

        // ExportImages is given null as its parent, unlike the panels placed on the canvas.
        ExportImages export = Ui.Add<ExportImages>("ExportImages", null, false);
        export.logo = new Texture2D(64, 64, TextureFormat.RGBA32, false);
    }

    /// <summary>
    /// Builds the book screen: a grid of gridCell passed 0, 0, 1, 0.85, a search input, Categories
    /// and All buttons, plain Edit, Delete and Move objects and a placeholder, then adds the
    /// new-pictogram-type panel to the canvas.
    /// </summary>
    static void BookScreen()
    {
        View_Book book = ClosedScreen<View_Book>("View_Book");
        book.editable = true;
        book.container = Grid("Grid", book.transform, gridCell);
        Stretch(book.container.GetComponent<RectTransform>(), 0f, 0f, 1f, 0.85f);
        book.searchInput = Ui.Input("Search", book.transform);
        // Each change of the search text persistently calls the grid's Refresh without the text,
        // so the grid is refreshed on every keystroke.
        UnityEventTools.AddVoidPersistentListener(book.searchInput.onValueChanged, book.container.Refresh);
        book.categoryButton = Ui.Button("Categories", book.transform);
        Click(book.categoryButton, book.ShowCategories);
        book.allButton = Ui.Button("All", book.transform);
        Click(book.allButton, book.ShowAll);
        book.editButton = Ui.Go("Edit", book.transform);
        book.deleteButton = Ui.Go("Delete", book.transform);
        book.moveButton = Ui.Go("Move", book.transform);
        book.addNew = Ui.Go("AddNew", book.transform, false);
        book.containerPlaceholder = Ui.Go("Placeholder", book.transform, false);
        book.placeholderText = Ui.Text("Text", book.containerPlaceholder.transform);
        book.editMenu = Ui.Add<PictogramEditMenu>("EditMenu", book.transform, false);
        book.editMenu.counter = Ui.Text("Counter", book.editMenu.transform);

        Stretch(Ui.Add<View_NewPictogramType>("View_NewPictogramType", canvas.transform, false));
    }

    /// <summary>
    /// Builds the element editor with the picture composer inside it, a stretched painter cover and
    /// an EditData editor on its own child.
    /// </summary>
    static void PictogramEditor()
    {
        View_EditElement edit = ClosedScreen<View_EditElement>("View_EditElement");
        // The list and renderer prefabs come from UniversalElements.Instance, which must already
        // be set.
        edit.listVerticalPrefab = UniversalElements.Instance.listVerticalPrefab;
        edit.synonimsText = Ui.Text("Synonyms", edit.transform);
        edit.conjugationsText = Ui.Text("Conjugations", edit.transform);
        edit.suggestionText = Ui.Text("Suggestions", edit.transform);

        PictogramComposer composer = Stretch(Ui.Add<PictogramComposer>("PictogramComposer", edit.transform, false));
        composer.rendererPrefab = UniversalElements.Instance.rectRenderPrefab;
        Transform workspace = Stretch(Ui.Go("Workspace", composer.transform).GetComponent<RectTransform>());
        composer.img = Ui.Add<RawImage>("Sheet", workspace);
        composer.sheet = composer.img.gameObject;
        // The layer object is an image under the sheet with a stretched child E, then deactivated
        // so it stays in the hierarchy without showing; the layer row below is kept inactive the
        // same way.
        composer.layerPrefab = Ui.Image("Layer", composer.sheet.transform).gameObject;
        Stretch(Ui.Image("E", composer.layerPrefab.transform));
        composer.layerPrefab.SetActive(false);
        composer.layerListContent = Ui.Go("LayerList", composer.transform).transform;
        ImageLayerListElement row = Ui.Add<ImageLayerListElement>("LayerRow", composer.layerListContent);
        row.gameObject.AddComponent<Image>();
        row.img = Ui.Image("Image", row.transform);
        row.gameObject.SetActive(false);
        composer.layerListElementPrefab = row.gameObject;
        composer.PainterEditorBtn = Ui.Button("Painter", composer.transform);
        composer.mergeLayersBtn = Ui.Button("MergeLayers", composer.transform);
        composer.nameField = Ui.Input("Name", composer.transform);

        edit.painterCover = Stretch(Ui.Image("PainterCover", edit.transform)).gameObject;
        edit.editorGO = Ui.Go("EditData", edit.transform, false);
        edit.editor = edit.editorGO.AddComponent<EditData>();
    }

    /// <summary>
    /// Builds the crop tool: a sheet RawImage in a stretched workspace and a FrameCtrl layer over
    /// it holding the frame with nine handles, four sides, four corners and the centre. The two
    /// curtains are children of the frame layer, not of the frame.
    /// </summary>
    static void CropTool()
    {
        PictogramCrop crop = Stretch(Ui.Add<PictogramCrop>("PictogramCrop", canvas.transform, false));
        RectTransform workspace = Stretch(Ui.Go("Workspace", crop.transform).GetComponent<RectTransform>());
        crop.img = Ui.Add<RawImage>("Sheet", workspace);
        crop.sheet = crop.img.gameObject;

        FrameCtrl frame = Stretch(Ui.Add<FrameCtrl>("FrameLayer", crop.transform));
        crop.frame = frame;
        frame.rendererPrefab = UniversalElements.Instance.rectRenderPrefab;
        // The frame control gets the crop sheet's transform, so both refer to the same picture
        // object.
        frame.sheet = crop.sheet.transform;
        frame.frameContainer = frame.GetComponent<RectTransform>();
        frame.frame = Stretch(Ui.Go("Frame", frame.transform).GetComponent<RectTransform>());
        frame.r = Ui.Go("Right", frame.frame).GetComponent<RectTransform>();
        frame.l = Ui.Go("Left", frame.frame).GetComponent<RectTransform>();
        frame.u = Ui.Go("Up", frame.frame).GetComponent<RectTransform>();
        frame.b = Ui.Go("Bottom", frame.frame).GetComponent<RectTransform>();
        frame.lu = Ui.Go("LeftUp", frame.frame).GetComponent<RectTransform>();
        frame.ru = Ui.Go("RightUp", frame.frame).GetComponent<RectTransform>();
        frame.lb = Ui.Go("LeftBottom", frame.frame).GetComponent<RectTransform>();
        frame.rb = Ui.Go("RightBottom", frame.frame).GetComponent<RectTransform>();
        frame.c = Ui.Go("Center", frame.frame).GetComponent<RectTransform>();
        frame.urt = Ui.Go("CurtainUp", frame.transform).GetComponent<RectTransform>();
        frame.brt = Ui.Go("CurtainBottom", frame.transform).GetComponent<RectTransform>();
        frame.panel = Ui.Go("Tools", crop.transform);
    }

    /// <summary>
    /// Builds the painter panel and its colour picker prefab; the picker gets a 256 by 256 RGBA32
    /// texture for its colour plane, a Point marker inside the plane, R, G, B and gray sliders and
    /// three value fields.
    /// </summary>
    static void PainterPanel()
    {
        Painter painter = Stretch(Ui.Add<Painter>("Painter", canvas.transform, false));
        painter.img = Stretch(Ui.Add<RawImage>("Picture", painter.transform));
        painter.colorSample = Ui.Image("ColorSample", painter.transform);
        painter.colorPickerPrefab = Ui.Prefab("Prefabs/ColorPicker", go =>
        {
            ColorPicker picker = go.AddComponent<ColorPicker>();
            picker.colorsPlane = new Texture2D(256, 256, TextureFormat.RGBA32, false);
            picker.plane = Ui.Add<RawImage>("Plane", go.transform).rectTransform;
            picker.point = Ui.Go("Point", picker.plane).GetComponent<RectTransform>();
            picker.sample = Ui.Image("Sample", go.transform);
            picker.choosen = Ui.Image("Chosen", go.transform);
            picker.grayscale = Ui.Image("Grayscale", go.transform);
            picker.rSlider = Ui.Add<Slider>("R", go.transform);
            picker.gSlider = Ui.Add<Slider>("G", go.transform);
            picker.bSlider = Ui.Add<Slider>("B", go.transform);
            picker.graySlider = Ui.Add<Slider>("Gray", go.transform);
            picker.rField = Ui.Input("RValue", go.transform);
            picker.gField = Ui.Input("GValue", go.transform);
            picker.bField = Ui.Input("BValue", go.transform);
        });
    }

    static void WebCamPrefab()
    {
        // The webcam prefab holds a WebCamera whose img is a Preview RawImage child.
        Ui.Prefab("Prefabs/WebCam", go => go.AddComponent<WebCamera>().img = Ui.Add<RawImage>("Preview", go.transform));
    }

    /// <summary>
    /// Builds the PDF export panel. Its sample page holds 10 rows of 10 cell images; rows go to
    /// pdf.rowsGo in order and cells to pdf.cells row by row, so index is row times 10 plus column,
    /// e.g. row 2, column 3 is cells[23].
    /// </summary>
    static void PdfExportPanel()
    {
        GridToPDF pdf = Stretch(Ui.Add<GridToPDF>("View_PDFExport", canvas.transform, false));
        pdf.rendererPrefab = UniversalElements.Instance.rectRenderPrefab;
        pdf.elementPrefab = gridCell;
        pdf.tilteTxt = Ui.Text("Title", pdf.transform);
        pdf.elementsTxt = Ui.Text("Elements", pdf.transform);
        pdf.pagesTxt = Ui.Text("Pages", pdf.transform);
        pdf.colsTxt = Ui.Text("Cols", pdf.transform);
        pdf.rowsTxt = Ui.Text("Rows", pdf.transform);
        pdf.nrTxt = Ui.Text("PageNr", pdf.transform);
        pdf.colsSlider = Ui.Add<Slider>("ColsSlider", pdf.transform);
        pdf.rowsSlider = Ui.Add<Slider>("RowsSlider", pdf.transform);
        pdf.horBtnImg = ButtonGo(pdf.transform, "Horizontal", pdf.SetHorizontal).GetComponent<Image>();
        pdf.verBtnImg = ButtonGo(pdf.transform, "Vertical", pdf.SetVertical).GetComponent<Image>();
        pdf.selected = Color.yellow;
        pdf.unselected = Color.white;
        pdf.gear = Ui.Go("Gear", pdf.transform, false).transform;
        pdf.openBtn = Ui.Button("Open", pdf.transform);
        Click(pdf.openBtn, pdf.OpenPDF);
        pdf.generateBtn = Ui.Button("Generate", pdf.transform);
        Click(pdf.generateBtn, pdf.Generate);
        pdf.filePathInputField = Ui.Input("FilePath", pdf.transform);

        pdf.samplePage = Ui.Image("SamplePage", pdf.transform).rectTransform;
        // The sample page starts at 707 by 500; with HeightControlsWidth the fitter sets its width
        // from its height times aspectHorizontal.
        pdf.samplePage.sizeDelta = new Vector2(707, 500);
        pdf.aspect = pdf.samplePage.gameObject.AddComponent<AspectRatioFitter>();
        pdf.aspect.aspectRatio = pdf.aspectHorizontal;
        pdf.aspect.aspectMode = AspectRatioFitter.AspectMode.HeightControlsWidth;
        Transform rows = Stretch(Ui.Add<VerticalLayoutGroup>("Rows", pdf.samplePage)).transform;
        const int maxRows = 10, maxCols = 10;
        List<GameObject> cells = new List<GameObject>();
        for (int r = 0; r < maxRows; r++)
        {
            GameObject row = Ui.Go("Row" + r, rows);
            row.AddComponent<HorizontalLayoutGroup>();
            // pdf.rowsGo must already be a list, since it is never created here.
            pdf.rowsGo.Add(row);
            for (int c = 0; c < maxCols; c++)
                cells.Add(Ui.Image("Cell" + c, row.transform).gameObject);
        }
        pdf.cells = cells.ToArray();
        pdf.rowsSlider.minValue = pdf.colsSlider.minValue = 1;
        pdf.rowsSlider.maxValue = maxRows;
        pdf.colsSlider.maxValue = maxCols;
        pdf.rowsSlider.wholeNumbers = pdf.colsSlider.wholeNumbers = true;
        // Values are set from pdf.rows and pdf.cols before the listeners are added, so these
        // assignments do not call SetRowsFromSlider or SetColsFromSlider; values outside 1 to 10
        // are clamped by the slider.
        pdf.rowsSlider.value = pdf.rows;
        pdf.colsSlider.value = pdf.cols;
        UnityEventTools.AddVoidPersistentListener(pdf.rowsSlider.onValueChanged, pdf.SetRowsFromSlider);
        UnityEventTools.AddVoidPersistentListener(pdf.colsSlider.onValueChanged, pdf.SetColsFromSlider);
    }
}
