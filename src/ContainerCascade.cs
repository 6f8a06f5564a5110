/*
 * Shows the pictograms of the current view grouped by word category, with one grid and one toggle
 * button for each category that has pictograms under the active colour scheme. Open builds the
 * grids and buttons and applies the visibility saved for that scheme, and each toggle saves it
 * again to a file named after the scheme. Grids are filled lazily: SetActive queues category
 * names, and a coroutine initializes visible, not yet initialized grids one per frame. Close
 * destroys everything Open built, and Return reopens the panel only if Close was told to remember.
 */
using PELVIREX;
using PELVIREX.UI.Dialogs;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ContainerCascade : MonoBehaviour
{
    #region Properties
    public GameObject prefabContainer;
    public GameObject prefabButton;

    /// <summary>
    /// Keyed by category name; filled on every Open and emptied by Clear.
    /// </summary>
    private Dictionary<string, GridContainer> containers = new Dictionary<string, GridContainer>();
    private Dictionary<string, Image> buttons = new Dictionary<string, Image>();

    public ScrollRect parentScrollRect;
    public RectTransform content;

    public int order = 1;

    public Animator animator;

    public string myName = "ContainerCascade";

    /// <summary>
    /// Category names waiting for grid initialization; duplicates are harmless because
    /// ContainersInit skips grids that already have a name.
    /// </summary>
    private Queue containersQueue = new Queue();

    private int colorCode;

    private string settingsPath = "cascade_container";

    private JSONObject jsonParams;

    private bool opened;
    /// <summary>
    /// Set by Close and read by Return to decide whether to reopen.
    /// </summary>
    private bool remember;
    /// <summary>
    /// True while ContainersInit runs, so only one coroutine drains the queue at a time.
    /// </summary>
    private bool initializing;

    /// <summary>
    /// Pictogram references for each category name, handed to that category's grid as its data.
    /// </summary>
    private Dictionary<string, List<object>> dicLists = new Dictionary<string, List<object>>();

    #endregion

    private void Awake()
    {
        string dir = Path.Combine(Application.persistentDataPath, "Config");

        // Base path without the scheme; the colour code is appended per file, giving for example
        // Config/cascade_container0 for scheme 0.
        settingsPath = Path.Combine(dir, settingsPath);

        if (!Directory.Exists(dir)) { Directory.CreateDirectory(dir); }
    }

    public void OpenClose()
    {
        // In edit mode the panel stays as it is and only an information dialog appears.
        if (View_Main.Instance.inEditMode)
        {
            Information.Create(MyExtensions.LangGet("information"), MyExtensions.LangGet("naInEditMode"), null, Information.InfoType.Info); ;

            return;
        }

        if (opened)
        {
            Close();
        }
        else
        {
            Open();
        }
    }

    private void ElementClick(object o)
    {
        GridElement e = o as GridElement;

        View_Main.Instance.sentenceBar.AddToBar(e.pictogram);
    }

    private void LoadJson()
    {
        string path = settingsPath + colorCode.ToString();

        if (File.Exists(path))
        {
            // Visibility is saved per colour scheme, so switching schemes loads a different file.
            jsonParams = new JSONObject(IO.ReadFromFile(path), -2, false, false);

            foreach (var container in containers)
            {
                if (jsonParams.HasField(container.Key))
                {
                    SetActive(container.Key, jsonParams[container.Key].b);
                }
                else
                {
                    // A category missing from the file starts visible.
                    SetActive(container.Key, true);
                }
            }
        }
        else
        {
            jsonParams = new JSONObject();
            foreach (var container in containers)
            {
                SetActive(container.Key, true);
            }
        }
    }

    private void SaveJson()
    {
        foreach (var container in containers)
        {
            if (jsonParams.HasField(container.Key))
            {
                // Only current categories are written; keys for categories absent this time keep
                // their old values in the file.
                jsonParams[container.Key].b = container.Value.gameObject.activeSelf;
            }
            else
            {
                jsonParams.AddField(container.Key, container.Value.gameObject.activeSelf);
            }
        }

        IO.SaveToFile(settingsPath + colorCode.ToString(), jsonParams.ToString());
    }


    public void Open()
    {
        opened = true;
        animator.SetBool("active", true);
        GCScrollHelper.self.verticalsScrolls[this.myName] = new GCScrollHelper.Level(content.parent.GetComponent<ScrollRect>(), order);

        // The scheme is read once per Open; both the bucket count and the settings file depend on
        // it.
        colorCode = ColorsController.Instance.ColorCode;

        // Six buckets for scheme 0 and eleven otherwise, indexed by GetMyTypeColorID.
        int iterations = (colorCode == 0) ? ColorsController.Instance.simpleNames.Length : ColorsController.Instance.extendedNames.Length;

        Dictionary<int, PictogramReference> references = Data.GetCurrentView().references;

        List<List<object>> lists = new List<List<object>>();

        for (int i = 0; i < iterations; i++)
        {
            lists.Add(new List<object>());
        }

        foreach (KeyValuePair<int, PictogramReference> item in references)
        {
            Pictogram p = item.Value.GetPictogram();

            // Pictograms with id 0 are left out of every bucket.
            if (p.id != 0)
            {
                lists[ColorsController.Instance.GetMyTypeColorID(p.type)].Add(item.Value);
            }
        }

        dicLists.Clear();

        GameObject go;
        GridContainer gc;

        for (int i = 0; i < iterations; i++)
        {
            // Empty categories get neither a grid nor a button.
            if (lists[i].Count > 0)
            {
                string typeName = (colorCode == 0) ? ColorsController.Instance.simpleNames[i] : ColorsController.Instance.extendedNames[i];

                dicLists.Add(typeName, lists[i]);

                go = Instantiate(prefabContainer, prefabContainer.transform.parent);
                go.SetActive(true);
                gc = go.GetComponent<GridContainer>();

                gc.content.parent.GetComponent<ScrollRectNested>().parentScrollRect = parentScrollRect;

                gc.content.parent.GetComponent<Image>().color = (colorCode == 0) ? ColorsController.Instance.simpleColors[i] : ColorsController.Instance.extendedColors[i];

                containers.Add(typeName, gc);

                go.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 150);


                go = Instantiate(prefabButton, prefabButton.transform.parent);
                go.SetActive(true);

                // typeName is declared inside the loop body, so each button toggles its own
                // category.
                go.GetComponent<Button>().onClick.AddListener(() =>
                {
                    SetActive(typeName);
                });

                buttons.Add(typeName, go.GetComponent<Image>());
                go.GetComponentInChildren<Text>().text = MyExtensions.LangGet(typeName);
            }
        }

        // Applying the saved visibility goes through SetActive, which also queues each category
        // for initialization.
        LoadJson();
    }

    public void SetActive(string name)
    {
        // Flips the current visibility, stores it and relayouts the content.
        SetActive(name, !containers[name].gameObject.activeSelf);
        SaveJson();
        LayoutRebuilder.ForceRebuildLayoutImmediate(content);
    }

    private void SetActive(string name, bool active)
    {
        buttons[name].color = (active) ? ColorsController.Instance.selectedButton : ColorsController.Instance.unselectedButton;
        containers[name].gameObject.SetActive(active);
        LayoutRebuilder.ForceRebuildLayoutImmediate(content);

        containers[name].order = 1;
        // Every state change is queued, including hiding; ContainersInit ignores hidden grids.
        containersQueue.Enqueue(name);

        if (!initializing)
        {
            StartCoroutine(ContainersInit());
        }
    }

    private IEnumerator ContainersInit()
    {
        initializing = true;

        while (containersQueue.Count > 0)
        {
            // Waits one frame before each name, so grids are built one per frame after the layout
            // update.
            yield return null;

            string name = containersQueue.Dequeue() as string;

            // Skips grids that were destroyed, are hidden or already have a GridName, so toggling
            // a category again does not rebuild its grid.
            if (containers.ContainsKey(name) && containers[name].gameObject.activeSelf && string.IsNullOrEmpty(containers[name].GridName))
            {
                containers[name].Init("catType_" + name, (i) =>
                {
                    return dicLists[name];
                }, 0, 3, 1, GridContainer.SpacingSize.small, ElementClick, forceInit: true);
            }
        }

        initializing = false;
    }



    public void OnPictogramClick(object o)
    {
        Pictogram p = (o as GridElement).pictogram;
        View_Main.Instance.sentenceBar.AddToBar(p);
        // Besides adding the pictogram like ElementClick, it reloads the suggestion list with that
        // pictogram's suggestions.
        SuggestionsController.Instance.Reload(p.Suggestions);
    }

    public void Close(bool remember = false)
    {
        if (opened)
        {
            // Close(true) lets a later Return reopen the panel; a plain Close clears that wish.
            this.remember = remember;
            opened = false;
            animator.SetBool("active", false);
            Clear();
            GCScrollHelper.self.verticalsScrolls.Remove(myName);
        }
    }

    public void Return()
    {
        if (remember)
        {
            Open();
        }
    }

    public void Clear()
    {
        // Values are copied into a list before the grids are destroyed, and the dictionaries are
        // emptied afterwards.
        List<GridContainer> grids = containers.Values.ToList<GridContainer>();

        for (int i = 0; i < grids.Count; i++)
        {
            grids[i].Clear();
            Destroy(grids[i].gameObject);
        }

        containers.Clear();

        List<Image> buttonImages = buttons.Values.ToList<Image>();
        for (int i = 0; i < buttonImages.Count; i++)
        {
            Destroy(buttonImages[i].gameObject);
        }

        buttons.Clear();

        dicLists.Clear();
    }
}
