/*
 * Internal hook that recomputes gaze focus each time it is called.
 */
namespace Tobii.Gaming.Internal
{
    internal interface IGazeFocusInternal
    {
        void UpdateGazeFocus();
    }
}
