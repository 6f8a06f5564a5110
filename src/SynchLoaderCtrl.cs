/*
 * Drives a single progress loader showing a message, a fill circle and a percentage, reached
 * through a lazily found static instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class SynchLoaderCtrl : MonoBehaviour {

    public Text message;
    public Image circle;
    public Text percentage;
    private static SynchLoaderCtrl instance;

    public static SynchLoaderCtrl Instance
    {
        get
        {
            // FindObjectsOfTypeAll also returns inactive objects, so a hidden loader is found; the
            // first match is used.
            if(instance == null)
                instance = Resources.FindObjectsOfTypeAll(typeof(SynchLoaderCtrl))[0] as SynchLoaderCtrl;
            return instance;
        }
    }
    
    public static void Log(string msg, int count, int all)
    {
        if (!Instance.gameObject.activeSelf)
            Instance.gameObject.SetActive(true);

        Instance.message.text = msg;
        // Integer division truncates: 3 of 8 shows 37% while the circle fills to 0.375.
        Instance.percentage.text = string.Format("{0}%", all > 0 ? count * 100 / all : 0);
        if (all > 0)
        {
            float progress = (float)count / all;
            Instance.circle.fillAmount = progress;
        }
    }

    public static void Stop()
    {
        Instance.gameObject.SetActive(false);
    }
}
