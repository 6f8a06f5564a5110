/*
 * A MonoBehaviour whose Start method is empty, so it does no work at runtime.
 */
using UnityEngine;

public class CYRORIX_Notifications : MonoBehaviour
{
    private void Start()
    {
        
    }
}
