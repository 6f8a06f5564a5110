// Stand-in for the eye-tracker SDK's data types that the interfaces in src/Tobii name; no tracker is present.
using UnityEngine;

namespace Tobii.Gaming
{
    public struct FocusedObject
    {
        public GameObject GameObject;
    }

    public struct DisplayInfo
    {
        public float DisplayWidthMm;
        public float DisplayHeightMm;
    }

    public struct GameViewInfo
    {
        public Rect NormalizedBoundsOnMainDisplay;
    }

    public class GazePoint : Internal.ITimestamped
    {
        public Vector2 Screen;
        public bool IsValid { get; set; }
        public float Timestamp { get; set; }
        /// <summary>
        /// This stub's GetGazePoint never sets it, so it stays 0; the SDK fills it per sample.
        /// </summary>
        public long PreciseTimestamp { get; set; }
    }

    public class HeadPose : Internal.ITimestamped
    {
        public Vector3 Position;
        public Quaternion Rotation;
        public bool IsValid { get; set; }
        public float Timestamp { get; set; }
        public long PreciseTimestamp { get; set; }
    }
}
