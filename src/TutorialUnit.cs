/*
 * Serializable name and file pair for Unity to store.
 */
using System;

[Serializable]
public class TutorialUnit
{
    public string name;
    public string file;
}
