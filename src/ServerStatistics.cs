/*
 * Collects usage events and uploads them to the server in batches. Events are kept in
 * statisticsList, which is loaded at start from statistics.cfg in the persistent data folder. A
 * loop runs SendStatistics every five seconds. Below minimalAmount it only waits again; in
 * development mode it only saves; otherwise it posts the batch, removes the sent events on success
 * and saves either way. Each path restarts exactly one SyncedSend, so only one cycle is pending at a
 * time. SendInstantStatistics posts one event straight away, outside the batch.
 */
using UnityEngine;
using PELVIREX;
using System.Collections.Generic;
using System.Collections;
using System;
using System.IO;

public class ServerStatistics : MonoBehaviour {

	static ServerStatistics instance;

    public bool developmentMode;

    /// <summary>
    /// Batch size needed before an upload is tried, and the cap on the number of stored events.
    /// </summary>
    public int minimalAmount = 10;
	public int maximumAmount = 10000;
	
	/// <summary>
	/// Found lazily among all loaded ServerStatistics objects, and the first one found is kept.
	/// </summary>
	public static ServerStatistics Instance
	{
		get
		{
			if (instance == null)
				instance = (ServerStatistics)Resources.FindObjectsOfTypeAll(typeof(ServerStatistics))[0];
			
			return instance;
		}
    }

    string statisticsPath = "";

    public List<StatisticsUnit> statisticsList = new List<StatisticsUnit>();

    //To send this object immediately
    public List<StatisticsUnit> instantStatisticsList = new List<StatisticsUnit>();

    void Start()
    {
        statisticsPath = Application.persistentDataPath + "/statistics.cfg";
        UserConfig.CheckFile(statisticsPath);
        Load();
        StartCoroutine("SyncedSend");
    }

    void Test()
    {
        for(int i = 0; i < 10000; i++)
        {
            AddStatistic("sample_one", "sample_one_message");
        }
        Save();
    }
	
	/// <summary>
	/// Queues a text event stamped with the user ID and the local time as yyyy-MM-dd HH:mm:ss. Past
	/// maximumAmount the oldest tenth is dropped: with 10000, the 10001st event trims 1000 entries
	/// and leaves 9001.
	/// </summary>
	public void AddStatistic(string action, string message)
    {
        statisticsList.Add(new StatisticsUnit()
        {
            user = UserConfig.USER_ID,
            action = action,
            message = message,
            time = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
        });

        if(statisticsList.Count > maximumAmount)
            statisticsList.RemoveRange(0, maximumAmount / 10);
        
        listSize = statisticsList.Count;
    }

    /// <summary>
    /// Same as the text overload, but with a JSON message.
    /// </summary>
    public void AddStatistic(string action, JSONObject message)
    {
        statisticsList.Add(new StatisticsUnit()
        {
            user = UserConfig.USER_ID,
            action = action,
            jsonMessage = message,
            time = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
        });

        if (statisticsList.Count > maximumAmount)
            statisticsList.RemoveRange(0, maximumAmount / 10);

        listSize = statisticsList.Count;
    }

    /// <summary>
    /// Copy of the list count, updated on each add and at the start of each wait cycle.
    /// </summary>
    public int listSize;

    /// <summary>
    /// Sends pending instant events at once. The list is emptied as soon as it is serialized, and
    /// method runs only if the server reports success.
    /// </summary>
    public void SendInstantStatistics(string action, JSONObject message, VoidMethod method)
	{
        instantStatisticsList.Add(new StatisticsUnit()
        {
            user = UserConfig.USER_ID,
            action = action,
            jsonMessage = message,
            time = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
        });

        JSONObject json = new JSONObject();
        foreach (StatisticsUnit stat in instantStatisticsList)
        {
            json.Add(stat.GetJson());
        }
        instantStatisticsList.Clear();

        ServerManager.SendField("statistics", json.ToString(), Data.self.serverURL + "/api/get?method=Statistics", false, (success, data) =>
        {
            if (success)
                method();
        });
	}

    IEnumerator SyncedSend()
    {
        listSize = statisticsList.Count;
        yield return new WaitForSeconds(5f);
        SendStatistics();
    }

    /// <summary>
    /// Writes the whole queue as a JSON array, overwriting the file.
    /// </summary>
    void Save()
    {
        File.WriteAllText(statisticsPath, GetJson().ToString());
    }

    /// <summary>
    /// Rebuilds the queue from the file. Anything other than a JSON array leaves the queue empty.
    /// Text messages are restored as text and all others (arrays, objects) as JSON.
    /// </summary>
    void Load()
    {
        statisticsList.Clear();

        JSONObject json = new JSONObject(File.ReadAllText(statisticsPath));
        if (!json.IsArray)
            return;

        foreach (JSONObject j in json.list)
        {
            StatisticsUnit unit = new StatisticsUnit();
            unit.action = j["action"].str;
            unit.time = j["time"].str;
            unit.user = (int)j["user"].f;
            if (j["message"].str == null)
            {
                unit.jsonMessage = j["message"];
            }
            else
                unit.message = j["message"].str;
            statisticsList.Add(unit);
        }
    }

    JSONObject GetJson()
    {
        JSONObject json = new JSONObject();
        foreach (StatisticsUnit stat in statisticsList)
        {
            json.Add(stat.GetJson());
        }
        return json;
    }

    public void SendStatistics()
    {
        if (statisticsList.Count < minimalAmount)
        {
            StartCoroutine("SyncedSend");
            return;
        }

        if (developmentMode)
        {
            Save();
            StartCoroutine("SyncedSend");
            return;
        }

        int sent = statisticsList.Count;
        ServerManager.SendField("statistics", GetJson().ToString(), Data.self.serverURL + "/api/get?method=Statistics", false, (success, data) =>
        {
            // The batch is removed only on success. After a failed upload the batch stays in the
            // list and is saved for the next cycle. Events added while it was on its way stay queued.
            if (success)
                statisticsList.RemoveRange(0, Math.Min(sent, statisticsList.Count));
            Save();
            StartCoroutine("SyncedSend");
        });
    }
}

/// <summary>
/// One event. GetJson writes jsonMessage under the message key when it is set, and the text message
/// otherwise.
/// </summary>
[System.Serializable]
public class StatisticsUnit : JSerializable
{
    public int user;
    public string action;
    public string message;
    public string time;
    public JSONObject jsonMessage;


    public JSONObject GetJson()
    {
        JSONObject json = new JSONObject();
        json.AddField("user", user);
        json.AddField("action", action);
        if (jsonMessage == null)
            json.AddField("message", message);
        else
            json.AddField("message", jsonMessage);
        json.AddField("time", time);

        return json;
    }
}
