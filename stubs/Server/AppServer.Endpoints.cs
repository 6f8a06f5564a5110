// App server stand-in: the api methods, each answering from the form it was sent and what the server holds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

public partial class AppServer
{
    static JsonArray JArray(IEnumerable<JsonNode> items)
    {
        return new JsonArray(items.ToArray());
    }

    static int IntField(ReceivedRequest r, string name, int otherwise)
    {
        int i;
        return int.TryParse(r.Field(name), out i) ? i : otherwise;
    }

    static JsonObject NoUser()
    {
        return Answer(400, "Nie ma takiego użytkownika.");
    }

    JsonObject GetMyInfo(ReceivedRequest r)
    {
        User user = Users.Values.FirstOrDefault(u => u.Login == r.Field("login"));
        if (user == null)
            return Answer(400, "Nie znaleziono użytkownika o podanym loginie.");
        return Answer(200, "OK", new JsonObject()
        {
            ["id"] = user.Id.ToString(), ["login"] = user.Login, ["name"] = user.Name, ["friend_key"] = user.FriendKey
        });
    }

    JsonObject Contact(User user)
    {
        return new JsonObject() { ["id"] = user.Id.ToString(), ["name"] = user.Name, ["avatar"] = user.Avatar, ["onesignal"] = user.OneSignal };
    }

    JsonObject GetMyFriends(ReceivedRequest r)
    {
        User user = FindUser(r.Field("cid"));
        if (user == null)
            return NoUser();
        return Answer(100, "OK", JArray(user.Friends.OrderBy(id => id).Select(id => Contact(Users[id]))));
    }

    JsonObject GetAllClients(ReceivedRequest r)
    {
        User user = FindUser(r.Field("id"));
        if (user == null)
            return NoUser();
        return Answer(100, "OK", JArray(Users.Values.Where(u => u != user).OrderBy(u => u.Id).Select(u => Contact(u))));
    }

    JsonObject DeleteFriend(ReceivedRequest r)
    {
        User friend = FindUser(r.Field("cid1"));
        User user = FindUser(r.Field("cid2"));
        if (friend == null || user == null)
            return NoUser();
        if (!user.Friends.Contains(friend.Id))
            return Answer(400, "Ten użytkownik nie jest twoim przyjacielem.");
        user.Friends.Remove(friend.Id);
        friend.Friends.Remove(user.Id);
        return Answer(200, "Usunięto przyjaciela.");
    }

    JsonObject ChangeName(ReceivedRequest r)
    {
        User user = FindUser(r.Field("id"));
        if (user == null)
            return NoUser();
        if (string.IsNullOrWhiteSpace(r.Field("name")))
            return Answer(400, "Nazwa nie może być pusta.");
        user.Name = r.Field("name");
        return Answer(200, "Zmieniono nazwę.");
    }

    JsonObject AddAvatar(ReceivedRequest r)
    {
        User user = FindUser(r.Field("id"));
        if (user == null)
            return NoUser();
        ReceivedRequest.FormFile photo = r.File("photo");
        if (photo == null || photo.Data.Length == 0)
            return Answer(400, "Brak zdjęcia.");
        user.Avatar = user.Id + ".png";
        StoreFile("files/contacts/" + user.Avatar, photo.Data);
        return Answer(200, "Zapisano awatar.", new JsonObject() { ["avatar"] = user.Avatar });
    }

    IEnumerable<Message> Conversation(int a, int b)
    {
        return Messages.Where(m => (m.From == a && m.To == b) || (m.From == b && m.To == a));
    }

    JsonObject GetMyConversations(ReceivedRequest r)
    {
        User user = FindUser(r.Field("id"));
        if (user == null)
            return NoUser();
        HashSet<int> partners = new HashSet<int>(user.Friends);
        foreach (Message m in Messages.Where(m => m.From == user.Id || m.To == user.Id))
            partners.Add(m.From == user.Id ? m.To : m.From);
        partners.Remove(user.Id);
        // The latest conversation first.
        var conversations = partners.Where(Users.ContainsKey)
            .Select(id => new { partner = Users[id], messages = Conversation(user.Id, id).ToList() })
            .OrderByDescending(c => c.messages.Count > 0 ? c.messages.Max(m => m.Id) : 0).ThenBy(c => c.partner.Id);
        return Answer(100, "OK", JArray(conversations.Select(c => new JsonObject()
        {
            ["id"] = c.partner.Id.ToString(), ["client"] = c.partner.Name, ["counter"] = c.messages.Count.ToString(),
            ["avatar"] = c.partner.Avatar, ["onesignal"] = c.partner.OneSignal
        })));
    }

