/*
 * Keeps a scene-wide registry of IClear objects grouped by category, so a whole group can be
 * cleared in one call.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PELVIREX
{
	public class Garbage : MonoBehaviour
	{
		static Garbage instance;

		public static Garbage Instance
		{
			get
			{
				// Searches loaded objects, including inactive ones, and needs at least one Garbage
				// to exist, otherwise indexing [0] throws.
				if(instance == null)
				instance = Resources.FindObjectsOfTypeAll(typeof(Garbage))[0] as Garbage;

				return instance;
			}
		}


		public Dictionary<string, List<IClear>> garbage = new Dictionary<string, List<IClear>>();

		public void AddTrash(string category, IClear obj)
		{
			if(garbage.ContainsKey(category))
			garbage[category].Add(obj);
			else
			garbage.Add(category,new List<IClear>(){obj});
		}

		public void ClearNoCategory()
		{
			ClearCategory("");
		}

		public void ClearCategory(string category)
		{

			if (garbage.ContainsKey(category))
			{
				// An exception from one entry is swallowed so the rest still clear; the category
				// is removed after the loop, so a second clear does nothing.
				foreach (var v in garbage[category])
				{
					if (v != null)
					{
						try
						{
							v.Clear();
						}
						catch (System.Exception)
						{
						}
					}
				}
				garbage.Remove(category);
			}
		}

		public void AddTrash(IClear obj)
		{
			AddTrash("",obj);
		}
	}
}
