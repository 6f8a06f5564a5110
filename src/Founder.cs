/*
 * Shows a founder name and an optional image. The name is kept in PlayerPrefs under "founder" and
 * the image as a file under persistent data. OnAppStart loads both. Set asks for a name, then
 * picks and saves an image. Remove clears the name, sprite and file after the user confirms.
 */
using PELVIREX;
using PELVIREX.UI.Dialogs;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class Founder : MonoBehaviourPELVIREX
{
    public string founderPath = "Founder";
    public string imageName = "fImage";
    public string founderStartText = "Fundator aplikacji: ";
    public Image image;
    public Text text;
    public Text clickText;
    public override void OnAppStart()
    {
        // The fields become absolute paths here, so Set and Remove rely on OnAppStart having run
        // first.
        founderPath = Path.Combine(Application.persistentDataPath, founderPath);
        imageName = Path.Combine(founderPath, imageName);
        if (!Directory.Exists(founderPath))
        {
            Directory.CreateDirectory(founderPath);
        }
        if (File.Exists(imageName))
        {
            byte[] imByte = IO.BytesFromFile(imageName);
            if (imByte != null)
            {
                // A 1x1 placeholder; LoadImage resizes it to the stored image.
                Texture2D texture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
                texture.LoadImage(imByte);
                SetTexture(texture);
                clickText.gameObject.SetActive(true);
            }
        }
        SetString(PlayerPrefs.GetString("founder", ""));
    }
    public void Set()
    {
        PopUpText.Create("Ustaw fundatora", "Kto jest fundatorem aplikacji", null, (s) => 
        {
            PlayerPrefs.SetString("founder", s);
            SetString(s);
            // The image is picked right after the name is accepted; if nothing is picked (null),
            // the previous image stays.
            SetImage();
            gameObject.SetActive(true);
            clickText.gameObject.SetActive(true);
        });
    }
    public void Remove()
    {
        PopUpYesNo.Create("Usunąć fundatora", null, () => 
        {
            image.DestroySprite();
            PlayerPrefs.DeleteKey("founder");
            File.Delete(imageName);
            SetString("");
            clickText.gameObject.SetActive(false);
        });
    }

    void SetImage()
    {
        OnImagePicked(IO.FileBrowser.GetTexture());
    }

    void OnImagePicked(Texture2D texture)
    {
        if (texture != null)
        {
            IO.SaveToFile(imageName, texture.EncodeToPNG());
            SetTexture(texture);
        }
    }
    void SetTexture(Texture2D tex)
    {
        // The old sprite is destroyed before a new one is made from the texture.
        image.DestroySprite();
        image.CreateSprite(tex);
    }
    void SetString(string str)
    {
        // clickText mirrors the label; an empty name leaves only the prefix.
        text.text = founderStartText + str;
        clickText.text = text.text;
    }
}
