/*
 * Displays one chat message passed in by ChatController: its text, an optional sentence image
 * downloaded from the server, a colour and alignment that depend on the sender, and a delete
 * button for the user's own messages. Read and OnClick speak the text aloud, and Response runs the
 * reply delegate given to Init. Delete removes the message on the server and refreshes the
 * mailer's lists. Clear disposes the image download and destroys the unit.
 */
using System.IO;
using System.Collections;
using PELVIREX;
using UnityEngine;
using UnityEngine.UI;

public class ChatUnitExpendable : MonoBehaviour, IClear
{
    #region Properties
    public Text titleUI;
    public Text contentUI;

    private VoidMethod onClick;
    private MessageServer message;

    public GameObject resourcePrefab;
    public GameObject resourcesGrid;

    public GameObject deleteButton;
    public Transform container;

    public Transform mainPanel;
    public Image sentenceImage;

    /// <summary>
    /// Largest share of the parent width the message panel may take.
    /// </summary>
    private float maxPercentageWidth = 0.95f;

    public Color receivedColor;
    #endregion

    public void Init(MessageServer message, VoidMethod clickMethod = null, ScrollRect sRectParent = null)
    {
         // int.Parse throws if from_user_id is not numeric; the same comparison later picks the
         // received colour.
         deleteButton.SetActive(int.Parse(message.from_user_id) == UserConfig.USER_ID);

        // With neither title nor content the text element is switched off, so an image-only
        // message shows no empty text box.
        if (string.IsNullOrEmpty(message.title) && string.IsNullOrEmpty(message.content))
        {
            contentUI.enabled = false;
        }
        else
        {
            if (!string.IsNullOrEmpty(message.title))
            {
                titleUI.text = message.title;
            }

            if (!string.IsNullOrEmpty(message.content))
            {
                contentUI.text = message.content;
            }
        }


        // Lets drags on the image scroll the outer chat list as well.
        sentenceImage.transform.parent.GetComponent<ScrollRectNested>().parentScrollRect = sRectParent;

        onClick = clickMethod;
        this.message = message;

        if (int.Parse(message.from_user_id) != UserConfig.USER_ID)
        {
            mainPanel.GetComponent<Image>().color = receivedColor;
            GetComponent<VerticalLayoutGroup>().childAlignment = TextAnchor.MiddleLeft;
        }

        if (!string.IsNullOrEmpty(message.sentenceFile))
        {
            string url = UserConfig.serverURL + message.sentenceFile;

            // A file name without an extension gets ".dat": "m/5" becomes serverURL + "m/5.dat",
            // while "m/5.jpg" is used as it is.
            if (string.IsNullOrEmpty(new FileInfo(message.sentenceFile).Extension))
            { url += ".dat"; }

            // Tagged "msg" plus the message id, the same tag Clear disposes; a failed download
            // leaves the image unchanged.
            ServerManager.GetTextureFromServer(url, (success, texture) =>
            {
                if(success && texture != null)
                sentenceImage.sprite = texture.ToSprite();

            }, null, "msg" + message.id.ToString());


        }
        else
        {
            sentenceImage.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Sets the panel width to 95% of the parent width, or to the texture width plus 20 when the
    /// texture is narrower: a parent of 400 gives 380, and a 300-pixel texture gives 320. It then
    /// caps a wider panel at 95% and rebuilds the image layout after one second.
    /// </summary>
    IEnumerator Rebuild()
    {
        if (sentenceImage != null)
        {
            float preferred = transform.parent.GetComponent<RectTransform>().rect.width * maxPercentageWidth;

            if (preferred > sentenceImage.sprite.texture.width)
            {
                preferred = sentenceImage.sprite.texture.width + 20;
            }

            mainPanel.GetComponent<LayoutElement>().preferredWidth = preferred;
        }

        if (mainPanel.transform.GetComponent<RectTransform>().sizeDelta.x > transform.parent.GetComponent<RectTransform>().rect.width)
        {
            mainPanel.GetComponent<LayoutElement>().preferredWidth = transform.parent.GetComponent<RectTransform>().rect.width * maxPercentageWidth;
        }

        yield return new WaitForSeconds(1f);

        LayoutRebuilder.ForceRebuildLayoutImmediate(sentenceImage.transform.parent.GetComponent<RectTransform>());
    }

    public void Read()
    {
        SpeakerController.Read(titleUI.text + contentUI.text);
    }

    public void Response()
    {
        if (onClick != null) { onClick(); }
    }

    public void Delete()
    {
        // On code 200 the mailer reloads its received list and its open chat, so the deleted
        // message disappears; failures show nothing.
        ServerManager.SendField("id", message.id.ToString(), "http://www.api-server.example/api/get?method=ForceDeleteMessage", false, (success, data) =>
        {
            if (success)
            {
                ServerAnswer answer = new ServerAnswer(data.ToString());

                if (answer.code == 200)
                {
                    View_Resources.Instance.mailer.GetComponent<Sub_Mailer>().GetReceived(false);
                    View_Resources.Instance.mailer.GetComponent<Sub_Mailer>().chat.Reload();
                }
            }
        }, "msg" + message.id.ToString());
    }

    public void OnClick()
    {
        SpeakerController.Read(contentUI.text);
    }

    /// <summary>
    /// Disposes the image request and the sprite before destroying the unit.
    /// </summary>
    public void Clear()
    {
        ServerManager.DisposeCollection("msg" + message.id.ToString());
        sentenceImage.ClearSelf();
        Destroy(gameObject);
    }
}
