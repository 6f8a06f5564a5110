/*
 * Menu elements that can be accepted, cancelled, or made active or inactive.
 */
namespace PELVIREX
{
    public interface ISetMenuElement
    {
        void Cancel();
        void Accept();
        void SetActive(bool active);
    }
}
