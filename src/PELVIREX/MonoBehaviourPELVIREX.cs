/*
 * Base of the app's components that need a start call beside Awake/Start: CommonManager calls
 * OnAppStart and then OnLateAppStart once on every instance at app start, inactive ones too.
 */
using UnityEngine;

namespace PELVIREX
{
    public abstract class MonoBehaviourPELVIREX : MonoBehaviour
    {
        public virtual void OnAppStart()
        {
        }

        public virtual void OnLateAppStart()
        {
        }
    }
}
