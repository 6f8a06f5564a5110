/*
 * Data nodes with an id, a name and child init objects, optionally limited to visible ones.
 */
using System.Collections.Generic;

namespace PELVIREX
{
    public interface IInitData
    {
        List<object> GetChildrenInits(bool onlyVisible);


        int GetID();
        string GetName();
    }
}
