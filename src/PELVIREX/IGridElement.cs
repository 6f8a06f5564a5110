/*
 * Grid cells receive an object to show, their container and a click callback. They also expose an
 * id and can be cleared.
 */
namespace PELVIREX
{
    public interface IGridElement
    {
        void Init(object o, GridContainer container, ObjectMethod onClick);
        void Clear();

        int GetID();
    }
}
