/*
 * Generic provider of timestamped samples. It gives the latest sample, a sample that stays
 * consistent within a frame, and all samples since a given one. Subscribers start and stop it by
 * their id.
 */
using System.Collections;
using System.Collections.Generic;

namespace Tobii.Gaming.Internal
{
    // This interface defines how any data provider in the SDK should behave.
    internal interface IDataProvider<T> where T : ITimestamped
    {
        T Last { get; }

        T GetFrameConsistentDataPoint();
        IEnumerable<T> GetDataPointsSince(ITimestamped dataPoint);

        void Start(int subscriberId);
        void Stop(int subscriberId);
    }
}
