/*
 * Scores gaze points against a camera to find the focused object or every object in the gaze. It
 * can also be reconfigured with a maximum distance and a layer mask, drop a single object, or be
 * reset.
 */
using System.Collections.Generic;
using UnityEngine;
using Tobii.GameIntegration;

namespace Tobii.Gaming.Internal
{
    internal interface IScorer
    {
        FocusedObject GetFocusedObject(IEnumerable<GazePoint> lastGazePoints, Camera camera);
        IEnumerable<GameObject> GetObjectsInGaze(IEnumerable<GazePoint> lastGazePoints, Camera camera);
        FocusedObject GetFocusedObject();
        void Reconfigure(float maximumDistance, int layerMask);
        void RemoveObject(GameObject gameObject);
        void Reset();
    }
}
