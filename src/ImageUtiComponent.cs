/*
 * Relays calls to two inspector-assigned UnityEvents, so UI elements can trigger listeners for
 * switching black-and-white on or off.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ImageUtiComponent : MonoBehaviour
{
    public UnityEvent OnBlackAndWhiteOn;
    public UnityEvent OnBLackAndWhiteOff;

    public void BlackAndWhiteOn()
    {
        OnBlackAndWhiteOn.Invoke();
    }

    public void BLackAndWhiteOff()
    {
        OnBLackAndWhiteOff.Invoke();
    }
}
