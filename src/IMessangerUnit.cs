/*
 * Single hook, ReceiveNew, that implementers run when something new arrives.
 */
using UnityEngine;

public interface IMessangerUnit
{
    void ReceiveNew();
}
