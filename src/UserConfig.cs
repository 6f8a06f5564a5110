using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;
using PELVIREX;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Security.Cryptography;
using System.Text;
using Sentry;
using UnityEngine.Events;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class UserConfig : MonoBehaviour
{

    public ApplicationLayoutSet standardSet;
    public ApplicationLayoutSet alternativeSet;
    public static string serverURL = "https://app-server.example/wim/";
    public static string serverURLwww = "www.app-server.example";
    public static string USER_FRIEND_KEY;
    public static string USER_LOGIN;
	public static string USER_NAME;
	public static int USER_ID = 1;
    public static Dictionary<int, List<PictogramStatistic>> statistics = new Dictionary<int, List<PictogramStatistic>>();

    //file paths
    static string paramsPath = "/CONFIG/parameters.cfg";
    static string suggestionsPath;
    static string visiblesPath;
    static string statisticsPath;
    static string favouritesPath;
    public static string chatsContactsPath;
    public static string chatsGroupsPath;
    public static string contactsPath;
	public static string groupsPath;
    public static string passportPath;
    public static string commandsViewsPath;
    public static string taskTemplatesPath;
    public static string receivedMessagesPath;
    public static string avatarPath;

    public static List<List<int>> favourites = new List<List<int>>();

    public static List<Parameter> parameters = new List<Parameter>();
    public static List<Pictogram> pictograms = new List<Pictogram>();

    public static int lastPictogram = int.MaxValue;

    public static UserConfig _self;

    // Start is called before the first frame update
    void Start()
    {
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 30;
        _self = this;
        statistics.Clear();
        CheckDirectory(Application.persistentDataPath + "/Messanger/Chats/Groups");
        CheckDirectory(Application.persistentDataPath + "/Messanger/Chats/Contacts");
        CheckDirectory(Application.persistentDataPath + "/Messanger/Chats");
        CheckDirectory(Application.persistentDataPath + "/Passport");
        CheckDirectory(Application.persistentDataPath + "/Statistics");
        chatsContactsPath = Application.persistentDataPath + "/Messanger/Chats/Contacts";
        chatsGroupsPath = Application.persistentDataPath + "/Messanger/Chats/Groups";
        avatarPath = Application.persistentDataPath + "/Messanger/Contacts/";
        contactsPath = Application.persistentDataPath + "/Messanger/Contacts.cyrorix";
        groupsPath = Application.persistentDataPath + "/Messanger/Groups.cyrorix";
        passportPath = Application.persistentDataPath + "/Passport/passport.cyrorix";
        commandsViewsPath = Application.persistentDataPath + "/Commands/views";
        taskTemplatesPath = Application.persistentDataPath + "/Tasks/templates";
        visiblesPath = Application.persistentDataPath + "/CONFIG/visibles.cfg";
        favouritesPath = Application.persistentDataPath + "/CONFIG/favourites.cfg";
        suggestionsPath = Application.persistentDataPath + "/CONFIG/suggestions.cfg";
        statisticsPath = Application.persistentDataPath + "/Statistics/statistics.cfg";
        receivedMessagesPath = Application.persistentDataPath + "/receivedMessages.cfg";
        CheckDirectory(Application.persistentDataPath + "/Tasks");
        CheckDirectory(Application.persistentDataPath + "/CONFIG");
        CheckDirectory(Application.persistentDataPath + "/Commands");
        CheckDirectory(Application.persistentDataPath + "/Versions");
        CheckFile(suggestionsPath);
        CheckFile(statisticsPath);
        CheckFile(visiblesPath);
        CheckFile(favouritesPath);
        CheckFile(receivedMessagesPath);
        CheckFile(taskTemplatesPath);
        CheckFile(commandsViewsPath);
        CheckFile(contactsPath);
        CheckFile(groupsPath);
        CheckFile(passportPath);
        CheckDirectory(avatarPath);
        CheckDirectory(chatsContactsPath);
        CheckDirectory(chatsGroupsPath);
        LoadFavourites();
        LoadStatistics();

        Data.customData.AddViewCategory("Tablice informacyjne");
        Data.customData.AddViewCategory("Kontrakty");
        Data.customData.AddViewCategory("Panel boczny");

        //open virtual mouse settings
        Settings.AddFloatObj(new FloatObj("switch_speed", 0.5f, 5f, 1f, "0.0s", "virtualMouse", new string[] {"switchCtrl" }), "control", false, 10);
        Settings.AddVariantsObj(new VariantsObj("reversed_switch", new List<string>() { "no", "yes" }, 0, "virtualMouse", new string[] {"switchCtrl"}), "control", false, 15);
        Settings.AddVariantsObj(new VariantsObj("switch_type", new List<string>() { "button", "joystick" },0, "virtualMouse", new string[] {"switchCtrl"}), "control", false, 2);
        Settings.AddVariantsObj(new VariantsObj("switch_color", new List<string>() { "red", "green", "white" }, 0, "virtualMouse", new string[] { "switchCtrl" }), "control", false, 11);
        Settings.AddVariantsObj(new VariantsObj("switch_width", new List<string>() { "narrow", "normal","broad" }, 1, "virtualMouse", new string[] { "switchCtrl" }), "control", true, 12);
        Settings.RemoveObj("switch_head_direction");
        Settings.AddVariantsObj(new VariantsObj("show_hints", new List<string>() { "no", "yes" }, 1), "viewSettings", false, 15);
        Settings.AddVariantsObj(new VariantsObj("pictogram_display", new List<string>() { "text_bottom", "text_top", "no_text" }), "viewSettings", false, 15);
        Settings.AddChangedEventListener(new UnityAction(SwitchSet), "virtualMouse");
        Settings.AddChangedEventListener(new UnityAction(SwitchTypeSet), "switch_type");

        //add catalogs to sentence
        Settings.AddVariantsObj(new VariantsObj("add_catalogs_to_sentence", new List<string>() { "no", "yes" }, 0), "viewSettings", false, 15);

        //block multi adding to sentence
        Settings.AddVariantsObj(new VariantsObj("block_multiadding", new List<string>() { "no", "yes" }, 1), "viewSettings", false, 15);
        
        Settings.RemoveObj("cClick");
        Settings.SetConditional((o, vo) => {
        if ((int)o == 3) {
          #if !UNITY_EDITOR
          if(!CyrorixDemo.IsDemo()) {
           if(ModuleConfig.Instance.HasModule(ModuleType.MOUSE)) {
            vo();
           } else {
            PELVIREX.UI.Dialogs.Information.Create("Informacja", "Twoja licencja nie posiada funkcji sterowania wzrokiem.", null, PELVIREX.UI.Dialogs.Information.InfoType.Info);
           }
          } else {
           PELVIREX.UI.Dialogs.Information.Create("Informacja", "Sterowanie wzrokiem niedostępne w wersji Demo.", null, PELVIREX.UI.Dialogs.Information.InfoType.Info);
          }
          #else
           vo();
          #endif
        } else {
         vo();
        }
       }, "virtualMouse");

        //voice interpreter settings
        List<string> voiceSettings = new List<string>();
        voiceSettings.Add("readNone");
        voiceSettings.Add("readPutInSentence");
        voiceSettings.Add("readAll");
        Settings.AddVariantsObj(new VariantsObj("voiceClick", voiceSettings, 0), "voiceSettings", false, 15);

        //apply settings
        SwitchSet();
    }

    static byte[] key = new byte[8] { 0x10, 0x20, 0x30, 0x40, 0x50, 0x60, 0x70, 0x80 };
    static byte[] iv = new byte[8] { 1, 2, 3, 4, 5, 6, 7, 8 };

    // Attention: This code is sensitive as character codes change even with slightest change in key and IV
    // This method converts a string into an encrypted string format
    public static string Crypt(string text)
    {
        ICryptoTransform EncryptorTransform = DES.Create().CreateEncryptor(key, iv);
        byte[] SourceBtye = Encoding.Unicode.GetBytes(text);
        return Convert.ToBase64String(EncryptorTransform.TransformFinalBlock
        (SourceBtye, 0, SourceBtye.Length));
    }

    // This method reverts the changes in crypt method to convert it back to normal string from encrypted form
    public static string Decrypt(string text)
    {
        ICryptoTransform DecryptorTransform = DES.Create().CreateDecryptor(key, iv);
        byte[] SourceBtye = System.Convert.FromBase64String(text);
        byte[] ByteArray = DecryptorTransform.TransformFinalBlock(SourceBtye, 0,
        SourceBtye.Length);
        return Encoding.Unicode.GetString(ByteArray);
    }

    void SwitchSet()
    {
        switch (Settings.GetVariantsObj("virtualMouse").current)
        {
            case 2:
                SwitchTypeSet();
                break;
            case 0:
                break;
        }
    }

    void SwitchTypeSet()
    {
        switch (Settings.GetVariantsObj("switch_type").current)
        {
            case 0:
                break;
            case 1:
                break;
            case 2:
                break;
            case 3:
                break;
        }
    }

    public static void ChangeApplicationLayout(ApplicationLayoutSet layout)
    {
	    UnityEngine.UI.Image[] img = Resources.FindObjectsOfTypeAll(typeof(UnityEngine.UI.Image)) as UnityEngine.UI.Image[];
	
        for(int i = 0; i < img.Length; i ++)
	    {
		    if(img[i].sprite != null && img[i].sprite.texture != null)
		    {
                if (img[i].tag == "_backgroundGradient")
                {
                    img[i].overrideSprite = layout.backroundGradient.s;
                    img[i].color = layout.backroundGradient.c;
                }
                if (img[i].tag == "_backgroundYellow")
                {
                    img[i].overrideSprite = layout.backgroundYellow.s;
                    img[i].color = layout.backgroundYellow.c;
                }
                if (img[i].tag == "_btnBlue")
                {
                    img[i].overrideSprite = layout.btnBlue.s;
                    img[i].color = layout.btnBlue.c;
                }
                if (img[i].tag == "_btnYellow")
                {
                    img[i].overrideSprite = layout.btnYellow.s;
                    img[i].color = layout.btnYellow.c;
                }
            }
		}
    }

   
    public void DownloadActualization()
    {
        
    }

    public void ShowStatisticsForPictograms()
    {
        Extensions.Log("aac_stats!!", "");
        View_LeftMenu.Instance.GoHome();
        View_Statistics.Instance.Enable();
    }

    public void LoadAudioScene()
    {
        PELVIREX.ConsoleManager.RemoveFromListener();
		SceneManager.LoadScene(1);
    }

    public static string GetMyDeviceID()
    {
        return
        "Model: " + SystemInfo.deviceModel + ";  " +
        "Name: " + SystemInfo.deviceName + ";  " +
        "Type: " + SystemInfo.deviceType.ToString() + ";  " +
        "Identifier: "+SystemInfo.deviceUniqueIdentifier + ";  " +
        "Video memory: "+SystemInfo.graphicsMemorySize.ToString() + ";  " +
        "System: "+SystemInfo.operatingSystem + ";  " +
        "Proccesor: "+SystemInfo.processorType + ";  " +
        "RAM: "+SystemInfo.systemMemorySize.ToString() + ";  "
        ;
    }

    public static bool IsLastSet()
    {
        return lastPictogram != int.MaxValue;
    }

    public static void SaveVisibles()
    {
        JSONObject j = new JSONObject();

        foreach (Pictogram p in Data.pictograms.Values)
        {
            if (!p.visible)
            {
                j.Add(p.id);
            }
        }

        File.WriteAllText(visiblesPath, j.ToString());
    }

    public static int GetMostWantedPictogram()
    {
        int maxKey = 0;
        int maxCountt = 0;
        foreach (int key in statistics.Keys)
        {
            if(maxCountt < statistics[key].Count)
            {
                maxKey = key;
                maxCountt = statistics[key].Count;
            }
        }
        return maxKey;
    }

    public static void AddStatistic(int pictogramID, int source)
    {
        if (!statistics.ContainsKey(pictogramID))
        {
            statistics.Add(pictogramID, new List<PictogramStatistic>());
        }
        statistics[pictogramID].Add(new PictogramStatistic(DateTime.Now, source));
        SaveStatistics();
    }

    public static void LoadStatistics()
    {
        JSONObject j = new JSONObject(File.ReadAllText(statisticsPath));

        if (j.list == null)
        {
            return;
        }

        foreach (JSONObject obj in j.list)
        {
            List<PictogramStatistic> list = new List<PictogramStatistic>();
            foreach (JSONObject s in obj["Array"].list)
            {
                DateTime time = DateTime.ParseExact(s["time"].str, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture);
                list.Add(new PictogramStatistic(time, (int)s["source"].f));
            }
            statistics[(int)obj["ID"].f] = list;
        }
    }

    public static void SaveStatistics()
    {
        JSONObject j = new JSONObject();
        foreach (int id in statistics.Keys)
        {
            JSONObject obj = new JSONObject();
            obj.AddField("ID", id);

            JSONObject arr = new JSONObject();
            foreach (PictogramStatistic stat in statistics[id])
            {
                JSONObject s = new JSONObject();
                s.AddField("time", stat.time.ToString("yyyy-MM-dd HH:mm:ss"));
                s.AddField("source", stat.source);
                arr.Add(s);
            }

            obj.AddField("Array", arr);
            j.Add(obj);
        }

        File.WriteAllText(statisticsPath, j.ToString());
    }

    public static void LoadVisibles()
    {
        using(TextReader textReader = new StreamReader(visiblesPath))
        {
            JSONObject j = new JSONObject(textReader.ReadToEnd());

            if (j.list == null)
            {
                return;
            }

            foreach (JSONObject obj in j.list)
            {
                if (Data.pictograms.ContainsKey((int)obj.f))
                {
                    Data.pictograms[(int)obj.f].visible = false;
                }
            }
        }
    }

	public static List<CommandView> GetCommunicationTables() {
		List<CommandView> views = new List<CommandView>();
        String json = IO.ReadFromFile(commandsViewsPath);
		if (!String.IsNullOrEmpty(json)) {
			JSONObject j = new JSONObject(json);
			if (j.list != null) {
				foreach (JSONObject obj in j.list) {
					CommandView view = new CommandView(obj);
					view.commands = ClearCommandPictogramsList(view.commands);
					views.Add(view);
				}
			}
		}
		return views;
	}

    public static List<Task> GetTaskTemplates()
    {
        List<Task> templates = new List<Task>();
        String json = IO.ReadFromFile(taskTemplatesPath);
        if (!String.IsNullOrEmpty(json))
        {
            JSONObject j = new JSONObject(json);
            if (j.list != null)
            {
                foreach (JSONObject obj in j.list)
                {
                    Task template = new Task(obj);
                    templates.Add(template);
                }
            }
        }
        return templates;
    }

    public static void SaveCommunicationTables(List<CommandView> views) {
        Config_CYRORIX.MarkChanges();
		IO.SaveToFile(commandsViewsPath, views.GetJSON().ToString());
	}

	private static List<CommandPictogram> ClearCommandPictogramsList(List<CommandPictogram> list) {
		List<CommandPictogram> newList = new List<CommandPictogram>();
		foreach (CommandPictogram command in list) {
			if (Data.pictograms.ContainsKey(command.pictogramID)) {
				newList.Add(command);
			}
		}
		return newList;
	}


    public static void GetStructures()
    {
    }

    public static void SaveSuggestions()
    {
        JSONObject j = new JSONObject();
        foreach (Pictogram p in Data.pictograms.Values)
        {
            if (p.Suggestions.Count > 0)
            {
                JSONObject obj = new JSONObject();
                obj.AddField("ID", p.id);

                JSONObject arr = new JSONObject();
                foreach (int id in p.Suggestions.Keys)
                {
                    JSONObject s = new JSONObject();
                    s.AddField("ID", id);
                    s.AddField("VAL", p.Suggestions[id]);
                    arr.Add(s);
                }

                obj.AddField("Array", arr);
                j.Add(obj);
            }
        }

        File.WriteAllText(suggestionsPath, j.ToString());
    }
    
    public static void CheckFile(string file)
    {
        if (!File.Exists(file))
        {
            using (File.Create(file))
            {

            }
        }
    }

    public static void LoadSuggestions()
    {
        using (TextReader textReader = new StreamReader(suggestionsPath))
        {
            JSONObject j = new JSONObject(textReader.ReadToEnd());

            if(j.list == null)
            {
                return;
            }

            foreach (JSONObject obj in j.list)
            {
                if (Data.pictograms.ContainsKey((int)obj["ID"].f))
                {
                    foreach(JSONObject sug in obj["Array"].list)
                    {
                        int target = (int)sug["ID"].f;
                        if (Data.pictograms[(int)obj["ID"].f].Suggestions.ContainsKey(target))
                        {
                            Data.pictograms[(int)obj["ID"].f].Suggestions[target] += (int)sug["VAL"].f;
                        }
                        else
                        {
                            Data.pictograms[(int)obj["ID"].f].Suggestions.Add((int)sug["ID"].f, (int)sug["VAL"].f);
                        }
                    }
                }
            }
        }
    }

    public static void SaveFavourites()
    {
        JSONObject j = new JSONObject();
        foreach(List<int> fav in favourites)
        {
            JSONObject arr = new JSONObject();
            foreach(int id in fav)
            {
                JSONObject obj = new JSONObject();
                obj.AddField("ID", id);
                arr.Add(obj);
            }
            j.Add(arr);
        }

        File.WriteAllText(favouritesPath, j.ToString());
    }

    public static void RemoveFromFavourites(List<int> element)
    {
        int toRemove = -1;
        foreach (List<int> items in favourites)
        {
            if (items.GetContent() == element.GetContent())
            {
                toRemove = favourites.IndexOf(items);
            }
        }
        
        if (toRemove != -1)
        {
            favourites.RemoveAt(toRemove);
        }

        SaveFavourites();
    }

    public static void LoadFavourites()
    {
        using (TextReader textReader = new StreamReader(favouritesPath))
        {
            JSONObject j = new JSONObject(textReader.ReadToEnd());

            favourites.Clear();
            if (j.list == null)
            {
                return;
            }

            foreach(JSONObject e in j.list)
            {
                favourites.Add(new List<int>());
                foreach (JSONObject option in e.list)
                {
                    if (option.HasField("ID"))
                    {
                        favourites[favourites.Count - 1].Add((int)option["ID"].f);
                    }
                }
            }
        }
    }

    public static void LoadParameters()
    {
        if (File.Exists(Application.persistentDataPath + paramsPath))
        {
            string raw = File.ReadAllText(Application.persistentDataPath + paramsPath);
            JSONObject j = new JSONObject(raw);
            foreach (JSONObject elem in j.list)
            {
                parameters.Add(new Parameter());
            }
        }
        else
        {
            parameters = new List<Parameter>();
            File.WriteAllText(Application.persistentDataPath + paramsPath, JsonUtility.ToJson(parameters));
        }
    }

    public static void SaveParameters()
    {
        JSONObject j = new JSONObject();
        foreach(Parameter p in parameters)
        {

        }
        File.WriteAllText(Application.persistentDataPath + paramsPath, j.ToString());
    }

    public static void CheckDirectory(string path)
    {
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
    }

}

public class Parameter
{
    public int displayType;
    public float displayAmount;
}

public class PictogramStatistic
{
    public DateTime time;
    public int source;

    public PictogramStatistic(DateTime time, int source)
    {
        this.time = time;
        this.source = source;
    }
}

[System.Serializable]
public class ApplicationLayoutSet
{
    public CYRORIXLayoutButton backroundGradient;
    public CYRORIXLayoutButton backgroundYellow;
    public CYRORIXLayoutButton btnYellow;
    public CYRORIXLayoutButton btnBlue;
}

[System.Serializable]
public class CYRORIXLayoutButton
{
    public Sprite s;
    public Color c = Color.white;
}
