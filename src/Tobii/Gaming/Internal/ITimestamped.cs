/*
 * Samples carry a validity flag, a float timestamp and a precise long timestamp.
 */
namespace Tobii.Gaming.Internal
{
    internal interface ITimestamped
    {
        bool IsValid { get; }
        float Timestamp { get; }
        long PreciseTimestamp { get; }
    }
}
