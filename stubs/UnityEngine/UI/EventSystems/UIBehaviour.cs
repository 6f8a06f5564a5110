// Part of the engine stand-in: UnityEngine.EventSystems.UIBehaviour and BaseRaycaster.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        public virtual bool IsActive() { return isActiveAndEnabled; }
        public bool IsDestroyed() { return this == null; }
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        /// <summary>
        /// This is always null in this stub, whereas Unity leaves eventCamera abstract for each
        /// raycaster to supply.
        /// </summary>
        public virtual Camera eventCamera { get { return null; } }
    }
}
