/*
 * Shows one text chat bubble from a message JSON. It formats the timestamp, fills in the text and
 * aligns and colours the bubble by direction. After layout, it limits the bubble's width to three
 * quarters of the parent.
 */
using UnityEngine;
using UnityEngine.UI;
using PELVIREX;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System;

public class MessageUnit : MonoBehaviour, IClear
{
    public Text date;
    public Text message;

    public void Initialize(JSONObject j, bool received)
    {

        // The date must match yyyy-MM-dd HH:mm:ss exactly, or ParseExact throws.
        DateTime sentAt = DateTime.ParseExact(j["date"].str, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        date.text = sentAt.ToString("MMMM dd, yyyy HH:mm:ss") + ".";

        message.text = j["content"].str;
        // Literal backslash-n pairs from the server become real line breaks.
        message.text = message.text.Replace("\\n", "\n");

        if (received)
        {
            // Received bubbles get a right-hand pivot, sent ones a left-hand one.
            GetComponent<RectTransform>().pivot = new Vector2(1f, 0.5f);
            GetComponent<Image>().color = ColorsController.Instance.receivedMessage;
        }
        else
        {
            GetComponent<RectTransform>().pivot = new Vector2(0, 0.5f);
            GetComponent<Image>().color = ColorsController.Instance.sendedMessage;
        }

        StartCoroutine(resize());
    }

    IEnumerator resize()
    {
        // Waits for the frame end so layout has sized the bubble; for example, a parent width of
        // 800 and a bubble width of 700 give 0.875, above 0.75, so the preferred width becomes
        // 600.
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
    }

    public void Clear()
    {
        Destroy(this.gameObject);
    }
}
