/*
 * Contract for objects that remove themselves on request. FastInfo does this by destroying itself.
 */
using UnityEngine;

namespace PELVIREX
{
    public interface IClear
    {
        void Clear();
    }
}
