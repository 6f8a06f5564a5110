/*
 * Enum of three view kinds, valued 0 to 2, with None last.
 */
using UnityEngine;

public enum ExtendedViewType
{
    Direct,
    Dynamic,
    None
};
