/*
 * Has the same shape as IClear but is a separate type, so implementing one does not satisfy the
 * other.
 */
using UnityEngine;
using PELVIREX;

namespace PELVIREX
{
    public interface IClearable
    {
        void Clear();
    }
}
