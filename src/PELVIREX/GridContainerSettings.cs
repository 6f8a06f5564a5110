/*
 * A singleton settings panel that edits a grid container's columns, rows, spacing, style and
 * sorting, held as a string dictionary. Open remembers the container, grid name, dictionary and
 * save path, then loads the values into the sliders, spacing switch, style highlight and sorting
 * panel. Accept writes the edited values back into the same dictionary and saves it as JSON under
 * persistentDataPath/GridsConfig/<gridName>. It then refreshes the container if that is active in
 * the hierarchy, and hides the panel. OnAppStart must run before Open, because Open works only
 * through the static self.
 */
using UnityEngine;
using System.IO;
using UnityEngine.UI;
using System.Collections.Generic;

namespace PELVIREX
{
	public class GridContainerSettings : MonoBehaviourPELVIREX
	{
		public Text gridNameTxt;
		public Slider colsSlider;
		public Slider rowsSlider;
		public VariantsSwitch_View spacingSwitch;
		public Text colsValueTxt;
		public Text rowsValueTxt;
		public Text spacingValueTxt;

		public Image pagesStyleImg;
		public Image scrollbarStyleImg;
		public Image scrollStyleImg;

		public Image connectedImg;
		public Sprite connectedSprite;
		public Sprite disconnectedSprite;
		public bool connected = false;

		/// <summary>
		/// Columns divided by rows, captured in Open and again whenever ConnectOrNot connects; for
		/// example 6 cols and 3 rows give 2, so moving cols to 8 while connected asks for 4 rows.
		/// </summary>
		private float proportion = 0f; //valid only when is selected locked
		/// <summary>
		/// Last value passed to ChooseStyle; Accept saves it into parameters["style"].
		/// </summary>
		private int style;
		public Color selected;
		public Color unselected;

		public GameObject pageStylePanel;
		public GameObject pageStyleBlocked;

		public GameObject sortingPanel;
		public Text currentSortingTxt;
		/// <summary>
		/// Raw key written to parameters["sorting"] on Accept; it becomes "none" when the container
		/// offers at most one sorting function.
		/// </summary>
		private string currentSortingKey;

		//
		private Dictionary<string, string> parameters;
		private string gridName;
		private string savePath;

		private GridContainer container;

		//
		public static GridContainerSettings self;

		public override void OnAppStart ()
		{
			// Open, Close and the static entry point reach the panel only through this reference.
			self = this;
		}

		//----------------------------------------------------------------------------------------
		public static void Open (GridContainer container, string gridName, Dictionary<string, string> parameters)
		{
			//Save params
			self.container = container;
			self.gameObject.SetActive(true);
			// The caller's dictionary object is kept, so Accept's writes are visible to whoever
			// passed it in.
			self.parameters = parameters;
			self.gridName = gridName;
			// With gridName "main" the file is persistentDataPath/GridsConfig/main.
			self.savePath = Path.Combine(Path.Combine(Application.persistentDataPath, "GridsConfig"), gridName);

			//Sliders
			self.colsSlider.value = int.Parse (parameters["colsNumber"]);
			// A missing key or non-integer text throws here, before the rest of the panel is
			// filled.
			self.rowsSlider.value = int.Parse (parameters["rowsNumber"]);

			//Spacing Options
			int spacingVal = int.Parse (parameters ["spacing"]);
			// Spacing numbers that are not defined in SpacingSize fall back to small.
			if (!System.Enum.IsDefined (typeof(GridContainer.SpacingSize), spacingVal)) {
				self.spacingSwitch.SetByValue (GridContainer.SpacingSize.small.ToString());
			} else {
				self.spacingSwitch.SetByValue(((GridContainer.SpacingSize)spacingVal).ToString());
			}

			//Refresh cels&rows values
			self.colsValueTxt.text = parameters["colsNumber"];
			// The rows label shown here is overwritten by PrepareRowsForCols once the saved rows
			// are clamped to the allowed range.
			self.rowsValueTxt.text = parameters["rowsNumber"];

			//Rest
			self.PrepareRowsForCols (int.Parse (parameters["rowsNumber"]));

			self.ChooseStyle (int.Parse (parameters["style"]));

			//Connected
			self.proportion = self.colsSlider.value / self.rowsSlider.value;

			//Style
			self.pageStylePanel.SetActive (!container.paginStyleNoEditable);
			// Exactly one of the two is visible: the editable style panel or the blocked overlay.
			self.pageStyleBlocked.SetActive (container.paginStyleNoEditable);

			//Sorting
			self.InitSortingPanel ();

			//Name
			self.SetName ();
		}

