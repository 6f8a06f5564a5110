/*
 * Corner indicator of a transfer with the server: an upload or download icon and a bar filled to
 * the progress. It shows while a transfer runs and hides when the progress reaches 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class DownloadUploadStatus : MonoBehaviour
{
    public Image icon;
    public Image fill;
    public Sprite uploadSprite;
    public Sprite downloadSprite;

    private static DownloadUploadStatus instance;

    public static DownloadUploadStatus Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Resources.FindObjectsOfTypeAll(typeof(DownloadUploadStatus))[0] as DownloadUploadStatus;
            }
            return instance;
        }
    }

    public void Actualize(float progress)
    {
        fill.fillAmount = progress;
        gameObject.SetActive(progress < 1f);
    }

    public void SetImage(bool upload)
    {
        icon.sprite = upload ? uploadSprite : downloadSprite;
    }
}
