/*
 * A resource kept in the cloud, as the server lists it: its name, size in bytes, type ("1" book,
 * "2" table, "3" task template, "4" pictogram) and files, each with its file type and url under
 * the server. The server sends every value as text.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ServerResource
{
    public string name;
    public int size;
    public string type;
    public List<ServerResourceFile> files = new List<ServerResourceFile>();

    public ServerResource(JSONObject j)
    {
        name = j["name"].str;
        size = int.Parse(j["size"].str);
        type = j["type"].str;
        foreach (JSONObject f in j["files"].list)
        {
            files.Add(new ServerResourceFile() { type = int.Parse(f["type"].str), url = f["url"].str });
        }
    }
}

[Serializable]
public class ServerResourceFile
{
    public int type;
    public string url;
}
