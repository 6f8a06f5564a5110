// App server stand-in: one request as the server received it, with its form (url-encoded or multipart) parsed.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

public class ReceivedRequest
{
    public class FormFile
    {
        public string FileName;
        public string ContentType;
        public byte[] Data;
    }

    public string HttpMethod;
    public string Path;
    // The api method (query "method"), or null for a file download.
    public string Method;
    public Dictionary<string, List<string>> Fields = new Dictionary<string, List<string>>();
    public Dictionary<string, FormFile> Files = new Dictionary<string, FormFile>();

    // The first value of the field, or null.
    public string Field(string name)
    {
        List<string> values;
        return Fields.TryGetValue(name, out values) && values.Count > 0 ? values[0] : null;
    }

    public List<string> FieldValues(string name)
    {
        List<string> values;
        return Fields.TryGetValue(name, out values) ? values : new List<string>();
    }

    public FormFile File(string name)
    {
        FormFile file;
        return Files.TryGetValue(name, out file) ? file : null;
    }

    void AddField(string name, string value)
    {
        if (!Fields.ContainsKey(name))
            Fields.Add(name, new List<string>());
        Fields[name].Add(value);
    }

    public void ParseBody(string contentType, byte[] body)
    {
        if (body.Length == 0 || contentType == null)
            return;
        if (contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
            ParseMultipart(HeaderParameter(contentType, "boundary"), body);
        else if (contentType.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
            ParseUrlEncoded(Encoding.UTF8.GetString(body));
    }

    public void ParseUrlEncoded(string text)
    {
        foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = pair.IndexOf('=');
            string name = eq < 0 ? pair : pair.Substring(0, eq);
            string value = eq < 0 ? "" : pair.Substring(eq + 1);
            AddField(WebUtility.UrlDecode(name), WebUtility.UrlDecode(value));
        }
    }

    void ParseMultipart(string boundary, byte[] body)
    {
        if (string.IsNullOrEmpty(boundary))
            return;
        byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
        byte[] headerEnd = Encoding.ASCII.GetBytes("\r\n\r\n");
        int pos = IndexOf(body, delimiter, 0);
        while (pos >= 0)
        {
            int start = pos + delimiter.Length;
            // "--" after the delimiter closes the body.
            if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-')
                break;
            start += 2;
            int next = IndexOf(body, delimiter, start);
            if (next < 0)
                break;
            int headersEnd = IndexOf(body, headerEnd, start);
            if (headersEnd < 0 || headersEnd > next)
                break;
            string headers = Encoding.UTF8.GetString(body, start, headersEnd - start);
            int dataStart = headersEnd + headerEnd.Length;
            int dataEnd = next - 2;
            byte[] data = new byte[Math.Max(0, dataEnd - dataStart)];
            Array.Copy(body, dataStart, data, 0, data.Length);
            AddPart(headers, data);
            pos = next;
        }
    }

    void AddPart(string headers, byte[] data)
    {
        string disposition = null, type = null;
        foreach (string line in headers.Split("\r\n"))
        {
            int colon = line.IndexOf(':');
            if (colon < 0)
                continue;
            string header = line.Substring(0, colon).Trim();
            if (header.Equals("Content-Disposition", StringComparison.OrdinalIgnoreCase))
                disposition = line.Substring(colon + 1);
            else if (header.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                type = line.Substring(colon + 1).Trim();
        }
        if (disposition == null)
            return;
        string name = HeaderParameter(disposition, "name");
        string fileName = HeaderParameter(disposition, "filename");
        if (fileName != null)
            Files[name] = new FormFile() { FileName = fileName, ContentType = type, Data = data };
        else
            AddField(name, Encoding.UTF8.GetString(data));
    }

    static string HeaderParameter(string header, string parameter)
    {
        foreach (string part in header.Split(';'))
        {
            string p = part.Trim();
            if (!p.StartsWith(parameter + "=", StringComparison.OrdinalIgnoreCase))
                continue;
            string value = p.Substring(parameter.Length + 1);
            return value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"' ? value.Substring(1, value.Length - 2) : value;
        }
        return null;
    }

    static int IndexOf(byte[] data, byte[] pattern, int from)
    {
        for (int i = from; i <= data.Length - pattern.Length; i++)
        {
            int j = 0;
            while (j < pattern.Length && data[i + j] == pattern[j])
                j++;
            if (j == pattern.Length)
                return i;
        }
        return -1;
    }
}
