/*
 * Presents a sub-view with several ways to create a custom pictogram inside one container:
 * duplicating an existing pictogram, creating a directory, importing an image from the gallery or
 * camera, or creating a named pictogram and going straight to its editor. A caller opens it
 * through EnableFromContainer, which stores the target container id and a completion callback.
 * Most finishing paths end in InvokeAndDisable, which runs that callback and then hides the view.
 * Each creating action first checks the demo limit on custom pictograms and only shows the limit
 * message once the count has reached it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELVIREX;
using PELVIREX.UI.Dialogs;
using UnityEngine;
using UnityEngine.UI;

public class View_NewPictogramType : SubView
{
    //Last inserted id of element
    int lastInsertedID;

    /// <summary>
    /// Completion callback supplied by EnableFromContainer and may be null; InvokeDisableMethod
    /// runs it, and AddMyPictogram forwards it to the editor instead.
    /// </summary>
    private VoidMethod disableEvent;

    private static View_NewPictogramType instance;

    public List<GameObject> forPCs = new List<GameObject>();

    /// <summary>
    /// Lazily looked up with Resources.FindObjectsOfTypeAll, which also finds inactive objects,
    /// taking the first match; Prepare runs only on that first lookup, and an empty result throws
    /// on the [0] index.
    /// </summary>
    public static View_NewPictogramType Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Resources.FindObjectsOfTypeAll(typeof(View_NewPictogramType))[0] as View_NewPictogramType;
                instance.Prepare();
            }
            return instance;
        }
    }

    /// <summary>
    /// Activates each object listed in forPCs.
    /// </summary>
    void Prepare()
    {
        foreach(var listElement in forPCs)
        {
            listElement.SetActive(true);
        }
    }

    int containerID = 0;

    /// <summary>
    /// containerID defaults to 0 and becomes the parent for every add path; registering
    /// InvokeAndDisable as the left-menu return makes leaving through the menu also fire the
    /// callback.
    /// </summary>
    public void EnableFromContainer(VoidMethod disableEvent, int containerID = 0)
    {
        this.containerID = containerID;
        this.disableEvent = disableEvent;
        base.Enable();
        View_LeftMenu.Instance.SetReturnMethod(InvokeAndDisable);
    }

    public void Duplicate()
    {
        if (CyrorixDemo.IsDemo() && CyrorixDemo.Instance.customPictogramsLimit <= Data.customData.customPictograms.Count)
        {
            CyrorixDemo.Instance.Open("Liczba własnych piktogramów jest ograniczona w tej wersji.");
        }
        else
        {
            // Copied into a local so the picker callback uses the container id from the moment
            // Duplicate was called, not whatever the field holds when the user finally picks.
            var tempContainerID = containerID;
            var lists = new List<PickerCategory>();
            lists.Add(new PickerCategory(Data.pictograms.Values.ToList(), "Piktogramy", ColorsController.Instance.picotgramColor));
            // Single category of all pictograms and only the first picked id is used; a null
            // result means the picker was left, so this view is enabled again, while an empty list
            // finishes without duplicating anything.
            View_PickElements.Instance.Enable(
                lists, null,
                (object o) =>
                {
                    if (o != null)
                    {
                        var l = o as List<int>;
                        if (l.Count > 0)
                        {
                            if (Data.pictograms[l[0]].Children.Count > 0)
                            {
                                // Only a pictogram with children prompts; the first handler passes
                                // false and the second true as the second DuplicatePictogram
                                // argument, and a childless pictogram always takes the true form.
                                PopUpYesNo.Create("Skopiować z zawartością?",
                                () =>
                                {
                                    Data.pictograms[l[0]].DuplicatePictogram(tempContainerID, false, true);
                                    InvokeAndDisable();
                                },
                                () =>
                                {
                                    Data.pictograms[l[0]].DuplicatePictogram(tempContainerID, true, true);
                                    InvokeAndDisable();
                                });
                            }
                            else
                            {
                                Data.pictograms[l[0]].DuplicatePictogram(tempContainerID, true, true);
                                InvokeAndDisable();
                            }
                        }
                        else
                        {
                            InvokeAndDisable();
                        }
                    }
                    else
                    {
                        Enable();
                    }
                }, false, false, true, "Wybierz piktogram");
            // Hides this view while the picker is open; Disable also clears the left-menu return
            // method.
            Disable();
        }
    }

    public void AddFromPC()
    {
        if (CyrorixDemo.IsDemo() && CyrorixDemo.Instance.customPictogramsLimit <= Data.customData.customPictograms.Count)
        {
            CyrorixDemo.Instance.Open("Liczba własnych piktogramów jest ograniczona w tej wersji.");
        }
    }

    public void AddDirectory()
    {
        if (CyrorixDemo.IsDemo() && CyrorixDemo.Instance.customPictogramsLimit <= Data.customData.customPictograms.Count)
        {
            CyrorixDemo.Instance.Open("Liczba własnych piktogramów jest ograniczona w tej wersji.");
        }
        else
        {
            // ImageEditor.SetCatalogue receives the container id; its callback records the add
            // statistic and finishes the flow.
            ImageEditor.SetCatalogue(containerID, () =>
            {
                ServerStatistics.Instance.AddStatistic("pictogram_add", "");
                InvokeAndDisable();
            });
        }
    }

    public void AddFromGallery()
    {
        if (CyrorixDemo.IsDemo() && CyrorixDemo.Instance.customPictogramsLimit <= Data.customData.customPictograms.Count)
        {
            CyrorixDemo.Instance.Open("Liczba własnych piktogramów jest ograniczona w tej wersji.");
        }
        else
        {
            PopUpText.Create("Dodaj nowy piktogram", "Podaj nazwę...", null, (string text) =>
            {
                // The pictogram is created and named before an image is chosen so ImageEditor has
                // a target to fill; if the import reports false, AddPictogramCallback deletes it
                // again.
                lastInsertedID = Data.AddPictogram(containerID);
                Data.pictograms[lastInsertedID].name = text;
                ImageEditor.SetImageFromGallery(Data.pictograms[lastInsertedID], AddPictogramCallback);
            });
        }
    }

    /// <summary>
    /// On false the pictogram from lastInsertedID is removed, on true the add statistic is recorded
    /// with an empty detail; either way the callback runs and the view hides.
    /// </summary>
    void AddPictogramCallback(bool result)
    {
        if (!result)
        {
            Data.RemovePictogram(lastInsertedID);
        }
        else
        {
            ServerStatistics.Instance.AddStatistic("pictogram_add", "");
        }
        InvokeAndDisable();
    }

    public void AddFromCamera()
    {
        if (CyrorixDemo.IsDemo() && CyrorixDemo.Instance.customPictogramsLimit <= Data.customData.customPictograms.Count)
        {
            CyrorixDemo.Instance.Open("Liczba własnych piktogramów jest ograniczona w tej wersji.");
        }
        else
        {
            PopUpText.Create("Dodaj nowy piktogram", "Podaj nazwę...", null, (string text) =>
             {
                 lastInsertedID = Data.AddPictogram(containerID);
                 Data.pictograms[lastInsertedID].name = text;
                 ImageEditor.SetImageFromCamera(Data.pictograms[lastInsertedID], AddPictogramCallback);
             });
        }
    }

    public void AddMyPictogram()
    {
        if (CyrorixDemo.IsDemo() && CyrorixDemo.Instance.customPictogramsLimit <= Data.customData.customPictograms.Count)
        {
            CyrorixDemo.Instance.Open("Liczba własnych piktogramów jest ograniczona w tej wersji.");
        }
        else
        {
            PopUpText.Create("Dodaj nowy piktogram", "Podaj nazwę...", null, (string text) =>
            {
                // Creates and names the pictogram, saves the data, hides this view and opens the
                // editor with a wrapper that runs disableEvent when the editor calls it; the
                // statistic here carries the entered name, unlike the other paths.
                var lastInsertedID = Data.AddPictogram(containerID);

                var pictogram = Data.pictograms[lastInsertedID];
                pictogram.name = text;

                Data.Save();
                Disable();
                View_EditElement.Instance.EnableFromView(pictogram, () =>
                {
                    if (disableEvent != null)
                    {
                        disableEvent();
                    }
                }, null);

                ServerStatistics.Instance.AddStatistic("pictogram_add", text);
            });
        }
    }

    private void InvokeDisableMethod()
    {
        if (disableEvent != null)
        {
            disableEvent();
        }
    }

    /// <summary>
    /// Runs the callback before hiding, so the caller is notified while this view is still enabled.
    /// </summary>
    public void InvokeAndDisable()
    {
        InvokeDisableMethod();
        Disable();
    }

    /// <summary>
    /// Clearing the left-menu return method keeps a later return press from calling
    /// InvokeAndDisable on a hidden view.
    /// </summary>
    public override void Disable()
    {
        base.Disable();
        View_LeftMenu.Instance.SetReturnMethod(null);
    }
}