		private void InitSortingPanel ()
		{
			// Sorting is offered only when there is a choice; otherwise the saved key is replaced
			// with "none".
			if (container.SortingFunctions.Count > 1) {
				sortingPanel.SetActive (true);
				// The label shows the translated text, while the untranslated key is what gets
				// saved.
				currentSortingTxt.text = parameters ["sorting"].LangGet (Lang.CaseType.original);
				currentSortingKey = parameters ["sorting"];
			} else {
				sortingPanel.SetActive (false);
				currentSortingKey = "none";
			}
		}

		private void SetName ()
		{
			gridNameTxt.text = gridName.LangGet(Lang.CaseType.original);
		}

		/// <summary>
		/// Builds one list item per sorting function, passing its key as data and
		/// ChangeSortingOrderDone as the pick callback; the current key's item is tinted.
		/// </summary>
		public void ChangeSortingOrder () {
			List<object> list = new List<object> ();
			foreach (var sorting in container.SortingFunctions) {
				GameObject item = Instantiate (StaticElements.Instance.listVerticalPrefab);
				item.GetComponent<ListVerticalTextElement> ().Initialize (sorting.Key.LangGet(Lang.CaseType.original), null, ChangeSortingOrderDone, sorting.Key, null, null, null, false);
				if (sorting.Key == currentSortingKey) {
					item.GetComponent<Image> ().color = ColorsController.Instance.picotgramColor;
				}
				list.Add (item);
			}
			PELVIREX.UI.ListController.Create ("sorting".LangGet(Lang.CaseType.original), list, null, true, false);
		}

		private void ChangeSortingOrderDone (object element) {
			// The picked item's data is the sorting key set in ChangeSortingOrder.
			currentSortingKey = (string)(element as ListVerticalTextElement).data;
			currentSortingTxt.text = currentSortingKey.LangGet(Lang.CaseType.original);
			(element as ListVerticalTextElement).listController.Clear ();
		}

		public void ConnectOrNot ()
		{
			connected = !connected;
			if (connected) {
				connectedImg.sprite = connectedSprite;
				// The ratio is recaptured at connect time, so it follows the sliders as they are
				// now.
				proportion = colsSlider.value / rowsSlider.value;
			} else {
				connectedImg.sprite = disconnectedSprite;
			}
		}

		public void ChooseStyle (int style)
		{
			switch(style){
			case 3:
				pagesStyleImg.color = unselected;
				scrollbarStyleImg.color = unselected;
				scrollStyleImg.color = selected;
				break;
			case 4:
				pagesStyleImg.color = selected;
				scrollbarStyleImg.color = unselected;
				scrollStyleImg.color = unselected;
				break;
			case 5:
				pagesStyleImg.color = unselected;
				scrollbarStyleImg.color = selected;
				scrollStyleImg.color = unselected;
				break;
			}	
			// Stored even when the value is not 3, 4 or 5; the image colours then stay as they
			// were.
			this.style = style;
		}
			
