/*
 * File access for the whole app: text and bytes read and written (folders are created on write),
 * copies and moves, and queued reads (AddRequest) that CommonManager serves a few per frame, high
 * priority first. FileBrowser wraps the system file dialogs.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace PELVIREX
{
    public static class IO
    {
        const int requestsPerFrame = 4;

        static List<Request> highPriorityRequests = new List<Request>();
        static List<Request> requests = new List<Request>();

        /// <summary>
        /// The full path of an archive entry's name in folder: an entry must not lead out of the folder.
        /// </summary>
        public static string PathInFolder(string folder, string name)
        {
            string path = Path.GetFullPath(Path.Combine(folder, name));
            if (!path.StartsWith(Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar))
                throw new IOException("Archive entry outside the target folder: " + name);
            return path;
        }

        /// <summary>
        /// Returns null when the file does not exist.
        /// </summary>
        public static string ReadFromFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return null;
            return File.ReadAllText(path);
        }

        public static void SaveToFile(string path, string text)
        {
            CreateFolderFor(path);
            File.WriteAllText(path, text);
        }

        public static void SaveToFile(string path, byte[] bytes)
        {
            CreateFolderFor(path);
            File.WriteAllBytes(path, bytes);
        }

        /// <summary>
        /// Returns null when the file does not exist.
        /// </summary>
        public static byte[] BytesFromFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return null;
            return File.ReadAllBytes(path);
        }

        public static byte[] GetImageFileBytes(string path)
        {
            return BytesFromFile(path);
        }

        public static void CopyFile(string source, string destination)
        {
            CreateFolderFor(destination);
            File.Copy(source, destination, true);
        }

        public static void MoveFile(string source, string destination)
        {
            CreateFolderFor(destination);
            if (File.Exists(destination))
                File.Delete(destination);
            File.Move(source, destination);
        }

        static void CreateFolderFor(string path)
        {
            string folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
                Directory.CreateDirectory(folder);
        }

        /// <summary>
        /// Queues a read of the file; the callback gets its bytes (null when it is missing) and obj
        /// on a later frame.
        /// </summary>
        public static void AddRequest(this string path, BytesObjMethod callback, object obj = null, bool highPriority = false)
        {
            Request request = new Request(path, callback, obj);
            if (highPriority)
                highPriorityRequests.Add(request);
            else
                requests.Add(request);
        }

        /// <summary>
        /// Takes out the queued requests made with obj equal to id; their callbacks get null bytes.
        /// </summary>
        public static void CancelRequestByInt(ulong? id)
        {
            object key = id;
            foreach (List<Request> list in new[] { highPriorityRequests, requests })
            {
                List<Request> cancelled = list.FindAll(r => Equals(r.MyObject, key));
                list.RemoveAll(r => Equals(r.MyObject, key));
                foreach (Request r in cancelled)
                    r.Cancel();
            }
        }

        internal static void DoRequests()
        {
            for (int i = 0; i < requestsPerFrame; i++)
            {
                List<Request> list = highPriorityRequests.Count > 0 ? highPriorityRequests : requests;
                if (list.Count == 0)
                    return;
                Request request = list[0];
                list.RemoveAt(0);
                request.Do();
            }
        }

        public static class FileUtility
        {
            public static string ReadFromFile(string path)
            {
                return IO.ReadFromFile(path);
            }
        }

        /// <summary>
        /// The system file dialogs, through the Crosstales.FB stand-in (it answers from the
        /// APP_FILE_DIALOG environment variable). A cancelled dialog gives no path and no texture,
        /// and nothing is saved.
        /// </summary>
        public static class FileBrowser
        {
            public static void SaveTexture(Texture2D texture, string name)
            {
                string path = SaveSingleFile(new[] { new Crosstales.FB.ExtensionFilter("PNG", "png") }, name);
                if (!string.IsNullOrEmpty(path))
                    SaveToFile(path, texture.EncodeToPNG());
            }

            public static Texture2D GetTexture()
            {
                string[] paths = OpenFiles(false);
                if (paths == null || paths.Length == 0)
                    return null;
                byte[] bytes = BytesFromFile(paths[0]);
                if (bytes == null)
                    return null;
                Texture2D texture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
                texture.LoadImage(bytes);
                return texture;
            }

            public static string[] GetImagesPaths()
            {
                return OpenFiles(true);
            }

            public static string GetDirectory()
            {
                return Crosstales.FB.FileBrowser.OpenSingleFolder("Wybierz folder", "");
            }

            public static string SaveSingleFile(Crosstales.FB.ExtensionFilter[] extensions, string name)
            {
                return Crosstales.FB.FileBrowser.SaveFile("Zapisz plik", "", name, extensions);
            }

            static string[] OpenFiles(bool multiselect)
            {
                Crosstales.FB.ExtensionFilter images = new Crosstales.FB.ExtensionFilter("Obrazy", "png", "jpg", "jpeg");
                if (multiselect)
                    return Crosstales.FB.FileBrowser.OpenFiles("Wybierz obrazy", "", images);
                string path = Crosstales.FB.FileBrowser.OpenSingleFile("Wybierz obraz", "", images);
                return path == null ? new string[0] : new[] { path };
            }
        }
    }
}
