/*
 * Exposes the camera used for gaze focus, which can be set, and the object that currently has
 * focus.
 */
using UnityEngine;

namespace Tobii.Gaming.Internal
{
    internal interface IGazeFocus
    {
        Camera Camera { get; set; }
        FocusedObject FocusedObject { get; }
    }
}
