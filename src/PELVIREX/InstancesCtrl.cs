/*
 * Keeps only a window of list items alive, creating each from its factory delegate as it scrolls
 * in and destroying it as it scrolls out. elements maps an item's index to its live object, and
 * firstID and lastID bound the window. Top and bottom padding stand in for the items that are not
 * created, so the scroll height matches the full list. CheckHeight is ignored until the setup
 * coroutine finishes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace PELVIREX
{
	public class InstancesCtrl : MonoBehaviour
	{
		private Dictionary<int, GameObject> elements = new Dictionary<int, GameObject>();

		public int firstLine;
		public int firstID;
		public int lastID;

		public delegate GameObject InstObject();

		private List<InstObject> instList;
		public Transform content;

		private float delta;
		private float spacing;

		private int rowsPerScreen;
		private int maxRowsNumber;
		private float rowHeight;

		private LayoutGroup layout;
		private bool ready;

        /// <summary>
        /// Does nothing for an empty list. Scrolls to the top so the window starting at 0 matches
        /// the view.
        /// </summary>
        public void Init(List<InstObject> instancesGenerateMethods, float spacingBtwElements, LayoutGroup layout)
		{
			if (instancesGenerateMethods.Count > 0)
			{
				instList = instancesGenerateMethods;
				spacing = spacingBtwElements;
				this.layout = layout;

				firstLine = 0;
				firstID = 0;
				lastID = 0;


				content.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
				
				StartCoroutine(InitCo());
			}
		}

		/// <summary>
		/// Waits two frames after creating the first item so layout has sized it before it is
		/// measured.
		/// </summary>
		private IEnumerator InitCo()
		{
			GameObject first = Inst(0);

			yield return null;
			yield return null;


			delta = first.GetComponent<RectTransform>().sizeDelta.y + spacing;
			RectTransform viewportRect = this.content.parent.GetComponent<RectTransform>();

			this.rowsPerScreen = Mathf.CeilToInt(viewportRect.rect.height / delta);
			this.maxRowsNumber = rowsPerScreen + 3;
			rowHeight = first.GetComponent<RectTransform>().rect.height;

			for (int i = 1; i < this.maxRowsNumber; i++)
			{
				if (i >= this.instList.Count)
				{
					break;
				}
				Inst(i);

				lastID = i;
			}
			RefreshPads();
			ready = true;

		}

		/// <summary>
		/// For 100 items, a window of 10 to 19, and 40-high rows with spacing 5, the top padding is
		/// 450 and the bottom is 80 * 45 = 3600.
		/// </summary>
		private void RefreshPads()
        {
			float topPad = firstID;
			float bottomPad = instList.Count - lastID - 1;

			topPad *= rowHeight + spacing;
			bottomPad *= rowHeight + spacing;

			layout.padding.top = (int)topPad;
			layout.padding.bottom = (int)bottomPad;


		}

		public void CheckHeight(Vector2 value)
		{
			if (ready)
			{

				int newFirstLine = CalculateFirstLine(value.y);
				int shift = newFirstLine - firstLine;
				// A jump larger than the window destroys all live items and builds a fresh window
				// from the new first line instead of stepping.
				if (Mathf.Abs(shift) > maxRowsNumber)
				{
					for (int i = firstID; i <= lastID; i++)
                    {
						Destruct(i);
					}
					firstLine = newFirstLine;
					firstID = newFirstLine;
					lastID = newFirstLine;
					for (int i = newFirstLine; i < maxRowsNumber + newFirstLine; i++)
					{
						if (i >= this.instList.Count)
						{
							break;
						}



						InstLast(i);

						lastID = i;
					}
				}
				else
				{
					Move(shift);
				}
				RefreshPads();
			}

		}


		private GameObject InstLast(int i)
		{
			GameObject row = Inst(i);
			row.transform.SetAsLastSibling();
			return row;
		}

		private GameObject InstFirst(int i)
		{
			GameObject row = Inst(i);
			row.transform.SetAsFirstSibling();
			return row;
		}

		private GameObject Inst(int i)
		{
			GameObject go = instList[i].Invoke();
			go.transform.SetParent(content);
			go.transform.localScale = Vector3.one;
			// An index that already has an object gets its old object destroyed before the new one
			// replaces it.
			if (!elements.ContainsKey(i))


				elements.Add(i, go);
			else
            {
				Destruct(i);
				elements[i] = go;
			}
			
			return go;
		}

		/// <summary>
		/// Calls IClear.Clear on the object first when it has that interface, and removes the index
		/// either way.
		/// </summary>
		private void Destruct(int i)
        {
			if (elements[i] != null)
			{
				IClear clearable = elements[i].GetComponent<IClear>();
				if (clearable != null)
				{
					clearable.Clear();
				}
				Destroy(elements[i]);
			}
			elements.Remove(i);
		}


		public void Clear()
        {
			// Copies the keys first because Destruct removes entries during the loop.
			foreach(int i in elements.Keys.ToList())
            {
				Destruct(i);
			}
			instList = null;
			ready = false;
		}

        public int CalculateFirstLine(float v)
		{
			int n = (int)((1f - v) * (float)(instList.Count - rowsPerScreen) + 1f) - 3;

			if (n < 0)
			{
				n = 0;
			}
			else
				if (n + rowsPerScreen > instList.Count)
			{
				n = instList.Count - rowsPerScreen;
			}

			return n;
		}

		/// <summary>
		/// Each step destroys the item leaving the window and creates the one entering at the
		/// matching end, stopping at either end of the list.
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
						if (this.lastID >= this.instList.Count - 1)
						{
							break;
						}
						Destruct(firstID);
						this.lastID++;
						this.firstID++;
						shifted++;
						InstLast(lastID);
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
						Destruct(lastID);
						this.lastID--;
						this.firstID--;
						shifted--;
						InstFirst(firstID);
					}
				}
			}
			if (shifted != 0)
			{
				this.firstLine += shifted;
			}
		}
	}
}
