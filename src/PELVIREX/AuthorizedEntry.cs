/*
 * Gates a UI action behind a password or licence key. Click looks at the inspector-assigned
 * targets of OnClick that implement IGrantedEntry and invokes the event directly only if they
 * report access; otherwise it sends the whole event through Knock. Knock does nothing special
 * unless the "authorization" PlayerPrefs value is 1. In that case it prompts for text and runs the
 * action only when the text matches the stored "password" or "serial" field. For
 * AUTHORIZATION_AND_SETTING entries, the prompt appears only when the setting named by keyName has
 * the value 1; otherwise the action runs unprompted.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using PELVIREX.UI.Dialogs;

namespace PELVIREX
{
    public class AuthorizedEntry : MonoBehaviour
    {
        public enum AuthorizedEntryType
        {
            AUTHORIZATION,                  // hasło lub serial bez sprawdzania ustawień
            AUTHORIZATION_AND_SETTING       // sprawdzenie ustawienia "keyName" (gdy == 1)
        }

        /// <summary>
        /// Knock reads this value, together with keyName, to decide whether a setting also controls
        /// the prompt.
        /// </summary>
        public AuthorizedEntryType  type;
        public string               keyName;
        public UnityEvent           OnClick;


        public void Click()
        {
            // Only persistent listeners are counted, so listeners added from code are never
            // checked for IGrantedEntry.
            var eventsCount = OnClick.GetPersistentEventCount();
            var granted = false;
            for (var i = 0; i < eventsCount; i++)
            {
                IGrantedEntry ieArgument = OnClick.GetPersistentTarget(i) as IGrantedEntry;
                if (ieArgument != null)
                {
                    if(ieArgument.IsGranted())
                    {
                        granted = true;
                    }
                    else
                    {
                        // The first target that refuses access sends the whole event to Knock, and
                        // any later targets are not examined.
                        Knock(OnClick, this);
                        // Return because of asynchronous read / input problem...
                        return;
                    }
                }
            }
            // Granted becomes true only if at least one target implements IGrantedEntry. Example:
            // with one granted IGrantedEntry target and one plain target, the event fires at once;
            // with only plain targets, it goes through Knock.
            if(granted)
                OnClick.Invoke();
            else
                Knock(OnClick, this);
        }
        /// <summary>
        /// Wraps a single callback in a fresh UnityEvent. With no entry, the call gets the plain
        /// password check and no setting lookup.
        /// </summary>
        public static void Knock(UnityAction action, AuthorizedEntry entry = null)
        {
            UnityEvent ue = new UnityEvent();
            ue.AddListener( action );
            Knock( ue, entry );
        }
        public static void Knock(UnityEvent method, AuthorizedEntry entry = null)
        {
            InputFieldObj ifo;
            var value = "";
            var settingsPositive = false;
            // settingsPositive stays false when the setting object is missing, so under
            // authorization such an entry runs its action without any prompt.
            if (entry != null && entry.type == AuthorizedEntry.AuthorizedEntryType.AUTHORIZATION_AND_SETTING)
            {
                var obj = Settings.GetVariantsObj(entry.keyName);
                if (obj != null)
                {
                    obj.current.Log("Current key value: ");
                    if (obj.current == 1)
                    {
                        settingsPositive = true;
                    }
                }
            }
            // The PlayerPrefs key defaults to 0, so when it has never been stored every action
            // runs ungated.
            if( PlayerPrefs.GetInt("authorization", 0) == 1 )
            {
                if(entry != null && entry.type == AuthorizedEntry.AuthorizedEntryType.AUTHORIZATION_AND_SETTING && !settingsPositive)
                {
                    method.Invoke();
                }
                else
                {
                    // If the password field is missing or its value is empty, no prompt is shown
                    // and the action runs straight away.
                    ifo = Settings.GetInputFieldObj("password");
                    if (ifo != null)
                    {
                        value = ifo.GetValue();
                        if (!String.IsNullOrEmpty(value))
                        {
                            // The popup answers through this callback after Knock has already
                            // returned, so the action is invoked only from inside the delegate.
                            // The Password content type masks the typed text.
                            PopUpText.Create("Ograniczony dostęp", "Podaj hasło lub klucz licencyjny", null, delegate (string pass)
                            {
                                // The stored password was read before the popup opened and is
                                // compared exactly, so the comparison is case-sensitive.
                                if (value == pass)
                                {
                                    // Both branches invoke the action, so any password match runs
                                    // it whatever the setting.
                                    if (entry != null && entry.type == AuthorizedEntry.AuthorizedEntryType.AUTHORIZATION_AND_SETTING && settingsPositive)
                                    {
                                        method.Invoke();
                                    }
                                    else
                                    {
                                        method.Invoke();
                                    }
                                }
                                else
                                {
                                    // ifo is reused for the "serial" field, so the licence key is
                                    // accepted as an alternative to the password. If that field is
                                    // missing, the entry counts as wrong.
                                    ifo = Settings.GetInputFieldObj("serial");
                                    if(ifo != null && pass == ifo.GetValue())
                                    {
                                        if( entry != null && entry.type == AuthorizedEntry.AuthorizedEntryType.AUTHORIZATION_AND_SETTING && settingsPositive )
                                        {
                                            method.Invoke();
                                        }
                                        else
                                        {
                                            method.Invoke();
                                        }
                                    }
                                    else
                                    {
                                        // A wrong entry shows a notice and drops the action. The
                                        // user must trigger the action again to retry.
                                        Information.Create(MyExtensions.LangGet("attention"), "Błędne hasło. Brak dostępu.", null, Information.InfoType.Info);
                                    }
                                }
                            }, "", 0, 20, InputField.ContentType.Password);
                        }
                        else
                        {
                            method.Invoke();
                        }

                    }
                    else
                    {
                        method.Invoke();
                    }
                }
            }
            else
            {
                method.Invoke();
            }
        }
    }
}
