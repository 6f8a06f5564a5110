/*
 * Shows a tree as a scrolling list that keeps only about one screen of row objects alive. The
 * visible tree is flattened into currentInitList, and levels holds each entry's depth at the same
 * index. Expanding a row splices its children in after it, and collapsing cuts out its deeper
 * block. A pool of at most maxRowsNumber rows is rebound to the entries from firstID to lastID,
 * and the layout's top padding pushes them down to their place in the full list. Nodes are either
 * JSONObjects with an "id" field (jsonMode) or IInitData objects, and every lookup branches on
 * jsonMode.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace PELVIREX
{
	public class HierarchyContainer : MonoBehaviour
	{
		public GameObject rowPrefab;
		public GameObject elementPrefab;
		public GameObject textpanelPrefab;

		public Transform content;
		private GameObject defaultElementPrefab;
		public GameObject scrollbarVertical;

		public int rowsPerScreen = 10;
		public bool jsonMode;
		public bool createdInRuntime;

		public Sprite closed;
		public Sprite opened;
		public Sprite leaf;

		public static HierarchyContainer Create()
		{
			HierarchyContainer a = Instantiate<GameObject>(Resources.Load<GameObject>("Prefabs/HierarchyContainer")).GetComponent<HierarchyContainer>();
			a.createdInRuntime = true;
			return a;
		}

		/// <summary>
		/// Numbers every non-null node below the root in depth-first order unless autocompleteIds
		/// is false, in which case existing "id" fields are read. The root gets no row; its
		/// children form level 0.
		/// </summary>
		public void Init(JSONObject json, bool autocompleteIds = true, ObjectMethod onClick = null, GameObject elementPrefab = null, ReturnInits_ObjMethod InitsGenerator = null)
		{

			if (!initialized)
			{
				jsonMode = true;
			}

			if (autocompleteIds)
			{
				int i = CompleteIds(json);
				Debug.Log("Number of rows = " + i);
			}
			Init(GetInitObjectChildren(json), onClick, elementPrefab, InitsGenerator);
		}

		/// <summary>
		/// Skipped while initialized is true. Remembers the inspector's elementPrefab on the first
		/// call so later calls without one fall back to it. With a 300-high viewport, 40-high rows
		/// and spacing 5, delta is 45, rowsPerScreen is ceil(6.67) = 7 and the pool holds 10 rows.
		/// </summary>
		public void Init(List<object> initList, ObjectMethod onClick = null, GameObject elementPrefab = null, ReturnInits_ObjMethod InitsFilter = null)
		{
            if (!initialized)
            {
				initsFilter = InitsFilter;

                this.onClick = onClick;
				if (defaultElementPrefab == null) defaultElementPrefab = this.elementPrefab;
				this.elementPrefab = elementPrefab != null ? elementPrefab : defaultElementPrefab;
				startedPadding = layout.padding.top;
				// The list is kept rather than copied, and expanding or collapsing edits it in
				// place.
				currentInitList = initList;
				// levels is appended to, so it must be empty from a prior Clear for its indexes to
				// line up with currentInitList.
				for (int i = 0; i < currentInitList.Count; i++)
				{
					this.levels.Add(0);
				}
                delta = this.rowPrefab.GetComponent<RectTransform>().sizeDelta.y + this.layout.spacing;


				RectTransform viewportRect = this.content.parent.GetComponent<RectTransform>();

				this.rowsPerScreen = Mathf.CeilToInt(viewportRect.rect.height / this.delta);
				this.maxRowsNumber = this.rowsPerScreen + 3;
				this.firstLine = 0;
				this.firstID = 0;
				this.lastID = 0;
				this.Refresh();
			}
		}

		public void Clear()
		{
			layout.padding.top = (int)startedPadding;
			initialized = false;
			jsonMode = false;

			this.levels.Clear();

			this.openedDictionary.Clear();
			for (int i = 0; i < this.rowsList.Count; i++)
			{
				this.rowsList[i].GetComponent<HierarchyContainerRow>().Destroy();
			}
			this.rowsList.Clear();

		}
       
		public void ClearAndDestroy()
		{
			Clear();
			Destroy(this.gameObject);
		}

		/// <summary>
		/// A call made while a refresh is pending is dropped. The pending refresh reads the state
		/// at the end of the frame, so several changes in one frame cause one rebuild.
		/// </summary>
		public void Refresh()
		{
			if (!this.refreshing)
			{
				this.refreshing = true;
				base.StartCoroutine(this.RefreshCo());
			}
		}

		private System.Collections.IEnumerator RefreshCo()
		{
			yield return new WaitForEndOfFrame();
			// Rebinds the existing rows in place from firstID on, then creates rows until the pool
			// is full or the list runs out.
			int j = 0;
			for (int i = this.firstID; i < this.currentInitList.Count; i++)
			{
				if (j < this.rowsList.Count)
				{
					this.ReinitRow(this.currentInitList[i], j, this.levels[i], j);
					j++;
				}
				else
				{
					if (j >= this.maxRowsNumber)
					{
						break;
					}
					this.InitRow(this.currentInitList[i], j, this.levels[i]);
					j++;
				}
			}
			this.lastID = this.firstID + j - 1;

			// When the list ran out before the pool filled, as after a collapse near the bottom,
			// each spare row moves to the top to show the entry before firstID. Once firstID
			// reaches 0, the remaining spare rows are destroyed.
			if (j < this.maxRowsNumber)
			{
				for (int i = this.rowsList.Count - 1; i >= j; i--)
				{

					if (firstID != 0)
					{
						firstID--;
						ReinitRow(currentInitList[firstID], 0, levels[firstID], true);
					}

					else {
						Destroy(rowsList[i]);
						rowsList.RemoveAt(i);
					}
				}

			}

			RefreshContainerSize();
			if (rowsList.Count > 0)
			{
				this.firstLine = this.FindMyInitPos(GetInitObjectID(rowsList[0].GetComponent<HierarchyContainerRow>().Element.initObject));
			}
			else
			{
				this.firstLine = 0;
			}
			UpdateHeight(firstLine);
			this.scrollbarVertical.GetComponent<Scrollbar>().size = this.GetComponent<RectTransform>().rect.height / this.content.GetComponent<RectTransform>().rect.height;
			this.refreshing = false;
		}

		public int FindMyRowPos(GameObject go)
		{
			return this.rowsList.FindIndex((GameObject x) => x == go);
		}

		public int FindMyInitPos(int id)
		{
			return this.currentInitList.FindIndex((object x) => this.GetInitObjectID(x) == id);
		}


		public void InitRow(object obj, int rowPos, int rowLvl)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.rowPrefab);
			gameObject.transform.SetParent(this.content);
			gameObject.transform.SetSiblingIndex(rowPos);
			this.rowsList.Insert(rowPos, gameObject);
			gameObject.GetComponent<HierarchyContainerRow>().Init(this, obj, rowLvl);
			gameObject.SetActive(true);
			gameObject.transform.localScale = Vector3.one;
			gameObject.GetComponent<RectTransform>().sizeDelta = this.rowPrefab.GetComponent<RectTransform>().sizeDelta;
		}

		public void ReinitRow(object obj, int rowPos, int rowLvl, bool getLast = true)
		{
			GameObject gameObject;
			if (getLast)
			{
				gameObject = this.rowsList[this.rowsList.Count - 1];
				this.rowsList.RemoveAt(this.rowsList.Count - 1);
			}
			else
			{
				gameObject = this.rowsList[0];
				this.rowsList.RemoveAt(0);
			}
			this.rowsList.Insert(rowPos, gameObject);
			gameObject.transform.SetSiblingIndex(rowPos);
			gameObject.GetComponent<HierarchyContainerRow>().Init(this, obj, rowLvl);
		}
		/// <summary>
		/// Moves the row at oldPos to rowPos and rebinds it; RefreshCo passes the same index twice
		/// to rebind in place.
		/// </summary>
		public void ReinitRow(object obj, int rowPos, int rowLvl, int oldPos)
		{
			GameObject gameObject = rowsList[oldPos];
			rowsList.RemoveAt(oldPos);
			rowsList.Insert(rowPos, gameObject);
			gameObject.transform.SetSiblingIndex(rowPos);
			gameObject.GetComponent<HierarchyContainerRow>().Init(this, obj, rowLvl);
		}

		/// <summary>
		/// Expands a row: its children, passed through initsFilter when one is set, go right after
		/// it, one level deeper.
		/// </summary>
		public void InsertRows(HierarchyContainerRow row)
		{
			int initPos = this.FindMyInitPos(GetInitObjectID(row.Element.initObject));
			List<object> childInits;
			if (jsonMode)
			{
				if (initsFilter != null)
				{
					childInits = initsFilter(GetInitObjectChildrenFromJson(row.Element.initObject));
				}
				else
				{
					childInits = GetInitObjectChildrenFromJson(row.Element.initObject);
				}
			}
			else
			{
				if (initsFilter != null)
				{
					childInits = initsFilter(((IInitData)row.Element.initObject).GetChildrenInits(true));
				}
				else
				{
					childInits = ((IInitData)row.Element.initObject).GetChildrenInits(true);
				}
			}
			int id = initPos + 1;
			this.InsertRows(id, childInits, row.Level + 1);
			this.Refresh();
		}

		/// <summary>
		/// Walks children from last to first, so a subtree spliced in after child i leaves earlier
		/// children's positions unchanged. For example, with children at 5 and 6 and the one at 6
		/// opened with two children, those children go to 7 and 8 before 5 is checked. Opened
		/// descendants are added recursively and unfiltered.
		/// </summary>
		private void InsertRows(int id, List<object> initList, int rowLevel)
		{
			this.levels.InsertRange(id, this.GenerateIntList(rowLevel, initList.Count));
			this.currentInitList.InsertRange(id, initList);
			for (int i = initList.Count - 1; i >= 0; i--)
			{
				if (this.openedDictionary.Contains(GetInitObjectID(initList[i])))
				{
					this.InsertRows(id + i + 1, GetInitObjectChildren(initList[i]), rowLevel + 1);
				}
			}
		}

		/// <summary>
		/// Removes the first row.Children.Count entries after the row without checking them, then
		/// continues while entries are deeper than the row. For a level-1 row at 4 with two
		/// children, followed by levels 3, 2 and 1 at 7, 8 and 9, entries 5 to 8 go.
		/// </summary>
		public void RemoveRows(HierarchyContainerRow row)
		{
			int initPos = this.FindMyInitPos(GetInitObjectID(row.Element.initObject));
			int removedCount = row.Children.Count;
			for (int i = initPos + 1 + removedCount; i < this.currentInitList.Count; i++)
			{
				if (row.Level >= this.levels[i])
				{
					break;
				}
				removedCount++;
			}

			this.levels.RemoveRange(initPos + 1, removedCount);
			this.currentInitList.RemoveRange(initPos + 1, removedCount);
			this.Refresh();
		}

		/// <summary>
		/// Sizes the content for every entry: 50 entries with delta 45 and spacing 5 give 2255.
		/// </summary>
		public void RefreshContainerSize()
		{
			RectTransform contentRect = this.content.GetComponent<RectTransform>();
			RectTransform viewportRect = this.content.parent.GetComponent<RectTransform>();
			contentRect.sizeDelta = new Vector2(viewportRect.sizeDelta.x, this.delta * this.currentInitList.Count + this.layout.spacing);
		}


		public void CheckHeight(Vector2 value)
		{
			if (!this.refreshing)
			{
				int newFirstLine = CalculateFirstLine(value.y);
				this.Move(newFirstLine - this.firstLine);
			}
		}


		/// <summary>
		/// Picks the first entry three above the visible top, clamped to 0..Count-rowsPerScreen.
		/// For 50 entries, rowsPerScreen 7 and v = 0.5: (int)(0.5*43+1) = 22, minus 3 gives 19.
		/// </summary>
		public int CalculateFirstLine(float v)
		{
			int n = (int)((1f - v) * (float)(currentInitList.Count - rowsPerScreen) + 1f) - 3;

			if (n < 0)
			{
				n = 0;
			}
			else
				if (n + rowsPerScreen > currentInitList.Count)
			{
				n = currentInitList.Count - rowsPerScreen;
			}

			return n;
		}

		public void UpdateHeight(float firstVisibleLine)
		{
			 layout.padding.top = (int)(firstVisibleLine * delta + startedPadding);
		}

		/// <summary>
		/// Moves one entry per step, sending the top row to the bottom when scrolling down and the
		/// reverse when scrolling up. It stops at either end of the list, and padding moves only by
		/// the steps taken.
		/// </summary>
		private void Move(int moved)
		{
			int shifted = 0;
			if (moved != 0)
			{
				if (moved > 0)
				{
					for (int i = 0; i < moved; i++)
					{
						if (this.lastID >= this.currentInitList.Count - 1)
						{
							break;
						}
						this.lastID++;
						this.firstID++;
						shifted++;
						this.ReinitRow(this.currentInitList[this.lastID], this.rowsList.Count - 1, this.levels[this.lastID], false);
					}
				}
				else
				{
					for (int j = 0; j > moved; j--)
					{
                        if (firstID <= 0)
                        {
							break;
                        }
						this.lastID--;
						this.firstID--;
						shifted--;
						this.ReinitRow(this.currentInitList[this.firstID], 0, this.levels[this.firstID], true);
					}
				}
			}
			if (shifted != 0)
            {
				this.firstLine += shifted;

				UpdateHeight(firstLine);
            }
		}

		private List<int> GenerateIntList(int value, int length)
		{
			List<int> list = new List<int>();
			if (length > list.Capacity)
			{
				list.Capacity = length;
			}
			list.AddRange(Enumerable.Repeat<int>(value, length));
			return list;
		}

		public int GetInitObjectID(object o)
		{
			if (jsonMode)
			{
				return (int)((JSONObject)o)["id"].n;
			}
			return ((IInitData)o).GetID();
		}

		public List<object> GetInitObjectChildren(object o)
		{
			if (jsonMode)
			{
                return GetInitObjectChildrenFromJson(o);
            }
			else
                return ((IInitData)o).GetChildrenInits(true);
		}

		/// <summary>
		/// Gives each non-null node a preorder id and returns the next free id. Children A (holding
		/// A1 and A2) and B get 0, 1, 2 and 3, and 4 is returned.
		/// </summary>
		private int CompleteIds(JSONObject json, int startID = 0)
		{
			if (json["children"] != null && json["children"].list != null)
			{
				List<JSONObject> list = json["children"].list;
				for (int i = 0; i < list.Count; i++)
				{
					if (list[i] != null)
					{
						list[i].AddField("id", startID++);
						startID = CompleteIds(list[i], startID);
					}
				}
			}
			return startID;
		}

		public List<object> GetInitObjectChildrenFromJson(object o)
		{
			if (((JSONObject)o)["children"] != null && ((JSONObject)o)["children"].list != null)
			{
				List<JSONObject> list = ((JSONObject)o)["children"].list;
				List<object> children = new List<object>(list.Count);
				for (int i = 0; i < list.Count; i++)
				{
					if (list[i] != null)
					{
						children.Add(list[i]);
					}
				}
				return children;
			}
			return new List<object>();
		}


		public string GetInitObjectName(object o)
		{
			if (jsonMode)
			{
				return ((JSONObject)o)["name"].str;
			}
			return ((IInitData)o).GetName();

		}

		public float levelSpacing = 10f;

		public int maxRowsNumber = 20;

		/// <summary>
		/// Depth of each currentInitList entry, at the same index.
		/// </summary>
		private List<int> levels = new List<int>();

		private List<GameObject> rowsList = new List<GameObject>();

		/// <summary>
		/// Ids of expanded nodes, used to restore their children when an ancestor reopens.
		/// </summary>
		public HashSet<int> openedDictionary = new HashSet<int>();

		public List<object> CurrentInitList
		{
            get
            {
				return currentInitList;
            }
		}

		private List<object> currentInitList;

		public ReturnInits_ObjMethod InitsGenerator
        {
            get
            {
				return initsFilter;
            }
		}

		public delegate List<object> ReturnInits_ObjMethod(List<object> objects);
		private ReturnInits_ObjMethod initsFilter;

		private ObjectMethod onClick;
		public ObjectMethod OnClick { get { return onClick; } }

		private float delta;

		public VerticalLayoutGroup layout;
		private float startedPadding;

        private bool initialized;
        private int firstLine;
        private int lastID;
		private int firstID;
        private bool refreshing;
        private bool inserting;

       
    }
}
