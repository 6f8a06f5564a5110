/*
 * Presence state with Away = 1 and Present = 2. This differs from Tobii.Gaming.UserPresence, where
 * Present is 1.
 */
namespace Tobii.GameIntegration
{
    public enum UserPresence
    {
        Unknown = 0,
        Away = 1,
        Present = 2
    }
}
