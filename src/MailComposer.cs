/*
 * Composes, shows and sends messages in one panel. The panel switches between a write mode and a
 * read-only mode. Write mode opens either for a given client or as a reply to a MessageServer, and
 * read-only mode shows an incoming message. Recipients and attached resources are kept as id
 * strings in contacts and resources, and each one appears as a removable chip registered with
 * Garbage under "mailComposer". Server requests go out under the "cloud" transaction name, so
 * Disable can cancel them and wipe the chips, the picked pictograms and both lists in one step.
 * Accept checks the input, builds a form and closes the panel only when the server accepts it.
 */
using PELVIREX;
using PELVIREX.UI;
using PELVIREX.UI.Dialogs;
using Sentry.Protocol;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MailComposer : SubView
{
    public Text title, content;
    public InputField titleIF, contentIF;
    public Button sendButton, responseButton;
    public Image sentenceImage;

    /// <summary>
    /// Copy of the last picked pictogram ids, handed to the picker as its preselection when
    /// EditSentence opens it again.
    /// </summary>
    List<int> currentSentence = new List<int>();
    /// <summary>
    /// Pictogram ids that Accept turns into text; this holds the picker's own list, while
    /// currentSentence is a separate copy.
    /// </summary>
    public List<int> sentenceList = new List<int>();

    /// <summary>
    /// Ids of attached resources, kept unique by AddResource and sent as integers, so each must
    /// parse with int.Parse.
    /// </summary>
    public List<string> resources = new List<string>();
    /// <summary>
    /// Recipient ids as strings; Accept refuses to send while this is empty and parses each entry
    /// with int.Parse.
    /// </summary>
    public List<string> contacts;

    public Button plus_client, plus_resource, edit_sentence;

    public GameObject universalPrefab, resourcePrefab;
    public Transform resourcesContainter, clientsContainer;

    /// <summary>
    /// Message last shown or replied to; Response reuses it after Disable, which leaves it set.
    /// </summary>
    MessageServer currrentMessage;

    /// <summary>
    /// Hides the pictogram preview and re-enables both add buttons, which read mode turns off.
    /// </summary>
    public override void Enable()
    {
        base.Enable();
        sentenceImage.enabled = false;
        plus_client.interactable = plus_resource.interactable = true;
    }
    /// <summary>
    /// Write mode with one recipient taken from the "id" and "client" fields of the JSON; a null
    /// client opens an empty composer.
    /// </summary>
    public void EnableWrite(JSONObject client)
    {
        currentSentence.Clear();
        Enable();
        new List<GameObject>() { titleIF.gameObject, contentIF.gameObject, sendButton.gameObject, plus_client.gameObject, plus_resource.gameObject, edit_sentence.gameObject }.Activate();
        new List<GameObject>() { title.gameObject, content.gameObject, responseButton.gameObject }.DeActivate();
        if (client != null)
        {
            GameObject go = Instantiate(universalPrefab, clientsContainer);
            Garbage.Instance.AddTrash("mailComposer", go.GetComponent<IClear>());
            // The id enters contacts together with its chip, and the chip's remove callback takes
            // out that same id, keeping the list and the chips in step.
            contacts.Add(client["id"].str);
            go.GetComponent<UniversalBreak>().Init(client["client"].str, () =>
            {
                go.GetComponent<IClear>().Clear();
                contacts.Remove(client["id"].str);
            });
        }
    }
    /// <summary>
    /// Write mode used for replies: when a message is given, its sender becomes the first
    /// recipient.
    /// </summary>
    public void EnableWrite(MessageServer message = null)
    {

        Enable();
        // Stored so a later Response can pick it up again.
        currrentMessage = message;

        new List<GameObject>() { titleIF.gameObject, contentIF.gameObject, sendButton.gameObject, plus_client.gameObject, plus_resource.gameObject, edit_sentence.gameObject }.Activate();
        new List<GameObject>() { title.gameObject, content.gameObject, responseButton.gameObject }.DeActivate();

        if (message != null) //jest przychodzaca wiadomosc, nalezy dodac jej wystawce
        {
            GameObject go = Instantiate(universalPrefab, clientsContainer);
            Garbage.Instance.AddTrash("mailComposer", go.GetComponent<IClear>());
            contacts.Add(message.from_user_id);
            go.GetComponent<UniversalBreak>().Init(message.from_user, () =>
            {
                go.GetComponent<IClear>().Clear();
                contacts.Remove(message.from_user_id);
            });
        }
    }
    /// <summary>
    /// Read mode shows the message as plain text with the inputs hidden.
    /// </summary>
    public void EnableRead(MessageServer message)
    {
        Enable();
        currrentMessage = message;
        new List<GameObject>() { titleIF.gameObject, contentIF.gameObject, sendButton.gameObject }.DeActivate();
        new List<GameObject>() { title.gameObject, content.gameObject, responseButton.gameObject }.Activate();

        // An empty or missing title or content gets placeholder text instead of a blank field.
        if (message.title.IsNullOrEmpty())
        {
            title.text = "<brak tytułu>";
        }
        else
        {
            title.text = "<b>Tytuł: </b>" + message.title;
        }
        if (message.content.IsNullOrEmpty())
        {
            content.text = "<brak treści>";
        }
        else
        {
            content.text = message.content;
        }



        // Recipients and resources can't be added while reading.
        plus_client.interactable = false;
        plus_resource.interactable = false;

        GameObject go = Instantiate(universalPrefab, clientsContainer);
        Garbage.Instance.AddTrash("mailComposer", go.GetComponent<IClear>());
        // The sender chip has an empty remove callback and is not added to contacts, so it only
        // labels the message and never counts as a recipient.
        go.GetComponent<UniversalBreak>().Init("Od: " + message.from_user, () =>
        {

        });
    }
    /// <summary>
    /// Fetches the user's friends and opens a list of them; choosing one adds that friend as a
    /// recipient.
    /// </summary>
    public void AddContact()
    {
        ServerManager.SendField("cid", UserConfig.USER_ID.ToString(), "http://www.app.example/api/get?method=GetMyFriends", false, (success, data) =>
        {
            if (success)
            {
                JSONObject result = new JSONObject(data.ToString());
                if (result.GetField("Data").IsArray)
                {
                    List<JSONObject> answers = result.GetField("Data").list;
                    List<object> rows = new List<object>();
                    foreach (JSONObject item in answers)
                    {
                        // Each friend row is a separate list element whose payload is the friend's
                        // JSON.
                        GameObject go = Instantiate(View_EditElement.Instance.listVerticalPrefab);

                        go.GetComponent<ListVerticalTextElement>().Initialize(item["name"].str, null, (object o) =>
                        {
                            string id = item["id"].str;

                            // A friend who is already a recipient is skipped, so picking the same
                            // row twice still adds only one chip.
                            if (!contacts.Contains(id))
                            {
                                GameObject go = Instantiate(universalPrefab, clientsContainer);
                                Garbage.Instance.AddTrash("mailComposer", go.GetComponent<IClear>());
                                go.GetComponent<UniversalBreak>().Init(item["name"].str, () =>
                                   {

                                       // Removing the chip drops the id from contacts and destroys
                                       // the chip.
                                       contacts.Remove(id);
                                       Destroy(go);
                                   });



                                contacts.Add(id);
                            }

                            (o as ListVerticalTextElement).listController.Clear();
                        }, item);

                        rows.Add(go);
                    }

                    // The list dialog opens only after every row is built, once the response has
                    // arrived.
                    ListController.Create("Kontakty", rows);
                }
                else
                {
                    // A Data field that is not an array is only logged, and no list is shown.
                    Extensions.Log("N-Array");
                }
            }
            else
            {
                Extensions.Log("N-Success");

            }
        }, transactionID: "cloud");
    }
    /// <summary>
    /// Picks the icon for a resource chip by its type code. The first three codes map to fixed
    /// sprites, code "4" tries an image file from the resource, and any other code gets the default
    /// logo.
    /// </summary>
    void GetSpriteFromResource(ServerResource sr, UniversalResource destination)
    {

        switch (sr.type)
        {
            case "1":
                destination.img.sprite = StaticElements.Instance.tablicaSprite;
                break;
            case "2":
                destination.img.sprite = StaticElements.Instance.strukturaSprite;

                break;
            case "3":
                destination.img.sprite = StaticElements.Instance.taskSprite;

                break;
            case "4":

                // Stays empty unless a file of type 3 is found, which leads to the logo fallback
                // below.
                string path = ""; //ścieżka do zdjęcia

                Extensions.Log(sr.files.Count, "Files: ");

                // When several files have type 3, the last one wins, since the loop keeps
                // overwriting path.
                foreach (var item in sr.files)
                {
                    if (item.type == 3)
                    {
                        path = item.url; //zdjęcie
                    }
                }

                if (!string.IsNullOrEmpty(path))
                {
                    // The image arrives later; until the callback runs, the chip keeps whatever
                    // sprite its prefab had.
                    ServerManager.GetTextureFromServer(UserConfig.serverURL + path, (b, t) =>
                    {
                        if (b)
                        {
                            if (t != null)
                            {
                                // Marks the chip's sprite as built from a downloaded texture
                                // rather than a shared sprite.
                                destination.externalImage = true;
                                destination.img.sprite = t.ToSprite();
                            }
                            else
                            {
                                Extensions.Log("Null texture");

                                // A failed or empty download falls back to the default logo.
                                destination.img.sprite = StaticElements.Instance.cyrorixLogo;
                            }
                        }
                        else
                        {
                            destination.img.sprite = StaticElements.Instance.cyrorixLogo;
                            Extensions.Log("Null answer");

                        }
                    }, customTransactionID: "cloud");
                }
                else
                {
                    destination.img.sprite = StaticElements.Instance.cyrorixLogo;
                    Extensions.Log("Null path logo");
                }

                break;
            default:

                destination.img.sprite = StaticElements.Instance.cyrorixLogo;


                break;
        }
    }
    /// <summary>
    /// Opens the pictogram picker for building a sentence of at most ten pictograms and shows the
    /// rendered result as a preview image.
    /// </summary>
    public void EditSentence()
    {
        List<PickerCategory> categories = new List<PickerCategory>();
        // A single category holding every pictogram in Data.
        categories.Add(new PickerCategory(Data.pictograms.Values.ToList(), "Piktogramy", ColorsController.Instance.picotgramColor));

        View_PickElements.Instance.Enable(
            categories,
            currentSentence,
            (o) =>
            {
                List<int> picked = o as List<int>;
                if (picked != null)
                {
                    // currentSentence gets its own copy for the next preselection, while
                    // sentenceList keeps the picker's list for Accept.
                    currentSentence = new List<int>(picked);
                    sentenceList = picked;
                }
            }, multiselect: true, showMainCatalog: false, allowEditAndDelete: false, title: "Wybierz wyrażenie (max. 10 piktogramów)", catalogMode: true, pictogramMode: true, addCatalogs: false, 10
            );

        // The picker also hands back a texture of the chosen sentence on accept; a null texture
        // leaves the preview hidden.
        View_PickElements.Instance.ReturnTextureOnAccept(
            (t) =>
            {

                // The old preview is cleared first, so a second pick replaces it.
                sentenceImage.ClearSelf();
                sentenceImage.enabled = false;

                if (t != null)
                {
                    sentenceImage.enabled = true;
                    sentenceImage.sprite = t.ToSprite();

                    // Width over height keeps the preview undistorted; for example, a 400 by 100
                    // texture gives an aspect ratio of 4.
                    float aspectRatio = (float)t.width / t.height;

                    sentenceImage.GetComponent<AspectRatioFitter>().aspectRatio = aspectRatio;
                }

            });
    }

    /// <summary>
    /// Switches from reading to replying.
    /// </summary>
    public void Response()
    {
        // Disable runs first so the old chips and lists are gone before the sender is added as the
        // new recipient; it leaves currrentMessage in place, so the reply still knows whom to
        // answer.
        Disable();
        EnableWrite(currrentMessage);
    }
    public void Accept()
    {
        if (contacts.Count == 0)
        {
            Information.Create("Uwaga", "Wybierz przynajmniej jeden kontakt");
            return;
        }
        // A message counts as empty only when title, text and pictogram sentence are all missing;
        // any one of them is enough to send.
        if (string.IsNullOrEmpty(contentIF.text) && string.IsNullOrEmpty(titleIF.text) && sentenceList.Count == 0)
        {
            Information.Create("Uwaga", "Wiadomość jest pusta.");
            return;
        }

        string textContent = contentIF.text;

        // Pictogram names are appended after a blank line, each with a leading space; for example,
        // text "Hi" with two pictograms named A and B sends "Hi\n\n A B".
        if (sentenceList.Count > 0) //istnieje wyrażenie
        {
            textContent += "\n\n";

            foreach (var item in sentenceList)
            {
                textContent += " " + Data.pictograms[item].GetName();
            }
        }


        WWWForm form = new WWWForm();
        form.AddField("title", titleIF.text);
        form.AddField("content", textContent);

        // The sender id comes from the local user config.
        form.AddField("from_user", UserConfig.USER_ID);

        // Each recipient and resource id is sent as its own array field entry, parsed to an int.
        foreach (var item in contacts)
        {
            form.AddField("to_user[]", int.Parse(item));
        }

        foreach (var item in resources)
        {
            form.AddField("resources[]", int.Parse(item));
        }

        // The rendered sentence image is attached as JPEG only when one was picked.
        if (sentenceImage.sprite != null)
            form.AddBinaryData("file", sentenceImage.sprite.texture.EncodeToJPG());

        ServerManager.SendForm(form, "http://server.example/wim/api/get?method=AddMessage", false, (success, data) =>
        {
            // Closed only once the server took the message: after a failure it stays here to send again.
            if (success && new ServerAnswer(data.ToString()).code == 200)
            {
                // The chat list is reloaded so the sent message shows up before the panel closes.
                View_Resources.Instance.mailer.GetComponent<Sub_Mailer>().chat.Reload();
                Disable();
            }
            else
            {
                Extensions.Log("Server-Error");
                // On failure the composer stays open with its content, and an info dialog reports
                // it.
                Information.Create("Uwaga", "Nie udało się wysłać wiadomości.", null, Information.InfoType.Info);
            }

        }, transactionID: "cloud");
    }
    /// <summary>
    /// Closes the composer, dropping everything entered.
    /// </summary>
    public void Decline()
    {
        Disable();
    }
    /// <summary>
    /// Fetches the user's cloud resources and lists them; choosing one attaches it.
    /// </summary>
    public void AddResource()
    {
        ServerManager.SendField("id", UserConfig.USER_ID.ToString(), "http://server.example/wim/api/get?method=GetMyResources", false, (success, data) =>
        {
            if (success)
            {
                ServerAnswer sa = new ServerAnswer(data.ToString());
                // Only code 100 with an array payload produces a list; any other answer shows
                // nothing, and a failed request is only logged.
                if (sa.code == 100 && sa.data.IsArray)
                {
                    List<object> rows = new List<object>();
                    foreach (JSONObject item in sa.data.list)
                    {
                        ServerResource sr = new ServerResource(item);
                        GameObject go = Instantiate(View_EditElement.Instance.listVerticalPrefab);

                        go.GetComponent<ListVerticalTextElement>().Initialize(sr.name, null, (object o) =>
                        {
                            string id = item["id"].str;

                            // Already attached resources are skipped, keeping resources free of
                            // duplicates.
                            if (!resources.Contains(id))
                            {
                                GameObject go = Instantiate(resourcePrefab, resourcesContainter);
                                Garbage.Instance.AddTrash("mailComposer", go.GetComponent<IClear>());
                                go.GetComponent<UniversalResource>().Init(sr.name, sr.size, () =>
                                   {
                                       resources.Remove(id);
                                       Destroy(go);
                                   });

                                // The chip's icon is set after Init, possibly later through a
                                // download.
                                GetSpriteFromResource(sr, go.GetComponent<UniversalResource>());

                                resources.Add(id);
                            }

                            (o as ListVerticalTextElement).listController.Clear();
                        }, item);

                        rows.Add(go);
                    }

                    ListController.Create("Zasoby w chmurze", rows);
                }
            }
            else
            {
                Extensions.Log("Error");
            }
        }, transactionID: "cloud");
    }

    /// <summary>
    /// Resets the composer for its next use.
    /// </summary>
    public override void Disable()
    {
        base.Disable();
        sentenceList.Clear();
        sentenceImage.ClearSelf();
        // Cancels pending requests under "cloud", which covers the list fetches, icon downloads
        // and the send.
        ServerManager.DisposeCollection("cloud");
        // Destroys every chip registered under "mailComposer" before the id lists are emptied.
        Garbage.Instance.ClearCategory("mailComposer");

        resources.Clear();
        contacts.Clear();
    }
}
