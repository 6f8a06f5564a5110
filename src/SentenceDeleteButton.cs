/*
 * Delete button for the sentence bar. A tap removes the last tile through ClearLast. Holding the
 * button counts down deleteTime seconds in Update and then clears the whole bar once. Down starts
 * the countdown and Up cancels it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SentenceDeleteButton : MonoBehaviour
{
    public float deleteTime = 0.5f;

    float timer;

    bool countingDown = false;

    void Start()
    {
        timer = deleteTime;
    }

    void Update()
    {
        if(countingDown)
        {
            timer -= Time.deltaTime;
            if (timer < 0)
            {
                View_Main.Instance.sentenceBar.Clear();
                countingDown = false;
            }
        }
    }

    public void Click()
    {
        View_Main.Instance.sentenceBar.ClearLast();
    }

    public void Up()
    {
        countingDown = false;
        timer = deleteTime;
    }

    public void Down()
    {
        countingDown = true;
        timer = deleteTime;
    }
}
