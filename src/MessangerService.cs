/*
 * Polls the server for new messages and tracks, per sender, the highest message id already read.
 * receivedMessages maps sender id to last read id and is saved to a file, while newMessages maps
 * sender id to the newest unread id found by polling. Enable reloads the saved state and starts
 * Asking, which reschedules itself after each answer. When something new arrives, Asking either
 * tells an open mailer or shows a button. AddState marks messages as read and saves the state.
 */
using PELVIREX;
using PELVIREX.UI.Dialogs;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MessangerService : MonoBehaviour
{
    public GameObject newMessageButton;
    /// <summary>
    /// Static, so the maps are shared across the class; ids are stored as strings and compared
    /// after int.Parse.
    /// </summary>
    public static Dictionary<string, string> receivedMessages = new Dictionary<string, string>();
    public static Dictionary<string, string> newMessages = new Dictionary<string, string>();
    /// <summary>
    /// Seconds to wait before each poll.
    /// </summary>
    public float askInterval = 20;

    private static MessangerService instance;
    public static MessangerService Instance
    {
        get
        {
            if (instance == null)
            {
                // Found lazily, also among inactive objects; at least one instance must be loaded
                // for index 0 to exist.
                instance = Resources.FindObjectsOfTypeAll(typeof(MessangerService))[0] as MessangerService;
            }

            return instance;
        }
    }
    public void Enable()
    {
        // Unread marks are not saved, so each start begins with none.
        newMessages.Clear();
        LoadReceivedState();
        StartCoroutine("Asking");

    }
    /// <summary>
    /// Opens the mailer from the new-message button, first closing whatever left-menu view is open.
    /// </summary>
    public void NewMessageAction()
    {
        newMessageButton.SetActive(false);
        if (View_LeftMenu.Instance.GetCurrentView() != null)
        {
            View_LeftMenu.Instance.GetCurrentView().Disable();
        }

        View_Resources.Instance.EnableMailerImmidiately();
    }
    public IEnumerator Asking()
    {
        // Each poll waits first, so the first request goes out askInterval seconds after Enable.
        yield return new WaitForSeconds(askInterval);
        // Cancels any earlier poll still pending before sending a new one.
        ServerManager.DisposeCollection("messangerService");
        WWWForm form = new WWWForm();
        form.AddField("user", UserConfig.USER_ID);
        // The highest read id across all senders is sent as the starting point.
        form.AddField("last_message", GetLastID());

        ServerManager.SendForm(form, UserConfig.serverURL + "api/get?method=CheckForNewMessage", false, (success, data) =>
        {
            if (success)
            {
                ServerAnswer sa = new ServerAnswer(data.ToString());

                if (sa.data.IsArray)
                {
                    bool synchronize = false;

                    foreach (JSONObject item in sa.data.list)
                    {
                        // The user's own messages are ignored.
                        if (int.Parse(item["from_user"].str) != UserConfig.USER_ID)
                        {
                            if (receivedMessages.ContainsKey(item["from_user"].str))
                            {
                                // A message counts as new when its id is higher than the last read
                                // id from that sender; for example, stored "40" and incoming "42"
                                // mark it, while incoming "38" does not. A sender with no stored
                                // entry always counts as new.
                                if (int.Parse(receivedMessages[item["from_user"].str]) < int.Parse(item["id"].str))
                                {
                                    synchronize = true;
                                    if (newMessages.ContainsKey(item["from_user"].str))
                                    {
                                        newMessages[item["from_user"].str] = item["id"].str;
                                    }
                                    else
                                    {
                                        newMessages.Add(item["from_user"].str, item["id"].str);
                                    }
                                }
                            }
                            else
                            {
                                synchronize = true;
                                if (newMessages.ContainsKey(item["from_user"].str))
                                {
                                    newMessages[item["from_user"].str] = item["id"].str;
                                }
                                else
                                {
                                    newMessages.Add(item["from_user"].str, item["id"].str);
                                }
                            }

                        }
                    }

                    // An open mailer is told directly; otherwise the new-message button appears.
                    if (synchronize)
                    {
                        if (View_Resources.Instance.mailer.IsActive())
                        {
                            Extensions.Log("Active");
                            View_Resources.Instance.mailer.GetComponent<Sub_Mailer>().RaiseNewReceived();
                        }
                        else
                        {
                            newMessageButton.SetActive(true);
                        }
                    }

                }
            }
            // The next poll is scheduled inside the callback, so polling goes on after both
            // successful and failed requests, as long as the callback runs.
            StartCoroutine("Asking");
        }, "messangerService", 0);
    }

    /// <summary>
    /// Records that a friend's message key was read. The key is stored only if the friend is new or
    /// the key is numerically higher, so reading an older message never lowers the mark.
    /// </summary>
    public void AddState(string friend, string key)
    {
        if (!receivedMessages.ContainsKey(friend))
        {
            receivedMessages.Add(friend, key);
        }
        else if (int.Parse(key) > int.Parse(receivedMessages[friend]))
        {
            receivedMessages[friend] = key;
        }

        // The unread mark is dropped only when it equals this exact key; a newer unread id stays.
        if (newMessages.ContainsKey(friend))
        {
            if (newMessages[friend] == key)
            {
                newMessages.Remove(friend);
            }
        }
        SaveReceivedState();
    }
    public void LoadReceivedState()
    {


        receivedMessages.Clear();
        // Expects a JSON array of client and value pairs; anything else leaves the map empty.
        JSONObject j = new JSONObject(IO.ReadFromFile(UserConfig.receivedMessagesPath).ToString());
        if (j.IsArray)
        {
            foreach (var item in j.list)
            {
                // Entries come from SaveReceivedState, which writes one per key; a duplicate
                // client would make Add throw.
                receivedMessages.Add(item["client"].str, item["value"].str);
            }
        }
    }

    /// <summary>
    /// Returns the largest stored id, or 0 when nothing was read; for example, values "12", "40"
    /// and "7" sort with 40 first.
    /// </summary>
    public int GetLastID()
    {
        if (receivedMessages.Count > 0)
        {
            var ids = new List<string>(receivedMessages.Values);
            ids.Sort((x, y) => int.Parse(y).CompareTo(int.Parse(x)));
            return int.Parse(ids[0]);
        }

        return 0;
    }

    public void SaveReceivedState()
    {
        
        // Each sender becomes one entry with client and value fields, matching what
        // LoadReceivedState reads.
        JSONObject j = new JSONObject();
        foreach (var client in receivedMessages.Keys)
        {
            JSONObject entry = new JSONObject();
            entry.AddField("client", client);
            entry.AddField("value", receivedMessages[client]);
            j.Add(entry);
        }

        IO.SaveToFile(UserConfig.receivedMessagesPath, j.ToString());

        
    }
}
