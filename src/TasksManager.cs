/*
 * The tasks tab of View_TaskManager: every task with its pictograms listed under its name. Tapping
 * a pictogram marks it done or not done and saves; a task's delete button removes it after asking.
 * AddTask also lists the scheduled templates of ScheduleManager.
 */
using System.Collections.Generic;
using PELVIREX;
using PELVIREX.UI.Dialogs;
using UnityEngine;

public class TasksManager : SubView
{
    public Transform container;

    List<IClear> rows = new List<IClear>();

    public override void Enable()
    {
        base.Enable();
        foreach (Task task in View_TaskManager.Instance.tasks)
        {
            AddTask(task, task.name, container, rows, (o) =>
            {
                PopUpYesNo.Create("Czy usunąć zadanie?", null, () =>
                {
                    View_TaskManager.Instance.tasks.Remove(task);
                    Refresh();
                });
            });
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

    public static void AddTask(Task task, string title, Transform container, List<IClear> rows, ObjectMethod onDelete)
    {
        ListVerticalTextElement header = Instantiate(UniversalElements.Instance.listVerticalPrefab, container).GetComponent<ListVerticalTextElement>();
        header.Initialize(title, onDelete, null, task, null, null, null, false);
        rows.Add(header);

        foreach (TaskPictogram taskPictogram in task.pictograms)
        {
            ListVerticalImage row = Instantiate(UniversalElements.Instance.listVerticalImage, container).GetComponent<ListVerticalImage>();
            row.Initialize((taskPictogram.isDone ? "✓ " : "") + taskPictogram.pictogram.GetName(), null, taskPictogram.pictogram.GetPictogramID(), (o) =>
            {
                taskPictogram.isDone = !taskPictogram.isDone;
                Refresh();
            }, taskPictogram);
            rows.Add(row);
        }
    }

    static void Refresh()
    {
        View_TaskManager.Instance.SaveToFile();
        View_TaskManager.Instance.ChangeCategory(View_TaskManager.Instance.currentCategory);
    }
}
