/*
 * Shows the user's conversation list. GetReceived asks the server for conversations, builds one
 * clickable item per entry and opens one of them in the chat. Items whose ids appear in
 * MessangerService.newMessages are signed and their ids kept in markedNewConversations.
 * RaiseNewReceived reloads the list only when an unmarked conversation has new messages. Items are
 * registered with Garbage under "myConversations", and Disable closes the composer and chat before
 * clearing them.
 */
using PELVIREX;
using PELVIREX.UI.Dialogs;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Sub_Mailer : SubView
{
    public MailComposer mailComposer;
    public GameObject resPrefab;
    public Transform container;
    public ChatController chat;

    public Text titleBar;
    /// <summary>
    /// Emptied on each reload; the item objects themselves are handed to the Garbage category.
    /// </summary>
    private List<GameObject> containerList = new List<GameObject>();
    /// <summary>
    /// message id that is received, but not completed by user
    /// </summary>
    public List<string> markedNewConversations = new List<string>();

    /// <summary>
    /// Components of the items currently shown, which RaiseNewReceived checks for new messages.
    /// </summary>
    List<MessangerClient_Prefab> currentConversations = new List<MessangerClient_Prefab>();


    public override void Enable()
    {
        base.Enable();
        GetReceived();
    }

    /// <summary>
    /// Compares each shown item's data, as a string, against the newMessages keys. A reload passes
    /// the open conversation's id and turns off opening the first entry, so the current chat stays
    /// open.
    /// </summary>
    public void RaiseNewReceived()
    {
        bool raiseConversation = false;
        foreach(MessangerClient_Prefab mcp in currentConversations)
        {
            if(MessangerService.newMessages.ContainsKey(mcp.data.ToString()) && !markedNewConversations.Contains(mcp.data.ToString()))
            {
                raiseConversation = true;
            }
        }

        if (raiseConversation)
        {
            string droppingUser = "";
            if (chat.currentAddress != null)
            {
                droppingUser = chat.currentAddress["id"].str;
            }

            GetReceived(false, droppingUser);
        }
       
    }

    public void GetReceived(bool enableFirst=true, string enableOnuser="")
    {
        // Resets all per-list state before the request, because the callback rebuilds the items,
        // the marks and the conversation list from scratch.
        Garbage.Instance.ClearCategory("myConversations");
        currentConversations.Clear();
        markedNewConversations.Clear();
        containerList.Clear();
        StaticElements.Instance.cornerLoader.SetActive(true);
        // The request is filed under the "conversation" collection, which Clear disposes. The
        // corner loader shown above is hidden in the callback on both success and failure.
        ServerManager.SendField("id", UserConfig.USER_ID.ToString(), "http://server.example/app/api/get?method=GetMyConversations", false, delegate (bool success, object data)
        {
            if (success)
            {
                ServerAnswer answer = new ServerAnswer(data.ToString());
                
                // Only code 100 with an array payload builds items. Any other answer leaves the
                // list empty without a message.
                if (answer.code == 100)
                {
                    if (answer.data.IsArray)
                    {
                        foreach (JSONObject j in answer.data.list)
                        {
                            
                            // The first entry is opened when enableFirst is set. Otherwise the
                            // entry whose id equals enableOnuser is opened.
                            if (answer.data.list.IndexOf(j) == 0 && enableFirst)
                            {
                                chat.Enable(j);
                                ActualizeTitlebar(j["client"].str);
                            }else if(!string.IsNullOrEmpty(enableOnuser) && enableOnuser == j["id"].str)
                            {
                                chat.Enable(j);
                                ActualizeTitlebar(j["client"].str);
                            }
                            GameObject g = Instantiate(resPrefab, container);
                            containerList.Add(g);
                            // The label joins the client name and counter; for example, client X
                            // with counter 3 shows "X [3]".
                            g.GetComponent<MessangerClient_Prefab>().Init(j["client"].str + " [" + j["counter"].str + "]", delegate ()
                            {
                                // A click removes the mark and the sign before opening the chat,
                                // so a later RaiseNewReceived can raise this conversation again.
                                if (markedNewConversations.Contains(j["id"].str))
                                {
                                    markedNewConversations.Remove(j["id"].str);
                                }
                                g.GetComponent<MessangerClient_Prefab>().UnSign();
                                chat.Enable(j);
                                ActualizeTitlebar(j["client"].str);
                            }, j["id"].str);

                            // Conversations with pending messages are signed and marked. Marked
                            // ones no longer trigger RaiseNewReceived.
                            if (MessangerService.newMessages.ContainsKey(j["id"].str))
                            {
                                g.GetComponent<MessangerClient_Prefab>().Sign();
                                markedNewConversations.Add(j["id"].str);
                            }

                            if (!string.IsNullOrEmpty(j["avatar"].str)) // if is avatar
                            {
                                g.GetComponent<MessangerClient_Prefab>().LoadAvatar(j["avatar"].str);
                            }

                            currentConversations.Add(g.GetComponent<MessangerClient_Prefab>());
                            // Registered so that the next ClearCategory("myConversations"), on
                            // reload or in Clear, covers this item.
                            Garbage.Instance.AddTrash("myConversations", g.GetComponent<IClear>());
                        }
                    }
                }
            }
            else
            {
                Information.Create("Uwaga", "Chmura niedostępna", null, Information.InfoType.Info);
            }
            StaticElements.Instance.cornerLoader.SetActive(false);
        }, "conversation");
    }


    void ActualizeTitlebar(string client)
    {
        titleBar.text = TextTranslationModule.GetWord("Rozmowa z") + ": " + client;
    }

    public void Clear()
    {
        ServerManager.DisposeCollection("conversation");
        Garbage.Instance.ClearCategory("myConversations");
    }

    /// <summary>
    /// Closes the composer and chat before clearing the list and disabling the view.
    /// </summary>
    public override void Disable()
    {
        mailComposer.Disable();
        chat.Disable();
        Clear();
        base.Disable();
    }
}
