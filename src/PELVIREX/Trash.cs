/*
 * Holds one IClear reference, set by the constructor, in a serializable wrapper.
 */
using PELVIREX;
using UnityEngine;

namespace PELVIREX
{
    [System.Serializable]
    public class Trash
    {
        public IClear obj;
        public Trash(IClear o)
        {
            obj = o;
        }
    }
}
