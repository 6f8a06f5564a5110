using UnityEngine;

namespace Tobii.Gaming.Internal
{
    /// <summary>
    /// Interface class to be inherited by all classes that uses looking at object from the games point of view.
    /// This interface is then inherited by components that uses either binary focus methods.
    /// </summary>
    public interface IGazeFocusable
    {
        /// <summary>
        /// Reference to the GameObject of the attached component.
        /// </summary>
        GameObject gameObject { get; }

        /// <summary>
        /// Method that will be called when the user looks at this component's game object.
        /// This method is automatically inherited by all subclasses and binary IGazeFocusable components, 
        /// </summary>
        /// <param name="hasFocus">Boolean specifiying whether or not the GameObject has focus.</param>
        void UpdateGazeFocus(bool hasFocus);
    }
}
