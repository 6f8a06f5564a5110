/*
 * Shows suggested pictograms as faded tiles under container. Reload builds tiles from the keys of
 * a dictionary of pictogram ids. Clicking a tile adds its pictogram to the sentence bar, may read
 * it aloud, and loads that pictogram's own suggestions. The controller is reached through a lazily
 * found singleton.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PELVIREX;

public class SuggestionsController : MonoBehaviour
{

    public Transform container;

    [HideInInspector]
    public List<GameObject> content = new List<GameObject>();

    private static SuggestionsController instance = null;
    public static SuggestionsController Instance
    {
        get
        {
            if (instance == null)
            {
                // Finds the first instance, inactive ones included, and caches it. If none exists,
                // the [0] index throws.
                instance = (SuggestionsController)Resources.FindObjectsOfTypeAll(typeof(SuggestionsController))[0];
            }
            return instance;
        }
    }


    public void Reload(Dictionary<int,int> suggestions)
    {
        // Index 0 of "show_hints" turns hints off. The method returns before Clear, so tiles
        // already shown stay.
        if(Settings.GetVariantsObj("show_hints").current == 0)
        {
            return;
        }

        Clear();

        // Forces the layout to update immediately rather than on the next layout pass. This is
        // done again after the tiles are added.
        LayoutRebuilder.ForceRebuildLayoutImmediate(container.GetComponent<RectTransform>());

        if (suggestions.Count > 0)
        {
            foreach (int id in suggestions.Keys)
            {
                // Ids without a loaded pictogram are skipped; only the dictionary keys are used.
                if (Data.pictograms.ContainsKey(id))
                {
                    GameObject tile;
                    if(Data.pictograms[id].GetImage() != "")
                    {
                        tile = Instantiate(PictogramTypes.Instance.onlyImage);
                    }
                    else
                    {
                        tile = Instantiate(PictogramTypes.Instance.onlyImage);
                    }                  


                    // Tiles show no text, ignore hierarchy and report clicks to OnClickMethod. The
                    // CanvasGroup alpha of 0.6 makes them partly transparent.
                    tile.GetComponent<ContainerElement>().textIsHidden = true;
                    tile.GetComponent<ContainerElement>().respectHierarchy = false;
                    tile.GetComponent<ContainerElement>().Init(Data.pictograms[id],null,OnClickMethod);


                    tile.AddComponent<CanvasGroup>().alpha = 0.6f;

                    // Passing false keeps the tile's local values instead of preserving its world
                    // position under the new parent.
                    tile.transform.SetParent(container, false);
                    content.Add(tile);
                 }
            }
        }
        View_Main.Instance.sentenceBar.CheckPlaceholder();
        LayoutRebuilder.ForceRebuildLayoutImmediate(container.GetComponent<RectTransform>());
    }

    public void Clear()
    {
        content.CompleteClear(true);
    }



    void OnClickMethod(object o)
    {
        ContainerElement element = o as ContainerElement;

        View_Main.Instance.sentenceBar.AddToBar(element.pictogram);

        
        // voiceClick values 1 and 2 read the pictogram name, and reading the same name again stops
        // it. A value of 0 or above 2 stays silent.
        int voiceClick = Settings.GetVariantsObj("voiceClick").current;
        if (voiceClick > 0)
        {
            if(voiceClick == 1 || voiceClick == 2)
            {
                SpeakerController.Read(element.pictogram.GetName(), true);
            }
        }
        
        // Chains suggestions: the clicked pictogram's own suggestions replace the tiles, or the
        // row is cleared when it has none.
        if(element.pictogram.Suggestions.Count > 0)
        {
            Reload(element.pictogram.Suggestions);
        }
        else
        {
            Clear();
        }

    }
}
