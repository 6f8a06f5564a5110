/*
 * Shows one conversation with a chosen contact in pages of messagesAtOnce messages, and sends new
 * messages to that contact through the chat server. Enable(JSONObject) stores the contact and its
 * message count, then the parameterless Enable clears the view and requests the page that starts
 * at currentCounter. It hands InstancesCtrl one factory per message, each building a
 * ChatUnitExpendable when called. ShowNext and ShowBack move currentCounter and reload. Send posts
 * text, pictogram names and an optional image, then reloads and pushes a notification; Disable
 * nulls currentAddress, which stops Send.
 */
using PELVIREX;
using PELVIREX.UI.Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static PELVIREX.Lang;

public class ChatController : SubView
{
    #region Properties
    public GameObject prefab;
    public ScrollRect sRect;
    public Transform container;
    public MailComposer composer;

    /// <summary>
    /// Page size, used as the paging step in ShowNext and ShowBack and as the range sent to the
    /// server.
    /// </summary>
    public int messagesAtOnce = 10;
    public JSONObject currentAddress;

    public Text messagesRange;

    public InputField fastResponseIF;

    /// <summary>
    /// Offset of the first message on the current page; it moves in steps of messagesAtOnce and
    /// stays at or above zero.
    /// </summary>
    private int currentCounter;
    /// <summary>
    /// Total number of messages with the current contact, read once in Enable(JSONObject); it
    /// bounds the paging and the displayed range.
    /// </summary>
    private int clientCounter;

    /// <summary>
    /// Pictogram ids chosen in the picker; Send appends their names to the typed text and then
    /// empties the list.
    /// </summary>
    private List<int> currentSentence = new List<int>();
    #endregion

    public void Enable(JSONObject client)
    {
        currentCounter = 0;
        currentAddress = client;
        // int.Parse throws if the contact's counter field is not a plain integer, before anything
        // is shown.
        clientCounter = int.Parse(client["counter"].str);
        Enable();
    }

    public void Reload()
    {
        Enable();
    }

    public void ShowNext()
    {
        // Moves forward only while the next page still starts before the total: with 25 messages
        // and a page of 10 the offset goes 0, 10, 20 and then stays at 20.
        if (currentCounter + messagesAtOnce < clientCounter)
        {
            currentCounter += messagesAtOnce;
            Enable();
        }
    }

    public void ShowBack()
    {
        // Stops at zero, so from 20 the offset goes 10, then 0, and then stays.
        if (currentCounter - messagesAtOnce >= 0)
        {
            currentCounter -= messagesAtOnce;
            Enable();
        }
    }

    public void SendText()
    {
        if (!string.IsNullOrEmpty(fastResponseIF.text))
        {
            Send(null);
        }
    }

    public void SendPecsSentence()
    {
        // A fresh list for each picker session; the picker receives this instance, and the
        // callback below replaces it with a copy of the final selection.
        currentSentence = new List<int>();

        List<PickerCategory> categories = new List<PickerCategory>();
        categories.Add(new PickerCategory(Data.pictograms.Values.ToList(), "Piktogramy", ColorsController.Instance.picotgramColor));

        View_PickElements.Instance.Enable(categories, currentSentence, (o) =>
        {
            if (o is List<int>) { currentSentence = new List<int>(o as List<int>); }
        }, true, false, false, string.Format(TextTranslationModule.GetWord("Wybierz wyrażenie (max. {0} piktogramów)"), 10), true, true, true, 10);

        // On accept the picker hands over a rendered texture of the sentence, which becomes the
        // image sent with the message.
        View_PickElements.Instance.ReturnTextureOnAccept((t) =>
        {
            if (t != null)
                Send(t.ToSprite());
        });
    }

    private void Send(Sprite sprite)
    {
        // With no contact open, for example after Disable, nothing is sent and the input field
        // keeps its text.
        if (currentAddress == null) { return; }

        WWWForm form = new WWWForm();
        form.AddField("title", "");

        string content = fastResponseIF.text;

        if (currentSentence.Count > 0)
        {
            content += "\n\n";

            foreach (int id in currentSentence)
            {
                content += " " + Data.pictograms[id].GetName();
            }
        }

        // Emptied before the request leaves, so the next Send does not repeat these pictograms.
        currentSentence.Clear();

        form.AddField("content", content);

        form.AddField("from_user", UserConfig.USER_ID);
        form.AddField("to_user[]", int.Parse(currentAddress["id"].str));
        // Local copy so the push below still reaches this addressee even if currentAddress changes
        // before the answer arrives.
        JSONObject address = currentAddress;


        if (sprite != null)
        {
            form.AddBinaryData("file", sprite.texture.EncodeToJPG());
        }

        ServerManager.SendForm(form, "http://chat-server.example/wim/api/get?method=AddMessage", false, (success, data) =>
         {
             // Code 200 reloads the page and notifies the addressee, code -1 reports a full cloud,
             // and any other code is ignored without a message.
             if (success)
             {
                 data.ToString().Log();
                 ServerAnswer answer = new ServerAnswer(data.ToString());

                 if (answer.code == 200)
                 {
                     // The chat may have been closed meanwhile: the push still goes to the addressee.
                     if (currentAddress != null) { Reload(); }
                     SendPush(address["onesignal"].str);
                 }
                 else if (answer.code == -1)
                 {
                     Information.Create("Uwaga", "Brak wolnego miejsca w chmurze. Zwolnij zasoby.", null, Information.InfoType.Info);
                 }
             }
             else
             {
                 Information.Create("Uwaga", "Chmura niedostępna", null, Information.InfoType.Info);
             }
         }, "cloud");

        // Cleared as soon as the request is handed to ServerManager, without waiting for the
        // answer; the text is already in the form.
        fastResponseIF.text = "";
    }

