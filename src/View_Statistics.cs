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

        List<int> s_to_remove = new List<int>();
        foreach (var VARIABLE in UserConfig.statistics.Keys)
        {
            if (!Data.pictograms.ContainsKey(VARIABLE))
            {
                s_to_remove.Add(VARIABLE);
            }
        }

        foreach (var VARIABLE in s_to_remove)
        {
            UserConfig.statistics.Remove(VARIABLE);
        }

        UserConfig.SaveStatistics();
        
        s += "\n\n<b>Wybierane do układania wyrażeń:</b> ";
        foreach (var VARIABLE in UserConfig.statistics.Keys)
        {
            int a = UserConfig.statistics[VARIABLE].FindAll((obj) => obj.source == 1).Count;
            if (a > 0 && Data.pictograms.ContainsKey(VARIABLE))
            {
                s += "\n - " + Data.pictograms[VARIABLE].GetName() + " ("+a+" x razy), ";
                index++;
            }
        }

        index = 0;
        
        s += "\n\n<b>Wybierane do tablic komunikacyjnych:</b> ";
        foreach (var VARIABLE in UserConfig.statistics.Keys)
        {
            int a = UserConfig.statistics[VARIABLE].FindAll((obj) => obj.source == 2).Count;
            if (a > 0 && Data.pictograms.ContainsKey(VARIABLE))
            {
                s += "\n - " + Data.pictograms[VARIABLE].GetName() + " ("+a+" x razy), ";
                index++;
            }
        }
        
        index = 0;
        
        s += "\n\n<b>Wybierane do gier:</b> ";
        foreach (var VARIABLE in UserConfig.statistics.Keys)
        {
            int a = UserConfig.statistics[VARIABLE].FindAll((obj) => obj.source == 3).Count;
            if (a > 0 && Data.pictograms.ContainsKey(VARIABLE))
            {
                s += "\n - " + Data.pictograms[VARIABLE].GetName() + " ("+a+" x razy), ";
                index++;
            }
        }
        
        mainText.text = s;
        LayoutRebuilder.ForceRebuildLayoutImmediate(mainText.transform.parent.GetComponent<RectTransform>());
    }

    public override void Disable()
    {
        base.Disable();
    }
}
