/*
 * Lays out a list of objects as a grid of cards over one or more pages and turns each page into an
 * image for a PDF. The singleton set in OnAppStart lets the static Open fill the panel, whose
 * sliders and orientation buttons change the row count, column count, aspect and page count.
 * Generate clones the sample page onto one renderer per page and hooks each card's loaded event to
 * that page's collector. PageReady counts finished pages; on the last one CreatePDF writes the
 * file from the page textures in page order, and Clear destroys the renderers and textures.
 */
using PELVIREX.UI.Dialogs;
using System;
using System.Collections.Generic;
using Crosstales.FB;
using UnityEngine;
using UnityEngine.UI;

namespace PELVIREX
{
	public class GridToPDF : MonoBehaviourPELVIREX
	{
		public float aspectHorizontal = 1.414286f;
		public float aspectVertical = 0.7070705f;
		/// <summary>
		/// Row objects of the sample grid; SetRows shows the first rows entries and hides the rest.
		/// </summary>
		public List<GameObject> rowsGo = new List<GameObject> ();
		[HideInInspector]
		public bool horizontal = true;
		public int cols = 5;
		public int rows = 5;
		public int pixels = 720;
		String attacName = "cyrorixPDF.pdf";
		private List<IGridElement> elements = new List<IGridElement> ();
		private List<GameObject> renderers = new List<GameObject> ();
		private List<GridPagePrintElementsCollector> collectors = new List<GridPagePrintElementsCollector> ();
		public RectTransform samplePage;
		public AspectRatioFitter aspect;
		public List<System.Object> initList;
		/// <summary>
		/// Cells of every row in one flat array, row by row, with the same number of cells in each
		/// row.
		/// </summary>
		public GameObject[] cells;
		public GameObject elementPrefab, rendererPrefab;
		public Image horBtnImg, verBtnImg;
		public Color selected, unselected;
		public Slider colsSlider, rowsSlider;
		public Text pagesTxt, elementsTxt, colsTxt, rowsTxt, tilteTxt, nrTxt;
		public Transform gear;
		public Button openBtn, generateBtn;
		[HideInInspector]
		public Rect rect;
		public InputField filePathInputField;
		/// <summary>
		/// Set by CalculatePages and read by Generate and PageReady, so CalculatePages must run
		/// before Generate.
		/// </summary>
		int perpage, pagesNumber;
		/// <summary>
		/// Pages whose collectors have reported; PageReady compares it with pagesNumber and Clear
		/// resets it.
		/// </summary>
		int collectorsReady = 0;
		string catName = "CYRORIX_PDF";
		/// <summary>
		/// Reading this makes sure the folder exists, creating it if needed.
		/// </summary>
		public string CatName {
			get {
				if (CyrorixDemo.IsDemo ()) {
					AndroidJavaUti.URL.GetUrlPermission (catName);
				}
				if (!System.IO.Directory.Exists (catName))
					System.IO.Directory.CreateDirectory (catName);
				return catName;
			}
		}

		private static GridToPDF self;
		static bool _isexist; public static bool isExist { get { return _isexist; } }

		public override void OnAppStart ()
		{
			_isexist = true;
			// Open goes through this reference, so it fails if OnAppStart has not run first.
			self = this;
		}

		public static void Open (List<System.Object> objectsList, string title)
		{
			self.OpenSelf (objectsList, title);
		}

		private void OpenSelf (List<System.Object> objectsList, string title)
		{
			// An empty list shows a notice and returns, so CalculatePages never divides a zero
			// item count.
			if (objectsList.Count == 0) {
                PELVIREX.UI.Dialogs.Information.Create(MyExtensions.LangGet("attention"), MyExtensions.LangGet("noElements"), null, PELVIREX.UI.Dialogs.Information.InfoType.Info);
				return;
			}
			openBtn.interactable = false;
			filePathInputField.gameObject.SetActive (false);
			gameObject.SetActive (true);
			initList = new List<System.Object> (objectsList);
			tilteTxt.text = title;
			elementsTxt.text = initList.Count.ToString ();
			SetCols (cols);
			SetRows (rows);
			SetHorizontal ();
			CalculatePages ();
		}

		public void SetRowsFromSlider ()
		{
			SetRows ((int)rowsSlider.value);
			CalculatePages ();
		}

		void SetRows (int number)
		{
			rows = number;
			for (int i = 0; i < number; i++) {
				rowsGo [i].SetActive (true);
			}
			for (int i = number; i < rowsGo.Count; i++) {
				rowsGo [i].SetActive (false);
			}
			rowsTxt.text = rows.ToString ();
		}

		public void SetColsFromSlider ()
		{
			SetCols ((int)colsSlider.value);
			CalculatePages ();
		}

