/*
 * Edits one task from a TemplateElement. Enable copies its name and times into the fields. The
 * time pickers change only local hour and minute values, and Save writes them back, checks their
 * order, saves the task list and closes. Day toggles go to the task at once. While the editor is
 * open, the left menu's return action is Disable; it is reset when the editor closes.
 */
using PELVIREX;
using PELVIREX.UI.Dialogs;
using UnityEngine;
using UnityEngine.UI;

public class TaskEditor : SubView
{
    public InputField nameField;
    public Button timeButton;
    public Button[] days;
    public GameObject timePanel;

    TemplateElement editetTemplate;
    public Text description;

    public Text startText;
    public Text endText;
    /// <summary>
    /// Working copies of the times; only Save moves them into the task.
    /// </summary>
    int startM, startH, endM, endH;

    public void Enable(TemplateElement t)
    {
        base.Enable();
        nameField.text = t.myTask.name;
        startText.text = t.myTask.startTime.Hour.ToString("00") + " : " + t.myTask.startTime.Minute.ToString("00");
        startH = t.myTask.startTime.Hour;
        startM = t.myTask.startTime.Minute;

        endText.text = t.myTask.endTime.Hour.ToString("00") + " : " + t.myTask.endTime.Minute.ToString("00");
        endH = t.myTask.endTime.Hour;
        endM = t.myTask.endTime.Minute;

        editetTemplate = t;
        MakeDescription();
        CheckDaysButtons();

        // Back navigation in the left menu now closes this editor.
        View_LeftMenu.Instance.SetReturnMethod(Disable);


    }
    
    /// <summary>
    /// Scheduled tasks show the schedule and the stored times; others show only the label. It reads
    /// the task's stored times, not picker values that have not been saved yet.
    /// </summary>
    public void MakeDescription()
    {
        if (editetTemplate.myTask.IsScheduled())
        {
            description.text = "<i>" + TextTranslationModule.GetWord("Zaplanowane na:") + "</i> " + editetTemplate.myTask.GetSchedule();
            description.text += "\n<i>" + TextTranslationModule.GetWord("Godzina:") + "</i> " + editetTemplate.myTask.startTime.ToString("HH:mm") + "-" + editetTemplate.myTask.endTime.ToString("HH:mm");
        }
        else
        {
            description.text = "<i>" + TextTranslationModule.GetWord("Godzina:") + "</i>";
        }
        description.text += "\n<i>" + TextTranslationModule.GetWord("Zaakceptuj, aby wprowadzić zmiany") + "</i>";
    }

    public override void Disable()
    {
        base.Disable();
        View_LeftMenu.Instance.SetReturnMethod(null);
    }

    public void Schedule()
    {
    }

    public void EditStartDate()
    {
        // Hours range from 0 to 23 and minutes from 0 to 59. The callback updates the label and
        // the local values, but not the task.
        TimePicker.Create(new System.Collections.Generic.List<TimePickerUnit>() { new TimePickerUnit(startH, 0, 23), new TimePickerUnit(startM, 0, 59) }, delegate (System.Collections.Generic.List<int> s)
        {
            startText.text = s[0].ToString("00") + " : " + s[1].ToString("00");
            startH = s[0];
            startM = s[1];
        }, "Podaj godzinę");
    }

    public void EditEndDate()
    {
        TimePicker.Create(new System.Collections.Generic.List<TimePickerUnit>() { new TimePickerUnit(endH, 0, 23), new TimePickerUnit(endM, 0, 59) }, delegate (System.Collections.Generic.List<int> s)
        {
            endText.text = s[0].ToString("00") + " : " + s[1].ToString("00");
            endH = s[0];
            endM = s[1];
        }, "Podaj godzinę");
    }

    /// <summary>
    /// Toggles the day on the task directly, before Save, then refreshes the buttons and the
    /// description.
    /// </summary>
    public void SetDay(int i)
    {
        editetTemplate.myTask.days[i] = !editetTemplate.myTask.days[i];
        CheckDaysButtons();
        MakeDescription();
    }
    void CheckDaysButtons()
    {
        // Loops over the buttons, so the task's days array needs at least as many entries.
        for (int i = 0; i < days.Length; i++)
        {
            if (editetTemplate.myTask.days[i])
            {
                days[i].image.color = ColorsController.Instance.outstanding;
            }
            else
            {
                days[i].image.color = ColorsController.Instance.selectedButton;
            }
        }
    }

    public void Save()
    {
        editetTemplate.myTask.name = nameField.text;
        // Builds "HH:mm:ss" text; for example, 9 and 5 give "09:05:00". ParseExact with no date
        // part uses today's date.
        string startTimeS = startH.ToString("00") + ":" + startM.ToString("00") + ":00";
        string endTimeS = endH.ToString("00") + ":" + endM.ToString("00") + ":00";

        System.DateTime start;
        try
        {
            start = System.DateTime.ParseExact(startTimeS, "HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture);
        }
        catch
        {
            // Text that fails to parse falls back to midnight.
            start = System.DateTime.ParseExact("00:00:00", "HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture);
        }


        System.DateTime end;
        try
        {
            end = System.DateTime.ParseExact(endTimeS, "HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture);
        }
        catch
        {
            end = System.DateTime.ParseExact("00:00:00", "HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture);
        }


        // A start after the end is refused: an error appears and both times reset to midnight.
        // Equal times, such as 10:00 to 10:00, are accepted.
        if (start > end)
        {
            Information.Create("Błąd.", "Nieprawidłowy czas.", null, Information.InfoType.Info);
            editetTemplate.myTask.startTime = System.DateTime.ParseExact("00:00:00", "HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture);
            editetTemplate.myTask.endTime = System.DateTime.ParseExact("00:00:00", "HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture);
        }
        else
        {
            editetTemplate.myTask.startTime = start;
            editetTemplate.myTask.endTime = end;
        }

        // Refreshes the template, saves the task list, reloads the current category, then closes
        // the editor.
        editetTemplate.Actualize();
        View_TaskManager.Instance.SaveToFile(false);
        View_TaskManager.Instance.ChangeCategory(View_TaskManager.Instance.currentCategory);
        Disable();
    }
}

/// <summary>
/// Pairs hour and minute input fields so they can be set in the Inspector.
/// </summary>
[System.Serializable]
public class TimeField
{
    public InputField hour;
    public InputField minutes;
}
