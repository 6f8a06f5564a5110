// App server stand-in: what the server holds (users, friendships, messages, resources, files, statistics).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

public partial class AppServer
{
    public class User
    {
        public int Id;
        public string Login;
        public string Name;
        public string FriendKey;
        // File name under files/contacts/, empty without an avatar.
        public string Avatar = "";
        public string OneSignal = "";
        public HashSet<int> Friends = new HashSet<int>();
    }

    public class Message
    {
        public int Id;
        public int From;
        public int To;
        public string Type = "";
        public string Title = "";
        public string Content = "";
        public string Date;
        // The url handed out for the attached picture (files/messages/...), empty without one.
        public string File = "";
        public string StoredFile = "";
        public List<int> ResourceIds = new List<int>();
    }

    public class Resource
    {
        public int Id;
        public int Owner;
        public string Name;
        public string Description;
        public string Type;
        public long Size;
        public List<ResourceFile> Files = new List<ResourceFile>();
    }

    public class ResourceFile
    {
        public int Type;
        public string Url;
        public string FileName;
        public string FileType;
    }

    public class Statistic
    {
        public int User;
        public string Action;
        // The message as sent: text, or JSON text when it was JSON.
        public string Message;
        public string Time;
    }

    public Dictionary<int, User> Users = new Dictionary<int, User>();
    public List<Message> Messages = new List<Message>();
    public List<Resource> Resources = new List<Resource>();
    public List<Statistic> Statistics = new List<Statistic>();
    // Stored files by the url handed out ("files/...").
    public Dictionary<string, byte[]> StoredFiles = new Dictionary<string, byte[]>();
    // Cloud space of each user, in bytes: resources and message pictures count.
    public long MaxSpace = 100L * 1024 * 1024;

    int lastMessageId;
    int lastResourceId;

    public User AddUser(int id, string login, string name, string friendKey = null)
    {
        lock (sync)
        {
            User user = new User() { Id = id, Login = login, Name = name, FriendKey = friendKey ?? Guid.NewGuid().ToString("N").Substring(0, 8) };
            Users[id] = user;
            return user;
        }
    }

    public void AddFriendship(int a, int b)
    {
        lock (sync)
        {
            Users[a].Friends.Add(b);
            Users[b].Friends.Add(a);
        }
    }

    User FindUser(string id)
    {
        int i;
        User user;
        return int.TryParse(id, out i) && Users.TryGetValue(i, out user) ? user : null;
    }

    long UsedSpace(int user)
    {
        long used = Resources.Where(r => r.Owner == user).Sum(r => r.Size);
        foreach (string file in Messages.Where(m => m.From == user && m.StoredFile != "").Select(m => m.StoredFile).Distinct())
            used += StoredFiles[file].Length;
        return used;
    }

    void StoreFile(string url, byte[] data)
    {
        StoredFiles[url] = data;
        if (dataFolder == null)
            return;
        string path = Path.Combine(dataFolder, url);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, data);
    }

    void DeleteFile(string url)
    {
        StoredFiles.Remove(url);
        if (dataFolder != null && File.Exists(Path.Combine(dataFolder, url)))
            File.Delete(Path.Combine(dataFolder, url));
    }

    // The stored file whose url the path ends with (any prefix before "files/").
    byte[] GetFile(string path)
    {
        int i = path.IndexOf("files/");
        byte[] data;
        return i >= 0 && StoredFiles.TryGetValue(path.Substring(i), out data) ? data : null;
    }

    static string SafeFileName(string name)
    {
        StringBuilder safe = new StringBuilder();
        foreach (char c in Path.GetFileName(name ?? ""))
            safe.Append(char.IsAsciiLetterOrDigit(c) || c == '.' || c == '-' || c == '_' ? c : '_');
        return safe.Length > 0 ? safe.ToString() : "file";
    }
}
