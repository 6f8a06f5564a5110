/*
 * Two tracking kinds, gaze and head, valued 0 and 1.
 */
namespace Tobii.GameIntegration
{
    public enum TrackingCapabilities
    {
        GazeTracking,
        HeadTracking
    }
}
