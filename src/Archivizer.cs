/*
 * Packs parts of a folder (files, and folders with everything in them) together with a header of
 * named values into one gzip file, and unpacks it again. Backups and the cloud packages use it.
 * The work runs on a worker thread; progress, the header check and done come on the main thread.
 *
 * Inside the gzip stream (integers are 32-bit little-endian; a text is its length in UTF-16 units
 * followed by those units, as ZipTool writes names):
 *   header:  count, then per value: name (text), type (one byte, System.TypeCode), value (text,
 *            invariant culture; "" for null). Unpacking converts it back to that type, so an int
 *            comes back as an int and a string as a string.
 *   entries: count, then per entry: path relative to the packed folder (text, '/' between
 *            folders), length, and that many bytes; length -1 marks a folder (no bytes).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using UnityEngine;

namespace PELVIREX
{
    public class ArchiveHeader
    {
        public Dictionary<string, object> parameters;

        public ArchiveHeader(Dictionary<string, object> parameters)
        {
            this.parameters = parameters;
        }
    }

    public static class Archivizer
    {
        // Set by the worker, read by the main thread each frame to report progress.
        class Job
        {
            public volatile string step;
            public bool finished;
        }

        // done gets true, or false when the archive could not be written (a partial file is removed).
        // Without inBackground the work runs at once on the calling thread.
        public static void PackArchive(Dictionary<string, object> header, string rootFolder, string[] parts, string outFile, StringMethod progress, ObjectMethod done, bool inBackground)
        {
            Job job = new Job();
            ObjectMethod failed = (e) =>
            {
                if (File.Exists(outFile))
                    File.Delete(outFile);
                Finish(job, done, false);
            };

            if (!inBackground)
            {
                try
                {
                    Pack(header, rootFolder, parts, outFile, job);
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                    failed(e);
                    return;
                }
                Finish(job, done, true);
                return;
            }

            Report(job, progress);
            Async.OperationToDo((o) =>
            {
                Pack(header, rootFolder, parts, outFile, job);
                return true;
            }, null, (result) => Finish(job, done, result), failed);
        }

        // headerCheck is asked with the archive's header; when it answers true the archive is refused
        // and nothing is restored (View_Backups answers true for another user's backup). done gets the
        // ArchiveHeader, or null when the archive is refused or cannot be read.
        public static void UnpackArchive(string file, string destFolder, StringMethod progress, ObjectMethod done, Func<Dictionary<string, object>, bool> headerCheck)
        {
            Job job = new Job();
            ObjectMethod failed = (e) => Finish(job, done, null);

            Async.OperationToDo((o) =>
            {
                using (BinaryReader reader = Open(file))
                    return ReadHeader(reader);
            }, null, (header) =>
            {
                Dictionary<string, object> parameters = header as Dictionary<string, object>;
                if (headerCheck != null && headerCheck(parameters))
                {
                    Finish(job, done, null);
                    return;
                }

                Report(job, progress);
                Async.OperationToDo((o) =>
                {
                    Unpack(file, destFolder, job);
                    return new ArchiveHeader(parameters);
                }, null, (result) => Finish(job, done, result), failed);
            }, failed);
        }

        static void Pack(Dictionary<string, object> header, string rootFolder, string[] parts, string outFile, Job job)
        {
            List<string> entries = new List<string>();
            foreach (string part in parts.Distinct())
            {
                string path = Path.Combine(rootFolder, part);
                if (File.Exists(path))
                    entries.Add(path);
                else if (Directory.Exists(path))
                {
                    entries.Add(path);
                    entries.AddRange(Directory.GetFileSystemEntries(path, "*", SearchOption.AllDirectories));
                }
            }

            string folder = Path.GetDirectoryName(outFile);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);

            using (FileStream stream = new FileStream(outFile, FileMode.Create, FileAccess.Write, FileShare.None))
            using (GZipStream zip = new GZipStream(stream, CompressionMode.Compress))
            using (BinaryWriter writer = new BinaryWriter(zip))
            {
                writer.Write(header.Count);
                foreach (KeyValuePair<string, object> pair in header)
                {
                    WriteText(writer, pair.Key);
                    writer.Write((byte)Convert.GetTypeCode(pair.Value));
                    WriteText(writer, Convert.ToString(pair.Value, CultureInfo.InvariantCulture) ?? "");
                }

                writer.Write(entries.Count);
                foreach (string path in entries)
                {
                    string relative = Path.GetRelativePath(rootFolder, path).Replace('\\', '/');
                    job.step = relative;
                    WriteText(writer, relative);
                    if (Directory.Exists(path))
                    {
                        writer.Write(-1);
                    }
                    else
                    {
                        byte[] bytes = File.ReadAllBytes(path);
                        writer.Write(bytes.Length);
                        writer.Write(bytes);
                    }
                }
            }
        }

        static void Unpack(string file, string destFolder, Job job)
        {
            using (BinaryReader reader = Open(file))
            {
                ReadHeader(reader);
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    string relative = ReadText(reader);
                    job.step = relative;
                    string path = IO.PathInFolder(destFolder, relative);
                    int length = reader.ReadInt32();
                    if (length < 0)
                    {
                        Directory.CreateDirectory(path);
                    }
                    else
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                        File.WriteAllBytes(path, ReadBytes(reader, length));
                    }
                }
            }
        }

        static BinaryReader Open(string file)
        {
            return new BinaryReader(new GZipStream(File.OpenRead(file), CompressionMode.Decompress));
        }

        static Dictionary<string, object> ReadHeader(BinaryReader reader)
        {
            Dictionary<string, object> header = new Dictionary<string, object>();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                string name = ReadText(reader);
                TypeCode type = (TypeCode)reader.ReadByte();
                string value = ReadText(reader);
                header[name] = type == TypeCode.Empty ? null : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            return header;
        }

        static void WriteText(BinaryWriter writer, string text)
        {
            writer.Write(text.Length);
            writer.Write(Encoding.Unicode.GetBytes(text));
        }

        static string ReadText(BinaryReader reader)
        {
            return Encoding.Unicode.GetString(ReadBytes(reader, reader.ReadInt32() * 2));
        }

        static byte[] ReadBytes(BinaryReader reader, int length)
        {
            byte[] bytes = reader.ReadBytes(length);
            if (bytes.Length < length)
                throw new EndOfStreamException();
            return bytes;
        }

        // Passes the worker's current entry to progress once a frame until the job is finished.
        static void Report(Job job, StringMethod progress)
        {
            if (progress == null)
                return;

            string reported = null;
            CommonManager.Coroutine(() =>
            {
                if (job.finished)
                    return false;
                string step = job.step;
                if (step != null && step != reported)
                {
                    reported = step;
                    progress(step);
                }
                return true;
            });
        }

        static void Finish(Job job, ObjectMethod done, object result)
        {
            job.finished = true;
            if (done != null)
                done(result);
        }
    }
}
