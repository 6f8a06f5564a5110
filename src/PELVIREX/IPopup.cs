/*
 * Popups open with a title and button labels. Both UnityAction callbacks are optional and default
 * to null.
 */
using UnityEngine.Events;

namespace PELVIREX
{
    public interface IPopup
    {
        void Open(string title, string textAccept, string textCancel, UnityAction callbackYes = null, UnityAction callbackNo = null);
    }
}