		/// <summary>
		/// Row j owns cells j*max up to j*max+max-1; with 50 cells and 10 rows, max is 5 and row 2
		/// owns cells 10 to 14. number must not exceed max.
		/// </summary>
		void SetCols (int number)
		{
			cols = number;
			var max = cells.Length / rowsGo.Count;
			for (int j = 0; j < rowsGo.Count; j++) {
				var offset = j * max;
				for (int i = 0; i < number; i++) {

					cells [offset + i].SetActive (true);
				}
				for (int i = number; i < max; i++) {
					cells [offset + i].SetActive (false);
				}
			}
			colsTxt.text = cols.ToString ();
		}

		public void SetVertical ()
		{
			horBtnImg.color = unselected;
			verBtnImg.color = selected;
			aspect.aspectRatio = aspectVertical;
			horizontal = false;
		}

		public void SetHorizontal ()
		{
			horBtnImg.color = selected;
			verBtnImg.color = unselected;
			aspect.aspectRatio = aspectHorizontal;
			horizontal = true;
		}

		void CalculatePages ()
		{
			perpage = rows * cols;
			// Rounds up so a partial last page still counts: 60 items at 4 rows by 5 cols gives 20
			// per page and 3 pages, while 61 items give 4.
			pagesNumber = Mathf.CeilToInt ((float)initList.Count / perpage);
			pagesTxt.text = pagesNumber.ToString ();
		}

		public void Generate ()
		{
			enabled = true;
			gear.gameObject.SetActive (true);
			openBtn.interactable = false;
			filePathInputField.gameObject.SetActive (false);
			// Every cell is whitened so the cloned pages print white cards, and all cells then get
			// back the first cell's color.
			Color tempColor = cells [0].GetComponent<Image> ().color;
			for (int i = 0; i < cells.Length; i++) {
				cells [i].GetComponent<Image> ().color = Color.white;
			}
			// The render area is pixels high and as wide as the screen's aspect allows: 1920 by
			// 1080 with 720 pixels gives 1280.
			float aspectPDFHor = ((float)Screen.width / Screen.height) * pixels;
			Vector2 pageSize = UICalc.MatchAspectUpTo (samplePage.rect.width, samplePage.rect.height, aspectPDFHor, pixels);
			// Centers the fitted page inside the render area.
			rect = new Rect ((aspectPDFHor - pageSize.x) / 2, (pixels - pageSize.y) / 2, pageSize.x, pageSize.y);

			// The smaller card side is matched to the nearest entry of sizes. With min 180 the
			// distances are 130, 30, 220 and so on, so index 1 wins. The index is cast by
			// position, so the ImageSize order must match sizes.
			float min = Mathf.Min ((pageSize.y) / rows, (pageSize.x) / cols);
			Debug.Log ("min: " + min);
			int[] sizes = { 50, 150, 400, 700, 1000 };
			int nearest = 0;
			int minDist = (int)Mathf.Abs (sizes [0] - min);
			for (int i = 1; i < sizes.Length; i++) {
				int tempMinDist = (int)Mathf.Abs (sizes [i] - min);
				if (tempMinDist < minDist) {
					nearest = i;
					minDist = tempMinDist;
				}
			}
			ImageUtility.ImageSize printedSize = (ImageUtility.ImageSize)nearest;
			Debug.Log ("PRINTED SIZE: " + printedSize.ToString ());

			for (int t = 0; t < pagesNumber; t++) {


				int startIndex = t * perpage;
				int finishIndex = startIndex + perpage;
				if (finishIndex > initList.Count)
					finishIndex = initList.Count;
				GameObject render = Instantiate<GameObject> (rendererPrefab);
				renderers.Add (render);
				// Renderers sit 100 units apart on x, one per page.
				render.transform.position = new Vector3 ((t + 1) * 100, 0f, 0f);
				RenderCanvas rendererScript = render.GetComponent<RenderCanvas> ();
				// The collector gets the page's card count and page index t, which CreatePDF later
				// sorts by.
				GridPagePrintElementsCollector collector = new GridPagePrintElementsCollector (rendererScript, (finishIndex - startIndex), this, t);
				collectors.Add (collector);

				nrTxt.text = (t + 1).ToString () + "/" + pagesNumber.ToString ();
				//Set sample page
				GameObject pdfPage = Instantiate<GameObject> (samplePage.gameObject);
				pdfPage.transform.SetParent (rendererScript.canvasTransform);
				pdfPage.transform.localPosition = Vector3.zero;
				pdfPage.transform.localScale = Vector3.one;
				pdfPage.GetComponent<RectTransform> ().sizeDelta = pageSize;

				//Collect VerticalLayouts
				Image[] layoutsTF = pdfPage.GetComponentsInChildren<VerticalLayoutGroup> () [0].gameObject.GetComponentsInChildren<Image> ();
				//Instantiate elements
				var j = 0;
				for (int i = startIndex; i < finishIndex; i++) {
					var obj = Instantiate<GameObject> (elementPrefab);
					IGridElement script = obj.GetComponent<IGridElement> ();
					obj.GetComponent<GridElement> ().imageSize = printedSize;
					obj.GetComponent<GridElement> ().loaded.AddListener (collector.Increment);
					obj.SetActive (true);
					script.Init (initList [i], null, null);
					obj.transform.SetParent (layoutsTF [j].transform, false);
					RectTransform sc = obj.GetComponent<RectTransform> ();
					// Stretches the card over its whole cell.
					sc.anchorMax = Vector2.one;
					sc.offsetMin = Vector2.zero;
					sc.offsetMax = Vector2.zero;
					elements.Add (script);
					obj.transform.localScale = Vector3.one;
					j++;

				}

			}
			for (int i = 0; i < cells.Length; i++) {
				cells [i].GetComponent<Image> ().color = tempColor;
			}
		}

