/*
 * Present is 1 and NotPresent is 2, the reverse of the Tobii.GameIntegration numbering. A plain
 * integer cast between the two enums therefore swaps their meanings.
 */
namespace Tobii.Gaming
{
    public enum UserPresence
    {
        Unknown = 0,
        Present = 1,
        NotPresent = 2
    }
}
