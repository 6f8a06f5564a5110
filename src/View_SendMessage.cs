/*
 * Sends a titled message to another client. Accept asks the server for all clients, and the
 * callback fills a list dialog with one element per client. Choosing an element posts the title
 * and message fields to that client, with UserConfig.USER_ID as the sender.
 */
using System.Collections.Generic;
using PELVIREX;
using PELVIREX.UI.Dialogs;
using UnityEngine;
using UnityEngine.UI;

public class View_SendMessage : View
{
    private static View_SendMessage instance;
    public InputField title;
    public InputField message;
    
    public static View_SendMessage Instance
    {
        get
        {
            if (instance == null)
                instance = Resources.FindObjectsOfTypeAll(typeof(View_SendMessage))[0] as View_SendMessage;
            return instance;
        }
    }

    public void Reply()
    {
    }

    public void Accept()
    {
        GetUsers();
    }

    public void Back()
    {
        Disable();
    }

    public void GetUsers()
    {
        ServerManager.SendField("id", UserConfig.USER_ID.ToString(),
            "http://www.server.example/api/get?method=GetAllClients", false, GetClientsCallback);
    }

    /// <summary>
    /// A failed request shows the raw response, and a reply whose Code is not 100 shows its
    /// Message. Otherwise each entry of Data becomes a list element labelled with the client name,
    /// carrying the client id string as its data and SendMessage as its handler.
    /// </summary>
    public void GetClientsCallback(bool success, object response)
    {
        Extensions.Log(response.ToString());
        if (!success)
        {
            Information.Create("Błąd", response.ToString());
            return;
        }

        JSONObject j = new JSONObject(response.ToString());
        if (j["Code"].i != 100)
        {
            Information.Create("Błąd", j["Message"].str);
            return;
        }

        List<object> buttons = new List<object>();
        
        foreach (var client in j.GetField("Data").list)
        {
            var go = Instantiate(View_EditElement.Instance.listVerticalPrefab);
            go.GetComponent<ListVerticalTextElement>().Initialize(client.GetField("name").str, null, SendMessage, client["id"].str);
            buttons.Add(go);
        }
        
        PELVIREX.UI.ListController.Create("Klienci", buttons);
    }

    /// <summary>
    /// The id is parsed from the clicked element's data, so a non-numeric id makes int.Parse throw.
    /// The view is disabled right away, and the success or error dialog appears later from the
    /// request callback.
    /// </summary>
    public void SendMessage(object o)
    {
        int id = int.Parse(o.Convert<ListVerticalTextElement>().data as string);
        Extensions.Log(id, "Sending to: ");
        o.Convert<ListVerticalTextElement>().listController.Clear();
        

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("id",UserConfig.USER_ID);
        wwwForm.AddField("to_user",id);
        wwwForm.AddField("title", title.text);
        wwwForm.AddField("content", message.text);
        wwwForm.AddField("type",1);
        ServerManager.SendForm(wwwForm,"http://www.server.example/api/get?method=AddMessage",false,(bool success, object data) =>
        {
            if (success)
            {
                Information.Create("Sukces", "Wiadomość wysłana");
            }
            else
            {
                Information.Create("Błąd", data.ToString());
            }
        });
        
        Disable();
    }
}
