/*
 * The user's own part of the cloud: the resources the user keeps there, with the space they take
 * (freeSpace, in bytes, which callers add a new resource to and compare with maxSpace), and the
 * contacts, of which the marked ones (activeContacts) are the addressees.
 */
using System.Collections.Generic;
using PELVIREX;
using PELVIREX.UI.Dialogs;
using UnityEngine;

public class Resources_Mine : SubView
{
    public GameObject contactPrefab;
    public Transform contactsContainer;

    /// <summary>
    /// The contacts marked as addressees. Each LoadContacts keeps a contact's mark only while the
    /// server still lists that contact, and drops the rest.
    /// </summary>
    public List<ClientShort> activeContacts = new List<ClientShort>();
    public List<ServerResource> resources = new List<ServerResource>();
    /// <summary>
    /// The sum of the sizes of the loaded resources. It is reset to 0 and summed again on each
    /// successful load; a failed load leaves the old sum.
    /// </summary>
    public long freeSpace;
    /// <summary>
    /// The limit that callers compare freeSpace with, in the same unit.
    /// </summary>
    public long maxSpace = 104857600;

    private static Resources_Mine instance;

    public static Resources_Mine Instance
    {
        get
        {
            if (instance == null)
                instance = Resources.FindObjectsOfTypeAll(typeof(Resources_Mine))[0] as Resources_Mine;
            return instance;
        }
    }

    /// <summary>
    /// Each time the view is enabled, both lists are requested again. Both requests use the "cloud"
    /// transaction id, so ServerManager.DisposeCollection("cloud") aborts them, and their callbacks
    /// then never run.
    /// </summary>
    public override void Enable()
    {
        base.Enable();
        LoadResources();
        LoadContacts();
    }

    void LoadResources()
    {
        ServerManager.SendField("id", UserConfig.USER_ID.ToString(), UserConfig.serverURL + "api/get?method=GetMyResources", false, (success, data) =>
        {
            if (!success)
            {
                Information.Create("Uwaga", "Chmura niedostępna", null, Information.InfoType.Info);
                return;
            }
            ServerAnswer answer = new ServerAnswer(data.ToString());
            // Only code 100 with an array answer replaces the list. Any other answer leaves
            // resources and freeSpace as they were.
            if (answer.code == 100 && answer.data.IsArray)
            {
                resources.Clear();
                freeSpace = 0;
                foreach (JSONObject j in answer.data.list)
                {
                    ServerResource sr = new ServerResource(j);
                    resources.Add(sr);
                    freeSpace += sr.size;
                }
            }
        }, "cloud");
    }

    public void LoadContacts()
    {
        // Units from the previous load are cleared before the request goes out, so the container
        // is empty until the answer arrives, and stays empty if the request fails.
        Garbage.Instance.ClearCategory("myContacts");
        ServerManager.SendField("cid", UserConfig.USER_ID.ToString(), UserConfig.serverURL + "api/get?method=GetMyFriends", false, (success, data) =>
        {
            if (!success)
            {
                Information.Create("Uwaga", "Chmura niedostępna", null, Information.InfoType.Info);
                return;
            }
            ServerAnswer answer = new ServerAnswer(data.ToString());
            if (answer.code == 100 && answer.data.IsArray)
            {
                List<ClientShort> found = new List<ClientShort>();
                foreach (JSONObject j in answer.data.list)
                {
                    // Each listed contact gets a unit in the container, built from the same JSON
                    // entry.
                    ContactUnit unit = Instantiate(contactPrefab, contactsContainer).GetComponent<ContactUnit>();
                    unit.Initialize(j);
                    unit.LoadAvatar();
                    // The unit's id and the entry's onesignal value form the ClientShort that is
                    // looked up in activeContacts.
                    ClientShort client = new ClientShort() { id = unit.ID, onesignal = j["onesignal"].str };
                    found.Add(client);
                    if (activeContacts.Contains(client))
                        unit.checkmark.gameObject.SetActive(true);
                    else
                        unit.Unmark();
                    // Registering the unit under "myContacts" lets the next LoadContacts remove
                    // it.
                    Garbage.Instance.AddTrash("myContacts", unit);
                }
                // Addressees missing from this answer lose their mark.
                activeContacts.RemoveAll(c => !found.Contains(c));
            }
        }, "cloud");
    }
}
