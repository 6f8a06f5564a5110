/*
 * Subscription flags, each a separate bit from 1<<1 to 1<<5 (2 to 32), so they can be combined.
 * For example, StandardGaze | HeadTracking = 4 | 16 = 20.
 */
namespace Tobii.GameIntegration
{
    public enum TobiiSubscription
    {
        TobiiSubscriptionUserPresence = 1 << 1,
        TobiiSubscriptionStandardGaze = 1 << 2,
        TobiiSubscriptionFoveatedGaze = 1 << 3,
        TobiiSubscriptionHeadTracking = 1 << 4,
        TobiiSubscriptionWearableData = 1 << 5,
        TobiiSubscriptionForce32 = 0x7FFFFFFF
    }
}
