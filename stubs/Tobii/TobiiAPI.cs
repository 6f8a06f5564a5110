// Stand-in for the eye-tracker SDK's entry point: no tracker is present unless the host plugs one in and says where the user looks.
using UnityEngine;

namespace Tobii.Gaming
{
    public static class TobiiAPI
    {
        // Host hooks: a tracker is plugged in, and the gaze point on the screen in pixels.
        public static bool HostTrackerPresent { get; set; }
        public static Vector2 HostGaze { get; set; }

        public static bool IsConnected { get { return HostTrackerPresent; } }

        public static GazePoint GetGazePoint()
        {
            return new GazePoint() { Screen = HostGaze, IsValid = HostTrackerPresent, Timestamp = Time.time };
        }
    }
}
