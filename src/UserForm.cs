/*
 * Drives a registration form. Two key sets hold the validation state: errors holds problem keys
 * whose localized text appears in msgTxt, and notReady holds fields that still have to pass. Each
 * edit-end handler validates its field, tints it, updates both sets and then calls SubmitBtnAct to
 * enable or disable the submit button. The serial is checked locally and then confirmed by the
 * server. A successful submit stores hidden settings and switches to the login view. A separate
 * license-return flow wipes stored preferences and data and then shuts the application down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;
using System.IO;
using PELVIREX;
using PELVIREX.UI.Dialogs;

public class UserForm : View
{
    /// <summary>
    /// Minimum password length checked by PassCheck; with the default of 5, a four-character
    /// password fails.
    /// </summary>
    [HideInInspector]
    public int passRequiredLength = 5;
    /// <summary>
    /// Problem keys; SetProblem shows the text of one of them in msgTxt and clears the message when
    /// the set is empty.
    /// </summary>
    [SerializeField]
    private HashSet<string> errors = new HashSet<string>();
    /// <summary>
    /// Open clears this set and adds "name" only when no stored name exists; the edit handlers
    /// remove a key once its field validates.
    /// </summary>
    [SerializeField]
    private HashSet<string> notReady = new HashSet<string>();
    [Header("Do wpisania")]
    public InputField nameField;
    public InputField passField;
    public InputField passConfField;
    public InputField emailField;
    public InputField serialField;
    public Color validColor;
    public Color invalidColor;
    [Header("Przyciski")]
    public Button submit;
    public Button cancel;
    public Text msgTxt;
    public Text serialText;
    public Image serialCorrect;
    [Header("Fajności")]
    public CanvasGroup formGroup;

    private static UserForm instance;
    /// <summary>
    /// Resources.FindObjectsOfTypeAll also returns inactive objects, so the form can be found while
    /// hidden; the first match is cached.
    /// </summary>
    public static UserForm Instance
    {
        get
        {
            if (instance == null)
                instance = Resources.FindObjectsOfTypeAll(typeof(UserForm))[0] as UserForm;

            return instance;
        }
    }

    public void Open(bool mustSignUp = false)
    {
        // A mandatory sign-up cannot be cancelled.
        cancel.interactable = !mustSignUp;
        this.notReady.Clear();
        this.errors.Clear();
        this.gameObject.SetActive(true);

        InputFieldObj inp = Settings.GetInputFieldObj("serial");
        serialText.text = inp.GetValue();

        inp = Settings.GetInputFieldObj("name");
        if (inp != null)
        {
            nameField.text = inp.GetValue();
            // Runs the same validation as a manual edit, so a stored empty name is flagged as a
            // problem.
            NameEditEnd();
        }
        else
        {
            this.notReady.Add("name");
        }
        // Moves the form to the end of its parent's children so it draws above its siblings.
        gameObject.transform.SetAsLastSibling();
        SubmitBtnAct();
    }

    public void Close()
    {
        // The callback hides the form, resets the validation state and calls
        // CommonManager.TurnOff.
        PopUpYesNo.Create("Nie ukończono rejestracji. Czy napewno chcesz opuścić aplikację?", null, delegate
        {
            this.gameObject.SetActive(false);
            this.notReady.Clear();
            this.errors.Clear();
            CommonManager.TurnOff();
        });
    }

    /// <summary>
    /// A key's message is shown only when the key is newly added. Clearing a key falls back to the
    /// text of any remaining key; for example, with {nameBad, emailBad}, clearing nameBad shows the
    /// emailBad text.
    /// </summary>
    private void SetProblem(string key, bool active)
    {
        if (active)
        {
            if (!errors.Contains(key))
            {
                errors.Add(key);
                msgTxt.text = Lang.Get(key);
            }
        }
        else
        {
            errors.Remove(key);
            if (errors.Count > 0)
            {
                string error = errors.First();
                msgTxt.text = Lang.Get(error);
            }
            else
            {
                msgTxt.text = "";
            }
        }
    }

    public void SerialEditEnd()
    {
        if (CheckSerial())
        {
            serialField.GetComponent<Image>().color = validColor;

            // The local format check passed, so the server now confirms the serial.
            WWWForm form = new WWWForm();
            form.AddField("serial", serialField.text);
            ServerManager.SendForm(form, "http://www.wim.example/api/get?method=CheckSerial", callBackFunc: delegate (bool success, object data)
            {
                if (success)
                {
                    JSONObject jData = new JSONObject(data.ToString());
                    // Code 200 accepts the serial and keeps the form editable.
                    if (jData["Code"].i == 200)
                    {
                        this.serialField.GetComponent<Image>().color = validColor;
                        this.serialCorrect.gameObject.SetActive(true);
                        this.formGroup.interactable = true;
                        SetProblem("serialBad", false);
                        notReady.Remove("serial");
                    }
                    else if (jData["Code"].i == 201)
                    {
                        this.serialField.GetComponent<Image>().color = validColor;
                        this.serialCorrect.gameObject.SetActive(true);
                        this.formGroup.interactable = false;
                        SetProblem("serialBad", false);
                        notReady.Remove("serial");
                    }
                    else
                    {
                        // Any other code shows the server message and marks the serial as bad.
                        Information.Create("Błąd bazy", jData["Message"].str, null);
                        this.serialField.GetComponent<Image>().color = invalidColor;
                        this.serialCorrect.gameObject.SetActive(false);
                        this.formGroup.interactable = true;
                        SetProblem("serialBad", true);
                    }
                }
                else
                {
                    this.formGroup.interactable = true;
                    SetProblem("serialBad", true);
                    Information.Create("Błąd serwera", data.ToString(), null);
                }
                // Every reply path re-evaluates the submit button after the state changes.
                SubmitBtnAct();
            });

            // Until the reply arrives, the serial counts as a problem, so submit stays disabled
            // while the form is interactable.
            this.formGroup.interactable = true;
            SetProblem("serialBad", true);
        }
        else
        {
            this.serialCorrect.gameObject.SetActive(false);
            this.serialField.GetComponent<Image>().color = invalidColor;
            this.formGroup.interactable = true;
            SetProblem("serialBad", true);
        }
        SubmitBtnAct();
    }

    private bool CheckSerial()
    {
        try
        {
            // Case-sensitive pattern of two uppercase letters and three dash-separated groups of
            // four digits, e.g. "AB-1234-5678-9012"; lowercase letters fail.
            return Regex.IsMatch(serialField.text, @"^[A-Z]{2}-[0-9]{4}-[0-9]{4}-[0-9]{4}$");
        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
            return false;
        }
    }

    public void NameEditEnd()
    {
        // Any non-empty text passes, whitespace included.
        if (nameField.text.Length > 0)
        {
            nameField.GetComponent<Image>().color = validColor;
            SetProblem("nameBad", false);
            notReady.Remove("name");
        }
        else
        {
            nameField.GetComponent<Image>().color = invalidColor;
            SetProblem("nameBad", true);
        }
        SubmitBtnAct();
    }

    public void EmailEditEnd()
    {
        if (IsValidEmail(emailField.text))
        {
            emailField.GetComponent<Image>().color = validColor;
            SetProblem("emailBad", false);
            notReady.Remove("email");
        }
        else
        {
            emailField.GetComponent<Image>().color = invalidColor;
            SetProblem("emailBad", true);
        }
        SubmitBtnAct();
    }

    private bool passEditEnd = false;
    private bool passConfEditEnd = false;
    /// <summary>
    /// fieldID 0 marks the password field as edited and 1 the confirmation field. The check runs
    /// only once both have been edited. The flags are never cleared, so after that every edit
    /// re-runs the check.
    /// </summary>
    public void PassEditEnd(int fieldID = 0)
    {
        switch (fieldID)
        {
            case 0:
                passEditEnd = true;
                break;

            case 1:
                passConfEditEnd = true;
                break;

        }

        if(passEditEnd && passConfEditEnd)
        {
            if (PassCheck())
            {
                passField.GetComponent<Image>().color = validColor;
                passConfField.GetComponent<Image>().color = validColor;
                // A failed check does not add this key back; the problem key set by PassCheck
                // keeps submit disabled instead.
                notReady.Remove("login_password");
            }
            else
            {
                passField.GetComponent<Image>().color = invalidColor;
                passConfField.GetComponent<Image>().color = invalidColor;
            }
            SubmitBtnAct();
        }
    }

    private bool PassCheck()
    {
        // Length is checked first; a short password returns before the mismatch test, so any
        // passNotSame state is left as it was.
        if (passField.text.Length < passRequiredLength)
        {
            SetProblem("passBadLength", true);
            return false;
        }

        if (passField.text != passConfField.text)
        {
            SetProblem("passNotSame", true);
            return false;
        }

        // Both password problems are cleared only when the length and the match both pass.
        SetProblem("passBadLength", false);
        SetProblem("passNotSame", false);

        return true;
    }

    private bool SubmitBtnAct()
    {
        // Submit is enabled either when formGroup is non-interactable (the code-201 serial case)
        // or when no errors and no unready fields remain.
        submit.interactable = !formGroup.interactable || (errors.Count == 0 && notReady.Count == 0);
        return submit.interactable;
    }

    public void Submit()
    {
        // Reuses the enablement rule, so a call while the button should be disabled sends nothing.
        if (SubmitBtnAct())
        {
            WWWForm form = new WWWForm();
            // Only the stored user id and the name are sent; the other fields are validated but
            // not submitted.
            form.AddField("id", PlayerPrefs.GetString("USER_ID"));
            form.AddField("name", nameField.text);
            ServerManager.SendForm(form, "http://www.wim.example/api/get?method=AddDataAfterRegister", callBackFunc: ResponseRegistrySubmit);
            LoadBar.Run(Lang.Get("pleaseWait") + Lang.Get("sending"));
        }
    }

    private void ResponseRegistrySubmit(bool success, object arg)
    {
        // Stops the progress bar started by Submit before any result is handled.
        LoadBar.Stop();

        if (success)
        {
            Extensions.Log(arg.ToString(), "");

            JSONObject jData = new JSONObject(arg.ToString());
            if (jData["Code"].i == 200)
            {
                // On success the name is stored, along with empty email, login and password
                // entries, all under the "hidden" group; then this view is replaced by the login
                // view.
                Settings.AddInputFieldObj(new InputFieldObj("name", nameField.text, InputFieldObj.InputFieldType.Name), "hidden");
                Settings.AddInputFieldObj(new InputFieldObj("email", "", InputFieldObj.InputFieldType.Email), "hidden");
                Settings.AddInputFieldObj(new InputFieldObj("login", "", InputFieldObj.InputFieldType.Password), "hidden");

                Settings.AddInputFieldObj(new InputFieldObj("password", "", InputFieldObj.InputFieldType.Password), "hidden");
                Disable();
                View_Login.Instance.Enable();
            }
            else
            {
                // The server message is used as a localization key.
                Information.Create(Lang.Get("error"), Lang.Get(jData["Message"].str));
            }
        }
        else
        {
            Information.Create(Lang.Get("error"), Lang.Get("operationFailed"));
        }
    }

    public void ReturnLicense()
    {
        // Does nothing when no user id is stored.
        if (PlayerPrefs.HasKey("USER_ID"))
        {
            PopUpYesNo.Create(Lang.Get("returnLicenseQ"), null, ReturnLicenseAccepted);
        }
    }

    private void ReturnLicenseAccepted()
    {
        string code = "1ab4gf";
        // The user must retype the code shown in the prompt; the comparison is exact and
        // case-sensitive.
        PopUpText.Create("Przepisz podany kod: <b>"+code+"</b>", "", null, delegate (string s) 
        {
            if(s == code)
            {
                ServerManager.SendField("userID", PlayerPrefs.GetString("USER_ID"), "http://www.wim.example/api/get?method=FreeLicense", callBackFunc: ResponseReturnLicense);
                LoadBar.Run(Lang.Get("pleaseWait") + " "+ Lang.Get("processing"));
            }
            else
            {
                Information.Create(Lang.Get("error"), "Podany kod się nie zgadza.");
            }
            
        });
    }

    private void ResponseReturnLicense(bool success, object arg)
    {
        LoadBar.Stop();

        if (success)
        {
            ServerAnswer data = new ServerAnswer(arg.ToString());
            // This reply uses code 100 for success, unlike the 200 used by the registration calls.
            if (data.code == 100)
            {
                PlayerPrefs.DeleteKey("authorization");
                PlayerPrefs.DeleteKey("CommunicatorView");
                PlayerPrefs.DeleteKey("DemoImported");
                PlayerPrefs.DeleteKey("CurrentView");
                PlayerPrefs.DeleteKey("SettingsVersion");
                PlayerPrefs.DeleteKey("USER_FK");
                PlayerPrefs.DeleteKey("USER_ID");
                PlayerPrefs.DeleteKey("Lang");

                // Each listed entry is resolved under persistentDataPath and deleted whether it is
                // a file or a directory; directories are removed with their contents.
                for (int i = 0; i < Data.customData.AllParts.Length; i++)
                {
                    string path = Path.Combine(Application.persistentDataPath, Data.customData.AllParts[i]);
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }

                    if (Directory.Exists(path))
                    {
                        Directory.Delete(path, recursive: true);
                    }
                }

                // The info dialog receives CommonManager.TurnOff as its callback.
                Information.Create(MyExtensions.LangGet("operationCompleted"), "Licencja została zwrócona. Aplikacja zostanie zamknięta.", CommonManager.TurnOff);
            }
            else
            {
                Information.Create(Lang.Get("error"), MyExtensions.LangGet(data.message));
            }
        }
        else
        {
            Information.Create(Lang.Get("error"), Lang.Get("operationFailed"));
        }
    }

    private bool IsValidEmail(string strIn)
    {
        // Return true if strIn is in valid e-mail format.
        if (String.IsNullOrEmpty(strIn))
            return false;

        // Use IdnMapping class to convert Unicode domain names.
        try
        {
            // Replaces everything after the first "@" with its IDN ASCII form; a domain that
            // IdnMapping rejects throws and yields false.
            strIn = Regex.Replace(strIn, @"(@)(.+)$", this.DomainMapper);
        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
            return false;
        }

        try
        {
            // Return true if strIn is in valid e-mail format.
            return Regex.IsMatch(strIn,
                   @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
                   @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$",
                   RegexOptions.IgnoreCase);
        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
            return false;
        }
    }

    private string DomainMapper(Match match)
    {
        // IdnMapping class with default property values.
        IdnMapping idn = new IdnMapping();

        // Group 1 is the "@" and group 2 is the rest of the string, so only the domain part is
        // converted.
        string domainName = match.Groups[2].Value;
        domainName = idn.GetAscii(domainName);
        return match.Groups[1].Value + domainName;
    }

    public void ShowInfo(int i)
    {
        // Index 0 shows help for the name field, 1 for the mail field and 2 for the password; any
        // other value shows nothing.
        switch (i)
        {
            case 0:
                Information.Create("Nazwa użytkownika", "Wprowadź swoją nazwę (imię i nazwisko) służące do identyfikacji.");
                break;

            case 1:
                Information.Create("Mail (Ważne!)", "Wprowadź adres mailowy. Podany adres nie może być wcześniej użyty w aplikacji Things I Mean");
                break;

            case 2:
                Information.Create("Hasło", "Wprowadź hasło zabezpieczające - potrzebne będzie do ponownego zalogowania w razie utraty aplikacji bądź przy zmianie danych osobowych.");
                break;
        }
    }
}
