/*
 * Shows a chat bubble made of pictograms. The content field holds a JSON array of pictogram ids,
 * and each id becomes a small clickable element inside the bubble. The bubble is aligned and
 * coloured by direction and narrowed after layout to at most three quarters of the parent width.
 */
using UnityEngine;
using UnityEngine.UI;
using PELVIREX;
using System.Collections;
using System.Collections.Generic;
using System;

public class MessageUnit_Pictogram : MonoBehaviour, IClear
{
    public Text date;
    public List<GameObject> pictograms = new List<GameObject>();
    public Transform pictogramsContainer;

    public void Initialize(JSONObject j, bool received)
    {
        // The date is shown as received, without reformatting.
        date.text = j["date"].str;
        // The content is a string that itself holds JSON, so it is parsed a second time.
        JSONObject content = new JSONObject(j["content"].str);

        if (!content.IsNull)
        {
            foreach (var item in content.list)
            {
                GameObject go = Instantiate(PictogramTypes.Instance.imageText);

                // SetParent keeps the world scale, so the local scale is reset to one afterwards.
                go.transform.SetParent(pictogramsContainer);
                go.SetActive(true);
                go.transform.localScale = Vector3.one;

                // Each array number is cast to int and must be a key of Data.pictograms.
                go.GetComponent<ContainerElement>().Init(Data.pictograms[(int)item.n], null, OnClickMethod);
                // Each pictogram gets a fixed preferred width of 60.
                go.AddComponent<LayoutElement>().preferredWidth = 60;

                pictograms.Add(go);
            }
        }

        if (received)
        {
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

    /// <summary>
    /// Clicking a pictogram opens it in the single-element view.
    /// </summary>
    private void OnClickMethod(object o)
    {
        View_OneElement.Enable(Extensions.Convert<ContainerElement>(o).pictogram);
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
    }

    public void Clear()
    {
        // The spawned pictograms are cleared before the bubble itself is destroyed.
        Extensions.CompleteClear(pictograms, false);
        Destroy(this.gameObject);
    }
}
