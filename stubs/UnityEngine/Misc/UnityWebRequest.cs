// Part of the engine stand-in: UnityWebRequest, real HTTP through one shared HttpClient on a worker task (file:// reads the file).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError
        }

        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = Timeout.InfiniteTimeSpan };

        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string> responseHeaders;
        readonly CancellationTokenSource abort = new CancellationTokenSource();
        UnityWebRequestAsyncOperation operation;
        volatile Result state;

        public string url { get; set; }
        public string method { get; set; } = "GET";
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public int timeout { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public float downloadProgress { get; private set; }
        public float uploadProgress { get; private set; }
        public ulong downloadedBytes { get; private set; }
        public bool isDone => state != Result.InProgress;
        public Result result => state;
        public bool isNetworkError => state == Result.ConnectionError || state == Result.DataProcessingError;
        public bool isHttpError => state == Result.ProtocolError;

        public UnityWebRequest()
        {
        }

        public UnityWebRequest(string url)
        {
            this.url = url;
        }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null);
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            byte[] data = formData.data;
            UnityWebRequest request = new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), data.Length > 0 ? new UploadHandlerRaw(data) : null);
            foreach (KeyValuePair<string, string> header in formData.headers)
                request.SetRequestHeader(header.Key, header.Value);
            return request;
        }

        public static UnityWebRequest Post(string uri, string postData)
        {
            byte[] data = System.Text.Encoding.UTF8.GetBytes(Uri.EscapeDataString(postData));
            UploadHandlerRaw upload = new UploadHandlerRaw(data) { contentType = "application/x-www-form-urlencoded" };
            return new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), upload);
        }

        public static UnityWebRequest Put(string uri, byte[] bodyData)
        {
            return new UnityWebRequest(uri, "PUT", new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
        }

        public static UnityWebRequest Put(string uri, string bodyData)
        {
            return Put(uri, System.Text.Encoding.UTF8.GetBytes(bodyData));
        }

        public void SetRequestHeader(string name, string value)
        {
            requestHeaders[name] = value;
        }

        public string GetRequestHeader(string name)
        {
            return requestHeaders.TryGetValue(name, out string value) ? value : null;
        }

        public string GetResponseHeader(string name)
        {
            Dictionary<string, string> headers = GetResponseHeaders();
            return headers != null && headers.TryGetValue(name, out string value) ? value : null;
        }

        public Dictionary<string, string> GetResponseHeaders()
        {
            return isDone ? responseHeaders : null;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null)
                throw new InvalidOperationException("UnityWebRequest has already been sent; its request cannot be sent again.");
            operation = new UnityWebRequestAsyncOperation();
            operation.webRequest = this;
            Task.Run(Run);
            return operation;
        }

        public void Abort()
        {
            abort.Cancel();
        }

        public void Dispose()
        {
            if (operation != null && !isDone)
                Abort();
            downloadHandler?.Dispose();
            uploadHandler?.Dispose();
        }

        async Task Run()
        {
            Result outcome = Result.Success;
            try
            {
                byte[] body;
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    string path = url.Substring("file://".Length);
                    body = File.ReadAllBytes(File.Exists(path) ? path : Uri.UnescapeDataString(path));
                    responseCode = 200;
                    responseHeaders = new Dictionary<string, string>();
                }
                else
                {
                    body = await Exchange();
                    if (responseCode >= 400)
                        outcome = Result.ProtocolError;
                }
                uploadProgress = 1;
                downloadedBytes = (ulong)body.Length;
                downloadHandler?.Receive(body);
            }
            catch (Exception e)
            {
                // This stub never produces DataProcessingError. A failure inside the download
                // handler's Receive, such as a failed file write, also lands here as
                // ConnectionError with the "Cannot connect" message, whereas Unity reports handler
                // failures as DataProcessingError.
                outcome = Result.ConnectionError;
                error = abort.IsCancellationRequested ? "Request aborted" : e is OperationCanceledException ? "Request timeout" : "Cannot connect to destination host";
            }
            downloadProgress = 1;
            state = outcome;
            operation.progress = 1;
            operation.isDone = true;
        }

        async Task<byte[]> Exchange()
        {
            using HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), HttpRedirect.Apply(url));
            if (uploadHandler != null)
            {
                message.Content = new ByteArrayContent(uploadHandler.data ?? new byte[0]);
                message.Content.Headers.TryAddWithoutValidation("Content-Type", GetRequestHeader("Content-Type") ?? uploadHandler.contentType ?? "application/octet-stream");
            }
            foreach (KeyValuePair<string, string> header in requestHeaders.Where(h => !h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)))
                if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value))
                    message.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);

            using CancellationTokenSource cancel = CancellationTokenSource.CreateLinkedTokenSource(abort.Token);
            if (timeout > 0)
                cancel.CancelAfter(timeout * 1000);

            using HttpResponseMessage response = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, cancel.Token);
            uploadProgress = 1;
            responseCode = (long)response.StatusCode;
            responseHeaders = response.Headers.Concat(response.Content.Headers)
                .ToDictionary(h => h.Key, h => string.Join(", ", h.Value), StringComparer.OrdinalIgnoreCase);
            if (responseCode >= 400)
                error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;

            long? length = response.Content.Headers.ContentLength;
            using Stream stream = await response.Content.ReadAsStreamAsync(cancel.Token);
            MemoryStream received = new MemoryStream();
            byte[] buffer = new byte[81920];
            int count;
            while ((count = await stream.ReadAsync(buffer, 0, buffer.Length, cancel.Token)) > 0)
            {
                received.Write(buffer, 0, count);
                downloadedBytes = (ulong)received.Length;
                if (length > 0)
                {
                    downloadProgress = Math.Min(1f, (float)received.Length / length.Value);
                    operation.progress = downloadProgress;
                }
            }
            return received.ToArray();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    // The one address rule of the stand-in: a set server (EngineHost.ServerUrl, else APP_SERVER_URL) takes the scheme,
    // host and port of every http(s) request; without one only this machine may be called.
    internal static class HttpRedirect
    {
        public static string Apply(string url)
        {
            string server = string.IsNullOrEmpty(EngineHost.ServerUrl) ? Environment.GetEnvironmentVariable("APP_SERVER_URL") : EngineHost.ServerUrl;
            Uri uri = new Uri(url);
            if (string.IsNullOrEmpty(server))
            {
                if (!uri.IsLoopback)
                    throw new HttpRequestException("Cannot resolve destination host");
                return url;
            }
            return new Uri(server).GetLeftPart(UriPartial.Authority) + uri.PathAndQuery;
        }
    }
}
