/*
 * A serializable pair: a level's description text and its integer value.
 */
using UnityEngine;

[System.Serializable]
public class EntertaimentLevel
{
    public string description;
    public int value;
}
