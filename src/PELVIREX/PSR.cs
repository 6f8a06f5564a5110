/*
 * Adds Q/W rotation of the pointer-anchored root, shows UniversalElements' pcsPCinfo during a
 * session, and clears the element's rotation on reset.
 */
using UnityEngine;

namespace PELVIREX
{
    public class PSR : PS
    {
        float angle;

        protected override void OnWorkStart()
        {
            UniversalElements.Instance.pcsPCinfo.SetActive(true);
        }

        protected override void OnWorking()
        {
            base.OnWorking();

            // Rotating root turns the parented element about the pointer, and scaling by frame
            // time keeps the turn speed independent of frame rate.
            if (Input.GetKey(KeyCode.Q))
                root.RotateAround(Vector3.forward, Time.deltaTime);
            else if (Input.GetKey(KeyCode.W))
                root.RotateAround(Vector3.forward, -Time.deltaTime);
        }

        protected override void OnViewReset()
        {
            element.localEulerAngles = Vector3.zero;
        }

        protected override void OnWorkEnd()
        {
            UniversalElements.Instance.pcsPCinfo.SetActive(false);
        }
	}
}
