/*
 * Shows a chat bubble for a shared table. The content is read as a CommandView, its first
 * command's pictogram becomes the bubble image, and the text differs for sent and received shares.
 * Only a received bubble reacts to clicks, asking whether to add the table to the user's own
 * tables. The image is registered with ImageUtility, and Clear hands its id back before destroying
 * the bubble.
 */
using UnityEngine;
using UnityEngine.UI;
using PELVIREX;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System;
using PELVIREX.UI.Dialogs;



public class MessageUnit_Table : MonoBehaviour, IClear
{
    public Text date;
    public Text message;
    public Image image;

    /// <summary>
    /// Handle from ImageUtility.AddImage, needed to release the image in Clear.
    /// </summary>
    ulong? imageID = null;

    /// <summary>
    /// Kept from Initialize so OnClick knows whether the share came from someone else.
    /// </summary>
    bool received;

    CommandView command;

    public void Initialize(JSONObject j, bool received)
    {
        this.received = received;
        DateTime sentAt = DateTime.ParseExact(j["date"].str, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        date.text = sentAt.ToString("MMMM dd, yyyy HH:mm:ss") + ".";

        command = new CommandView(j["content"]);
        // Needs at least one command, since commands[0] supplies the pictogram.
        imageID = ImageUtility.AddImage(Data.pictograms[command.commands[0].pictogramID], image, null, ImageUtility.ImageSize._150);

        if (received)
        {
            message.text = "Użytkownik udostępnił Ci tablicę: " + command.name + ". Kliknij, by dodać do swoich tablic.";
            GetComponent<RectTransform>().pivot = new Vector2(1f, 0.5f);
            GetComponent<Image>().color = ColorsController.Instance.receivedMessage;
        }
        else
        {
            message.text = "Udostępniasz tablicę: " + command.name;

            GetComponent<RectTransform>().pivot = new Vector2(0, 0.5f);
            GetComponent<Image>().color = ColorsController.Instance.sendedMessage;
        }

        StartCoroutine(resize());
    }

    IEnumerator resize()
    {
        yield return new WaitForEndOfFrame();
        float width = transform.parent.GetComponent<RectTransform>().rect.width;

        if ((GetComponent<RectTransform>().sizeDelta.x / width) > 0.75f)
        {
            GetComponent<LayoutElement>().enabled = true;
            GetComponent<LayoutElement>().preferredWidth = width * 0.75f;
        }
    }

    public void OnClick()
    {
        if (received)
        {
            // On yes, the stored CommandView is passed to the communicate view to be added.
            PopUpYesNo.Create("Dodać tablicę " + command.name + "?", null, () =>
            {
                View_Communicate.Instance.AddTableExternaly(command);
            }, 0);
        }
    }

    public void Clear()
    {
        ImageUtility.RemoveImage(imageID, false);
        Destroy(this.gameObject);
    }
}
