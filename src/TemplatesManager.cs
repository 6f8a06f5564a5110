/*
 * The templates tab of View_TaskManager: one TemplateElement per template. AddTemplate asks for a
 * name and the pictograms of a new template and saves it.
 */
using System;
using System.Collections.Generic;
using PELVIREX.UI.Dialogs;
using UnityEngine;

/// <summary>
/// Enable adds one row from templatePrefab to container for each entry of View_TaskManager's
/// templates and records it in elements, and Disable destroys those rows. Enable never empties
/// elements itself, so each Enable needs a Disable before the next one, or every template would be
/// listed twice. AddTemplate chains two steps: the typed name is captured by the picker's callback,
/// and the template is built only when the picker returns.
/// </summary>
public class TemplatesManager : SubView
{
    public Transform container;
    public GameObject templatePrefab;

    List<TemplateElement> elements = new List<TemplateElement>();

    public override void Enable()
    {
        base.Enable();
        foreach (Task task in View_TaskManager.Instance.templates)
        {
            GameObject go = Instantiate(templatePrefab, container);
            // The copy is switched on even when templatePrefab itself is inactive.
            go.SetActive(true);
            TemplateElement element = go.GetComponent<TemplateElement>();
            element.myTask = task;
            element.Actualize();
            elements.Add(element);
        }
    }

    public override void Disable()
    {
        foreach (TemplateElement element in elements)
        {
            Destroy(element.gameObject);
        }
        elements.Clear();
        base.Disable();
    }

    public void AddTemplate()
    {
        PopUpText.Create("Nowy szablon", "Podaj nazwę...", null, (name) =>
        {
            List<PickerCategory> categories = new List<PickerCategory>();
            categories.Add(new PickerCategory(new List<Pictogram>(Data.pictograms.Values), "Piktogramy", ColorsController.Instance.picotgramColor));
            View_PickElements.Instance.Enable(categories, null, (o) =>
            {
                // Anything but a non-empty list of ids, such as a cancelled or empty pick, creates
                // no template, and the typed name is dropped.
                List<int> ids = o as List<int>;
                if (ids == null || ids.Count == 0)
                    return;
                Task task = new Task();
                task.name = name;
                // Counts the whole days from DateTime.MinValue to today, a number that rises by
                // one each midnight.
                task.currentDay = (DateTime.Today - DateTime.MinValue).Days;
                foreach (int id in ids)
                {
                    // Each id must be a key of Data.pictograms, the same dictionary the picker's
                    // category was built from.
                    task.pictograms.Add(new TaskPictogram(Data.pictograms[id]));
                }
                View_TaskManager.Instance.templates.Add(task);
                View_TaskManager.Instance.SaveToFile();
                // The other callers reopen currentCategory; this one picks category 2 by number.
                View_TaskManager.Instance.ChangeCategory(2);
            }, true, false, true, "Wybierz piktogramy");
        });
    }
}
