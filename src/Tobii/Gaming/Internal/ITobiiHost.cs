using Tobii.GameIntegration;

namespace Tobii.Gaming.Internal
{
    // This interface defines the behavior of the TobiiHost class, making it easier to mock.
    internal interface ITobiiHost
    {
        /// <summary>
        /// An instance of the interface that exposes what the user is looking at from an application point of view.
        /// </summary>
        IGazeFocus GazeFocus { get; }

        /// <summary>
        /// An instance of the interface that exposes information about the display.
        /// </summary>
        DisplayInfo DisplayInfo { get; }

        /// <summary>
        /// An instance of the interface that exposes events related to the current user's presence in front of the screen of the device.
        /// </summary>
        UserPresence UserPresence { get; }

        /// <summary>
        /// An instance of the interface that exposes information about the state of the TobiiHost
        /// </summary>
        bool IsInitialized { get; }

        /// <summary>
        /// An instance of the interface that exposes information about the rectangle of the host's game view. If null, the stream engine doesn't have a frame of reference for the screen.
        /// </summary>
        GameViewInfo GameViewInfo { get; }

        /// <summary>
        /// Get an instance of a data provider with raw gaze data.
        /// </summary>
        /// <returns> A data provider with raw gaze information </returns>
        IDataProvider<GazePoint> GetGazePointDataProvider();

        /// <summary>
        /// Get an instance of a data provider with raw head position data.
        /// </summary>
        /// <returns>A data provider with head position information</returns>
        IDataProvider<HeadPose> GetHeadPoseDataProvider();

        /// <summary>
        /// Closes the connection to the eye tracker.
        /// </summary>
        void Shutdown();
    }
}
