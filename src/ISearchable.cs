/*
 * Items that expose a title string through GetTitle.
 */
using UnityEngine;

public interface ISearchable
{
    string GetTitle();
}
