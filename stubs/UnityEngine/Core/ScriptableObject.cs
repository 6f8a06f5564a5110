// Part of the engine stand-in: ScriptableObject, the base of data objects (StateMachineBehaviour derives from it).
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
    }
}
