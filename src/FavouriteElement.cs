/*
 * Wraps one string id in a class Unity can serialize.
 */
using UnityEngine;


[System.Serializable]
public class FavouriteElement 
{
    /// <summary>
    /// Public, so Unity's serializer stores this field.
    /// </summary>
    public string id; 

    public FavouriteElement(string id)
    {
        this.id = id;
    }
}
