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
		private float h;

		private LayoutGroup layout;
		private bool ready;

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

		private IEnumerator InitCo()
		{
			GameObject a = Inst(0);

			yield return null;
			yield return null;


			delta = a.GetComponent<RectTransform>().sizeDelta.y + spacing;
			RectTransform component = this.content.parent.GetComponent<RectTransform>();

			this.rowsPerScreen = Mathf.CeilToInt(component.rect.height / delta);
			this.maxRowsNumber = rowsPerScreen + 3;
			h = a.GetComponent<RectTransform>().rect.height;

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

		private void RefreshPads()
        {
			float v1 = firstID;
			float v2 = instList.Count - lastID - 1;

			v1 *= h + spacing;
			v2 *= h + spacing;

			layout.padding.top = (int)v1;
			layout.padding.bottom = (int)v2;


		}

		public void CheckHeight(Vector2 value)
		{
			if (ready)
			{

				int num = CalculateFirstLine(value.y);
				int num2 = num - firstLine;
				if (Mathf.Abs(num2) > maxRowsNumber)
				{
					for (int i = firstID; i <= lastID; i++)
                    {
						Destruct(i);
					}
					firstLine = num;
					firstID = num;
					lastID = num;
					for (int i = num; i < maxRowsNumber + num; i++)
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
					Move(num2);
				}
				RefreshPads();
			}

		}


		private GameObject InstLast(int i)
		{
			GameObject a = Inst(i);
			a.transform.SetAsLastSibling();
			return a;
		}

		private GameObject InstFirst(int i)
		{
			GameObject a = Inst(i);
			a.transform.SetAsFirstSibling();
			return a;
		}

		private GameObject Inst(int i)
		{
			GameObject go = instList[i].Invoke();
			go.transform.SetParent(content);
			go.transform.localScale = Vector3.one;
			if (!elements.ContainsKey(i))


				elements.Add(i, go);
			else
            {
				Destruct(i);
				elements[i] = go;
			}
			
			return go;
		}

		private void Destruct(int i)
        {
			if (elements[i] != null)
			{
				IClear a = elements[i].GetComponent<IClear>();
				if (a != null)
				{
					a.Clear();
				}
				Destroy(elements[i]);
			}
			elements.Remove(i);
		}


		public void Clear()
        {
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

		private void Move(int moved)
		{
			int num = 0;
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
						num++;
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
						num--;
						InstFirst(firstID);
					}
				}
			}
			if (num != 0)
			{
				this.firstLine += num;
			}
		}
	}
}
