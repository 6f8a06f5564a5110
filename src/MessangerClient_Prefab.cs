/*
 * Contact chip with an avatar and a check mark. The avatar file is taken from the local avatar
 * folder, or downloaded into it first, then read as bytes and turned into a sprite. A flag records
 * whether the sprite was built here, so Clear frees only its own sprite; Clear also cancels
 * pending avatar downloads.
 */
using PELVIREX;
using PELVIREX.UI.Dialogs;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using UnityEngine.UI;

public class MessangerClient_Prefab : UniversalBreak
{
    public Image right_sign;

    bool imageCreated;

    public void LoadAvatar(string avatar)
    {
        // A cached file skips the download.
        if (File.Exists(UserConfig.avatarPath + avatar))
        {
            LoadFile(avatar);
        }
        else
        {
            ServerManager.Download(new List<string>() { avatar }, "http://www.app.example/files/contacts/", UserConfig.avatarPath, (b) =>
            {
                // LoadFile checks for the file again, so a failed download just leaves no avatar.
                LoadFile(avatar);
            }, null,false, "downloadAvatar");
        }
    }
    void LoadFile(string avatar)
    {
        if (File.Exists(UserConfig.avatarPath + avatar))
        {
            (UserConfig.avatarPath + avatar).AddRequest((bytes, o) =>
            {
                if (img.gameObject != null)
                {
                    img.gameObject.SetActive(true);
                    // LoadImage resizes the 1 by 1 texture to the image's real size, and the
                    // sprite covers it fully with a centred pivot.
                    Texture2D tex = new Texture2D(1, 1, TextureFormat.RGBA32, false);
                    tex.LoadImage(bytes);
                    img.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                    imageCreated = true;
                }
            }, null, false);
        }
    }

    public override void Clear()
    {
        if (imageCreated)
        {
            img.ClearSelf();
        }
        // Pending requests under "downloadAvatar" are cancelled.
        ServerManager.DisposeCollection("downloadAvatar");
        base.Clear();
    }
    public void Sign()
    {
        // Both the GameObject and the Image component are switched, so the mark shows regardless
        // of which one was off.
        right_sign.gameObject.SetActive(true);
        right_sign.enabled = true;
    }
    public void UnSign()
    {
        right_sign.gameObject.SetActive(false);
        right_sign.enabled = false;
    }
}
