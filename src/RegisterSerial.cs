/*
 * Checks an application key locally, then with the licence server. The key is trimmed and
 * upper-cased before the pattern check, so the server only gets keys of the expected shape. A code
 * of 200 or 201 stores the key and the returned user id and friend key, then hands over to
 * UserForm.
 */
using System.Text.RegularExpressions;
using PELVIREX;
using PELVIREX.UI.Dialogs;
using UnityEngine;
using UnityEngine.UI;

// Registration screen: the application key is checked by the licence server, then UserForm takes the user's data.
public class RegisterSerial : View
{
    public InputField serialField;
    public Text msgTxt;

    private static RegisterSerial instance;
    public static RegisterSerial Instance
    {
        get
        {
            if (instance == null)
                instance = Resources.FindObjectsOfTypeAll(typeof(RegisterSerial))[0] as RegisterSerial;
            return instance;
        }
    }

    public override void Enable()
    {
        base.Enable();
        msgTxt.text = "";
    }

    public void Register()
    {
        // Normalising first lets " ab-1234-5678-9012 " pass as "AB-1234-5678-9012": two letters,
        // then three groups of four digits.
        string serial = serialField.text.Trim().ToUpper();
        if (!Regex.IsMatch(serial, @"^[A-Z]{2}-[0-9]{4}-[0-9]{4}-[0-9]{4}$"))
        {
            msgTxt.text = Lang.Get("serialBad");
            return;
        }

        LoadBar.Run(Lang.Get("pleaseWait"));
        ServerManager.SendField("serial", serial, "http://www.wim.example/api/get?method=CheckSerial", false, (success, data) =>
        {
            // The load bar stops before anything else, so it also stops when the connection fails.
            LoadBar.Stop();
            if (!success)
            {
                Information.Create("Błąd serwera", "Brak połączenia z serwerem licencji.", null, Information.InfoType.Info);
                return;
            }

            JSONObject json = new JSONObject(data.ToString());
            // Both 200 and 201 count as a valid key; any other code shows the server's Message.
            if (json["Code"].i == 200 || json["Code"].i == 201)
            {
                // The key is kept as a hidden password-type setting, next to the ids put in
                // PlayerPrefs.
                Settings.AddInputFieldObj(new InputFieldObj("serial", serial, InputFieldObj.InputFieldType.Password), "hidden", true);
                PlayerPrefs.SetString("USER_ID", json["Data"]["id"].str);
                PlayerPrefs.SetString("USER_FK", json["Data"]["friend_key"].str);
                // This view is disabled before UserForm opens.
                Disable();
                UserForm.Instance.Open(true);
            }
            else
            {
                msgTxt.text = Lang.Get("serialBad");
                Information.Create("Błąd bazy", json["Message"].str, null, Information.InfoType.Info);
            }
        });
    }
}
