/*
 * Holds one server message with its sender fields and attached resources. InitializeResources
 * rebuilds the resource list from a JSON array, turning each element into a ServerResource. Clear,
 * its IClear member, is empty.
 */
using PELVIREX;
using System.Collections.Generic;
using UnityEngine;

public class MessageServer : IClear
{
    public int id;
    public string title;
    public string content;
    public string date;
    public string from_user;
    public string from_user_id;
    public List<ServerResource> resources = new List<ServerResource>();
    public string sentenceFile;


    /// <summary>
    /// The list is always emptied first, so a null or non-array input leaves it empty rather than
    /// keeping the old entries.
    /// </summary>
    public void InitializeResources(JSONObject j)
    {
        resources.Clear();

        if(j != null && j.IsArray)
        {
            foreach(JSONObject url in j.list)
            {
                ServerResource res = new ServerResource(url);
                resources.Add(res);
            }
           
        }
    }

    public void Clear()
    {
        
    }
}
