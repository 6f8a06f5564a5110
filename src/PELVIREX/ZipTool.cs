/*
 * Packs files and folder trees into one GZip stream in a custom record format, not a ZIP archive.
 * Each record holds a 4-byte count of name characters, each character as 2 bytes, a 4-byte content
 * length, then the raw content bytes. Compress walks the given parts, sending files to
 * CompressFile and folders to CompressDirectory, which recurses. DecompressFile reads back one
 * record per call and writes it below a folder.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;

namespace PELVIREX
{
    public class ZipTool : MonoBehaviour
    {
        /// <summary>
        /// Exceptions raised while starting Compress are logged, and their text is passed to fun.
        /// Failures inside the compression work go to the lambda in Compress instead.
        /// </summary>
        public static void Zip(string exportZipPath, string filePartsPath,string[] fileParts, ObjectMethod fun = null, StringMethod progressFun = null)
        {
            try
            {
                Compress(filePartsPath, fileParts, exportZipPath, progressFun, fun);
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
                if (fun!=null)
                {
                    fun(e.ToString());
                }
            }
        }
        
        public static void Unzip(string zipfilePath,string exportLocation,ObjectMethod fun=null,StringMethod progressFun=null)
        {
        }

        /// <summary>
        /// Returns false when fewer than 4 bytes remain at the start of a record, which is how a
        /// caller can tell it has reached the end of the stream.
        /// </summary>
        private static bool DecompressFile(string sourceDirectory, GZipStream zipStream,StringMethod progress)
        {
            byte[] bytesInt = new byte[4];
            if (ReadAll(zipStream, bytesInt)<4)
                return false;
            // BitConverter uses the machine's byte order, the same order CompressFile wrote with.
            int lenInt = BitConverter.ToInt32(bytesInt, 0);

            byte[] bytesChar = new byte[2];
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < lenInt; i++)
            {
                ReadAll(zipStream, bytesChar);
                char c = BitConverter.ToChar(bytesChar, 0);
                builder.Append(c);
            }
            string fileName = builder.ToString();
            if (progress!=null)
            {
                progress(fileName);
            }
            bytesInt = new byte[4];
            ReadAll(zipStream, bytesInt);
            int bytesFileInt =  BitConverter.ToInt32(bytesInt, 0);

            byte[] bytesFile = new byte[bytesFileInt];
            ReadAll(zipStream, bytesFile);

            // Parent folders are created as needed, and an existing file at that path is
            // overwritten through FileMode.Create.
            string full = IO.PathInFolder(sourceDirectory, fileName);
            string subPath = Path.GetDirectoryName(full);
            if (!Directory.Exists(subPath))
                Directory.CreateDirectory(subPath);
            using (FileStream fileWrite = new FileStream(full, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                fileWrite.Write(bytesFile, 0, bytesFileInt);
            }

            return true;
        }

        // A GZipStream may hand back fewer bytes than asked for; reads until the buffer is full or the stream ends.
        private static int ReadAll(GZipStream zipStream, byte[] buffer)
        {
            int read = 0, n;
            while (read < buffer.Length && (n = zipStream.Read(buffer, read, buffer.Length - read)) > 0)
                read += n;
            return read;
        }
        
        /// <summary>
        /// The stream writing runs in a lambda handed to Async.OperationToDo together with
        /// callback. The lambda returns true on success and false if any exception occurs.
        /// </summary>
        public static void Compress(string filePartsDirectory, string[] fileParts,string sOutFile,StringMethod progress,ObjectMethod callback) {
            
            Async.OperationToDo(o =>
            {
                try
                {
                    using (FileStream fileStreamOut = new FileStream(sOutFile, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        using (GZipStream zipStreamOut = new GZipStream(fileStreamOut, CompressionMode.Compress))
                        {
                            foreach (var sourcePath in fileParts)
                            {
                                string fullPath = Path.Combine(filePartsDirectory, sourcePath);
                                // A part that is neither an existing file nor an existing folder
                                // is skipped silently and produces no record.
                                if(File.Exists(fullPath))
                                {
                                    CompressFile(filePartsDirectory, sourcePath, zipStreamOut);
                                    if (progress != null)
                                    {
                                        progress(sourcePath);
                                    }
                                }
                                else if(Directory.Exists(fullPath))
                                {
                                    CompressDirectory(filePartsDirectory, fullPath, zipStreamOut,progress);
                                }
                            }
                        }
                    }
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }, null, callback, null);
        }
        
        // Entries are named by their path from filePartsDirectory ('/' between folders).
        private static void CompressDirectory(string filePartsDirectory, string directory, GZipStream zipStream,StringMethod progress)
        {
            // Folders are handled recursively, and the order of entries follows
            // GetFileSystemInfos.
            DirectoryInfo directoryInfo = new DirectoryInfo(directory);
            foreach (var each in directoryInfo.GetFileSystemInfos())
            {
                if (File.Exists(each.FullName))
                {
                    // For example, with filePartsDirectory "data", the file data\img\a.png is
                    // stored under the name "img/a.png".
                    string name = Path.GetRelativePath(filePartsDirectory, each.FullName).Replace('\\', '/');
                    CompressFile(filePartsDirectory, name, zipStream);
                    if (progress!=null)
                    {
                        progress(name);
                    }
                }
                else if(Directory.Exists(each.FullName))
                {
                    CompressDirectory(filePartsDirectory, each.FullName, zipStream,progress);
                }
            }
        }

        /// <summary>
        /// Reads the whole file into memory before writing, so the length prefix matches the
        /// content exactly.
        /// </summary>
        private static void CompressFile(string sourceDirectory, string fileName, GZipStream zipStream)
        {
            char[] nameChars = fileName.ToCharArray();
            // For "img/a.png" (9 characters), the record starts with 4 + 18 bytes of name,
            // followed by a 4-byte length and the file's bytes.
            zipStream.Write(BitConverter.GetBytes(nameChars.Length), 0, 4);
            foreach (char c in nameChars)
            {
                zipStream.Write(BitConverter.GetBytes(c), 0, 2);
            }

            byte[] bytes = File.ReadAllBytes(Path.Combine(sourceDirectory, fileName));

            zipStream.Write(BitConverter.GetBytes(bytes.Length),0, 4);
            zipStream.Write(bytes, 0, bytes.Length);
        }

    }
}
