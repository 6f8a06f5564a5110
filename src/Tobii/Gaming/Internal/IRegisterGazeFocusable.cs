/*
 * Registry that gaze-focusable components are added to and removed from, so they take part in
 * focus tracking.
 */
namespace Tobii.Gaming.Internal
{
    internal interface IRegisterGazeFocusable
    {
        void RegisterFocusableComponent(IGazeFocusable gazeFocusableComponent);
        void UnregisterFocusableComponent(IGazeFocusable gazeFocusableComponent);
    }
}
