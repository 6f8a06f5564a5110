/*
 * Read-only value paired with a validity flag. Because T is covariant (out T), an IStateValue of a
 * derived type can be used as one of its base type.
 */
namespace Tobii.Gaming.Internal
{
    internal interface IStateValue<out T>
    {
        T Value { get; }
        bool IsValid { get; }
    }
}
