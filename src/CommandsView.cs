/*
 * Backs the command screens: CommandPictogram ties a command string to a pictogram id and an
 * optional audio file path, and CommandView holds a named list of them. Both write themselves to
 * JSON and read themselves back. CommandView builds its JSON from each command's own JSON. A
 * command's name and children come from its Data.pictograms entry, and its id is its position in
 * the current view of View_Communicate. CommandView.GetSize estimates the view's storage footprint
 * from custom pictogram images, audio files and the serialized JSON.
 */
using PELVIREX;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Events;
using System.Linq;

using Debug = UnityEngine.Debug;

[Serializable]
public class CommandPictogram : IPictogramElement, IInitData, JSerializable
{
    public string command;
    public int pictogramID;
    public string audioPath = "";
    public CommandPictogram() { }
    /// <summary>
    /// The command and pictogramID fields are required here, and the id is read back from the JSON
    /// number as a float and truncated. audioPath is read only when present, so it otherwise keeps
    /// its empty default.
    /// </summary>
    public CommandPictogram(JSONObject jo)
    {
        command = jo.GetField("command").str;
        pictogramID = (int)jo.GetField("pictogramID").f;

        if (jo.HasField("audioPath"))
            audioPath = jo.GetField("audioPath").str;
    }
    /// <summary>
    /// Writes all three fields, including an empty audioPath, so the JSON constructor and SetJson
    /// can read the result back.
    /// </summary>
    public JSONObject GetJson()
    {
        JSONObject commandJson = new JSONObject();
        commandJson.AddField("pictogramID", pictogramID);
        commandJson.AddField("command", command);
        commandJson.AddField("audioPath", audioPath);
        return commandJson;
    }
    /// <summary>
    /// Same reading as the JSON constructor, except that on an existing object a missing audioPath
    /// keeps its previous value rather than being reset.
    /// </summary>
    public void SetJson(JSONObject jo)
    {
        command = jo.GetField("command").str;
        pictogramID = (int)jo.GetField("pictogramID").f;

        if (jo.HasField("audioPath"))
            audioPath = jo.GetField("audioPath").str;
    }
    public CommandPictogram(CommandPictogram t)
    {
        command = t.command;
        pictogramID = t.pictogramID;
        audioPath = t.audioPath;
    }
    /// <summary>
    /// audioPath keeps its empty default.
    /// </summary>
    public CommandPictogram(int pictogramID, string command)
    {
        this.pictogramID = pictogramID;
        this.command = command;
    }
    public int GetPictogramID()
    {
        return pictogramID;
    }
    public int GetReferenceID()
    {
        return -1;
    }
    public bool IsPictogram()
    {
        return true;
    }
    /// <summary>
    /// IndexOf compares by reference because Equals is not overridden, so a copy made with the copy
    /// constructor, or a command outside the current view, yields -1.
    /// </summary>
    public int GetID()
    {
        return View_Communicate.Instance.GetCurrentView().commands.IndexOf(this);
    }
    public string GetName()
    {
        // Returns null when the id has no loaded pictogram.
        if (Data.pictograms.ContainsKey(pictogramID))
            return Data.pictograms[pictogramID].GetName();
        else return null;
    }
    public List<object> GetChildrenInits(bool onlyVisibles)
    {
        // Falls back to an empty list, not null, for an unknown id.
        if (Data.pictograms.ContainsKey(pictogramID))
            return Data.pictograms[pictogramID].GetChildrenInits(onlyVisibles);

        return new List<object>();
    }
}

[Serializable]
public class CommandView : JSerializable, IInitData
{
    public int myID;
    public string name;

    public List<CommandPictogram> commands = new List<CommandPictogram>();
    public CommandView() { }

    /// <summary>
    /// myID is not read here, and GetJson does not write it, so it stays 0 unless assigned later. A
    /// null "commands" list leaves commands empty.
    /// </summary>
    public CommandView(JSONObject jo)
    {
        this.name = jo.GetField("name").str;

        if (jo.GetField("commands").list != null)
            foreach (JSONObject com in jo.GetField("commands").list)
            {
                commands.Add(new CommandPictogram(com));
            }
    }

    #region IInitData
    public List<object> GetChildrenInits(bool onlyVisible)
    {
        return null;
    }
    public int GetID()
    {
        return myID;
    }
    public string GetName()
    {
        return name;
    }
    #endregion
    public JSONObject GetJson()
    {
        var json = new JSONObject();

        json.AddField("name", name);
        JSONObject coms = new JSONObject();
        foreach (var c in commands)
            coms.Add(c.GetJson());

        json.AddField("commands", coms);
        return json;
    }
    /// <summary>
    /// Each custom pictogram's image is counted once through the HashSet, but audio files are
    /// counted once per command. For example, two commands that share custom pictogram 7 and each
    /// have a 1000-byte audio file add one image size plus 2000 bytes. The serialized JSON size is
    /// then added.
    /// </summary>
    public long GetSize()
    {
        long size = 0;

        HashSet<int> pictograms = new HashSet<int>();
        foreach (var com in commands)
        {
            if (Data.IsCustom(com.pictogramID))
                if (!pictograms.Contains(com.pictogramID))
                {
                    size += Data.pictograms[com.pictogramID].GetBgstImgSize();
                    pictograms.Add(com.pictogramID);
                }
            // An audio path that no longer exists on disk adds nothing.
            if (!string.IsNullOrEmpty(com.audioPath) && File.Exists(com.audioPath))
                size += new FileInfo(com.audioPath).Length;
        }

        return size + GetJson().ToString().GetSizeOf();
    }
}
