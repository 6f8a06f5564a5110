/*
 * Plain data for eye-tracker streams: unit kinds, head rotation and position, and timestamped
 * head-pose and gaze samples.
 */
using UnityEngine;
using System.Runtime.InteropServices;

namespace Tobii.GameIntegration
{
    public enum UnitType
    {
        SignedNormalized = 0,
        Normalized = 1,
        Mm = 2,
        Pixels = 3,

        NumberOfUnitTypes = 4 // IMPORTANT: This value must always be last.
    };

    /// <summary>
    /// Sequential layout keeps Yaw, Pitch and Roll in their declared order, so the memory layout is
    /// fixed for interop with native code.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct HeadRotation
    {
        public float Yaw;
        public float Pitch;
        public float Roll;
    }

    /// <summary>
    /// Sequential layout keeps X, Y and Z in their declared order for native interop.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct HeadPosition
    {
        public float X;
        public float Y;
        public float Z;
    }

    public struct HeadPose
    {
        public long TimeStampMicroSeconds;
        public HeadRotation Rotation;
        public HeadPosition Position;
    }

    public struct GazePoint
    {
        public long TimeStampMicroSeconds;
        public float X;
        public float Y;
    }

}
