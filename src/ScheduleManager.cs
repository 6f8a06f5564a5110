/*
 * The schedule tab of View_TaskManager: today's templates (those planned for this day of the week)
 * by their start hour, each with its pictograms to mark done; the marks start over every day.
 */
using System;
using System.Collections.Generic;
using PELVIREX;
using UnityEngine;

public class ScheduleManager : SubView
{
    public Transform container;

    List<IClear> rows = new List<IClear>();

    public override void Enable()
    {
        base.Enable();
        List<Task> today = View_TaskManager.Instance.templates.FindAll(t => t.days[(int)DateTime.Now.DayOfWeek]);
        today.Sort((a, b) => a.startTime.TimeOfDay.CompareTo(b.startTime.TimeOfDay));
        foreach (Task task in today)
        {
            TasksManager.AddTask(task, task.name + "  " + task.startTime.ToString("HH:mm") + "-" + task.endTime.ToString("HH:mm"), container, rows, null);
        }
    }

    public override void Disable()
    {
        foreach (IClear row in rows)
        {
            row.Clear();
        }
        rows.Clear();
        base.Disable();
    }
}
