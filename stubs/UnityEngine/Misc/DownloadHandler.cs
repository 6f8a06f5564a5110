// Part of the engine stand-in: download and upload handlers of UnityWebRequest, and UnityWebRequestTexture.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        volatile byte[] received;

        public bool isDone => received != null;
        public byte[] data => GetData();
        public string text => GetText();

        protected virtual byte[] GetData()
        {
            return received;
        }

        protected virtual string GetText()
        {
            byte[] bytes = GetData();
            return bytes == null ? null : Encoding.UTF8.GetString(bytes);
        }

        internal virtual void Receive(byte[] bytes)
        {
            received = bytes;
        }

        public virtual void Dispose()
        {
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        public static string GetContent(UnityWebRequest www)
        {
            return www.downloadHandler.text;
        }
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D decoded;

        public DownloadHandlerTexture()
        {
        }

        /// <summary>
        /// The readable argument is ignored in this stub, whereas in Unity it decides whether the
        /// decoded texture's pixels can be read from script.
        /// </summary>
        public DownloadHandlerTexture(bool readable)
        {
        }

        // Decoded on first use, on the main thread, as textures are engine objects.
        public Texture2D texture
        {
            get
            {
                if (decoded == null && data != null)
                {
                    decoded = new Texture2D(2, 2);
                    decoded.LoadImage(data);
                }
                return decoded;
            }
        }

        public static Texture2D GetContent(UnityWebRequest www)
        {
            return ((DownloadHandlerTexture)www.downloadHandler).texture;
        }
    }

    public sealed class DownloadHandlerFile : DownloadHandler
    {
        readonly string path;

        public DownloadHandlerFile(string path)
        {
            this.path = path;
        }

        protected override byte[] GetData()
        {
            return null;
        }

        internal override void Receive(byte[] bytes)
        {
            // The whole body is written to the file in one call, only after the request has
            // finished. Unity's DownloadHandlerFile instead writes the data to disk as it arrives.
            File.WriteAllBytes(path, bytes);
            base.Receive(bytes);
        }
    }

    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }

        public virtual void Dispose()
        {
        }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            return GetTexture(uri, false);
        }

        public static UnityWebRequest GetTexture(string uri, bool nonReadable)
        {
            return new UnityWebRequest(uri, "GET", new DownloadHandlerTexture(!nonReadable), null);
        }
    }
}
