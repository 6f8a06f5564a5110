/*
 * Hierarchy entries are initialised with an object and the HierarchyContainer that holds them.
 */
namespace PELVIREX
{
    public interface IHierarchyElement
    {
        void Init(object o, HierarchyContainer container);
    }
}
