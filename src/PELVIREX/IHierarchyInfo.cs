/*
 * Owners of a hierarchy expose its container and can clear or destroy the hierarchy.
 */
using UnityEngine;

namespace PELVIREX
{
    public interface IHierarchyInfo
    {
        void ClearHierarchy();
        void DestroyHierarchy();

        HierarchyContainer GetContainer();
    }

}
