/*
 * Wraps any data object as a tree node for the hierarchy view, with an id taken from a static
 * counter shared by all instances, an optional name and an optional child list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PELVIREX
{
	public class CustomHI : IInitData
	{
		public CustomHI(object data, GameObject customPrefab = null, List<object> Children = null, string name = null)
		{
			this.id = CustomHI.counter++;
			this.data = data;
			this.Children = Children;
			this.name = name;
			this.customPrefab = customPrefab;
		}

		public List<object> GetChildrenInits(bool onlyVisible)
		{
			if (this.Children != null)
			{
				return this.Children;
			}
			return new List<object>();
		}

		public int GetID()
		{
			return this.id;
		}

		/// <summary>
		/// Falls back to the id, so a node built while counter was 4 reads "4".
		/// </summary>
		public string GetName()
		{
			if (!string.IsNullOrEmpty(this.name))
			{
				return this.name;
			}
			return this.id.ToString();
		}
		public static int counter;
		public object data;
		public int id;
		public string name;
		public List<object> Children;
		public GameObject customPrefab;
	}
}
