/*
 * Keeps daily routines: reusable templates and tasks, each a list of pictograms with done flags.
 * They are stored as two JSON arrays under persistentDataPath. Loading appends to the lists, rolls
 * every template over to today by clearing its progress, and rewrites both files. The category
 * buttons switch among the tasks, schedule and templates managers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using PELVIREX.UI.Dialogs;
using UnityEngine;
using UnityEngine.UI;

public class View_TaskManager : View
{
    public ScheduleManager scheduler;
    public TemplatesManager templatesManager;
    public TasksManager tasksManager;
    public TaskEditor editor;

    public Button[] categoriesButton;
    private static View_TaskManager instance;
    
    public List<Task> templates = new List<Task>();
    public List<Task> scheduled = new List<Task>();
    public List<Task> tasks = new List<Task>();

    [HideInInspector]
    public int currentCategory = -1;

    public static View_TaskManager Instance
    {
        get
        {
            if (instance == null)
                instance = Resources.FindObjectsOfTypeAll(typeof(View_TaskManager))[0] as View_TaskManager;
            return instance;
        }
    }

    /// <summary>
    /// Today's planned templates (as the schedule lists them) not done yet; the saved tasks are
    /// read when the lists are not loaded.
    /// </summary>
    public int GetTodaysTasks()
    {
        if (templates.Count == 0 && tasks.Count == 0)
            LoadFromFile();
        // DayOfWeek is 3 on a Wednesday, so a template counts when days[3] is true and at least
        // one of its pictograms is not done.
        return templates.FindAll(t => t.days[(int)DateTime.Now.DayOfWeek] && !t.IsDone()).Count;
    }

    public override void Enable()
    {
        base.Enable();
        Enable(0);
    }
    /// <summary>
    /// Both lists are cleared before loading because LoadFromFile appends to them; without this,
    /// every opening would duplicate each task and template.
    /// </summary>
    public void Enable(int containerID)
    {
        base.Enable();
        tasks.Clear();
        templates.Clear();
        currentCategory = containerID;
        LoadFromFile();
        ChangeCategory(containerID);
    }

    /// <summary>
    /// Marks only the chosen category button as selected and disables all three managers. It then
    /// enables the one for the id: 0 tasks, 1 schedule, 2 templates.
    /// </summary>
    public void ChangeCategory(int containerID)
    {
        foreach (var button in categoriesButton)
        {
            button.image.color = ColorsController.Instance.unselectedButton;
        }
        categoriesButton[containerID].image.color = ColorsController.Instance.selectedButton;

        ResetContainers();
        currentCategory = containerID;
        
        switch (containerID)
        {
            case 0:
                tasksManager.Enable();
                break;
            case 1:
                scheduler.Enable();
                break;
            case 2:
                templatesManager.Enable();
                break;
        }
    }

    /// <summary>
    /// The paths are appended to Application.persistentDataPath, which is why they begin with a
    /// slash.
    /// </summary>
    string templatesPath = "/Tasks/templates";
    string tasksPath = "/Tasks/tasks";

    public void LoadFromFile()
    {
        // A missing or empty file leaves the list unchanged, and a parsed value whose list is null
        // adds nothing.
        string json = PELVIREX.IO.ReadFromFile(Application.persistentDataPath + templatesPath);
        if (!string.IsNullOrEmpty(json))
        {
            JSONObject jsonObject = new JSONObject(json);
            if (jsonObject.list != null)
            {
                foreach (var templateJson in jsonObject.list)
                {
                    var t = new Task(templateJson);
                        templates.Add(t);
                }
            }
        }
        
        json = PELVIREX.IO.ReadFromFile(Application.persistentDataPath + tasksPath);
        if (!string.IsNullOrEmpty(json))
        {
            JSONObject jsonObject = new JSONObject(json);
            if (jsonObject.list != null)
            {
                foreach (var taskJson in jsonObject.list)
                {
                    var t = new Task(taskJson);
                    tasks.Add(t);
                }
            }
        }

        // currentDay holds the number of days since DateTime.MinValue. A template last stamped on
        // an earlier day is restamped and reset, so done flags and registerID last a single day.
        foreach (var template in templates)
        {
            if (template.currentDay != (DateTime.Today - DateTime.MinValue).Days)
            {
                template.currentDay = (DateTime.Today - DateTime.MinValue).Days;
                template.ResetTask();
            }
        }
        
        // Passes true so this rewrite after loading skips MarkChanges.
        SaveToFile(true);
    }

    /// <summary>
    /// Rewrites both lists in full, templates first. Every call except the one from LoadFromFile
    /// also calls MarkChanges.
    /// </summary>
    public void SaveToFile(bool first = false)
    {
        JSONObject jsonObject = new JSONObject();
        foreach (var template in templates)
        {
            jsonObject.Add(template.GetJson());
        }
        PELVIREX.IO.SaveToFile(Application.persistentDataPath + templatesPath, jsonObject.ToString());
        
        JSONObject tasksJson = new JSONObject();
        foreach (var task in tasks)
        {
            tasksJson.Add(task.GetJson());
        }
        PELVIREX.IO.SaveToFile(Application.persistentDataPath + tasksPath, tasksJson.ToString());

        if(!first)
            Config_CYRORIX.MarkChanges();
    }
    
    private void ResetContainers()
    {
        templatesManager.Disable();
        tasksManager.Disable();
        scheduler.Disable();
    }

    public override void Disable()
    {
        base.Disable();
        ResetContainers();
        editor.Disable();
    }
}

/// <summary>
/// A template or task: a named set of pictograms with times of day, a per-weekday schedule and
/// per-day progress.
/// </summary>
public class Task
{
    public DateTime startTime;
    public DateTime endTime;
    public bool isTimeRelated;
    public string name;
    /// <summary>
    /// Day number as computed in LoadFromFile; -1 until the task is stamped.
    /// </summary>
    public int currentDay = -1;
    public List<TaskPictogram> pictograms = new List<TaskPictogram>();
    /// <summary>
    /// Indexed by (int)DayOfWeek, so days[0] is Sunday, matching the name tables in GetSchedule.
    /// </summary>
    public bool[] days = new bool[7];
    public int registerID = -1;

    public Task()
    {
        
    }

    /// <summary>
    /// Reads the fields that GetJson writes. Times parse only in exact HH:mm:ss form, and
    /// registerID stays -1 when the field is absent. Pictogram ids missing from Data.pictograms are
    /// logged and dropped.
    /// </summary>
    public Task(JSONObject jo)
    {
        name = jo.GetField("name").str;
        startTime = DateTime.ParseExact(jo.GetField("startTime").str, "HH:mm:ss", CultureInfo.CurrentCulture);
        endTime = DateTime.ParseExact(jo.GetField("endTime").str, "HH:mm:ss", CultureInfo.CurrentCulture);
        isTimeRelated = jo.GetField("isTimeRelated").b;
        currentDay = (int)jo.GetField("currentDay").f;
        if(jo.HasField("registerID"))
            registerID = (int)jo.GetField("registerID").f;
        if (jo.GetField("pictograms").list != null)
        {
            foreach (var pictogramJson in jo.GetField("pictograms").list)
            {
                if (Data.pictograms.ContainsKey((int) pictogramJson.GetField("pictogram").f))
                {
                    pictograms.Add(new TaskPictogram(Data.pictograms[(int) pictogramJson.GetField("pictogram").f],
                        pictogramJson.GetField("isDone").b));
                }
                else
                {
                    Extensions.Log("No pictogram");
                }
            }
        }

        if (jo.GetField("days") != null && jo.GetField("days").list != null)
        {
             for (int i = 0; i < jo.GetField("days").list.Count; i++)
             {
                 days[i] = jo.GetField("days")[i].b;
             }
        }
    }

    /// <summary>
    /// Stores pictograms by id and skips any whose id is no longer in Data.pictograms, so saving
    /// prunes removed pictograms. days is written as a seven-entry bool array.
    /// </summary>
    public JSONObject GetJson()
    {
        JSONObject jsonObject = new JSONObject();
        jsonObject.AddField("name",name);
        jsonObject.AddField("startTime", startTime.ToString("HH:mm:ss"));
        jsonObject.AddField("endTime", endTime.ToString("HH:mm:ss"));
        jsonObject.AddField("isTimeRelated", isTimeRelated);
        jsonObject.AddField("currentDay", currentDay);
        jsonObject.AddField("registerID", registerID);
        JSONObject pictograms = new JSONObject();
        foreach (var taskPictogram in this.pictograms)
        {
            if (Data.pictograms.ContainsKey(taskPictogram.pictogram.GetPictogramID()))
            {
                JSONObject j = new JSONObject();
                j.AddField("isDone", taskPictogram.isDone);
                j.AddField("pictogram", taskPictogram.pictogram.GetPictogramID());
                pictograms.Add(j);
            }
        }
        JSONObject daysJ = new JSONObject();
        foreach (var day in days)
        {
            daysJ.Add(day);
        }
        jsonObject.AddField("days", daysJ);
        jsonObject.AddField("pictograms", pictograms);
        return jsonObject;
    }

    /// <summary>
    /// Copies the name, times, time flag, registerID and pictograms, each pictogram reset to not
    /// done. days and currentDay are not copied, so the copy has no scheduled day and currentDay
    /// -1.
    /// </summary>
    public Task(Task t)
    {
        name = t.name;
        startTime = t.startTime;
        endTime = t.endTime;
        isTimeRelated = t.isTimeRelated;
        registerID = t.registerID;
        foreach (var pictogram in t.pictograms)
        {
            pictograms.Add(new TaskPictogram(pictogram.pictogram));
        }
    }

    /// <summary>
    /// A task with no pictograms counts as done.
    /// </summary>
    public bool IsDone()
    {
        foreach (var taskPictogram in pictograms)
        {
            if (!taskPictogram.isDone)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Puts registerID back to -1 along with every done flag, as LoadFromFile does when a new day
    /// starts.
    /// </summary>
    public void ResetTask()
    {
        registerID = -1;
        foreach (var taskPictogram in pictograms)
        {
            taskPictogram.isDone = false;
        }
    }

    public bool IsScheduled()
    {
        foreach (var day in days)
        {
            if (day) return true;
        }

        return false;
    }

    /// <summary>
    /// Joins the translated names of the scheduled days, each followed by a separator. Short names
    /// keep at most three characters and always drop at least the last one, so a six-letter word
    /// gives three letters and a dot, while a three-letter word keeps two.
    /// </summary>
    public string GetSchedule(bool shortNames = false)
    {
        string text = "";

        string[] longDays = new[]
        {
            "Niedziela", "Poniedziałek", "Wtorek", "Środa", "Czwartek", "Piątek", "Sobota"
        };
        
        string[] daysString = new[]
        {
            "Ndz", "Pon", "Wt", "Śr", "Czw", "Pt", "Sbt"
        };

        for (int i = 0; i < days.Length; i++)
        {
            if (days[i])
            {
                if (shortNames)
                {
                    string dayName = TextTranslationModule.GetWord(longDays[i]);
                    int j = 3;
                    if (j > dayName.Length - 1)
                    {
                        j = dayName.Length - 1;
                    }
                    text = text + dayName.Substring(0, j) + ". | ";
                }
                else
                {
                    text = text + TextTranslationModule.GetWord(longDays[i]) + " | ";
                }
            }
        }

        return text;
    }
}

/// <summary>
/// Pairs a pictogram with whether it has been done, the flag that ResetTask clears.
/// </summary>
public class TaskPictogram{
    public Pictogram pictogram;
    public bool isDone;
    public TaskPictogram(Pictogram p, bool done = false)
    {
        pictogram = p;
        isDone = done;
    }
}
