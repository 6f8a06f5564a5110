/*
 * Cell of the match-3 board at myVector, showing the texture of its pictogram id from CandyGame.
 * A tap goes to CandyGame.Click. Vanish shrinks the picture away with the points it gave, leaves
 * the cell empty and, a frame later (when every cell cleared with it is empty too), tells
 * CandyGame.ActualizeDeleteList. PlayAnimation grows the picture in; Sign tints the background.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CandyElement : MonoBehaviour, IPointerClickHandler
{
    public Vector2 myVector;
    public Image background;
    public RawImage picture;
    public Text pointsTxt;
    public float animationTime = 0.3f;

    [HideInInspector] public bool duringClear;
    [HideInInspector] public bool isEmpty = true;

    int id = -1;

    public void Initialize(int id, bool highlight = false)
    {
        StopAllCoroutines();
        this.id = id;
        isEmpty = false;
        duringClear = false;
        picture.texture = CandyGame.Instance.textures[id];
        picture.enabled = true;
        picture.transform.localScale = Vector3.one;
        pointsTxt.text = "";
        background.color = Color.white;
        if (highlight)
        {
            PlayAnimation();
        }
    }

    public int GetID()
    {
        return id;
    }

    public void Sign(Color color)
    {
        background.color = color;
    }

    public void Vanish(int points)
    {
        if (duringClear)
        {
            return;
        }
        duringClear = true;
        pointsTxt.text = "+" + points.ToString();
        StartCoroutine(Vanishing());
    }

    IEnumerator Vanishing()
    {
        for (float t = 0; t < animationTime; t += Time.deltaTime)
        {
            picture.transform.localScale = Vector3.one * (1f - t / animationTime);
            yield return null;
        }
        SetEmpty();
        yield return null;
        CandyGame.Instance.ActualizeDeleteList(myVector);
    }

    public void PlayAnimation()
    {
        StartCoroutine(Appearing());
    }

    IEnumerator Appearing()
    {
        for (float t = 0; t < animationTime; t += Time.deltaTime)
        {
            picture.transform.localScale = Vector3.one * (t / animationTime);
            yield return null;
        }
        picture.transform.localScale = Vector3.one;
    }

    public void Reset()
    {
        StopAllCoroutines();
        SetEmpty();
    }

    void SetEmpty()
    {
        id = -1;
        isEmpty = true;
        duringClear = false;
        picture.texture = null;
        picture.enabled = false;
        picture.transform.localScale = Vector3.one;
        pointsTxt.text = "";
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        CandyGame.Instance.Click(myVector);
    }

    public void Clear()
    {
        Destroy(gameObject);
    }
}
