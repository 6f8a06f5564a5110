// Part of the engine stand-in: WWWForm, a form body built as Unity builds it (url-encoded, or multipart once a file is added).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<string> fieldNames = new List<string>();
        readonly List<byte[]> values = new List<byte[]>();
        readonly List<string> fileNames = new List<string>();
        readonly List<string> types = new List<string>();
        readonly string boundary;
        bool containsFiles;

        public WWWForm()
        {
            const string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            System.Random random = new System.Random();
            char[] b = new char[40];
            for (int i = 0; i < b.Length; i++)
                b[i] = chars[random.Next(chars.Length)];
            boundary = new string(b);
        }

        public void AddField(string fieldName, string value)
        {
            AddField(fieldName, value, Encoding.UTF8);
        }

        public void AddField(string fieldName, string value, Encoding e)
        {
            fieldNames.Add(fieldName);
            values.Add(e.GetBytes(value ?? ""));
            fileNames.Add(null);
            types.Add("text/plain; charset=\"" + e.WebName + "\"");
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            containsFiles = true;
            bool png = contents.Length > 8 && contents[0] == 0x89 && contents[1] == 'P' && contents[2] == 'N' && contents[3] == 'G';
            fieldNames.Add(fieldName);
            values.Add(contents);
            fileNames.Add(fileName ?? fieldName + ".dat");
            types.Add(mimeType ?? (png ? "image/png" : "application/octet-stream"));
        }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> result = new Dictionary<string, string>();
                result["Content-Type"] = containsFiles ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded";
                return result;
            }
        }

        public byte[] data
        {
            get
            {
                MemoryStream stream = new MemoryStream();
                for (int i = 0; i < fieldNames.Count; i++)
                {
                    if (containsFiles)
                    {
                        string head = "--" + boundary + "\r\nContent-Type: " + types[i] + "\r\nContent-disposition: form-data; name=\"" + fieldNames[i] + "\""
                            + (fileNames[i] != null ? "; filename=\"" + fileNames[i] + "\"" : "") + "\r\n\r\n";
                        Write(stream, Encoding.UTF8.GetBytes(head));
                        Write(stream, values[i]);
                        Write(stream, Encoding.UTF8.GetBytes("\r\n"));
                    }
                    else
                    {
                        if (i > 0)
                            stream.WriteByte((byte)'&');
                        Write(stream, UrlEncode(Encoding.UTF8.GetBytes(fieldNames[i])));
                        stream.WriteByte((byte)'=');
                        Write(stream, UrlEncode(values[i]));
                    }
                }
                if (containsFiles)
                    Write(stream, Encoding.UTF8.GetBytes("--" + boundary + "--\r\n"));
                return stream.ToArray();
            }
        }

        static byte[] UrlEncode(byte[] bytes)
        {
            return WebUtility.UrlEncodeToBytes(bytes, 0, bytes.Length);
        }

        static void Write(Stream stream, byte[] bytes)
        {
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
