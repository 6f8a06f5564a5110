/*
 * Reports through IsGranted whether an entry is granted.
 */
namespace PELVIREX
{
    public interface IGrantedEntry
    {
        bool IsGranted();
    }
}
