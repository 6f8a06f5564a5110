/*
 * Represents one contact in the messenger list, with its name, an avatar read from local storage
 * and a selection checkmark. Clicking toggles the contact in Resources_Mine's activeContacts and
 * resets the green highlight that ReceiveNew sets. DeleteContact asks for confirmation, then asks
 * the server to end the friendship and reloads the contact list on success.
 */
using PELVIREX;
using System.Collections.Generic;
using System.IO;
using PELVIREX.UI.Dialogs;
using UnityEngine;
using UnityEngine.UI;

public class ContactUnit : MonoBehaviour, IClear, IMessangerUnit
{
    #region Properties
    private int id;
    private string onesignal;
    public int ID
    {
        get
        {
            return id;
        }
    }
    public Text title;

    public Image avatar;
    public Image checkmark;

    public JSONObject json;

    /// <summary>
    /// Set only when this unit created the avatar sprite, so Clear releases just that sprite.
    /// </summary>
    private bool avatarGenerated = false;
    #endregion

    public void Initialize(JSONObject j, bool newMessage = false, bool newContact = false)
    {
        json = j;
        // int.Parse throws if the id field is not numeric.
        id = int.Parse(j["id"].str);
        onesignal = j["onesignal"].str;
        title.text = j["name"].str;
    }

    public void Unmark()
    {
        checkmark.gameObject.SetActive(false);
    }

    public void LoadAvatar()
    {
        if (avatar != null)
        {
            avatar.gameObject.SetActive(true);

            // Only avatars already saved under avatarPath are loaded; otherwise the avatar image
            // keeps what the prefab shows.
            if (File.Exists(UserConfig.avatarPath + json["avatar"].str))
            {
                IO.AddRequest(UserConfig.avatarPath + json["avatar"].str, (bytes, o) =>
                {
                    // Checked again because the file read finishes later, and the unit may have
                    // been cleared by then.
                    if (avatar != null)
                    {
                        avatarGenerated = true;
                        // LoadImage resizes the 1x1 placeholder texture to the image's real size;
                        // the pivot is the sprite centre.
                        Texture2D t = new Texture2D(1, 1, TextureFormat.RGBA32, false); t.LoadImage(bytes);
                        avatar.sprite = Sprite.Create(t, new Rect(0f, 0f, t.width, t.height), new Vector2(0.5f, 0.5f));
                    }
                }, null, false);
            }
        }
        else
        {
            "NULL OBJECT!!".Log();
        }
    }

    public void OnClick()
    {
        GetComponent<Image>().color = Color.white;
        // Each call builds a new ClientShort from id and onesignal, so finding and removing the
        // entry depend on how ClientShort compares values.
        if (Resources_Mine.Instance.activeContacts.Contains(new ClientShort() { id = id, onesignal = onesignal }))
        {
            Resources_Mine.Instance.activeContacts.Remove(new ClientShort() { id = id, onesignal = onesignal });
            Unmark();
        }
        else
        {
            Resources_Mine.Instance.activeContacts.Add(new ClientShort() { id = id, onesignal = onesignal });
            checkmark.gameObject.SetActive(true);
        }
    }

    public void Clear()
    {
        if (avatarGenerated)
        {
            avatar.ClearSelf();
        }

        Destroy(gameObject);
    }

    public void DeleteContact()
    {
        PopUpYesNo.Create("Usunąć kontakt?", null, () =>
        {
            WWWForm form = new WWWForm();
            // cid1 is the contact being removed and cid2 is the signed-in user.
            form.AddField("cid1", id);
            form.AddField("cid2", UserConfig.USER_ID);
            ServerManager.SendForm(form, "http://www.api-server.example/api/get?method=DeleteFriend", false, DeleteCallback);
        });
    }

    private void DeleteCallback(bool success, object data)
    {
        if (success)
        {
            JSONObject answer = new JSONObject(data.ToString());

            // Code 200 reports success and reloads the contacts; any other code shows the server's
            // Message text.
            if (answer["Code"].i == 200)
            {
                Information.Create("Sukces", "Usunięto przyjaciela", null, Information.InfoType.Info);

                Resources_Mine.Instance.LoadContacts();
            }
            else
            {
                Information.Create("Błąd bazy", answer["Message"].str, null, Information.InfoType.Info);
            }
        }
        else
        {
            // On a transport failure the raw response text is shown as the error.
            Information.Create("Błąd serwera!", data.ToString(), null, Information.InfoType.Info);
        }
    }

    public void ReceiveNew()
    {
        GetComponent<Image>().color = Color.green;
    }
}
