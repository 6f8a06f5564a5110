/*
 * Initialisation in a single step from an untyped object.
 */
using UnityEngine;

namespace PELVIREX
{
    public interface IInit
    {
        void Init(object o);
    }
}
