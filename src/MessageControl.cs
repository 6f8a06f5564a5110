/*
 * A modal yes/no message. Open sets the text, shows the panel and stores the callback. Each button
 * hides the panel, then calls the callback with true or false, so Open must come first.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageControl : MonoBehaviour
{
    MyDelegate myCall;
    public delegate void MyDelegate(bool i);

    public Text message;

    public void AcceptButton()
    {
        gameObject.SetActive(false);
        myCall(true);
    }

    public void EndButton()
    {
        gameObject.SetActive(false);
        myCall(false);
    }

    public void Open(string msg, MyDelegate callback)
    {
        message.text = msg;
        gameObject.SetActive(true);
        myCall = callback;
    }
}