		/// <summary>
		/// Spins the gear 10 degrees per second, only while enabled; Generate turns it on and the
		/// last PageReady turns it off.
		/// </summary>
		void Update ()
		{
			gear.localEulerAngles = new Vector3 (gear.localEulerAngles.x, gear.localEulerAngles.y, gear.localEulerAngles.z + Time.deltaTime * 10);
		}

		public void PageReady ()
		{
			collectorsReady++;
			// Only the call for the final page builds the PDF and clears; earlier calls just
			// count.
			if (collectorsReady == pagesNumber) {
				enabled = false;
				gear.gameObject.SetActive (false);
				CreatePDF ();
				Clear ();
			}
		}

		public void Close ()
		{
			gameObject.SetActive (false);
		}

		void CreatePDF ()
		{
			// Reading CatName only makes the folder; any failure is logged and the export goes on.
			try {var n = CatName;} catch (Exception e) {Debug.Log("EXCEPTION: " + e);}
			try {
				sharpPDF.pdfDocument mydoc = new sharpPDF.pdfDocument ("Things I Mean " + DateTime.Now.ToString (), "Me", false);
				// Orders pages by pageID so the PDF follows the grid page index t.
				collectors.Sort ((GridPagePrintElementsCollector x, GridPagePrintElementsCollector y) => {
					return x.pageID - y.pageID;
				});
				for (int i = 0; i < collectors.Count; i++) {
					// Each page is sized from its texture and holds the whole texture as a quality
					// 100 JPEG at the origin.
					mydoc.addPage (collectors [i].texture.height, collectors [i].texture.width)
						.newAddImage (collectors [i].texture.EncodeToJPG (100),
							collectors [i].texture.width, collectors [i].texture.height, 0, 0);
				}


				var UST = new Crosstales.FB.ExtensionFilter[] {
					new Crosstales.FB.ExtensionFilter("PDF Files", "pdf"),
					new Crosstales.FB.ExtensionFilter("All Files", "*")
				};

				// The chosen path replaces attacName and is used both to write the file and by
				// OpenPDF.
				attacName = IO.FileBrowser.SaveSingleFile(
					UST,
					"cyrorixPDF");
				
				mydoc.createPDF (attacName);
				OpenPDF ();
				openBtn.interactable = true;
				filePathInputField.gameObject.SetActive (true);
				filePathInputField.text = string.Format (Lang.Get ("fileSaved"), attacName);
			} catch (Exception e) {
				Debug.LogWarning (e);
				PELVIREX.UI.Dialogs.Information.Create(Lang.Get("alert_warning"), Lang.Get ("fileCreate_failed"), null, PELVIREX.UI.Dialogs.Information.InfoType.Info);

			}
		}

		public void OpenPDF ()
		{
			try {var n = CatName;} catch (Exception e) {Debug.Log("EXCEPTION: " + e);}
			// Only an existing file is opened; otherwise an error is shown and the open button is
			// disabled.
			if (System.IO.File.Exists (attacName)) {
				Application.OpenURL (attacName);
			} else {
                PELVIREX.UI.Dialogs.Information.Create(MyExtensions.LangGet("error"), MyExtensions.LangGet("fileLoad_failed"), null, PELVIREX.UI.Dialogs.Information.InfoType.Error);
				openBtn.interactable = false;
			}
		}

		/// <summary>
		/// Runs after the PDF is written: clears the cards, destroys the renderers and page
		/// textures, and empties the lists so the next Generate starts fresh.
		/// </summary>
		void Clear ()
		{
			for (int i = 0; i < elements.Count; i++) {
				elements [i].Clear ();
			}
			for (int i = 0; i < renderers.Count; i++) {
				Destroy (renderers [i]);
			}
			for (int i = 0; i < collectors.Count; i++) {
				Destroy (collectors [i].texture);
			}

			collectors.Clear ();
			renderers.Clear ();
			elements.Clear ();
			collectorsReady = 0;
		}

	}
}
