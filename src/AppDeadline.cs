/*
 * Reads the value of the "serial" settings field and sends it to the licence server's CheckSerial
 * address. In the reply callback, a failed request, or a reply whose "Code" is neither 200 nor
 * 201, invokes OnConnectionProblem with a message.
 */
using System;
using PELVIREX;
using UnityEngine;
using UnityEngine.Events;

// Asks the licence server whether the application key is still valid; a refusal or no answer raises OnConnectionProblem.
public class AppDeadline : MonoBehaviour
{
    /// <summary>
    /// Marking the event Serializable lets Unity keep its listeners with the component.
    /// </summary>
    [Serializable]
    public class MessageEvent : UnityEvent<string> { }

    public MessageEvent OnConnectionProblem = new MessageEvent();

    public void StartVerification()
    {
        string serial = Settings.GetInputFieldObj("serial").GetValue();
        ServerManager.SendField("serial", serial, "http://www.wim.example/api/get?method=CheckSerial", false, (success, data) =>
        {
            if (!success)
            {
                OnConnectionProblem.Invoke("Brak połączenia z serwerem licencji. Aplikacja zostanie zamknięta.");
                return;
            }

            long code = new JSONObject(data.ToString())["Code"].i;
            // Codes 200 and 201 both pass; any other code, e.g. 403, raises the event.
            if (code != 200 && code != 201)
            {
                OnConnectionProblem.Invoke("Licencja wygasła lub klucz aplikacji jest nieprawidłowy. Aplikacja zostanie zamknięta.");
            }
        });
    }
}