    JsonObject MessageJson(Message m)
    {
        User sender;
        Users.TryGetValue(m.From, out sender);
        return new JsonObject()
        {
            ["id"] = m.Id.ToString(), ["title"] = m.Title, ["content"] = m.Content, ["date"] = m.Date,
            ["from_user"] = sender != null ? sender.Name : "", ["from_user_id"] = m.From.ToString(), ["to_user_id"] = m.To.ToString(),
            ["type"] = m.Type, ["sentenceFile"] = m.File,
            ["resources"] = JArray(m.ResourceIds.Select(id => Resources.FirstOrDefault(res => res.Id == id)).Where(res => res != null).Select(ResourceJson))
        };
    }

    // The newest message first; counter skips that many, range is the page size.
    JsonObject GetMessagesFromConversation(ReceivedRequest r)
    {
        User from = FindUser(r.Field("from"));
        User to = FindUser(r.Field("to"));
        if (from == null || to == null)
            return NoUser();
        IEnumerable<Message> page = Conversation(from.Id, to.Id).OrderByDescending(m => m.Id)
            .Skip(IntField(r, "counter", 0)).Take(IntField(r, "range", 10));
        return Answer(100, "OK", JArray(page.Select(MessageJson)));
    }

    // Two forms: from_user + to_user[] (+ resources[], file), or id + to_user (+ type).
    JsonObject AddMessage(ReceivedRequest r)
    {
        User sender = FindUser(r.Field("from_user") ?? r.Field("id"));
        if (sender == null)
            return NoUser();
        List<User> recipients = r.FieldValues("to_user[]").Concat(r.FieldValues("to_user")).Select(FindUser).ToList();
        if (recipients.Count == 0 || recipients.Contains(null))
            return Answer(400, "Nie ma takiego odbiorcy.");
        List<int> resources = new List<int>();
        foreach (string id in r.FieldValues("resources[]"))
        {
            Resource res = Resources.FirstOrDefault(x => x.Id.ToString() == id);
            if (res == null)
                return Answer(400, "Nie ma takiego zasobu.");
            resources.Add(res.Id);
        }
        ReceivedRequest.FormFile file = r.File("file");
        if (file != null && UsedSpace(sender.Id) + file.Data.Length > MaxSpace)
            return Answer(-1, "Brak wolnego miejsca w chmurze.");

        string url = "", stored = "";
        if (file != null)
        {
            // Without an extension the app asks for url + ".dat".
            string extension = Path.GetExtension(file.FileName ?? "");
            url = "files/messages/" + (lastMessageId + 1) + extension;
            stored = extension == "" ? url + ".dat" : url;
            StoreFile(stored, file.Data);
        }
        JsonArray ids = new JsonArray();
        foreach (User to in recipients)
        {
            Message m = new Message()
            {
                Id = ++lastMessageId, From = sender.Id, To = to.Id, Type = r.Field("type") ?? "", Title = r.Field("title") ?? "",
                Content = r.Field("content") ?? "", Date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), File = url, StoredFile = stored,
                ResourceIds = new List<int>(resources)
            };
            Messages.Add(m);
            ids.Add(m.Id.ToString());
        }
        return Answer(200, "Wiadomość wysłana.", ids);
    }

    JsonObject ForceDeleteMessage(ReceivedRequest r)
    {
        Message m = Messages.FirstOrDefault(x => x.Id.ToString() == r.Field("id"));
        if (m == null)
            return Answer(400, "Nie ma takiej wiadomości.");
        Messages.Remove(m);
        if (m.StoredFile != "" && !Messages.Any(x => x.StoredFile == m.StoredFile))
            DeleteFile(m.StoredFile);
        return Answer(200, "Usunięto wiadomość.");
    }

    // Messages to the user newer than last_message, oldest first.
    JsonObject CheckForNewMessage(ReceivedRequest r)
    {
        User user = FindUser(r.Field("user"));
        if (user == null)
            return NoUser();
        int last = IntField(r, "last_message", 0);
        return Answer(100, "OK", JArray(Messages.Where(m => m.To == user.Id && m.Id > last).OrderBy(m => m.Id)
            .Select(m => new JsonObject() { ["id"] = m.Id.ToString(), ["from_user"] = m.From.ToString() })));
    }

    static JsonObject ResourceJson(Resource res)
    {
        return new JsonObject()
        {
            ["id"] = res.Id.ToString(), ["name"] = res.Name, ["description"] = res.Description, ["type"] = res.Type,
            ["size"] = res.Size.ToString(), ["owner"] = res.Owner.ToString(),
            ["files"] = JArray(res.Files.Select(f => new JsonObject() { ["type"] = f.Type.ToString(), ["url"] = f.Url, ["fileName"] = f.FileName }))
        };
    }

    JsonObject GetMyResources(ReceivedRequest r)
    {
        User user = FindUser(r.Field("id"));
        if (user == null)
            return NoUser();
        return Answer(100, "OK", JArray(Resources.Where(res => res.Owner == user.Id).OrderBy(res => res.Id).Select(ResourceJson)));
    }

    JsonObject AddSingleResource(ReceivedRequest r)
    {
        ReceivedRequest.FormFile file = r.File("resource");
        if (file == null)
            return Answer(400, "Brak pliku zasobu.");
        return AddResource(r, new List<(ReceivedRequest.FormFile, string, string)>() { (file, r.Field("fileName"), r.Field("fileType")) });
    }

    JsonObject AddComplexResource(ReceivedRequest r)
    {
        var files = new List<(ReceivedRequest.FormFile, string, string)>();
        for (int i = 0; r.File("files[" + i + "][resource]") != null; i++)
            files.Add((r.File("files[" + i + "][resource]"), r.Field("files[" + i + "][fileName]"), r.Field("files[" + i + "][fileType]")));
        if (files.Count == 0)
            return Answer(400, "Brak plików zasobu.");
        return AddResource(r, files);
    }

    JsonObject AddResource(ReceivedRequest r, List<(ReceivedRequest.FormFile file, string fileName, string fileType)> files)
    {
        User user = FindUser(r.Field("id"));
        if (user == null)
            return NoUser();
        long size;
        if (!long.TryParse(r.Field("resourceSize"), out size))
            size = files.Sum(f => (long)f.file.Data.Length);
        if (UsedSpace(user.Id) + size > MaxSpace)
            return Answer(-1, "Brak wolnego miejsca w chmurze.");

        Resource res = new Resource()
        {
            Id = ++lastResourceId, Owner = user.Id, Name = r.Field("name") ?? "", Description = r.Field("description") ?? "",
            Type = r.Field("type") ?? "", Size = size
        };
        for (int i = 0; i < files.Count; i++)
        {
            string fileName = files[i].fileName ?? files[i].file.FileName;
            string url = "files/resources/" + res.Id + "/" + i + "_" + SafeFileName(fileName);
            StoreFile(url, files[i].file.Data);
            res.Files.Add(new ResourceFile() { Type = FileType(files[i].fileType, fileName), Url = url, FileName = fileName, FileType = files[i].fileType });
        }
        Resources.Add(res);
        return Answer(200, "Dodano zasób.", new JsonObject() { ["id"] = res.Id.ToString() });
    }

    // The file type the app reads back (1 picture, 2 data, 3 preview, 4 gzip): the number sent, else from the extension.
    static int FileType(string fileType, string fileName)
    {
        int type;
        if (int.TryParse(fileType, out type))
            return type;
        switch (Path.GetExtension(fileName ?? "").ToLowerInvariant())
        {
            case ".gzip":
            case ".gz": return 4;
            case ".png":
            case ".jpg":
            case ".jpeg": return 1;
            default: return 2;
        }
    }

    JsonObject ReceiveStatistics(ReceivedRequest r)
    {
        JsonArray list;
        try
        {
            list = JsonNode.Parse(r.Field("statistics") ?? "") as JsonArray;
        }
        catch (JsonException)
        {
            list = null;
        }
        if (list == null)
            return Answer(400, "Nieprawidłowe statystyki.");
        foreach (JsonNode item in list)
        {
            JsonNode message = item["message"];
            Statistics.Add(new Statistic()
            {
                User = item["user"] != null ? (int)item["user"].GetValue<double>() : 0,
                Action = item["action"]?.GetValue<string>(),
                Message = message == null ? null : message.GetValueKind() == JsonValueKind.String ? message.GetValue<string>() : message.ToJsonString(),
                Time = item["time"]?.GetValue<string>()
            });
        }
        return Answer(200, "Zapisano statystyki.", list.Count.ToString());
    }
}
