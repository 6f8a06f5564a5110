/*
 * Row of one task template: its name, and the days and hours it is planned for. Tapping it opens
 * the TaskEditor, which calls Actualize after saving. Its buttons put a copy of the template on the
 * tasks list (AddToTasks) or remove the template after asking (Delete).
 */
using PELVIREX.UI.Dialogs;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TemplateElement : MonoBehaviour, IPointerClickHandler
{
    public Text nameTxt;
    public Text descriptionTxt;
    public Task myTask;

    public void Actualize()
    {
        nameTxt.text = myTask.name;
        if (myTask.IsScheduled())
            descriptionTxt.text = myTask.GetSchedule(true) + myTask.startTime.ToString("HH:mm") + "-" + myTask.endTime.ToString("HH:mm");
        else
            descriptionTxt.text = TextTranslationModule.GetWord("Nie zaplanowano");
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        View_TaskManager.Instance.editor.Enable(this);
    }

    public void AddToTasks()
    {
        View_TaskManager.Instance.tasks.Add(new Task(myTask));
        View_TaskManager.Instance.SaveToFile();
        Toast.Create("Dodano do zadań");
    }

    public void Delete()
    {
        PopUpYesNo.Create("Czy usunąć szablon?", null, () =>
        {
            View_TaskManager.Instance.templates.Remove(myTask);
            View_TaskManager.Instance.SaveToFile();
            View_TaskManager.Instance.ChangeCategory(View_TaskManager.Instance.currentCategory);
        });
    }
}
