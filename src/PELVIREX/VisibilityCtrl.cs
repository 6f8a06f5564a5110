/*
 * Windows an existing list of objects through IDynamicList: only a screen's worth plus three are
 * Visible, and scrolling hides the items leaving and shows those entering. Two frames after Init,
 * so layout has sized it, the first item is measured and the window starts at index 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PELVIREX
{
	public class VisibilityCtrl : MonoBehaviour
	{

		public int firstLine;
		public int firstID;
		public int lastID;
		public List<GameObject> list;
		public Transform content;

		private float delta;
		private float spacing;

		private int rowsPerScreen;
		private int maxRowsNumber;
		public void Init(List<GameObject> list, float spacing)
		{
			if (list.Count > 0)
			{
				this.list = list;
				this.spacing = spacing;
				StartCoroutine(InitCo());
			}
		}

		private IEnumerator InitCo()
		{
			yield return null;
			yield return null;


			delta = list[0].GetComponent<RectTransform>().sizeDelta.y + spacing;
			RectTransform viewportRect = this.content.parent.GetComponent<RectTransform>();

			this.rowsPerScreen = Mathf.CeilToInt(viewportRect.rect.height / delta);
			this.maxRowsNumber = rowsPerScreen + 3;
			this.firstLine = 0;
			this.firstID = 0;
			this.lastID = 0;
			for (int i = 0; i < this.maxRowsNumber; i++)
			{
				if (i >= this.list.Count)
				{
					break;
				}
				list[i].GetComponent<IDynamicList>().Visible();
				lastID = i;
			}

		}

		/// <summary>
		/// Takes a normalized position where 1 is the top. A jump larger than the window hides the
		/// whole old window and shows a new one from the new first line.
		/// </summary>
		public void CheckHeight(float value)
		{
			int newFirstLine = CalculateFirstLine(value);
			int shift = newFirstLine - firstLine;
			if (Mathf.Abs(shift) > maxRowsNumber)
			{
				for (int i = firstID; i <= lastID; i++)
				{
					list[i].GetComponent<IDynamicList>().Invisible();
				}
				firstLine = newFirstLine;
				firstID = newFirstLine;
				lastID = newFirstLine;
				for (int i = newFirstLine; i < maxRowsNumber + newFirstLine; i++)
				{
					if (i >= this.list.Count)
					{
						break;
					}
					list[i].GetComponent<IDynamicList>().Visible();
					lastID = i;
				}
			}
			else
			{
				Move(shift);
			}
		}

		/// <summary>
		/// Starts three rows above the visible top, clamped to 0..Count-rowsPerScreen. For 30
		/// items, 7 per screen and v = 0: 23 + 1 - 3 = 21.
		/// </summary>
		public int CalculateFirstLine(float v)
		{
			int n = (int)((1f - v) * (float)(list.Count - rowsPerScreen) + 1f) - 3;

			if (n < 0)
			{
				n = 0;
			}
			else
				if (n + rowsPerScreen > list.Count)
			{
				n = list.Count - rowsPerScreen;
			}

			return n;
		}

		/// <summary>
		/// Each step hides the item leaving one end and shows the one entering the other, stopping
		/// at either end of the list.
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
						if (this.lastID >= this.list.Count - 1)
						{
							break;
						}
						list[firstID].GetComponent<IDynamicList>().Invisible();
						this.lastID++;
						this.firstID++;
						shifted++;
						list[lastID].GetComponent<IDynamicList>().Visible();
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
						list[lastID].GetComponent<IDynamicList>().Invisible();
						this.lastID--;
						this.firstID--;
						shifted--;
						list[firstID].GetComponent<IDynamicList>().Visible();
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
