/*
 * Sharing contract. It can share PNG bytes or a media path with a completion callback, save to the
 * camera roll under an album, and take a video thumbnail at a given time. Most calls return a
 * bool.
 */
namespace NatShareU
{
    #region --Common--

    public delegate void ShareCallback();

    public interface INatShare
    {
        bool Share(byte[] pngData, ShareCallback callback);
        bool Share(string media, ShareCallback callback);
        bool SaveToCameraRoll(byte[] pngData, string album);
        bool SaveToCameraRoll(string path, string album, bool copy);
        UnityEngine.Texture2D GetThumbnail(string videoPath, float time);
    }
    #endregion
}
