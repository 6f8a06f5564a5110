/*
 * Holds a time value and a position, both set by the constructor.
 */
using UnityEngine;

public class CutLog  {
    public float time = 0;
    public Vector3 position;
    public CutLog(float time, Vector3 position)
    {
        this.position = position;
        this.time = time;
    }
}
