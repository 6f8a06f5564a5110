/*
 * Moves this object to the world point under the virtual mouse, with z forced to zero.
 */
using UnityEngine;

namespace PELVIREX
{
    public class DragHandler : MonoBehaviour
    {
        public void OnDrag()
        {
            transform.position = Vector3.Scale(Camera.main.ScreenToWorldPoint(VirtualMouse.Position), new Vector3(1, 1, 0));
        }
    }
}
