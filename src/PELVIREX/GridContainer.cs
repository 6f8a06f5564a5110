/*
 * Lays out a list of data items as a grid of instantiated prefab elements under a ScrollRect's
 * content, either split into pages with numbered buttons and prev/next controls or as one
 * continuous scroll handed to a LazyLoadingCtrl. Init reads per-grid settings from a JSON file
 * under persistentDataPath, picks the pagination style and the list generator, and fetches the
 * items for a start ID. RefreshParameters then sizes rows, columns and cells, and SetPage builds
 * the visible elements. Change pushes BackParams onto a backwards stack that ChangeBack pops to
 * return to the parent ID at the page or scroll position of the child. Init must run first,
 * because it assigns grid, scrollRectRT and scroll, which nearly every other method reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PELVIREX
{
    /// <summary>
    /// Expects content to carry a GridLayoutGroup and content.parent to carry a ScrollRect and a
    /// RectMask2D, because Init and PrepareStyle fetch these components from there.
    /// </summary>
    public class GridContainer : MonoBehaviour
    {
        /// <summary>
        /// Numbered page buttons created by SetButtons, where index i-1 holds page i;
        /// ClearPagesBtns destroys them and empties the list.
        /// </summary>
        public List<Button> buttons = new List<Button>();
        /// <summary>
        /// The page buttons that the last showBtns call activated, so the next call can hide them
        /// again.
        /// </summary>
        public List<GameObject> showedButtons = new List<GameObject>();

        /// <summary>
        /// GameObjects of the current page in paged styles, kept in initList order; in scroll
        /// styles the Elements property returns the lazy loader's list instead.
        /// </summary>
        private List<GameObject> currentElements = new List<GameObject>();
        /// <summary>
        /// Elements parked by CreateTemporaryElements, keyed by element ID, so InitElement can
        /// reuse an existing GameObject instead of instantiating; ClearTemporaryElements destroys
        /// whatever was not reused.
        /// </summary>
        private Dictionary<int, GameObject> tempElements = new Dictionary<int, GameObject>();

        /// <summary>
        /// Passed with the ScrollRect into GCScrollHelper.Level when a scroll style registers this
        /// grid.
        /// </summary>
        public int order;
        [HideInInspector] public GridLayoutGroup grid;
        public GameObject placeholder;
        public GameObject elementPrefab;
        /// <summary>
        /// Holds the prefab set in the inspector on the first Init, so a later Init with a null
        /// elementPrefab argument falls back to it.
        /// </summary>
        private GameObject defaultElementPrefab;
        public GameObject numberPrefab;
        public GameObject backBtnAsElement;
        public GameObject backBtn;
        public GameObject scrollbarVertical;
        public GameObject scrollbarHorizontal;

        /// <summary>
        /// Set by ProtectElement; while set, InitElement gives the slot at its InitListID an
        /// invisible mannequin copy.
        /// </summary>
        public PE protectedElement;

        /// <summary>
        /// scroll and scrollWithBar count as scroll styles in CheckIfScrollStyle and the rest are
        /// paged; the integer value of the style is what gets saved under "style", so the order of
        /// the members fixes the meaning of saved settings.
        /// </summary>
        public enum PaginationStyle { nearPagesOnly, dots, last_n_first, scroll, none, scrollWithBar };

        /// <summary>
        /// Sizes in RectTransform units: the height of the buttons panel, the thickness of a
        /// scrollbar and the width of the side back button, each also used as the offset of the
        /// scroll area.
        /// </summary>
        public float panelSize = 40, scrollbarSize = 40, backBtnSize = 40;

        /// <summary>
        /// Items for currentID returned by ObjectsListGenerator; every item is cast to IInitData to
        /// read its ID.
        /// </summary>
        public List<object> initList;
        public Transform content;
        public GameObject buttonsPanel;
        public Transform numbersParent;

        /// <summary>
        /// In dots style these mark page buttons hidden before and after the visible window.
        /// </summary>
        public GameObject dotsA, dotsB;
        public Button prev, next;

        /// <summary>
        /// when protected with anything, Elements is used in LazyLoadingCtrl as replacement variable (list) for currentElements
        /// </summary>
        public List<GameObject> Elements
        {
            get
            {
                if (lazyLoading != null) return lazyLoading.Elements;
                return currentElements;
            }
        }
        public int CurrentPage
        {
            get { return currentPage; }
        }
        public int PagesQuantity
        {
            get { return pagesQuantity; }
        }
        public ScrollRect Scroll
        {
            get { return scroll; }
        }
        public int Rows
        {
            get { return rows; }
        }
        public int Cols
        {
            get { return cols; }
        }
        public List<BackParams> Backwards
        {
            // Returns a copy, so callers cannot change the navigation stack; GetBackwards hands
            // out the live list.
            get { return new List<BackParams>(backwards); }
        }
        public string GridName
        {
            get { return gridName; }
        }

        /// <summary>
        /// Arbitrary object stored by CreateTemporaryElements and handed back by
        /// ClearTemporaryElements or GetTemporaryObject.
        /// </summary>
        private object tempObject;

        /// <summary>
        /// One-based; SetPage updates it only after it has re-enabled the button of the previous
        /// page.
        /// </summary>
        private int currentPage = 1;

        /// <summary>
        /// rows * cols; while the back button is shown as an element it fills one cell, so a page
        /// then holds perPage - 1 items.
        /// </summary>
        private int perPage;

        /// <summary>
        /// Generators keyed by sorting name; "none" holds the generator given to Init or
        /// SetObjectsListGenerator, and the saved "sorting" parameter chooses which one fills
        /// initList.
        /// </summary>
        public Dictionary<string, ReturnInits_IntMethod> SortingFunctions = new Dictionary<string, ReturnInits_IntMethod>();

        private LazyLoadingCtrl lazyLoading;
        private int pagesQuantity;
        private RectTransform scrollRectRT;
        private ScrollRect scroll;
        /// <summary>
        /// Upper size of the window of page buttons that SetPage shows at once.
        /// </summary>
        private int numsAtOnce;
        private PaginationStyle paginationStyle;
        /// <summary>
        /// When true, LoadParameters and Refresh ignore the saved "style" parameter.
        /// </summary>
        public bool forceStyle;

        /// <summary>
        /// These four bounds clamp the counts chosen by GetColsForRows and GetRowsForCols; the
        /// MinMax and Avg helpers do not apply them.
        /// </summary>
        public int minCols = 2;
        public int maxCols = 12;
        public int minRows = 1;
        public int maxRows = 12;
        /// <summary>
        /// Allowed range of cell width divided by cell height, x the lower and y the upper bound;
        /// the Avg helpers use their midpoint, 0.8 by default.
        /// </summary>
        private Vector2 cellProportionBetween = new Vector2(0.7f, 0.9f);
        public Vector2 CellProportionBetween { get { return cellProportionBetween; } set { cellProportionBetween = value; } }

        /// <summary>
        /// 0 - Up
        /// 1 - Right
        /// 2 - Down
        /// 3 - Left
        /// </summary>
        private float[] padding = new float[4];

        /// <summary>
        /// Handed to each element's Init.
        /// </summary>
        [HideInInspector] public ObjectMethod onClick;
        /// <summary>
        /// The placeholder shows only when the list is empty and currentID equals this ID.
        /// </summary>
        private int rootID;
        /// <summary>
        /// ID whose items initList holds; ClearBackwards resets it to 0.
        /// </summary>
        private int currentID;

        EventSystem eventsystem;

        /// <summary>
        /// Stack of navigation steps with the most recent last; ChangeBack pops from the end.
        /// </summary>
        private List<BackParams> backwards = new List<BackParams>();

        /// <summary>
        /// OnContainerChange is Invoked when container's data is changed such as sorting, next/prev, back, ets.
        /// </summary>
        public UnityEvent OnContainerChange = new UnityEvent();

        public UnityEvent OnBackEvent = new UnityEvent();

        /// <summary>
        /// The back button shows only when this is true and backwards is non-empty
        /// (IsBackBtnActive).
        /// </summary>
        private bool backEnabled;

        private int rows, cols;
        /// <summary>
        /// horizontal - x,   vertical - y
        /// </summary>
        private Vector2 spacing;

        /// <summary>
        /// Names the settings file and the GCScrollHelper registration; while empty, Init runs its
        /// full setup.
        /// </summary>
        private string gridName;
        /// <summary>
        /// String settings with keys rowsNumber, colsNumber, spacing (a percentage), style (the
        /// enum integer) and sorting; saved through GridContainerSettings.
        /// </summary>
        private Dictionary<string, string> parameters = new Dictionary<string, string>();

        private string settingsPath;

        ReturnInits_IntMethod ObjectsListGenerator;
        /// <summary>
        /// Supplies the title for ExportPDF from currentID.
        /// </summary>
        ReturnString_IntMethod NameGetter;

        private bool disableBtnsIfNotUsing;
        /// <summary>
        /// horizontal fills columns top to bottom with a fixed row count and scrolls sideways;
        /// otherwise rows are filled with a fixed column count and the grid scrolls vertically.
        /// </summary>
        public bool horizontal, paginStyleNoEditable;

        /// <summary>
        /// method that returns all inits needed for container and its elements
        /// </summary>
        public delegate List<object> ReturnInits_IntMethod(int i);
        public delegate string ReturnString_IntMethod(int i);
        public delegate bool ReturnBoolMethod();

        /// <summary>
        /// The value is used in pixels for both cell spacing and the padding on all four sides.
        /// </summary>
        public enum SpacingSize { none = 0, small = 5, big = 20 }

        Canvas canvas;
        /// <summary>
        /// Looked up on first access and cached.
        /// </summary>
        public Canvas Canvas
        {
            get
            {
                if (canvas == null) { canvas = UICalc.FindMyCanvas(transform); }
                return canvas;
            }
        }


        /// <summary>
        /// Runs the full setup only on the first call, while gridName is empty, or when forceInit
        /// is set; otherwise it calls Refresh and keeps the current state. Saved settings are
        /// loaded before the style is prepared, so they can override the rowsNumber, collsNumber,
        /// spacingsize and paginStyle arguments. The final RefreshParameters call recalculates rows
        /// from the column count and builds page 1.
        /// </summary>
        public void Init(string gridName, ReturnInits_IntMethod ObjectsListGenerator, int startID, int rowsNumber, int collsNumber, SpacingSize spacingsize, ObjectMethod onClick, int rootID = 0, bool backEnabled = false, GameObject elementPrefab = null, PaginationStyle paginStyle = PaginationStyle.last_n_first, bool disableButtonsIfNotUsing = true, bool forceInit = false, int showNumsAtOnce = 8)
        {
            if (forceInit || string.IsNullOrEmpty(this.gridName))
            {
                canvas = UICalc.FindMyCanvas(transform);

                // Runs before gridName is replaced, so the scroll registration stored under the
                // old name is removed.
                Clear();

                grid = content.GetComponent<GridLayoutGroup>();
                scrollRectRT = content.parent.GetComponent<RectTransform>();
                scroll = scrollRectRT.GetComponent<ScrollRect>();

                if (horizontal)
                {
                    grid.startAxis = GridLayoutGroup.Axis.Vertical;
                    grid.constraint = GridLayoutGroup.Constraint.FixedRowCount;
                    ScrollRect scrollRect = scrollRectRT.GetComponent<ScrollRect>();
                    scrollRect.horizontal = true; scrollRect.vertical = false;
                }
                else
                {
                    grid.startAxis = GridLayoutGroup.Axis.Horizontal;
                    grid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
                    ScrollRect scrollRect = scrollRectRT.GetComponent<ScrollRect>();
                    scrollRect.horizontal = false; scrollRect.vertical = true;
                }

                this.gridName = gridName;

                paginationStyle = paginStyle;

                this.rows = rowsNumber;
                this.cols = collsNumber;
                // For example SpacingSize.small gives spacing (5, 5) and 5 units of padding on
                // each side, which LoadParameters may then replace with a saved percentage.
                int spc = (int)spacingsize;
                spacing = new Vector2(spc, spc);
                padding[0] = grid.padding.top = (int)spacing.y;
                padding[1] = grid.padding.right = (int)spacing.x;
                padding[2] = grid.padding.bottom = (int)spacing.y;
                padding[3] = grid.padding.left = (int)spacing.x;

                // LoadParameters may overwrite rows, cols, spacing and paginationStyle, which is
                // why PrepareStyle receives the field and not the paginStyle argument; both style
                // values it compares are then the same.
                LoadParameters();
                PrepareStyle(paginationStyle);

                // LoadParameters leaves "sorting" either as a name already in SortingFunctions or
                // as "none", and "none" is registered just here, so the lookup below finds a
                // generator.
                SortingFunctions["none"] = ObjectsListGenerator;

                this.ObjectsListGenerator = SortingFunctions[parameters["sorting"]];

                this.currentID = startID;
                this.rootID = rootID;

                if (defaultElementPrefab == null) { defaultElementPrefab = this.elementPrefab; }
                // An explicit prefab argument wins; a null argument restores the prefab captured
                // on the first Init.
                if (elementPrefab != null) this.elementPrefab = elementPrefab;
                else this.elementPrefab = defaultElementPrefab;
                if (this.elementPrefab == null) { Debug.LogError("There is no prefab for container elements. Set it in 'Initialize' method as 'elementPrefab'."); }

                this.disableBtnsIfNotUsing = disableButtonsIfNotUsing;

                this.onClick = onClick;

                this.numsAtOnce = showNumsAtOnce;
                initList = this.ObjectsListGenerator(startID);
                if (placeholder != null) placeholder.SetActive(initList.Count == 0 && this.currentID == this.rootID);

                this.backEnabled = backEnabled;

                currentPage = 1;

                // forceReload is true and refreshModeOnReload false, so rows are recalculated and
                // saved and page 1 is built from new elements rather than reused ones.
                RefreshParameters(false, true, false);
            }
            else Refresh();
        }

        /// <summary>
        /// Checks trans itself first and then each parent; returns null when no GridContainer
        /// exists up to the root.
        /// </summary>
        public static GridContainer FindMyGridContainer(Transform trans)
        {
            do
            {
                GridContainer gc = trans.GetComponent<GridContainer>();
                if (gc != null) return gc;
                trans = trans.parent;
            }
            while (trans != null);
            return null;
        }

        /// <summary>
        /// Returns them in navigation order: the back element if active, then the grid elements,
        /// then prev and next, which are added only in paged styles and only while interactable.
        /// </summary>
        public List<GameObject> GetVisibleButtons()
        {
            bool scrollStyle = CheckIfScrollStyle();

            List<GameObject> buttons = new List<GameObject>();
            if (backBtnAsElement.activeSelf) buttons.Add(backBtnAsElement);
            buttons.AddRange(Elements);
            if (scrollStyle == false)
            {
                if (prev.interactable) buttons.Add(prev.gameObject);
                if (next.interactable) buttons.Add(next.gameObject);
            }

            return buttons;
        }

        /// <summary>
        /// Replaces the "none" generator and makes it the active one even if another sorting name
        /// is saved; Refresh then rebuilds the current page with recalculated rows.
        /// </summary>
        public void SetObjectsListGenerator(ReturnInits_IntMethod ObjectsListGenerator)
        {
            SortingFunctions["none"] = ObjectsListGenerator;
            this.ObjectsListGenerator = ObjectsListGenerator;
            Refresh();
        }
        /// <summary>
        /// In scroll styles the lazy loader creates the PE; otherwise a PE built over
        /// currentElements swaps the element for a mannequin in that list.
        /// </summary>
        public PE ProtectElement(IGridElement element)
        {
            protectedElement = CheckIfScrollStyle(paginationStyle) ? lazyLoading.Select(element) : new PE(element, currentElements, this);
            return protectedElement;
        }
        /// <summary>
        /// PE.Clear destroys both the mannequin template and the protected element's GameObject.
        /// </summary>
        public void ProtectClear()
        {
            if (protectedElement != null)
            {
                protectedElement.Clear();
                protectedElement = null;
            }
        }

        /// <summary>
        /// v is in pixels per second and is converted into normalized scroll units per frame.
        /// Example: content 1400 high in a 400 high viewport leaves 1000 to scroll, so v = 500
        /// gives 0.5 per second, 0.01 at a deltaTime of 0.02. When the content fits, shift stays 0
        /// and the position does not move.
        /// </summary>
        public void ScrollVertical(float v)
        {
            float spaceToScroll = (scroll.content.rect.height - scroll.GetComponent<RectTransform>().rect.height);
            float shift = 0;
            if (spaceToScroll > 0)
            {
                shift = v / spaceToScroll;
                enabled = true;
            }
            scroll.verticalNormalizedPosition += shift * Time.deltaTime;
        }

        /// <summary>
        /// Enables the ScrollRect only for scroll styles, turns off the RectMask2D in either case
        /// and shows a scrollbar only for scrollWithBar; returns whether the new style is a scroll
        /// style. The style field is assigned last because scrollStyleOld is read from it first.
        /// </summary>
        private bool PrepareStyle(PaginationStyle style)
        {
            bool scrollStyleIncoming = CheckIfScrollStyle(style);
            bool scrollStyleOld = CheckIfScrollStyle(paginationStyle);

            if (scrollRectRT.GetComponent<ScrollRect>() != null)
            {
                scrollRectRT.GetComponent<ScrollRect>().enabled = scrollStyleIncoming;
                scrollRectRT.GetComponent<RectMask2D>().enabled = false;

                ScrollbarSet(style == PaginationStyle.scrollWithBar);
            }

            if (scrollStyleIncoming == true)
            {
                // Registers the ScrollRect with GCScrollHelper under gridName, in the dictionary
                // for its orientation.
                if (string.IsNullOrEmpty(gridName) == false)
                {
                    if (horizontal) GCScrollHelper.self.horizontalScrolls[gridName] = new GCScrollHelper.Level(scroll, order);
                    else GCScrollHelper.self.verticalsScrolls[gridName] = new GCScrollHelper.Level(scroll, order);
                }

                // Switching from a paged style removes the page buttons and paged elements before
                // the lazy loader takes over.
                if (scrollStyleOld == false)
                {
                    ClearPagesBtns();
                    ClearCurrentElements();
                }

                if (lazyLoading == null) lazyLoading = new LazyLoadingCtrl();
                else lazyLoading.Clear();
                lazyLoading.Init(this);
                // In scroll styles the back button is the side button beside the scroll area and
                // not a grid cell.
                backBtnAsElement.SetActive(false);
                BackBtnSet(IsBackBtnActive());
            }
            else
            {
                if (string.IsNullOrEmpty(gridName) == false)
                {
                    GCScrollHelper.self.horizontalScrolls.Remove(gridName);
                    GCScrollHelper.self.verticalsScrolls.Remove(gridName);
                }

                if (lazyLoading != null)
                {
                    lazyLoading.Clear();
                    lazyLoading = null;
                }
                // In paged styles the back button occupies the first grid cell instead, which is
                // why page capacity drops by one.
                backBtnAsElement.SetActive(IsBackBtnActive());
                BackBtnSet(false);
            }

            paginationStyle = style;
            return scrollStyleIncoming;
        }

        /// <summary>
        /// Converts a percentage of one column's width into pixels. Example: a scroll area 600 wide
        /// with 4 columns gives 150 per column, so 10 percent becomes 15 after truncation to int.
        /// </summary>
        private void SetSpacingPercentage(int spacingPercent)
        {
            int res = (int)(scrollRectRT.rect.width / cols * spacingPercent / 100);
            SetSpacing(res);
        }
        /// <summary>
        /// Uses one value for spacing and for all four paddings and mirrors them into padding[],
        /// which the size calculations read; the lazy loader is told so it can recompute its
        /// layout.
        /// </summary>
        private void SetSpacing(int spacingRes)
        {
            spacing = new Vector2(spacingRes, spacingRes);
            grid.padding.top = spacingRes;
            grid.padding.right = spacingRes;
            grid.padding.bottom = spacingRes;
            grid.padding.left = spacingRes;

            padding[0] = grid.padding.top;
            padding[1] = grid.padding.right;
            padding[2] = grid.padding.bottom;
            padding[3] = grid.padding.left;
            if (lazyLoading != null) lazyLoading.SetPaddingAndLinesPerScreen(this);
        }

        /// <summary>
        /// Inverse of SetSpacingPercentage, truncated: spacing 15 with columns 150 wide gives 10.
        /// </summary>
        public int GetSpacingPercentage()
        {
            return (int)(spacing.x * 100 / (scrollRectRT.rect.width / cols));
        }

        /// <summary>
        /// Reads GridsConfig/gridName under persistentDataPath as JSON. Keys found in the file
        /// override the fields and missing keys are filled from the current fields. When there is
        /// no file, or anything throws, all five keys are written from the current values with
        /// sorting "none". Returns whether the file had a sorting key, even an unknown one, and
        /// finishes by updating the grid's constraint count.
        /// </summary>
        private bool LoadParameters()
        {
            bool hasSorting = false;

            try
            {
                settingsPath = Path.Combine(Path.Combine(Application.persistentDataPath, "GridsConfig"), gridName);
                string contents = IO.ReadFromFile(settingsPath);
                JSONObject dict = null;

                if (!string.IsNullOrEmpty(contents))
                {
                    dict = new JSONObject(contents);
                }

                if (dict != null)
                {
                    parameters = dict.ToDictionary();

                    // If the stored text does not parse, int.TryParse writes 0 into the field.
                    if (parameters.ContainsKey("rowsNumber")) int.TryParse(parameters["rowsNumber"], out rows);
                    else parameters["rowsNumber"] = rows.ToString();

                    if (parameters.ContainsKey("colsNumber")) int.TryParse(parameters["colsNumber"], out cols);
                    else parameters["colsNumber"] = cols.ToString();

                    // Spacing is stored as a percentage of column width, so it adapts to the
                    // scroll area's current width; scrollRectRT is already assigned by Init at
                    // this point.
                    if (parameters.ContainsKey("spacing")) { int sp; if (int.TryParse(parameters["spacing"], out sp)) SetSpacingPercentage(sp); }
                    else parameters["spacing"] = GetSpacingPercentage().ToString();

                    // The style is stored as the enum's integer value.
                    if (parameters.ContainsKey("style")) { int st; if (!forceStyle && int.TryParse(parameters["style"], out st)) paginationStyle = (PaginationStyle)st; }
                    else parameters["style"] = ((int)paginationStyle).ToString();

                    if (parameters.ContainsKey("sorting")) hasSorting = true;
                    // An unknown sorting name falls back to "none", so a later SortingFunctions
                    // lookup finds a key.
                    if (!parameters.ContainsKey("sorting") || !SortingFunctions.ContainsKey(parameters["sorting"]))
                        parameters["sorting"] = "none";
                }
                else
                {
                    parameters["rowsNumber"] = rows.ToString();
                    parameters["colsNumber"] = cols.ToString();
                    parameters["spacing"] = GetSpacingPercentage().ToString();
                    parameters["style"] = ((int)paginationStyle).ToString();
                    parameters["sorting"] = "none";
                }
            }
            catch (Exception e)
            {
                Debug.Log(e);

                parameters["rowsNumber"] = rows.ToString();
                parameters["colsNumber"] = cols.ToString();
                parameters["spacing"] = GetSpacingPercentage().ToString();
                parameters["style"] = ((int)paginationStyle).ToString();
                parameters["sorting"] = "none";
            }

            // The fixed count of the layout is rows when horizontal and cols otherwise, matching
            // the constraint chosen in Init.
            SetGridConstraintCount();

            return hasSorting;
        }
        private void SetGridConstraintCount()
        {
            if (horizontal) grid.constraintCount = rows;
            else grid.constraintCount = cols;
        }

        /// <summary>
        /// Throws when the stack is empty; check Backwards.Count or IsBackBtnActive first.
        /// </summary>
        public BackParams GetLastBackward()
        {
            if (backwards.Count != 0)
                return backwards[backwards.Count - 1];
            else throw new Exception("Backwards list is empty");
        }
        /// <summary>
        /// Returns the live list, so changes made by a caller alter navigation directly.
        /// </summary>
        public List<BackParams> GetBackwards()
        {
            return backwards;
        }
        public void SetNameGetMethod(ReturnString_IntMethod NameGetMethod)
        {
            NameGetter = NameGetMethod;
        }

        /// <summary>
        /// Updates the fields, perPage and the layout constraint but does not save them; SaveRC
        /// does that.
        /// </summary>
        private void SetRC(int r, int c)
        {
            rows = r;
            cols = c;

            perPage = cols * rows;

            SetGridConstraintCount();
        }
        /// <summary>
        /// Writes the counts into parameters and persists them through GridContainerSettings.Save
        /// without touching the fields.
        /// </summary>
        private void SaveRC(int r, int c)
        {
            parameters["rowsNumber"] = r.ToString();
            parameters["colsNumber"] = c.ToString();

            GridContainerSettings.Save(gridName, parameters);
        }

        /// <summary>
        /// With collectBackward, records (old ID, new ID) so ChangeBack can return to the parent
        /// and locate the child. RefreshParameters runs without forceReload, so it only rebuilds
        /// page buttons and cell sizes, and SetPage with refreshMode false then destroys the old
        /// elements and builds the requested page.
        /// </summary>
        public void Change(int ID, bool collectBackward = true, int page = 1)
        {
            AudioController.Instance.ClickSound();

            if (collectBackward)
            {
                BackParams newEntry = new BackParams(currentID, ID);
                backwards.Add(newEntry);
            }
            currentID = ID;

            initList = ObjectsListGenerator(ID);
            if (placeholder != null) placeholder.SetActive(initList.Count == 0 && currentID == rootID);
            RefreshParameters(false, false);
            SetPage(page, false, false);
        }

        /// <summary>
        /// Reloads only the data and the placeholder; the view changes only after a later
        /// RefreshParameters or SetPage.
        /// </summary>
        public void RefreshObjectsList()
        {
            initList = ObjectsListGenerator(currentID);
            if (placeholder != null) placeholder.SetActive(initList.Count == 0 && currentID == rootID);
        }

        /// <summary>
        /// Pops the newest step and shows its parent with the child item in view. Only the scroll
        /// branch goes through Change, so only it plays the click sound; the paged branch reloads
        /// the list itself and opens the page holding the child. With an empty stack it reloads
        /// currentID at page 1 and OnBackEvent is not raised.
        /// </summary>
        public void ChangeBack()
        {
            if (backwards.Count > 0)
            {
                BackParams backParams = backwards[backwards.Count - 1];
                backwards.RemoveAt(backwards.Count - 1);

                if (CheckIfScrollStyle(paginationStyle))
                {
                    Change(backParams.parentID, false, 1);
                    // A normalized vertical position of 1 is the top, hence 1 minus the fraction;
                    // horizontally 0 is the left edge.
                    scrollRectRT.GetComponent<ScrollRect>().normalizedPosition = horizontal ? new Vector2(FindPartWithElement(backParams.childID), 1) : new Vector2(0, 1 - FindPartWithElement(backParams.childID));
                }
                else
                {
                    initList = ObjectsListGenerator(currentID = backParams.parentID);
                    if (placeholder != null) placeholder.SetActive(initList.Count == 0 && currentID == rootID);
                    RefreshParameters(false, false);

                    int page = FindPageWithElement(backParams.childID);
                    SetPage(page, false, false);
                }

                OnBackEvent.Invoke();
            } 
            else Change(currentID, false, 1);
        }

        /// <summary>
        /// Brings the item with this ID into view: a scroll position in scroll styles, otherwise
        /// the page that holds it.
        /// </summary>
        public void SetOnElement(int id)
        {
            if (CheckIfScrollStyle(paginationStyle))
            {
                scrollRectRT.GetComponent<ScrollRect>().normalizedPosition = horizontal ? new Vector2(FindPartWithElement(id), 1) : new Vector2(0, 1 - FindPartWithElement(id));
            }
            else
            {
                int page = FindPageWithElement(id);
                SetPage(page, false, false);
            }
        }

        /// <summary>
        /// Divides the item's one-based position by the items per page and rounds up. Example:
        /// perPage 12 with the back element shown gives 11 per page; an item at index 22 is number
        /// 23, 23 / 11 = 2.09, so page 3. An ID that is not in the list gives 0.
        /// </summary>
        private int FindPageWithElement(int ID)
        {
            int elementNumber = 0;

            for (int i = 0; i < initList.Count; i++)
            {
                if (((IInitData)initList[i]).GetID() == ID) { elementNumber = i + 1; break; }
            }
            float fPerPage = perPage - (backBtnAsElement.activeSelf ? 1 : 0);
            return Mathf.CeilToInt(elementNumber / fPerPage);
        }

        /// <summary>
        /// Returns the fraction from 0 to 1 of the line holding the item among all lines, where a
        /// line holds rows items when horizontal and cols otherwise. Example: 4 columns and 18
        /// items give 5 lines, so lastLine is 4; item number 10 is on line ceil(2.5) - 1 = 2,
        /// giving 0.5. A list of one line or fewer returns 0.
        /// </summary>
        private float FindPartWithElement(int ID)
        {
            int elementNumber = 0;

            for (int i = 0; i < initList.Count; i++)
            {
                if (((IInitData)initList[i]).GetID() == ID) { elementNumber = i + 1; break; }
            }
            float axisLength = horizontal ? rows : cols;

            float lastLine = Mathf.Ceil(initList.Count / axisLength) - 1;
            if (lastLine <= 0) return 0;
            return (Mathf.Ceil(elementNumber / axisLength) - 1) / lastLine;
        }

        /// <summary>
        /// Adopts the caller's list as the live stack, enables the back function and shows the back
        /// button in the form used by the current style, even when the list is empty.
        /// </summary>
        public void SetBackwards(List<BackParams> backwards)
        {
            this.backwards = backwards;
            this.backEnabled = true;
            if (CheckIfScrollStyle(paginationStyle)) BackBtnSet(true);
            else backBtnAsElement.SetActive(true);
        }

        /// <summary>
        /// As a side effect, hides the buttons panel for an empty list when disableBtnsIfNotUsing
        /// is set.
        /// </summary>
        private bool CheckInitListLengthZero(List<object> initList)
        {
            if (initList.Count == 0)
            {
                Debug.Log("Init list length is 0.");
                if (disableBtnsIfNotUsing) ButtonsPanelSet(false);
                return true;
            }
            return false;
        }

        /// <summary>
        /// With forceReload, rows are recalculated from cols and the container size, page buttons
        /// and cell size are rebuilt, the counts are saved and currentPage is rebuilt; returns
        /// true. Without it, only the page buttons and cell size are updated and the lazy loader
        /// resized, and it returns false, so callers such as Change and LastPage call SetPage
        /// themselves.
        /// </summary>
        public bool RefreshParameters(bool useCurrentELements = true, bool forceReload = false, bool refreshModeOnReload = true)
        {
            if (forceReload)
            {
                // The w and h returned here are overwritten by GetWH below, which measures the
                // scroll area instead of this component's RectTransform.
                rows = GetRowsForCols(cols, out float w, out float h);
                perPage = cols * rows;
                // perPage must already hold the new value, because SetButtons uses it to count
                // pages.
                SetButtons();
                GetWH(out w, out h);
                SetRC(rows, cols);
                SaveRC(rows, cols);
                grid.cellSize = new Vector2(w, h);
                grid.spacing = spacing;
                SetPage(currentPage, refreshModeOnReload, useCurrentELements);
                return true;
            }
            else
            {
                SetButtons();
                perPage = cols * rows;
                GetWH(out float w, out float h);
                grid.cellSize = new Vector2(w, h);
                grid.spacing = spacing;

                if (lazyLoading != null) lazyLoading.RefreshContainerSize();
                return false;
            }
        }

        public int GetColsForRows(int rows)
        {
            return GetColsForRows(rows, out float w, out float h);
        }
        /// <summary>
        /// Adding one spacing back lets each of c cells take sumW / c including its gap, then the
        /// gap is removed, so c cells and c - 1 gaps exactly fill the width between the paddings.
        /// The row height gives the average-ratio column count, which is clamped to
        /// minCols..maxCols.
        /// </summary>
        public int GetColsForRows(int rows, out float w, out float h)
        {
            float sumW = GetComponent<RectTransform>().rect.width - (padding[3] + padding[1] - spacing.x);
            float sumH = GetComponent<RectTransform>().rect.height - (padding[0] + padding[2] - spacing.y);
            h = sumH / rows;
            int c = GetColsForRowsAvg(rows, sumW, h);
            c = Mathf.Clamp(c, minCols, maxCols);
            w = sumW / c;

            w -= spacing.x;
            h -= spacing.y;
            return c;
        }
        /// <summary>
        /// Measures the scroll area with the current rows and cols. Example: width 620, padding 10
        /// on each side, spacing 10 gives sumW 610; 5 columns give 122 - 10 = 112, and 5 * 112 + 4
        /// * 10 = 600 fills the 620 - 20 between the paddings.
        /// </summary>
        public void GetWH(out float w, out float h)
        {
            float sumW = scrollRectRT.rect.width - (padding[3] + padding[1] - spacing.x);
            float sumH = scrollRectRT.rect.height - (padding[0] + padding[2] - spacing.y);
            w = sumW / cols;
            h = sumH / rows;

            w -= spacing.x;
            h -= spacing.y;
        }
        /// <summary>
        /// Returns the smallest and the largest column count that keep width / height within
        /// cellProportionBetween, ignoring spacing and the clamps. Example: sumW 600, h 100 and
        /// ratios 0.7 to 0.9 give ceil(600 / 90) = 7 and floor(600 / 70) = 8.
        /// </summary>
        public Vector2int GetColsForRowsMinMax(int rows)
        {
            float sumW = GetComponent<RectTransform>().rect.width - (padding[3] + padding[1]);
            float sumH = GetComponent<RectTransform>().rect.height - (padding[0] + padding[2]);
            float h = sumH / rows;
            return GetColsForRowsMinMax(rows, sumW, h);
        }
        private Vector2int GetColsForRowsMinMax(int rows, float sumW, float h)
        {
            return new Vector2int(Mathf.CeilToInt(sumW / (cellProportionBetween.y * h)), Mathf.FloorToInt(sumW / (cellProportionBetween.x * h)));
        }
        /// <summary>
        /// Measures the scroll area without the spacing correction used in GetColsForRows.
        /// </summary>
        private int GetColsForRowsAvg(int rows)
        {
            float sumW = scrollRectRT.rect.width - (padding[3] + padding[1]);
            float h = (scrollRectRT.rect.height - (padding[0] + padding[2])) / rows;
            return GetColsForRowsAvg(rows, sumW, h);
        }
        /// <summary>
        /// Uses the midpoint ratio: cell width is 0.8 * h by default, so sumW 610 and h 100 give
        /// ceil(7.625) = 8 columns.
        /// </summary>
        private int GetColsForRowsAvg(int rows, float sumW, float h)
        {
            return Mathf.CeilToInt(sumW / ((cellProportionBetween.x + cellProportionBetween.y) / 2 * h));
        }
        public int GetRowsForCols(int cols)
        {
            return GetRowsForCols(cols, out float w, out float h);
        }
        /// <summary>
        /// Mirror of GetColsForRows: the cell width is fixed by cols and the row count comes from
        /// the average ratio, clamped to minRows..maxRows. Example: sumW 610 and 5 columns give w
        /// 122; sumH 410 / (122 / 0.8) = 2.69, rounded up to 3 rows; h = 410 / 3 - 10 = 126.7 and w
        /// = 112.
        /// </summary>
        public int GetRowsForCols(int cols, out float w, out float h)
        {
            float sumW = GetComponent<RectTransform>().rect.width - (padding[3] + padding[1] - spacing.x);
            float sumH = GetComponent<RectTransform>().rect.height - (padding[0] + padding[2] - spacing.y);
            w = sumW / cols;
            int r = GetRowsForColsAvg(cols, sumH, w);
            r = Mathf.Clamp(r, minRows, maxRows);
            h = sumH / r;

            w -= spacing.x;
            h -= spacing.y;
            return r;
        }
        /// <summary>
        /// Row range keeping the cell ratio within bounds: the first value comes from the lower
        /// ratio (taller cells), the second from the upper. Example: sumH 400 and w 100 give
        /// ceil(2.8) = 3 and floor(3.6) = 3.
        /// </summary>
        public Vector2int GetRowsForColsMinMax(int cols)
        {
            float sumW = GetComponent<RectTransform>().rect.width - (padding[3] + padding[1]);
            float sumH = GetComponent<RectTransform>().rect.height - (padding[0] + padding[2]);
            float w = sumW / cols;
            return GetRowsForColsMinMax(cols, sumH, w);
        }
        private Vector2int GetRowsForColsMinMax(int cols, float sumH, float w)
        {
            return new Vector2int(Mathf.CeilToInt(sumH / (1f / cellProportionBetween.x * w)), Mathf.FloorToInt(sumH / (1f / cellProportionBetween.y * w)));
        }
        private int GetRowsForColsAvg(int cols)
        {
            float sumW = scrollRectRT.rect.width - (padding[3] + padding[1]);
            float sumH = scrollRectRT.rect.height - (padding[0] + padding[2]);
            float w = sumW / cols;
            return GetRowsForColsAvg(cols, sumH, w);
        }
        /// <summary>
        /// Cell height is w divided by the midpoint ratio; the row count rounds up.
        /// </summary>
        private int GetRowsForColsAvg(int cols, float sumH, float w)
        {
            return Mathf.CeilToInt(sumH / (1f / ((cellProportionBetween.x + cellProportionBetween.y) / 2) * w));
        }

        /// <summary>
        /// Reloads the data and moves to the last page, or to the end of the scroll in scroll
        /// styles. Example: 25 items with perPage 12 and the back button active give 11 per page
        /// and ceil(25 / 11) = 3.
        /// </summary>
        public void LastPage()
        {
            bool scrollStyle = CheckIfScrollStyle();
            ProtectClear();

            RefreshObjectsList();

            int page = 1;
            if (scrollStyle == false)
            {
                if (IsBackBtnActive()) page = Mathf.CeilToInt(initList.Count / (float)(perPage - 1));
                else page = Mathf.CeilToInt(initList.Count / (float)perPage);
            }
            currentPage = page;

            // RefreshParameters(true) runs without forceReload and returns false, so SetPage runs
            // with refreshMode and reuses the existing elements by ID.
            if (RefreshParameters(true) == false) SetPage(page, true);
            // Scroll end is normalized 1 horizontally (right) and 0 vertically (bottom).
            if (scrollStyle) { if (horizontal) scroll.horizontalNormalizedPosition = 1; else scroll.verticalNormalizedPosition = 0; }
        }


        /// <summary>
        /// Rebuilds the current page with rows recalculated and saved, reusing no elements.
        /// </summary>
        public void Refresh()
        {
            Refresh(CurrentPage, false, false, true);
        }
        /// <summary>
        /// With reloadParameters, the stored rows, cols, style, spacing and sorting are applied
        /// first; int.Parse throws if a stored value is not a number. The page rebuilt is
        /// currentPage, through RefreshParameters, and only when forceReload is set.
        /// </summary>
        public void Refresh(int pageNr, bool reloadParameters = false, bool useCurrentElements = false, bool forceReload = true)
        {
            if (reloadParameters && parameters.Count > 0)
            {
                SetRC(int.Parse(parameters["rowsNumber"]), int.Parse(parameters["colsNumber"]));
                if (!forceStyle) PrepareStyle((PaginationStyle)int.Parse(parameters["style"]));
                SetSpacingPercentage(int.Parse(parameters["spacing"]));

                ObjectsListGenerator = SortingFunctions[parameters["sorting"]];
            }

            ProtectClear();
            RefreshObjectsList();
            RefreshParameters(useCurrentElements, forceReload, true);
        }

        public bool IsBackBtnActive()
        {
            return (backEnabled && backwards.Count > 0);
        }
        /// <summary>
        /// Shows the back button in the style's form and computes pagesQuantity, for example 25
        /// items at 12 per page with the back element gives ceil(25 / 11) = 3, and an empty list
        /// gives 0. Scroll styles hide the buttons panel and return false. Paged styles other than
        /// none recreate one numbered button per page, padded with leading spaces to the digit
        /// count of the item count.
        /// </summary>
        private bool SetButtons()
        {
            bool backBtnActive = IsBackBtnActive();
            if (CheckIfScrollStyle(paginationStyle)) BackBtnSet(backBtnActive);
            else backBtnAsElement.SetActive(backBtnActive);

            pagesQuantity = backBtnActive ? Mathf.CeilToInt(initList.Count / (float)(perPage - 1)) : Mathf.CeilToInt(initList.Count / (float)perPage);

            if (CheckIfScrollStyle(paginationStyle))
            {
                ButtonsPanelSet(false);
                return false;
            }
            else
            {
                ButtonsPanelSet(true);

                if (paginationStyle != PaginationStyle.none)
                {
                    ClearPagesBtns();
                    int prev = GetLength(initList.Count);
                    for (int i = 1; i <= pagesQuantity; i++)
                    {
                        GameObject pagesButton = Instantiate(numberPrefab);
                        // Example: 120 items give width 3, so page 5 is formatted with two extra
                        // leading spaces.
                        pagesButton.GetComponent<Text>().text = String.Format(ChooseFormat(i, prev), i);
                        pagesButton.GetComponent<NumButton>().Init(this, i);
                        pagesButton.transform.SetParent(numbersParent, false);
                        pagesButton.transform.SetSiblingIndex(i);
                        Button button = pagesButton.GetComponent<Button>();
                        buttons.Add(button);
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Update utilities panel on buttom with next - prev buttons and pages numbers.
        /// </summary>
        private void ButtonsPanelSet(bool active)
        {
            buttonsPanel.SetActive(active);
            RectTransform buttonsPanelRT = buttonsPanel.GetComponent<RectTransform>();
            Vector2 orgBtnsPanelSizesDelta = buttonsPanelRT.sizeDelta;
            orgBtnsPanelSizesDelta.y = panelSize;
            buttonsPanelRT.sizeDelta = orgBtnsPanelSizesDelta;
            SetContentPanelSize();
            Canvas.ForceUpdateCanvases();
        }
        /// <summary>
        /// The side back button gets width backBtnSize, and the scroll area's left edge moves right
        /// by that width while the button is active.
        /// </summary>
        private void BackBtnSet(bool active)
        {
            backBtn.SetActive(active);
            RectTransform btnRT = backBtn.GetComponent<RectTransform>();
            Vector2 orgBackBtnSizesDelta = btnRT.sizeDelta;
            orgBackBtnSizesDelta.x = backBtnSize;
            btnRT.sizeDelta = orgBackBtnSizesDelta;

            RectTransform orgScrollRectRT = content.parent.GetComponent<RectTransform>();
            orgScrollRectRT.offsetMin = new Vector2((active ? backBtnSize : 0), orgScrollRectRT.offsetMin.y);
            Canvas.ForceUpdateCanvases();
        }
        /// <summary>
        /// A horizontal scrollbar reserves its height below the content through
        /// SetContentPanelSize; a vertical one pulls the scroll area's right edge in by
        /// scrollbarSize.
        /// </summary>
        private void ScrollbarSet(bool active)
        {
            if (horizontal)
            {
                scrollbarHorizontal.SetActive(active);
                RectTransform scrollH = scrollbarHorizontal.GetComponent<RectTransform>();
                Vector2 scrollSizeDelta = scrollH.sizeDelta;
                scrollSizeDelta.y = scrollbarSize;
                scrollH.sizeDelta = scrollSizeDelta;
                SetContentPanelSize();

                Canvas.ForceUpdateCanvases();
            }
            else
            {
                scrollbarVertical.SetActive(active);
                RectTransform scrollV = scrollbarVertical.GetComponent<RectTransform>();
                Vector2 scrollSizeDelta = scrollV.sizeDelta;
                scrollSizeDelta.x = scrollbarSize;
                scrollV.sizeDelta = scrollSizeDelta;

                RectTransform orgScrollRectRT = content.parent.GetComponent<RectTransform>();
                orgScrollRectRT.offsetMax = new Vector2((active ? -scrollbarSize : 0), orgScrollRectRT.offsetMax.y);
                Canvas.ForceUpdateCanvases();
            }
        }
        /// <summary>
        /// Offsets the bottom of the back button's parent by the horizontal scrollbar if shown,
        /// otherwise by the buttons panel if shown, otherwise by nothing; only one of them is
        /// reserved.
        /// </summary>
        private void SetContentPanelSize()
        {
            RectTransform scrollRect = backBtn.transform.parent.GetComponent<RectTransform>();
            float panelPadding;

            if (scrollbarHorizontal.activeSelf) panelPadding = scrollbarSize;
            else if (buttonsPanel.activeSelf) panelPadding = panelSize;
            else panelPadding = 0;

            scrollRect.offsetMin = new Vector2(scrollRect.offsetMin.x, panelPadding);
        }

        /// <summary>
        /// Resets to an empty state: lazy loading, page buttons, paged elements, the back stack
        /// (setting currentID to 0) and the GCScrollHelper registration.
        /// </summary>
        public void Clear()
        {
            if (lazyLoading != null)
                lazyLoading.Clear();

            ClearPagesBtns();
            ClearCurrentElements();
            ClearBackwards();

            if (string.IsNullOrEmpty(gridName) == false)
            {
                GCScrollHelper.self.verticalsScrolls.Remove(gridName);
                GCScrollHelper.self.horizontalScrolls.Remove(gridName);
            }
        }
        private bool CheckRoot(int ID)
        {
            return ID == rootID;
        }
        /// <summary>
        /// Destroy buttons at startup if container is reloaded.
        /// </summary>
        private void ClearPagesBtns()
        {
            foreach (Button button in buttons)
            {
                if (button != null) Destroy(button.gameObject);
            }
            buttons.Clear();
            showedButtons.Clear();
        }
        /// <summary>
        /// Each element's IGridElement.Clear runs before its GameObject is destroyed; null entries
        /// are skipped.
        /// </summary>
        private void ClearCurrentElements()
        {
            if (lazyLoading != null) lazyLoading.ClearCurrentElements();

            for (int i = currentElements.Count - 1; i >= 0; i--)
            {
                if (currentElements[i] != null)
                {
                    currentElements[i].GetComponent<IGridElement>().Clear();
                    Destroy(currentElements[i]);
                }
            }
            currentElements.Clear();
        }
        private void ClearBackwards()
        {
            backwards.Clear();
            currentID = 0;
        }
        /// <summary>
        /// Counts the decimal digits of the integer part: 120 becomes 12, 1.2, 0.12, giving 3;
        /// values below 1, including 0, give 0.
        /// </summary>
        private int GetLength(float n)
        {
            int digits = 0;
            while (n >= 1)
            {
                n /= 10;
                digits++;
            }
            return digits;
        }
        public int GetCurrentID()
        {
            return currentID;
        }
        /// <summary>
        /// Adds one leading space per digit that currentNumber lacks against maxLength, so the page
        /// labels line up.
        /// </summary>
        private string ChooseFormat(float currentNumber, int maxLength)
        {
            int digitsN = GetLength(currentNumber);
            int spaceCounter = maxLength - digitsN;
            string format = " {0} ";
            for (int i = 1; i <= spaceCounter; i++)
            {
                format = " " + format;
            }
            return format;
        }
        /// <summary>
        /// Next and Prev stay within 1..pagesQuantity; refreshMode is false, so SetPage destroys
        /// the old elements instead of reusing them.
        /// </summary>
        public void Next()
        {
            if (currentPage < pagesQuantity)
                SetPage(currentPage + 1, false, true);
        }
        public void Prev()
        {
            if (currentPage > 1)
                SetPage(currentPage - 1, false, true);
        }

        /// <summary>
        /// Exports the whole initList, not only the current page, titled by NameGetter or "...".
        /// </summary>
        public void ExportPDF()
        {
            if (GridToPDF.isExist)
            {
                GridToPDF.Open(initList, NameGetter != null ? NameGetter(currentID) : "...");
            }
            else Debug.LogWarning("You need to put View_PDFExport on scene to be able to export pdf from grid.");
        }

        /// <summary>
        /// Paged styles either park the current elements for reuse by ID (refreshMode with
        /// useCurrentElements) or destroy them, then build the slice of initList for pageNumber and
        /// update the page buttons. Scroll styles hand the work to the lazy loader, creating or
        /// initializing it if needed. Elements parked and not reused are destroyed at the end.
        /// </summary>
        public void SetPage(int pageNumber, bool refreshMode = false, bool useCurrentElements = true)
        {
            if (CheckIfScrollStyle(paginationStyle) == false)
            {
                if (refreshMode && useCurrentElements) CreateTemporaryElements(currentElements);
                else ClearCurrentElements();

                PrevNextInteractable(pageNumber);

                if (paginationStyle != PaginationStyle.none && !CheckInitListLengthZero(initList))
                {
                    // currentPage still holds the previous page here, so its button is re-enabled
                    // before the new page's button is disabled.
                    if (currentPage <= buttons.Count) buttons[currentPage - 1].interactable = true;
                    if (pageNumber <= buttons.Count) buttons[pageNumber - 1].interactable = false;
                }

                int backBtnActive = backBtnAsElement.activeSelf ? 1 : 0;
                // Example: perPage 12 with the back element gives 11 per page; page 3 starts at 22
                // and ends at 32, clipped to 24 for 25 items.
                int start = (perPage - backBtnActive) * (pageNumber - 1);
                int end = start + (perPage - backBtnActive) - 1;
                if (end >= initList.Count) end = initList.Count - 1;
                // A page past the end, for example after the list shrank, falls back one page at a
                // time by recursion, down to page 1.
                if (start > end && pageNumber > 1) { SetPage(pageNumber - 1, false, true); return; }

                InitElements(start, end);

                if (pagesQuantity > 1 && paginationStyle != PaginationStyle.none)
                {
                    // Centres a window of page-button indices on the page: with numsAtOnce 8, page
                    // 10 of 20 gives indices 5 to 13, page 3 gives 0 to 7, and page 19 is shifted
                    // back to 12 to 19.
                    int numsAtOnceArea = numsAtOnce / 2;
                    start = pageNumber - numsAtOnceArea - 1;
                    if (start < 0)
                    {
                        start = 0;
                        end = start + numsAtOnce - 1;
                    }
                    else
                    {
                        end = pageNumber + numsAtOnceArea - 1;
                    }
                    if (end >= buttons.Count)
                    {
                        end = buttons.Count - 1;
                        start = end - numsAtOnce + 1;
                        if (start < 0) start = 0;
                    }
                    switch (paginationStyle)
                    {
                        case PaginationStyle.nearPagesOnly:
                            showBtns(start, end);
                            break;
                        case PaginationStyle.last_n_first:
                            // Shrinks the window by one at each end that does not reach the first
                            // or last page, then shows the first and last buttons on their own;
                            // for page 10 of 20 the window becomes 6 to 12 plus buttons 0 and 19.
                            if (start > 0)
                            {
                                start++;
                                if (start > end) start = end;
                            }
                            if (end < buttons.Count - 1)
                            {
                                end--;
                                if (end < start) end = start;
                            }

                            showBtns(start, end);
                            if (buttons[0].gameObject.activeSelf == false) buttons[0].gameObject.SetActive(start != 0);
                            if (buttons[buttons.Count - 1].gameObject.activeSelf == false)
                                buttons[buttons.Count - 1].gameObject.SetActive(!(end == buttons.Count - 1));
                            start++;
                            break;
                        case PaginationStyle.dots:
                            showBtns(start, end);
                            dotsA.SetActive(start > 0);
                            dotsB.SetActive(end < buttons.Count - 1);
                            break;
                        default:
                            break;
                    }
                }

                if (refreshMode && useCurrentElements) ClearTemporaryElements();
            }
            else
            {
                if (lazyLoading != null)
                {
                    if (lazyLoading.Initialized == false)
                    {
                        lazyLoading.Init(this);
                        lazyLoading.Set(false);
                    }
                    else
                    {
                        lazyLoading.Set(refreshMode, useCurrentElements);
                    }
                }
                else
                {
                    lazyLoading = new LazyLoadingCtrl();
                    lazyLoading.Init(this);
                    lazyLoading.Set(false);
                }
                if (refreshMode && useCurrentElements) ClearTemporaryElements();
            }

            currentPage = pageNumber;
            OnContainerChange.Invoke();
        }
        /// <summary>
        /// Returns an unparented, uninitialized copy of the current element prefab.
        /// </summary>
        public GameObject InstantiateElement()
        {
            return Instantiate(elementPrefab);
        }

        /// <summary>
        /// Moves the non-null GameObjects from list into tempElements, emptying the caller's list;
        /// elements still parked from an earlier call are destroyed first. Two elements with the
        /// same ID make Dictionary.Add throw.
        /// </summary>
        public void CreateTemporaryElements(List<GameObject> list, object saveIt = null)
        {
            tempObject = saveIt;
            if (tempElements.Count > 0)
            {
                ClearTemporaryElements();
            }
            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i] != null)
                    {
                        int id = list[i].GetComponent<IGridElement>().GetID();
                        tempElements.Add(id, list[i]);
                    }
                }
                list.Clear();
            }
        }
        /// <summary>
        /// Calls each parked element's Clear, then destroys them, empties the dictionary and
        /// returns the stored object, which stays stored.
        /// </summary>
        public object ClearTemporaryElements()
        {
            System.Collections.Queue objectsToDestroy = new System.Collections.Queue();
            foreach (var tempElement in tempElements)
            {
                objectsToDestroy.Enqueue(tempElement.Value);
                tempElement.Value.GetComponent<IGridElement>().Clear();
            }
            while (objectsToDestroy.Count > 0)
            {
                Destroy(objectsToDestroy.Dequeue() as GameObject);
            }
            tempElements.Clear();
            return tempObject;
        }
        public object GetTemporaryObject()
        {
            return tempObject;
        }

        /// <summary>
        /// Clamps the range to initList, so an empty list adds nothing, and appends the elements to
        /// currentElements in list order.
        /// </summary>
        public void InitElements(int startID, int endID)
        {
            startID = Mathf.Max(startID, 0);
            endID = Mathf.Min(initList.Count - 1, endID);

            for (int i = startID; i <= endID; i++)
            {
                currentElements.Add(InitElement(i));
            }
        }
        /// <summary>
        /// A mannequin copy is placed in the protected element's slot; an element parked under the
        /// same ID takes precedence over it. Otherwise a new prefab instance is activated,
        /// initialized with the item and onClick, and parented to content. SetAsLastSibling keeps
        /// the children in list order because elements are built in sequence.
        /// </summary>
        public GameObject InitElement(int i)
        {
            GameObject currentElement = null;
            if (protectedElement != null && protectedElement.InitListID == i)
            {
                currentElement = protectedElement.GetMannequin();
                currentElement.SetActive(true);
                currentElement.transform.SetParent(content, false);
            }
            if (tempElements.Count > 0)
            {
                int id = ((IInitData)initList[i]).GetID();
                if (tempElements.ContainsKey(id))
                {
                    currentElement = tempElements[id];
                    tempElements.Remove(id);
                    currentElement.transform.SetAsLastSibling();
                }
            }
            if (currentElement == null)
            {
                currentElement = Instantiate(elementPrefab);
                IGridElement iGridElement = currentElement.GetComponent<IGridElement>();
                currentElement.SetActive(true);
                iGridElement.Init(initList[i], this, onClick);
                currentElement.transform.SetParent(content, false);
            }
            return currentElement;
        }

        /// <summary>
        /// Moving next to the last sibling keeps it after any siblings added since.
        /// </summary>
        private void PrevNextInteractable(int pageNumber)
        {
            next.interactable = pageNumber < pagesQuantity;
            next.transform.SetAsLastSibling();
            prev.interactable = pageNumber > 1;
        }
        /// <summary>
        /// Hides the previously shown buttons, then shows indices start to end inclusive.
        /// </summary>
        private void showBtns(int start, int end)
        {
            for (int i = showedButtons.Count - 1; i >= 0; i--)
            {
                showedButtons[i].SetActive(false);
            }
            showedButtons.Clear();
            for (int i = start; i <= end; i++)
            {
                buttons[i].gameObject.SetActive(true);
                showedButtons.Add(buttons[i].gameObject);
            }
        }

        public void SettingsOpen()
        {
            GridContainerSettings.Open(this, gridName, parameters);
        }

        /// <summary>
        /// Does nothing while lazyLoading is null, as PrepareStyle leaves it for paged styles.
        /// </summary>
        public void LazyLoadingCheck(Vector2 value)
        {
            if (lazyLoading != null)
                lazyLoading.CheckHeight(value);
        }

        public bool CheckIfScrollStyle(PaginationStyle style)
        {
            return (style == PaginationStyle.scroll || style == PaginationStyle.scrollWithBar);
        }

        public bool CheckIfScrollStyle()
        {
            return (paginationStyle == PaginationStyle.scroll || paginationStyle == PaginationStyle.scrollWithBar);
        }

        /// <summary>
        /// Stands in for an element taken out of the grid: an invisible clone (alpha 0, not
        /// interactable, images not raycast targets) keeps the element's slot so the layout does
        /// not shift, and the element's index in initList lets InitElement put a mannequin back
        /// when the page is rebuilt.
        /// </summary>
        public class PE // Protected Element
        {
            private IGridElement element;
            /// <summary>
            /// Index of the element's item in container.initList, or -1 when FindIndex finds none.
            /// </summary>
            private int initListID;
            public int InitListID => initListID;
            private int ID;
            private GridContainer container;
            /// <summary>
            /// Template that is never placed in the grid; GetMannequin clones it for each slot.
            /// </summary>
            private GameObject mannequin;
            /// <summary>
            /// Places a mannequin copy at the element's sibling index under content and swaps it
            /// into list at the element's position. If the element is not in list, FindIndex gives
            /// -1 and RemoveAt throws.
            /// </summary>
            public PE(IGridElement element, List<GameObject> list, GridContainer container)
            {
                this.ID = element.GetID();
                this.initListID = container.initList.FindIndex(x => ((IInitData)x).GetID() == ID);
                this.element = element;
                this.container = container;
                mannequin = container.InstantiateElement();
                mannequin.name = "Mannequin";
                CanvasGroup cg = mannequin.GetComponent<CanvasGroup>();
                if (cg == null) cg = mannequin.AddComponent<CanvasGroup>();
                cg.alpha = 0;
                cg.interactable = false;
                Image[] images = mannequin.GetComponentsInChildren<Image>();
                foreach (Image img in images)
                {
                    img.raycastTarget = false;
                }
                MonoBehaviour elementMB = element as MonoBehaviour;
                int eleSiblingIndex = elementMB.transform.GetSiblingIndex();
                int listPosition = list.FindIndex(x => x == elementMB.gameObject);
                GameObject myMannequin = GetMannequin();
                myMannequin.SetActive(true);
                myMannequin.transform.SetParent(container.content);
                myMannequin.transform.SetSiblingIndex(eleSiblingIndex);
                list.RemoveAt(listPosition);
                list.Insert(listPosition, myMannequin);
            }
            /// <summary>
            /// Puts the real element back into its slot in list and under content, taking the
            /// sibling index of the nearest non-null entry before the slot, or after it when the
            /// slot is first. Returns false when FindMyGameObject finds no slot.
            /// </summary>
            public bool PutBack(List<GameObject> list)
            {
                int myPos = FindMyGameObject(list);
                if (myPos >= 0)
                {
                    MonoBehaviour mb = element as MonoBehaviour;
                    list[myPos] = mb.gameObject;
                    mb.transform.SetParent(container.content);
                    if (myPos > 0)
                    {
                        for (int i = myPos - 1; i >= 0; i--)
                        {
                            if (list[i] != null)
                            {
                                int siblingInd = list[i].transform.GetSiblingIndex();
                                mb.transform.SetSiblingIndex(siblingInd);
                                break;
                            }
                        }
                    }
                    else if (list.Count > 0)
                    {
                        for (int i = myPos + 1; i < list.Count; i++)
                        {
                            if (list[i] != null)
                            {
                                int siblingInd = list[i].transform.GetSiblingIndex();
                                mb.transform.SetSiblingIndex(siblingInd);
                                break;
                            }
                        }
                    }
                    else
                        mb.transform.SetAsLastSibling();
                    return true;
                }
                return false;
            }
            /// <summary>
            /// Uses the first non-null entry as an anchor: its list position plus the gap between
            /// the two initList indices gives the slot. Example: an anchor at position 0 holding
            /// initList index 22 and initListID 25 give slot 3. A slot outside the list returns -1,
            /// and a one-item initList returns 0 directly.
            /// </summary>
            public int FindMyGameObject(List<GameObject> list)
            {
                if (container.initList.Count == 1) return 0;

                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i] != null)
                    {
                        IGridElement iGridElement = list[i].GetComponent<IGridElement>();
                        int elementID = iGridElement.GetID();
                        int initIndex = container.initList.FindIndex(x => ((IInitData)x).GetID() == elementID);
                        int listIndex = (initListID - initIndex) + i;
                        if (listIndex < 0 || listIndex >= list.Count)
                        {
                            break;
                        }
                        return listIndex;
                    }
                }
                return -1;
            }

            /// <summary>
            /// Each call makes a new clone that the caller then owns.
            /// </summary>
            public GameObject GetMannequin()
            {
                return GameObject.Instantiate(mannequin);
            }

            /// <summary>
            /// Destroys the mannequin template and the real element's GameObject, calling each
            /// IGridElement's Clear first.
            /// </summary>
            public void Clear()
            {
                if (mannequin != null)
                {
                    mannequin.GetComponent<IGridElement>().Clear();
                    Destroy(mannequin);
                }
                if (element != null)
                {
                    element.Clear();
                    Destroy(((object)element as MonoBehaviour).gameObject);
                }
            }
        }
        /// <summary>
        /// parentID is the ID shown before navigating and childID the one navigated into;
        /// ChangeBack reopens parentID and brings childID into view.
        /// </summary>
        public class BackParams
        {
            public int parentID;
            public int childID;
            public BackParams(int parentID, int childID)
            {
                this.parentID = parentID;
                this.childID = childID;
            }
        }
    }
}
