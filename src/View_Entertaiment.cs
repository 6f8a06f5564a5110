/*
 * An entertainment menu view. OpenInfo shows an element's levels as buttons. OpenLevel marks a
 * level and loads its top-10 scoreboard from a JSON file named by the element name plus the level
 * index. Play starts the element's IEntertiment game and hides the view. The game calls GameOver,
 * which may prompt for a name, insert the score in order, save the file and redraw the board. ent
 * and currentLevelID are set by OpenSelfInfo and OpenLevel and read by Play and GameOver.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using PELVIREX;
using PELVIREX.UI.Dialogs;

public class View_Entertaiment : View {
    #region private variables
    /// <summary>
    /// A relative folder name that Awake turns into an absolute path; OpenLevel and GameOver rely
    /// on that.
    /// </summary>
    public string savesPath = "GameSaves";
    #endregion
    #region form components
    public Text descriptionTxt;
    public Text titleTxt;
    public Button playBtn;
    public List<EntertaimentLvlBtn> levelsBtns = new List<EntertaimentLvlBtn>();
    public List<EntertaimentPosition> positions = new List<EntertaimentPosition>();
    public Color selectedColor;
    public Color unselectedColor;
    public GameObject firstView;
    public GameObject infoView;
    #endregion

    EntertaimentElement ent;
    /// <summary>
    /// -1 means no level is selected; Play does nothing until one is chosen.
    /// </summary>
    int currentLevelID = -1;

    private static View_Entertaiment instance;
    public static View_Entertaiment Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Resources.FindObjectsOfTypeAll(typeof(View_Entertaiment))[0] as View_Entertaiment;
            }
            return instance;
        }
    }
    public override void Enable()
    {
        base.Enable();
        OpenSelf();
    }
    /// <summary>
    /// Returns to the first view and clears the level selection.
    /// </summary>
    public void OpenSelf()
    {
        firstView.SetActive(true);
        infoView.SetActive(false);
        currentLevelID = -1;
    }
    public override void Disable() {
        base.Disable();
    }
    public static void OpenInfo(EntertaimentElement e)
    {
        Instance.OpenSelfInfo(e);
    }
    /// <summary>
    /// Shows one button per level, up to levelsBtns.Count; levels beyond the available buttons stay
    /// hidden. The loop index becomes the button's id, so OpenLevel uses it for both levelsBtns and
    /// ent.levels.
    /// </summary>
    private void OpenSelfInfo(EntertaimentElement e)
    {
        firstView.SetActive(false);
        infoView.SetActive(true);

        ent = e;

        titleTxt.text = TextTranslationModule.GetWord(ent.title);
        descriptionTxt.text = TextTranslationModule.GetWord(ent.description);

        for (int i = 0; i < levelsBtns.Count; i++)
        {
            if (i < ent.levels.Count)
            {
                levelsBtns[i].gameObject.SetActive(true);
                levelsBtns[i].Init(i, OpenLevel, ent.levels[i].description, unselectedColor);
            }
            else
            {
                levelsBtns[i].gameObject.SetActive(false);
            }
        }
        // Play stays disabled until a level is clicked.
        playBtn.interactable = false;
        TurnOffPositions();
    }

    void Awake()
    {
        savesPath = Path.Combine(Application.persistentDataPath, savesPath);
        if (!Directory.Exists(savesPath))
        {
            Directory.CreateDirectory(savesPath);
        }
    }

    /// <summary>
    /// Recolours the previously selected button and then the new one. It loads the saved ranking;
    /// for example, name "memory" at level 2 reads the file "memory2".
    /// </summary>
    void OpenLevel(int id)
    {
        playBtn.interactable = true;
        if(currentLevelID != -1)
        {
            levelsBtns[currentLevelID].btn.image.color = unselectedColor;
        }
        levelsBtns[id].btn.image.color = selectedColor;
        this.currentLevelID = id;

        string save = IO.ReadFromFile(Path.Combine(savesPath, ent.name + currentLevelID.ToString()));
        // Each list entry is an object with nickName, points and unit; only as many rows as there
        // are positions are shown.
        if(save != null)
        {
            JSONObject json = new JSONObject(save);
            for (int i = 0; i < positions.Count; i++)
            {
                if (i < json.list.Count)
                {
                    positions[i].gameObject.SetActive(true);
                    positions[i].Init(i, json.list[i]);
                }
                else
                {
                    positions[i].gameObject.SetActive(false);
                }
            }
        }
        else
        {
            // Without a save, one row shows a translated "none", which needs at least one
            // position.
            positions[0].gameObject.SetActive(true);
            positions[0].Init("none".LangGet(Lang.CaseType.Firstletter));
            for (int i = 1; i < positions.Count; i++)
            {
                positions[i].gameObject.SetActive(false);
            }
        }
    }

    void TurnOffPositions()
    {
        for (int i = 0; i < positions.Count; i++)
        {
            positions[i].gameObject.SetActive(false);
        }
    }

    #region public functions

    /// <summary>
    /// Passes the level's value to the game and hides this view; the game later returns through
    /// GameOver.
    /// </summary>
    public void Play()
    {
        if(currentLevelID >= 0)
        {
            ent.enterteimentObject.GetComponent<IEntertiment>().StartGame(ent.levels[currentLevelID].value, GameOver);
            Disable();
        }
    }
    /// <summary>
    /// objects[0] must be a boxed float. The optional objects[1] is a bool asc (default true,
    /// higher is better) and objects[2] is a unit string. The main canvas and the view come back
    /// without OpenSelf, so the info view stays open.
    /// </summary>
    void GameOver(params object[] objects)
    {
        JSONObject json;
        StaticElements.Instance.mainCanvas.gameObject.SetActive(true);
        base.Enable();
        float value = (float)objects[0];
        bool asc = true;
        if (objects.Length > 1)
        {
            asc = (bool)objects[1];
        }
        string unit = "";
        if (objects.Length > 2)
        {
            unit = (string)objects[2];
        }
        string save = IO.ReadFromFile(Path.Combine(savesPath, ent.name + currentLevelID.ToString()));
        // A value of zero or below is never saved.
        bool normalSave = value > 0;
        if (save != null)
        {
            json = new JSONObject(save);
            // When 10 entries exist, the new value must beat the tenth. With asc and a tenth score
            // of 50, 60 qualifies but 50 does not.
            if(json.list.Count >= 10)
            {
                if (  (asc && float.Parse(json.list[9]["points"].str) < value)  ||  (!asc && float.Parse(json.list[9]["points"].str) > value)  )
                {

                }
                else
                {
                    normalSave = false;
                }
            }
        }
        else
        {
            json = new JSONObject();
        }
        if (normalSave)
        {
            // The name prompt is prefilled from the "name" settings field if it exists.
            InputFieldObj inp = Settings.GetInputFieldObj("name");
            PopUpText.Create(string.Format("highScoreAchieved".LangGet(Lang.CaseType.original), (value.ToString() + unit)), "name".LangGet(Lang.CaseType.original), null, (str) =>
              {
                  JSONObject j = new JSONObject();
                  j.AddField("nickName", str);
                  j.AddField("points", value.ToString());
                  j.AddField("unit", unit);
                  if (save != null)
                  {
                      // Inserts before the first entry that is worse than value, so ties go after
                      // existing equal scores. With asc and [90,70,50], a 70 lands at index 2.
                      bool inserted = false;
                      if (asc)
                      {
                          for (int i = 0; i < json.list.Count; i++)
                          {
                              if(float.Parse(json.list[i]["points"].str) < value)
                              {
                                  json.list.Insert(i, j);
                                  inserted = true;
                                  break;
                              }
                          }
                      }
                      else
                      {
                          for (int i = 0; i < json.list.Count; i++)
                          {
                              if (float.Parse(json.list[i]["points"].str) > value)
                              {
                                  json.list.Insert(i, j);
                                  inserted = true;
                                  break;
                              }
                          }
                      }
                      // Appends only when there is room; the trim that follows keeps at most 10
                      // entries.
                      if (!inserted && json.list.Count < 10)
                      {
                          json.Add(j);
                      }
                      while (json.list.Count > 10) json.list.RemoveAt(10);
                  }
                  else
                  {
                      json.Add(j);
                  }

                  // Saves, then calls OpenLevel to redraw the board and reselect the same button.
                  IO.SaveToFile(Path.Combine(savesPath, ent.name + currentLevelID.ToString()), json.ToString());
                  OpenLevel(currentLevelID);
              }, inp != null ? inp.value : "", _characterLimit: 30, _contentType: InputField.ContentType.Standard);
        }
    }
    #endregion
}
