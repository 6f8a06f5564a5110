/*
 * Extends IInitData with a pictogram id, a reference id and a flag saying whether the item is a
 * pictogram.
 */
using UnityEngine;
using PELVIREX;

public interface IPictogramElement : IInitData
{
    int GetPictogramID();
    int GetReferenceID();
    bool IsPictogram();
}
