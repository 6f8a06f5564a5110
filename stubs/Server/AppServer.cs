// App server stand-in: the app's server (api/get?method=..., stored files) and its licence server, on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

// Answers {"Code","Message","Data"} from what it was sent and holds. Ids go out as strings, as the app
// reads them with .str. The licence endpoints always refuse.
public partial class AppServer
{
    HttpListener listener;
    readonly object sync = new object();
    readonly string dataFolder;
    static readonly JsonSerializerOptions plainText = new JsonSerializerOptions() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public int Port { get; private set; }
    public string Url { get { return "http://127.0.0.1:" + Port; } }
    public List<ReceivedRequest> Requests = new List<ReceivedRequest>();

    public AppServer(string dataFolder = null)
    {
        this.dataFolder = dataFolder;
    }

    public void Start(int port = 0)
    {
        if (port == 0)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        Port = port;
        listener = new HttpListener();
        listener.Prefixes.Add(Url + "/");
        listener.Start();
        Task.Run(Listen);
    }

    public void Stop()
    {
        if (listener == null)
            return;
        listener.Stop();
        listener.Close();
        listener = null;
    }

    async Task Listen()
    {
        HttpListener l = listener;
        while (l.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await l.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }
            _ = Task.Run(() => Handle(context));
        }
    }

    void Handle(HttpListenerContext context)
    {
        try
        {
            ReceivedRequest request = Read(context.Request);
            byte[] answer;
            string contentType = "application/json; charset=utf-8";
            int status = 200;
            lock (sync)
            {
                Requests.Add(request);
                if (request.Method != null)
                    answer = Encoding.UTF8.GetBytes(Call(request).ToJsonString(plainText));
                else
                {
                    answer = GetFile(request.Path);
                    contentType = ContentType(request.Path);
                    if (answer == null)
                    {
                        status = 404;
                        answer = Encoding.UTF8.GetBytes("Nie ma takiego pliku.");
                        contentType = "text/plain; charset=utf-8";
                    }
                }
            }
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = answer.Length;
            context.Response.OutputStream.Write(answer, 0, answer.Length);
            context.Response.Close();
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("AppServer: " + e);
            try
            {
                context.Response.StatusCode = 500;
                context.Response.Close();
            }
            catch (Exception)
            {
            }
        }
    }

    static ReceivedRequest Read(HttpListenerRequest http)
    {
        ReceivedRequest request = new ReceivedRequest();
        request.HttpMethod = http.HttpMethod;
        request.Path = WebUtility.UrlDecode(http.Url.AbsolutePath);
        if (request.Path.EndsWith("api/get"))
            request.Method = http.QueryString["method"] ?? "";
        MemoryStream body = new MemoryStream();
        http.InputStream.CopyTo(body);
        request.ParseBody(http.ContentType, body.ToArray());
        return request;
    }

    JsonObject Call(ReceivedRequest r)
    {
        switch (r.Method)
        {
            case "GetMyInfo": return GetMyInfo(r);
            case "GetMyFriends": return GetMyFriends(r);
            case "DeleteFriend": return DeleteFriend(r);
            case "GetAllClients": return GetAllClients(r);
            case "ChangeName": return ChangeName(r);
            case "AddAvatar": return AddAvatar(r);
            case "GetMyConversations": return GetMyConversations(r);
            case "GetMessagesFromConversation": return GetMessagesFromConversation(r);
            case "AddMessage": return AddMessage(r);
            case "ForceDeleteMessage": return ForceDeleteMessage(r);
            case "CheckForNewMessage": return CheckForNewMessage(r);
            case "GetMyResources": return GetMyResources(r);
            case "AddSingleResource": return AddSingleResource(r);
            case "AddComplexResource": return AddComplexResource(r);
            case "Statistics": return ReceiveStatistics(r);
            case "CheckSerial":
            case "AddDataAfterRegister":
            case "FreeLicense":
                return Answer(400, "Licencja nie została potwierdzona przez serwer licencji.");
        }
        // Any other method, the licence checks included, is refused.
        return Answer(400, "Nieznana metoda: " + r.Method);
    }

    static JsonObject Answer(int code, string message, JsonNode data = null)
    {
        return new JsonObject() { ["Code"] = code, ["Message"] = message, ["Data"] = data };
    }

    static string ContentType(string path)
    {
        switch (Path.GetExtension(path).ToLowerInvariant())
        {
            case ".png": return "image/png";
            case ".jpg":
            case ".jpeg": return "image/jpeg";
            case ".json": return "application/json";
            default: return "application/octet-stream";
        }
    }
}
