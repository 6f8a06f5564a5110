/*
 * LazyLoadingCtrl keeps only a sliding window of grid cells alive for a long list. Set sizes the
 * scroll content for every line and builds cells for just linesPerScreen + 2 lines. CheckHeight
 * takes the scroll position and shifts that window by whole lines. In coroutine mode each
 * single-cell shift is queued as an LLDirection in an LLCoObject, which drains the queue in
 * time-boxed batches, places empty spacer cells ahead of a partial first line and rewrites the
 * leading padding; otherwise cells move at once. The currentElements list is shared by both
 * classes, Init must run before Set, and Clear requires Init again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PELVIREX
{
    /// <summary>
    /// Main class of Lazy Loading engine with Coroutines optimizations
    /// </summary>
    public class LazyLoadingCtrl
    {
        /// <summary>
        /// Static, so it applies to every instance: when true, cells leaving the window are cleared
        /// and re-initialized with new data instead of destroyed and rebuilt, and Set refuses
        /// refresh mode.
        /// </summary>
        public static bool reinitsMode = false;

        /// <summary>
        /// Static; when false, Init leaves coObj null, which is why every coObj access in this
        /// class checks this flag first.
        /// </summary>
        public static bool coroutinesMode = true;
        /// <summary>
        /// Number of lines (rows when vertical, columns when horizontal) the whole list needs, e.g.
        /// 10 items at 3 per line give ceil(3.33) = 4.
        /// </summary>
        private int lines;
        public int Lines
        {
            get { return lines; }
        }

        /// <summary>
        /// Lines visible along the scroll axis (Rows when vertical, Cols when horizontal); the live
        /// window holds this many plus two.
        /// </summary>
        private int linesPerScreen;
        public int LinesPerScreen
        {
            get { return linesPerScreen; }
        }

        private int initListCount;
        public int InitListCount
        {
            get { return initListCount; }
        }

        /// <summary>
        /// Index of the first line in the window; in coroutine mode it is advanced before the
        /// queued moves are drawn.
        /// </summary>
        private int firstLine;
        public int FirstLine
        {
            get { return firstLine; }
        }

        /// <summary>
        /// Item index held by slot 0 of currentElements; lastID is that of the last slot and may
        /// pass the end of the list, where slots hold null or hidden cells.
        /// </summary>
        private int firstID;
        public int FirstID
        {
            get { return firstID; }
        }

        private int lastID;
        public int LastID
        {
            get { return lastID; }
        }

        /// <summary>
        /// Leading padding read at Init; the live padding is set to firstLine * delta +
        /// startedPadding to push the window down or right to its place.
        /// </summary>
        private int startedPadding;
        public int StartedPadding
        {
            get { return startedPadding; }
        }

        private GridContainer gridContainer;
        public GridContainer GridContainerObject
        {
            get { return gridContainer; }
        }

        private bool enabled;
        public bool Enabled
        {
            get { return enabled; }
        }

        /// <summary>
        /// Distance per line along the scroll axis: cell size plus spacing; set only by Set when
        /// the list is non-empty.
        /// </summary>
        private float delta;

        /// <summary>
        /// Slot i holds item firstID + i, and the list order matches the cells' sibling order in
        /// the grid; the same list object is handed to LLCoObject.
        /// </summary>
        private List<GameObject> currentElements = new List<GameObject>();
        public List<GameObject> Elements
        {
            get
            {
                return currentElements;
            }
        }

        private LLCoObject coObj;
        private bool initialized;
        /// <summary>
        /// Get initialized state
        /// </summary>
        public bool Initialized
        {
            get
            {
                return initialized;
            }
        }

        private bool horizontal;
        /// <summary>
        /// Get horizontal state
        /// </summary>
        public bool Horizontal
        {
            get { return horizontal; }
        }

        /// <summary>
        /// Initialize
        /// </summary>
        /// <param name="gridContainer"></param>
        public void Init(GridContainer gridContainer)
        {
            // A second Init is ignored until Clear resets the flag.
            if (!initialized)
            {
                // Must come before SetPaddingAndLinesPerScreen, which branches on it.
                horizontal = gridContainer.horizontal;
                this.gridContainer = gridContainer;
                SetPaddingAndLinesPerScreen(gridContainer);

                if (coroutinesMode)
                    coObj = new LLCoObject(this, currentElements);
                else
                    coObj = null;

                initialized = true;
            }
        }

        /// <param name="gridContainer"></param>
        public void SetPaddingAndLinesPerScreen(GridContainer gridContainer)
        {
            // When horizontal, lines are columns, so Cols counts the lines on screen and left
            // padding leads; vertical uses Rows and top.
            if (horizontal)
            {
                linesPerScreen = gridContainer.Cols;
                startedPadding = gridContainer.grid.padding.left;
            }
            else
            {
                linesPerScreen = gridContainer.Rows;
                startedPadding = gridContainer.grid.padding.top;
            }
        }

        /// <summary>
        /// Main method
        /// Call it when you add new data to your list
        /// 
        /// refreshMode == true "Refresh cells in background mode"
        /// </summary>
        /// <param name="refreshMode"></param>
        /// <param name="useCurrentElements"></param>
        public void Set(bool refreshMode = false, bool useCurrentElements = true)
        {
            // Without Init, nothing is built and only a warning is logged.
            if (initialized)
            {
                if (refreshMode)
                {
                    // Refresh keeps the current scroll position behind temporary elements; reinits
                    // mode cannot do that, so it falls back to a full rebuild.
                    if (reinitsMode)
                    {
                        refreshMode = false;
                        Debug.LogWarning("Cannot Set as refresh with 'reinits mode' !");

                        ClearCurrentElements();
                    }
                    else
                    {
                        // The container receives the normalized position on the scroll axis and
                        // either the current cells or null; in the null case the current cells are
                        // then destroyed here.
                        if (useCurrentElements)
                            gridContainer.CreateTemporaryElements(currentElements, horizontal ?
                                gridContainer.content.parent.GetComponent<ScrollRect>().GetNormalizedPosX() :
                                gridContainer.content.parent.GetComponent<ScrollRect>().GetNormalizedPosY());
                        else
                        {
                            gridContainer.CreateTemporaryElements(null, horizontal ?
                                gridContainer.content.parent.GetComponent<ScrollRect>().GetNormalizedPosX() :
                                gridContainer.content.parent.GetComponent<ScrollRect>().GetNormalizedPosY());

                            ClearCurrentElements();
                        }

                        // Re-read because the container's dimensions may have changed since Init.
                        linesPerScreen = horizontal ? gridContainer.Cols : gridContainer.Rows;
                    }
                }
                else
                    ClearCurrentElements();

                if (!reinitsMode && coroutinesMode)
                {
                    // The LLCoObject owns lineLength - 1 spacers sized for the old line length, so
                    // a new line length needs a new object.
                    if ((horizontal ? gridContainer.Rows : gridContainer.Cols) != coObj.LineLength)
                    {
                        coObj.Clear();
                        coObj = new LLCoObject(this, currentElements);
                    }
                }

                initListCount = gridContainer.initList.Count;
                // Example: 10 items, 3 per line, gives 4 lines.
                lines = Mathf.CeilToInt((float)initListCount / (horizontal ? gridContainer.Rows : gridContainer.Cols));
                if (initListCount > 0)
                {
                    delta = horizontal ? (gridContainer.grid.cellSize.x + gridContainer.grid.spacing.x) : (gridContainer.grid.cellSize.y + gridContainer.grid.spacing.y);

                    RectTransform containerRT = gridContainer.content.GetComponent<RectTransform>();
                    // Content length is all lines at delta each, less one trailing spacing, plus
                    // startedPadding at both ends: 4 lines of 100 + 10 spacing with padding 5 give
                    // 440 - 10 + 10 = 440.
                    containerRT.sizeDelta = horizontal ?
                        new Vector2(delta * lines - gridContainer.grid.spacing.x + 2 * startedPadding, containerRT.rect.height) :
                        new Vector2(containerRT.rect.width, delta * lines - gridContainer.grid.spacing.y + 2 * startedPadding);

                    int maxID = initListCount - 1;
                    // Window size minus one; the list only scrolls lazily when it has more items
                    // than the window, otherwise every item is built and CheckHeight does nothing.
                    int countToLast = CountToLast();
                    enabled = countToLast < maxID;
                    if (refreshMode && enabled)
                    {
                        // Refresh rebuilds the window at the position saved by
                        // CreateTemporaryElements rather than at the top.
                        firstLine = CalculateFirstLine((float)gridContainer.GetTemporaryObject());
                        firstID = firstLine * (horizontal ? gridContainer.Rows : gridContainer.Cols);
                        lastID = firstID + countToLast;
                        if (firstID < 0)
                            firstID = 0;

                        // LLCoObject keeps its own firstID and firstLine, so they are synced
                        // before any queued move runs.
                        if (coroutinesMode)
                        {
                            coObj.firstID = firstID;
                            coObj.firstLine = firstLine;
                        }

                        // Leading padding places the rebuilt window at firstLine.
                        UpdateHeight(firstLine);

                        for (int i = firstID; i <= lastID; i++)
                        {
                            // Slots past the list hold null so the window length and the firstID +
                            // index mapping stay fixed.
                            if (i >= initListCount)
                                currentElements.Add(null);
                            else
                            {
                                GameObject go = gridContainer.InitElement(i);
                                currentElements.Add(go);
                            }
                        }
                    }
                    else
                    {
                        // Non-refresh rebuild starts from the top: padding and content position
                        // are reset.
                        if (horizontal)
                            gridContainer.grid.padding.left = startedPadding;
                        else
                            gridContainer.grid.padding.top = startedPadding;

                        containerRT.anchoredPosition = Vector2.zero;

                        firstID = 0;
                        firstLine = 0;
                        if (coroutinesMode)
                        {
                            coObj.firstLine = 0;
                            coObj.firstID = 0;
                        }

                        // A scrolling list builds countToLast + 1 cells; a short one builds all
                        // items.
                        if (enabled)
                        {
                            lastID = countToLast;
                            for (int i = 0; i <= countToLast; i++)
                            {
                                currentElements.Add(gridContainer.InitElement(i));
                            }
                        }
                        else
                        {
                            lastID = maxID;

                            for (int i = 0; i <= maxID; i++)
                            {
                                GameObject go = gridContainer.InitElement(i);
                                currentElements.Add(go);
                            }
                        }
                    }
                }
                else
                {
                    // With no items the content shrinks back to the viewport and scrolling is off.
                    ResetContainerSize();
                    enabled = false;
                }

                // Removes the temporary elements and restores the normalized position returned for
                // them.
                if (refreshMode)
                {
                    float tempID = (float)gridContainer.ClearTemporaryElements();
                    gridContainer.content.parent.GetComponent<ScrollRect>().normalizedPosition = horizontal ? new Vector2(tempID, 0) : new Vector2(0, tempID);
                }
            }
            else
            {
                Debug.LogWarning("Lazy Loading that you want to use is not initialized!");
            }
        }

        /// <summary>
        /// Slot count minus one: linesPerScreen 4 at 3 per line gives (4 + 2) * 3 - 1 = 17, i.e. 18
        /// slots.
        /// </summary>
        public int CountToLast()
        {
            return (linesPerScreen + 2) * (horizontal ? gridContainer.Rows : gridContainer.Cols) - 1;
        }

        public GridContainer.PE Select(IGridElement element)
        {
            return new GridContainer.PE(element, currentElements, gridContainer);
        }

        /// <summary>
        /// Drops queued moves without applying or undoing them.
        /// </summary>
        public void CoObjCancel()
        {
            if (coroutinesMode)
                coObj.Cancel();
        }

        /// <summary>
        /// Expects the scroll's normalized position; shifts the window toward the target line, and
        /// Move reports the lines really moved, which is fewer at either end of the list. In
        /// coroutine mode the padding is updated by LLCoObject after it draws.
        /// </summary>
        public void CheckHeight(Vector2 value)
        {
            if (enabled)
            {
                int delta = CalculateFirstLine(horizontal ? value.x : value.y) - firstLine;
                int m = Move(delta);
                if (m != 0)
                {
                    firstLine += m;
                    if (!coroutinesMode)
                        UpdateHeight(firstLine);
                }
            }
        }

        /// <summary>
        /// Vertical position 1 is the top, hence 1 - v. The result is scaled to the scrollable
        /// range and reduced by one line so a spare line sits before the view: v = 0.5 vertical, 20
        /// lines, 5 per screen gives (int)7.5 + 1 - 2 = 6, then clamped to 0..lines -
        /// linesPerScreen.
        /// </summary>
        public int CalculateFirstLine(float v)
        {
            int _firstLine = (int)((horizontal ? v : (1 - v)) * (lines - linesPerScreen)) + 1 - 2;
            if (_firstLine < 0)
                _firstLine = 0;
            else
            {
                if (_firstLine + linesPerScreen > lines)
                    _firstLine = lines - LinesPerScreen;
            }

            return _firstLine;
        }

        public void UpdateHeight(float firstVisibleLine)
        {
            if (horizontal)
                gridContainer.grid.padding.left = (int)(firstVisibleLine * delta + startedPadding);
            else
                gridContainer.grid.padding.top = (int)(firstVisibleLine * delta + startedPadding);
        }

        /// <summary>
        /// Steps one line at a time: forward while lastID is before the last item, backward while
        /// firstID is above zero. Each step queues or performs one single-cell move per cell in a
        /// line. Returns the signed number of lines moved.
        /// </summary>
        private int Move(int move)
        {
            int m = 0; // counter of moving
            if (move != 0)
            {
                bool isForward = move > 0;
                move = Mathf.Abs(move);
                for (int k = 1; k <= move; k++)
                {
                    int countOfLine = horizontal ? gridContainer.Rows : gridContainer.Cols;
                    int moreThanOne;
                    if (isForward)
                    {
                        // Forward ids run from lastID + 1 and may pass the last item; MoveForward
                        // then leaves null or hidden slots.
                        if (lastID < initListCount - 1)
                        {
                            moreThanOne = lastID;
                            if (coroutinesMode)
                            {
                                for (int i = 1; i <= countOfLine; i++)
                                {
                                    ++moreThanOne;
                                    coObj.AddToList(new LLDirection(moreThanOne, true));
                                }
                                coObj.MovingCoroutine();
                            }
                            else
                            {
                                for (int i = 1; i <= countOfLine; i++)
                                {
                                    ++moreThanOne;
                                    MoveForward(moreThanOne);
                                }
                            }
                            // Equals countOfLine, so both ends of the window shift by one line.
                            moreThanOne -= lastID;
                            firstID += moreThanOne;
                            lastID += moreThanOne;
                            ++m;
                        }
                    }
                    else
                    {
                        // Backward ids count down from firstID - 1 and stop at 0, so the shift
                        // below is the number of ids actually taken.
                        if (firstID > 0)
                        {
                            moreThanOne = firstID;
                            if (coroutinesMode)
                            {
                                for (int i = 1; i <= countOfLine; i++)
                                {
                                    --moreThanOne;
                                    coObj.AddToList(new LLDirection(moreThanOne, false));
                                    if (moreThanOne == 0)
                                        break;
                                }
                                coObj.MovingCoroutine();
                            }
                            else
                            {
                                for (int i = 1; i <= countOfLine; i++)
                                {
                                    --moreThanOne;
                                    MoveBackward(moreThanOne);
                                    if (moreThanOne == 0)
                                        break;
                                }
                            }
                            // Negative count of ids taken, applied to both ends.
                            moreThanOne -= firstID;
                            firstID += moreThanOne;
                            lastID += moreThanOne;
                            --m;
                        }
                    }
                }
            }

            return m;
        }

        /// <summary>
        /// Used only in reinits mode for slots past the list: the cell stays in the pool but is
        /// invisible and ignores input.
        /// </summary>
        private void Hide(GameObject go)
        {
            if (go != null)
            {
                CanvasGroup group = go.AddComponent<CanvasGroup>();
                group.alpha = 0;
                group.interactable = false;
            }
        }

        /// <summary>
        /// Undoes Hide by removing the CanvasGroup when a pooled cell comes back into range.
        /// </summary>
        private void Show(GameObject go)
        {
            if (go != null)
            {
                CanvasGroup group = go.GetComponent<CanvasGroup>();
                if (group != null)
                {
                    group.interactable = true;
                    Object.Destroy(group);
                }
            }
        }

        /// <summary>
        /// Rotates slot 0 to the end and its cell to the last sibling so list and layout order stay
        /// aligned; ids past the list leave a hidden cell (reinits) or null.
        /// </summary>
        public void MoveForward(int newID)
        {
            if (newID > initListCount - 1)
            {
                if (reinitsMode)
                {
                    GameObject toEnd = currentElements[0];
                    currentElements.RemoveAt(0);
                    toEnd.GetComponent<IGridElement>().Clear();
                    Hide(toEnd);
                    toEnd.transform.SetAsLastSibling();
                    currentElements.Add(toEnd);
                }
                else
                {
                    GameObject toEnd = currentElements[0];
                    currentElements.RemoveAt(0);
                    toEnd.GetComponent<IGridElement>().Clear();
                    Object.Destroy(toEnd);
                    toEnd = null;
                    currentElements.Add(toEnd);
                }
            }
            else
            {
                if (reinitsMode)
                {
                    GameObject toEnd = currentElements[0];
                    currentElements.RemoveAt(0);
                    IGridElement gridE = toEnd.GetComponent<IGridElement>();
                    gridE.Clear();

                    gridE.Init(gridContainer.initList[newID], gridContainer, gridContainer.onClick);
                    toEnd.transform.SetAsLastSibling();
                    currentElements.Add(toEnd);
                }
                else
                {
                    GameObject toEnd = currentElements[0];
                    currentElements.RemoveAt(0);
                    // Outside reinits mode a slot may be null, left by an earlier past-the-end
                    // move.
                    if (toEnd != null)
                    {
                        toEnd.GetComponent<IGridElement>().Clear();
                        Object.Destroy(toEnd);
                    }

                    toEnd = gridContainer.InitElement(newID);

                    toEnd.transform.SetAsLastSibling();
                    currentElements.Add(toEnd);
                }
            }
        }

        /// <summary>
        /// Rotates the last slot to the front and first sibling with item newID, which Move keeps
        /// at zero or above.
        /// </summary>
        public void MoveBackward(int newID)
        {
            if (reinitsMode)
            {
                GameObject toBegin = currentElements[currentElements.Count - 1];
                Show(toBegin);
                currentElements.RemoveAt(currentElements.Count - 1);
                IGridElement gridE = toBegin.GetComponent<IGridElement>();
                gridE.Clear();

                gridE.Init(gridContainer.initList[newID], gridContainer, gridContainer.onClick);
                toBegin.transform.SetAsFirstSibling();
                currentElements.Insert(0, toBegin);
            }
            else
            {
                GameObject toBegin = currentElements[currentElements.Count - 1];
                currentElements.RemoveAt(currentElements.Count - 1);
                if (toBegin != null)
                {
                    toBegin.GetComponent<IGridElement>().Clear();
                    Object.Destroy(toBegin);
                }

                toBegin = gridContainer.InitElement(newID);

                toBegin.transform.SetAsFirstSibling();
                currentElements.Insert(0, toBegin);
            }
        }

        /// <summary>
        /// In coroutine mode firstLine is taken from coObj, i.e. the line reached by moves already
        /// drawn, before the queue is dropped; afterwards Init must run again.
        /// </summary>
        public void Clear()
        {
            if (initialized)
            {
                if (coroutinesMode)
                {
                    firstLine = coObj.firstLine;
                    coObj.Clear();
                }

                ClearCurrentElements();

                if (horizontal)
                    gridContainer.grid.padding.left = startedPadding;
                else
                    gridContainer.grid.padding.top = startedPadding;

                enabled = false;

                initialized = false;

                ResetContainerSize();
            }
        }

        /// <summary>
        /// Unlike Clear, leaves initialized, padding and container size as they are.
        /// </summary>
        public void ClearMemory()
        {
            if (coroutinesMode)
                coObj.Clear();

            ClearCurrentElements();
        }

        /// <summary>
        /// Content takes the viewport's size and goes back to its origin.
        /// </summary>
        public void ResetContainerSize()
        {
            RectTransform containerRT = gridContainer.content.GetComponent<RectTransform>();
            RectTransform scrollViewRT = gridContainer.content.parent.GetComponent<RectTransform>();
            containerRT.sizeDelta = new Vector2(scrollViewRT.rect.width, scrollViewRT.rect.height);
            containerRT.anchoredPosition = Vector2.zero;
        }

        /// <summary>
        /// Recomputes content length from lines and delta of the last Set, with the cross-axis size
        /// taken from the viewport.
        /// </summary>
        public void RefreshContainerSize()
        {
            if (initialized)
            {
                RectTransform containerRT = gridContainer.content.GetComponent<RectTransform>();
                RectTransform scrollViewRT = gridContainer.content.parent.GetComponent<RectTransform>();
                containerRT.sizeDelta = horizontal ?
                    new Vector2(delta * lines - gridContainer.grid.spacing.x + 2 * startedPadding, scrollViewRT.rect.height) :
                    new Vector2(scrollViewRT.rect.width, delta * lines - gridContainer.grid.spacing.y + 2 * startedPadding);
            }
        }

        /// <summary>
        /// Destroys cells from the end, skipping null slots, then cancels queued moves because
        /// their ids referred to this window.
        /// </summary>
        public void ClearCurrentElements()
        {
            if (initialized)
            {
                for (int i = currentElements.Count - 1; i >= 0; i--)
                {
                    if (currentElements[i] != null)
                    {
                        currentElements[i].GetComponent<IGridElement>().Clear();
                        Object.Destroy(currentElements[i]);
                    }
                }
                currentElements.Clear();

                CoObjCancel();
            }
        }
    }

    /// <summary>
    /// One queued single-cell move: the item id to load and its direction.
    /// </summary>
    public class LLDirection
    {
        public int id;
        public bool isForward;

        public LLDirection(int id, bool isForward)
        {
            this.id = id;
            this.isForward = isForward;
        }
    }

    /// <summary>
    /// Drains queued single-cell moves over frames for LazyLoadingCtrl, tracking the first item
    /// actually shown and the spacers a partial first line needs.
    /// </summary>
    public class LLCoObject
    {
        public int firstLine;
        public int firstID;

        private bool moving;

        /// <summary>
        /// Real seconds one MC call may spend; 0.005 is 5 ms, and at least one move runs per call.
        /// </summary>
        public static float frameTimeEdge = 0.005f;

        private List<LLDirection> listOfMoves = new List<LLDirection>();
        public int CountList
        {
            get { return listOfMoves.Count; }
        }
        private int lineLength;
        /// <summary>
        /// Elements in a line (across the scroll) that the empty cells were made for
        /// </summary>
        public int LineLength
        {
            get { return lineLength; }
        }
        /// <summary>
        /// lineLength - 1 empty RectTransforms, parked under the LLtemps object while unused.
        /// </summary>
        private List<Transform> tmps = new List<Transform>();
        private Transform tmpParent;
        private LazyLoadingCtrl llc;
        private List<GameObject> currentElements;

        public LLCoObject(LazyLoadingCtrl llc, List<GameObject> currentElements)
        {
            this.llc = llc;
            this.currentElements = currentElements;
            this.tmpParent = new GameObject("LLtemps").transform;
            // Example: 4 cells per line give 3 spacers, enough for firstID % 4 up to 3.
            int count = lineLength = llc.Horizontal ? llc.GridContainerObject.Rows : llc.GridContainerObject.Cols;
            for (int i = 0; i < count - 1; i++)
            {
                GameObject empty = new GameObject();
                empty.AddComponent<RectTransform>();
                Transform t = empty.transform;
                tmps.Add(t);
                t.SetParent(tmpParent);
            }
        }

        public void Clear()
        {
            Cancel();

            for (int i = tmps.Count - 1; i >= 0; i--)
            {
                Object.Destroy(tmps[i].gameObject);
            }
            tmps.Clear();

            if (tmpParent != null)
                Object.Destroy(tmpParent.gameObject);
        }

        public void Cancel()
        {
            listOfMoves.Clear();
        }

        /// <summary>
        /// While the first line is partial, firstID % lineLength spacers sit as first siblings so
        /// each cell keeps its column; the rest go back to the parked parent. Example: 4 per line,
        /// firstID 9 gives one spacer.
        /// </summary>
        public void EmptyCells()
        {
            int freeCount = firstID % (llc.Horizontal ? llc.GridContainerObject.Rows : llc.GridContainerObject.Cols);
            int i = 0;
            for (; i < freeCount; i++)
            {
                tmps[i].SetParent(llc.GridContainerObject.content);
                tmps[i].SetAsFirstSibling();
            }
            for (; i < tmps.Count; i++)
            {
                tmps[i].SetParent(tmpParent);
            }
        }

        private void UpdateHeight()
        {
            firstLine = (int)((float)firstID / (llc.Horizontal ? llc.GridContainerObject.Rows : llc.GridContainerObject.Cols));
            llc.UpdateHeight(firstLine);
        }

        /// <summary>
        /// MC returns true after a batch and false once nothing is left, which clears the flag so
        /// the next call starts it again.
        /// </summary>
        public void MovingCoroutine()
        {
            if (!moving)
                CommonManager.Coroutine(MC);
        }

        public void AddToList(LLDirection ld)
        {
            if (listOfMoves.Count > 0)    // if we already start some moving
            {
                // A move in the opposite direction cancels the newest queued move instead of being
                // added.
                if (ld.isForward != listOfMoves[listOfMoves.Count - 1].isForward)      // and if we move to the oposite side
                {
                    listOfMoves.RemoveAt(listOfMoves.Count - 1);     // just remove last element and return (nothing to do)

                    return;
                }
                else                                            // else - continue move, but firts check the overflow
                {
                    // The queue is capped at the window size; dropped oldest moves are counted
                    // into firstID as if done. Example: cap 18, queue 20 forward moves: two
                    // dropped, firstID += 2.
                    int length = llc.CountToLast() + 1;
                    if (listOfMoves.Count > length)            // always keep only the limited count of elements
                    {
                        for (int i = 0; i < listOfMoves.Count - length; i++)
                        {
                            // correct firstID
                            firstID += listOfMoves[i].isForward ? 1 : -1;
                        }

                        listOfMoves.RemoveRange(0, listOfMoves.Count - length);
                    }
                }
            }

            listOfMoves.Add(ld);    // and add new element
        }

        /// <summary>
        /// Takes moves oldest first, adjusting firstID before each rotation and re-laying spacers
        /// after it; stops when the queue is empty, the list stops scrolling or 5 ms have passed,
        /// then sets the padding from firstID.
        /// </summary>
        private bool MC()
        {
            if (listOfMoves.Count > 0 && llc.Enabled && tmpParent != null)
            {
                float realStartTime = Time.realtimeSinceStartup;
                do
                {
                    LLDirection direction = listOfMoves[0];
                    listOfMoves.RemoveAt(0);

                    if (direction.isForward)
                    {
                        ++firstID;
                        llc.MoveForward(direction.id);
                        EmptyCells();
                    }
                    else
                    {
                        --firstID;
                        llc.MoveBackward(direction.id);
                        EmptyCells();
                    }
                }
                while (listOfMoves.Count > 0 && llc.Enabled && (Time.realtimeSinceStartup - realStartTime < frameTimeEdge)); // for better performance

                UpdateHeight();
                moving = true;
            }
            else
                moving = false;

            return moving;
        }
    }
}
