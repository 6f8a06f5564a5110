/*
 * Holds a row's data object and its HierarchyContainer, and forwards clear and destroy calls to
 * that container, which act on the whole tree.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PELVIREX
{
	public class HierarchyContainerElement : MonoBehaviour, IHierarchyElement
	{

		public object initObject;
		public HierarchyContainer container;

		public void Init(object o, HierarchyContainer container)
		{
			this.initObject = o;
			this.container = container;
		}
		public HierarchyContainer GetContainer()
		{
			return this.container;
		}

		public void ClearHierarchy()
		{
			container.Clear();
		}
        
		public void DestroyHierarchy()
		{
			container.ClearAndDestroy();
		}
	}
}
