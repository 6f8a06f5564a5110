using System.IO;
using UnityEngine;

namespace PELVIREX.Native
{
    /// <summary>
    /// Hands an image with its text to the system. Outside Android the image is saved as PNG and opened with the system's viewer.
    /// </summary>
    public static class Share
    {
        public static void Image(Texture2D tex, string text, string title, VoidMethod done)
        {
            string path = Path.Combine(Application.persistentDataPath, "Share", CommonManager.GetUniqueString() + ".png");
            IO.SaveToFile(path, tex.EncodeToPNG());
            Application.OpenURL("file://" + path);
            if (done != null) done();
        }
    }
}
