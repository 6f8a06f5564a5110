/*
 * Builds a rich-text report of how often each pictogram was picked, grouped under three headings
 * by source 1, 2 and 3. Enable first drops statistics whose pictogram no longer exists in
 * Data.pictograms and saves the pruned data. It then walks the statistics three times, once per
 * source.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class View_Statistics : View
{
    public Text mainText;
    private static View_Statistics instance;
    
    public static View_Statistics Instance
    {
        get
        {
            if (instance == null)
                instance = Resources.FindObjectsOfTypeAll(typeof(View_Statistics))[0] as View_Statistics;
            return instance;
        }
    }

    public override void Enable()
    {
        base.Enable();
        
        int index = 0;
        
        string s = "<b>Używane piktogramy.</b> ";

        // The ids are gathered in a separate list because removing keys from the dictionary while
        // enumerating it would throw.
        List<int> idsToRemove = new List<int>();
        foreach (var pictogramID in UserConfig.statistics.Keys)
        {
            if (!Data.pictograms.ContainsKey(pictogramID))
            {
                idsToRemove.Add(pictogramID);
            }
        }

        foreach (var pictogramID in idsToRemove)
        {
            UserConfig.statistics.Remove(pictogramID);
        }

        UserConfig.SaveStatistics();
        
        s += "\n\n<b>Wybierane do układania wyrażeń:</b> ";
        foreach (var pictogramID in UserConfig.statistics.Keys)
        {
            // Counts this pictogram's records with source 1. A pictogram with three such records
            // becomes one line with its name and the count 3, and one with none is left out.
            int count = UserConfig.statistics[pictogramID].FindAll((statistic) => statistic.source == 1).Count;
            if (count > 0 && Data.pictograms.ContainsKey(pictogramID))
            {
                s += "\n - " + Data.pictograms[pictogramID].GetName() + " ("+count+" x razy), ";
                index++;
            }
        }

        index = 0;
        
        s += "\n\n<b>Wybierane do tablic komunikacyjnych:</b> ";
        foreach (var pictogramID in UserConfig.statistics.Keys)
        {
            int count = UserConfig.statistics[pictogramID].FindAll((statistic) => statistic.source == 2).Count;
            if (count > 0 && Data.pictograms.ContainsKey(pictogramID))
            {
                s += "\n - " + Data.pictograms[pictogramID].GetName() + " ("+count+" x razy), ";
                index++;
            }
        }
        
        index = 0;
        
        s += "\n\n<b>Wybierane do gier:</b> ";
        foreach (var pictogramID in UserConfig.statistics.Keys)
        {
            int count = UserConfig.statistics[pictogramID].FindAll((statistic) => statistic.source == 3).Count;
            if (count > 0 && Data.pictograms.ContainsKey(pictogramID))
            {
                s += "\n - " + Data.pictograms[pictogramID].GetName() + " ("+count+" x razy), ";
                index++;
            }
        }
        
        mainText.text = s;
        // Forces the parent layout to rebuild at once, so its RectTransform fits the new text in
        // this frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(mainText.transform.parent.GetComponent<RectTransform>());
    }

    public override void Disable()
    {
        base.Disable();
    }
}