		// Sets the rows slider's range for the columns chosen, and rows in it (kept within the range).
		private void PrepareRowsForCols (float rows)
		{
			// The container supplies the allowed rows range for the current column count.
			Vector2int vi = container.GetRowsForColsMinMax ((int)colsSlider.value);

			rowsSlider.minValue = Mathf.Clamp(vi.x, 1, container.maxRows);
			rowsSlider.maxValue = Mathf.Clamp(vi.y, 1, container.maxRows);
			// With a range of 2..4, a requested 6 rows becomes 4, and 1.5 becomes 2.
			rowsSlider.value = Mathf.Clamp(rows, rowsSlider.minValue, rowsSlider.maxValue);

			// A single allowed value locks the slider and hides its handle and fill.
			rowsSlider.interactable = rowsSlider.minValue != rowsSlider.maxValue;
			rowsSlider.handleRect.gameObject.SetActive (rowsSlider.minValue != rowsSlider.maxValue);
			rowsSlider.fillRect.gameObject.SetActive (rowsSlider.minValue != rowsSlider.maxValue);
			rowsValueTxt.text = rowsSlider.value.ToString();
		}
		private void PrepareColsForRows () {

			Vector2int vi = container.GetColsForRowsMinMax ((int)rowsSlider.value);

			colsSlider.minValue = Mathf.Clamp(vi.x, 2, container.maxCols);
			colsSlider.maxValue = Mathf.Clamp(vi.y , 2, container.maxCols);
			// The columns land on the midpoint of the allowed range, for example 2..6 gives 4.
			colsSlider.value = (colsSlider.minValue + colsSlider.maxValue) / 2;

			colsSlider.interactable = colsSlider.minValue != colsSlider.maxValue;
			colsSlider.handleRect.gameObject.SetActive (colsSlider.minValue != colsSlider.maxValue);
			colsSlider.fillRect.gameObject.SetActive (colsSlider.minValue != colsSlider.maxValue);
			colsValueTxt.text = colsSlider.value.ToString();
		}

		public void OnColsChange() {
			float rows = rowsSlider.value;
			if (connected) {
				// If the ratio is 2 and cols move to 8, this yields 4 rows before
				// PrepareRowsForCols clamps them.
				rows = colsSlider.value / proportion;
			}

			colsValueTxt.text = colsSlider.value.ToString();

			PrepareRowsForCols(rows);
		}

		public void OnRowsChange() {
		}

		/// <summary>
		/// Order matters: the parameters are updated before Save writes them, then the container is
		/// refreshed if it is active, and the panel closes last.
		/// </summary>
		public void Accept ()
		{
			//Params
			parameters["colsNumber"] = colsSlider.value.ToString ();
			parameters["rowsNumber"] = rowsSlider.value.ToString ();
			parameters["style"] = this.style.ToString ();
			parameters ["sorting"] = currentSortingKey;
			// Spacing is saved as the enum's number, not its name; Enum.Parse throws if the switch
			// value is not a SpacingSize name.
			parameters ["spacing"] = ((int)System.Enum.Parse (typeof(GridContainer.SpacingSize), spacingSwitch.GetCurrentValue ())).ToString ();

			//Save
			Save ();

			//Active
			if(container.gameObject.activeInHierarchy)
				container.Refresh (1, true, true, true);

			//Close
			Close ();
		}

		public void Close () {
			self.gameObject.SetActive (false);
		}

		//--------------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------------
		//Save
		private void Save ()
		{
			// An empty dictionary writes no file.
			if (parameters.Count > 0) {
				//Check Save Dir
				string dir = Path.GetDirectoryName(savePath);
				if (!Directory.Exists (dir))
					Directory.CreateDirectory (dir);

				//Save
				IO.SaveToFile (savePath, new JSONObject (parameters).ToString ());
			}
		}

		/// <summary>
		/// Saves a parameter set to the same path without opening the panel or using self.
		/// </summary>
		public static void Save (string gridName, Dictionary<string, string> parameters)
		{
			if (parameters.Count > 0) {
				//Check Save Dir
				string savePath = Path.Combine(Path.Combine(Application.persistentDataPath, "GridsConfig"), gridName);
				string dir = Path.GetDirectoryName(savePath);
				if (!Directory.Exists (dir))
					Directory.CreateDirectory (dir);
				
				//Save
				IO.SaveToFile (savePath, new JSONObject (parameters).ToString ());
			}
		}
	}
}