    /// <summary>
    /// Builds one notification text per available language, keyed by that language's code, and
    /// sends it to the single OneSignal id given, with the sender's user id as extra data.
    /// </summary>
    private void SendPush(string toUser)
    {
        Dictionary<string, string> contents = new Dictionary<string, string>();

        List<string> available = PELVIREX.Lang.GetAvailableLanguages();

        for (int i = 0; i < available.Count; i++)
        {
            // When several languages share a code, the first keeps its text and later ones are
            // skipped, which also keeps Add from throwing on a duplicate key.
            if (!contents.ContainsKey(Lang.GetFromOldDictionary("langCode", CaseType.original, available[i])))
            {
                contents.Add(Lang.GetFromOldDictionary("langCode", CaseType.original, available[i]), string.Format("{0} {1}",
                                                Lang.Get("Nowa wiadomość od", CaseType.original, available[i]) + " ",
                                                Settings.GetInputFieldObj("name").GetValue()));
            }
        }

        OneSignalManager.SendNotification
            (
                 contents,
                 Config_CYRORIX.NotifyType.Message,
                 new List<string>() { toUser },
                 new Dictionary<string, object>() { { "from", UserConfig.USER_ID } },
                 null,
                 OneSignalManager.Picture.Logo,
                 OneSignalManager.Picture.Logo,
                 OneSignalManager.Picture.NotSet,
                 OneSignalManager.Sound.NotSet,
                 "00FF00FF"
            );
    }

    /// <summary>
    /// Loads the page that starts at currentCounter; currentAddress must be set, since the contact
    /// id is read from it.
    /// </summary>
    public override void Enable()
    {
        List<InstancesCtrl.InstObject> objects = new List<InstancesCtrl.InstObject>();
        VoidMethod method = null;

        // Upper end of the displayed range, capped at the total: offset 20, page size 10 and 25
        // messages give "20-25".
        int max = (currentCounter + messagesAtOnce);

        if (currentCounter + messagesAtOnce > clientCounter)
        {
            max = clientCounter;
        }

        messagesRange.text = currentCounter.ToString() + "-" + max.ToString();

        // Removes the previous page's units and releases their garbage and request collections
        // before the new request starts.
        Clear();

        base.Enable();

        WWWForm form = new WWWForm();
        form.AddField("from", UserConfig.USER_ID);
        form.AddField("to", currentAddress["id"].str);
        form.AddField("range", messagesAtOnce);
        form.AddField("counter", currentCounter);

        // The loader stays on until the answer arrives and is hidden on both the success and the
        // failure path.
        StaticElements.Instance.cornerLoader.SetActive(true);
        ServerManager.SendForm(form, "http://chat-server.example/wim/api/get?method=GetMessagesFromConversation", false, (success, data) =>
        {
            if (success)
            {
                ServerAnswer answer = new ServerAnswer(data.ToString());

                // Only code 100 with an array of messages fills the page; any other code leaves it
                // empty and shows nothing.
                if (answer.code == 100)
                {
                    if (answer.data.IsArray)
                    {
                        // The server's list is shown in reverse order; each entry becomes a
                        // factory, so InstancesCtrl decides when the unit is built.
                        foreach (JSONObject j in answer.data.list.Reverse<JSONObject>())
                        {
                            objects.Add(new InstancesCtrl.InstObject(() =>
                            {
                                GameObject instanceAdd = Instantiate(prefab);

                                MessageServer message = JsonUtility.FromJson<MessageServer>(j.ToString());

                                message.InitializeResources(j["resources"]);

                                // Registered under "chat" so Clear releases it together with the
                                // page.
                                Garbage.Instance.AddTrash("chat", message);

                                // All units share one reply delegate, created on first use; it
                                // reads currentAddress when clicked, not when the unit is built.
                                instanceAdd.GetComponent<ChatUnitExpendable>().Init(message, method ?? (method = new VoidMethod(() =>
                                {
                                    composer.EnableWrite(currentAddress);
                                })), sRect);

                                return instanceAdd;
                            }));
                        }

                        container.parent.GetComponent<InstancesCtrl>().Init(objects, 1, container.GetComponent<LayoutGroup>());

                        // The id of element 0 of the list, as the server sent it, is stored for
                        // this contact through MessangerService.AddState.
                        if (answer.data.list.Count > 0)
                        {
                            JSONObject last = answer.data.list[0];
                            MessangerService.Instance.AddState(currentAddress["id"].str, last["id"].str);
                        }

                        // Deferred through CommonManager with argument 1 so the units exist first;
                        // a normalized position of 0 scrolls the view to its bottom.
                        CommonManager.Coroutine(() =>
                        {
                            sRect.verticalNormalizedPosition = 0;
                            LayoutRebuilder.ForceRebuildLayoutImmediate(container.GetComponent<RectTransform>());
                        }, 1, null);
                    }
                }
            }
            else
            {
                Information.Create("Uwaga", "Chmura niedostępna", null, Information.InfoType.Info);
            }

            StaticElements.Instance.cornerLoader.SetActive(false);
        }, "chat");
    }

    public void OpenComposer()
    {
        composer.EnableWrite(currentAddress);
    }

    /// <summary>
    /// Used before each reload and by Disable: empties the instance list, releases the
    /// "chatResources" and "chat" garbage categories and disposes the "chat" request collection.
    /// </summary>
    public void Clear()
    {
        container.parent.GetComponent<InstancesCtrl>().Clear();

        Garbage.Instance.ClearCategory("chatResources");
        Garbage.Instance.ClearCategory("chat");
        ServerManager.DisposeCollection("chat");
    }

    public override void Disable()
    {
        // Nulling the contact turns Send into a no-op until Enable(JSONObject) is called again.
        currentAddress = null;
        Clear();
    }
}
