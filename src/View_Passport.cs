/*
 * Shows the user's passport: a greeting with the user name, an avatar, a free-text description and
 * two bars of pictograms the user likes and dislikes. Enable reads the saved state from the JSON
 * file at UserConfig.passportPath and builds the bars; Disable writes it back, clears the bar
 * objects and frees the avatar. Each bar is held twice, as the GameObject list contentLike or
 * contentNotLike and as the id list actualListLike or actualListNotLike, and ActualizeIntList
 * rebuilds the ids from the GameObjects after each change. Picker edits and removals save the file
 * at once; name and avatar changes are also sent to the server outside demo mode.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PELVIREX;
using PELVIREX.UI;
using PELVIREX.UI.Dialogs;
using UnityEngine;
using UnityEngine.UI;

public class View_Passport : View
{
    public Image avatar;

    /// <summary>
    /// Instantiated bar elements in display order; SaveContent reads pictogram ids from these
    /// objects, not from the id lists.
    /// </summary>
    public List<GameObject> contentLike = new List<GameObject>();
    public List<GameObject> contentNotLike = new List<GameObject>();

    public InputField description;
    public Text title;

    /// <summary>
    /// Ids mirrored from contentLike, used for reading aloud and as the preselection passed to the
    /// picker.
    /// </summary>
    private List<int> actualListLike = new List<int>();
    private List<int> actualListNotLike = new List<int>();

    private static View_Passport instance;
    public static View_Passport Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Resources.FindObjectsOfTypeAll(typeof(View_Passport))[0] as View_Passport;
            }
            return instance;
        }
    }

    public Transform containerLike;
    public Transform containerNotLike;
    /// <summary>
    /// description is reset before LoadContent so a missing file leaves it empty; the id lists are
    /// rebuilt only after LoadContent has added the bar objects.
    /// </summary>
    public override void Enable()
    {
        base.Enable();
        LoadAvatar();
        description.text = "";
        // The translated greeting is joined with a {0} placeholder that receives the user name
        // wrapped in bold rich-text tags.
        title.text = string.Format(TextTranslationModule.GetWord("Witaj, nazywam się") + " <b>{0}</b>" , UserConfig.USER_NAME);
        LoadContent();
        ActualizeIntList(actualListLike, contentLike);
        ActualizeIntList(actualListNotLike, contentNotLike);
    }

    /// <summary>
    /// Clearing the id lists first does not affect the save, since SaveContent reads the
    /// GameObjects; SaveContent must run before those lists are cleared or the file would be
    /// written with empty bars.
    /// </summary>
    public override void Disable()
    {
        base.Disable();
        actualListLike.Clear();
        actualListNotLike.Clear();
        SaveContent();
        ClearAvatar();
        contentLike.CompleteClear(true);
        contentNotLike.CompleteClear(true);
        SpeakerController.Silencio();
    }

    public void ReadTitle()
    {
        SpeakerController.Read(TextTranslationModule.GetWord("Witaj, nazywam się") + " " + UserConfig.USER_NAME);
    }

    /// <summary>
    /// Each name is appended with a leading space, so pictograms A and B give the translated word
    /// followed by " A B"; with no ids a toast is shown instead of speaking.
    /// </summary>
    public void ReadTopBar()
    {
        string textToRead = "";
        foreach(var id in actualListLike)
        {
            textToRead += " " + Data.pictograms[id].GetName();
        }
        if (actualListLike.Count > 0)
        {
            SpeakerController.Read(TextTranslationModule.GetWord("Lubię") + textToRead);
        }
        else
        {
            Toast.Create("Brak tekstu do przeczytania.", false);
        }
    }

    public void ReadBottomBar()
    {
        string textToRead = "";
        foreach (var id in actualListNotLike)
        {
            textToRead += " " + Data.pictograms[id].GetName();
        }
        if (actualListNotLike.Count > 0)
        {
            SpeakerController.Read(TextTranslationModule.GetWord("Nie lubię") + textToRead);
        }
        else
        {
            Toast.Create("Brak tekstu do przeczytania.", false);
        }
    }

    public void ReadInputField()
    {
        SpeakerController.Read(description.text);
    }

    //Load content for marked file
    private void LoadContent()
    {
        if (File.Exists(UserConfig.passportPath))
        {
            // Each list entry is read as a number and cast to int; ids missing from
            // Data.pictograms are skipped, so deleted pictograms drop out and the next save omits
            // them.
            JSONObject fileData = new JSONObject(File.ReadAllText(UserConfig.passportPath), -2, false, false);

            if (!fileData.IsNull)
            {
                description.text = fileData["description"].str;
                if (fileData.HasField("pictogramsLike") && !fileData["pictogramsLike"].IsNull && fileData["pictogramsLike"].list.Count > 0)
                {
                    foreach (var o in fileData["pictogramsLike"].list)
                    {
                        if (Data.pictograms.ContainsKey((int)o.f))
                        {
                            AddToLikeBar(Data.pictograms[(int)o.f]);
                        }
                    }
                }
                if (fileData.HasField("pictogramsNotLike") && !fileData["pictogramsNotLike"].IsNull && fileData["pictogramsNotLike"].list.Count > 0)
                {
                    foreach (var o in fileData["pictogramsNotLike"].list)
                    {
                        if (Data.pictograms.ContainsKey((int)o.f))
                        {
                            AddToNotLikeBar(Data.pictograms[(int)o.f]);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Makes sure Settings holds a "name" input object, registering an empty one under "hidden" if
    /// absent, and uses its value as the prompt's starting text.
    /// </summary>
    public void ChangeName()
    {
        var tmpInputObj = Settings.GetInputFieldObj("name");
        if (tmpInputObj == null)
        {
            Settings.AddInputFieldObj(new InputFieldObj("name", "", InputFieldObj.InputFieldType.Name), "hidden", true);
            tmpInputObj = Settings.GetInputFieldObj("name");
        }
        PopUpText.Create("Zmień swoją nazwę:", tmpInputObj.value, null, (s) =>
        {
            // Only a changed name updates USER_NAME, the stored setting and the title, is sent to
            // the server outside demo mode, and marks configuration changes; the result of the
            // request is ignored.
            if (s != tmpInputObj.value)
            {
                UserConfig.USER_NAME = tmpInputObj.value = s;
                title.text = TextTranslationModule.GetWord("Witaj, nazywam się") + " " + UserConfig.USER_NAME;
                Settings.AddInputFieldObj(tmpInputObj, "hidden", true);
                if (!CyrorixDemo.IsDemo())
                {
                    var form = new WWWForm();
                    form.AddField("id", UserConfig.USER_ID);
                    form.AddField("name", s);
                    ServerManager.SendForm(form, "http://www.app.example/api/get?method=ChangeName", false, (bool success, object data) =>
                    {

                    });
                }
                Config_CYRORIX.MarkChanges();
            }
        }, tmpInputObj.value, 0, 40);
    }

    /// <summary>
    /// Opens the picker over all pictograms with the current like ids preselected and hides this
    /// view until PickLikeCallback runs.
    /// </summary>
    public void AddLikeElement()
    {
        var lists = new List<PickerCategory>();
        lists.Add(new PickerCategory(Data.pictograms.Values.ToList(), "Piktogramy", ColorsController.Instance.picotgramColor));
        View_PickElements.Instance.Enable(lists, actualListLike, PickLikeCallback, true, false, true, "Wybierz piktogramy");
        Hide();
    }

    public void AddNotLikeElement()
    {
        var lists = new List<PickerCategory>();
        lists.Add(new PickerCategory(Data.pictograms.Values.ToList(), "Piktogramy", ColorsController.Instance.picotgramColor));
        View_PickElements.Instance.Enable(lists, actualListNotLike, PickNotLikeCallback, true, false, true, "Wybierz piktogramy");
        Hide();
    }

    /// <summary>
    /// The view is shown again first; a null result leaves the bar unchanged, while a list replaces
    /// the whole bar in picked order. The active left menu is restored and the file saved in both
    /// cases.
    /// </summary>
    void PickLikeCallback(object o)
    {
        Show();
        var ids = o as List<int>;
        if (ids != null)
        {
            contentLike.CompleteClear(true);
            if (ids.Count > 0)
            {
                foreach (var id in ids)
                {
                    AddToLikeBar(Data.pictograms[id]);
                }
            }
            ActualizeIntList(actualListLike, contentLike);
            Config_CYRORIX.MarkChanges();
        }
        View_LeftMenu.Instance.SetActiveMenu(this);
        SaveContent();
    }

    void PickNotLikeCallback(object o)
    {
        Show();
        var ids = o as List<int>;
        if (ids != null)
        {
            contentNotLike.CompleteClear(true);
            if (ids.Count > 0)
            {
                foreach (var id in ids)
                {
                    AddToNotLikeBar(Data.pictograms[id]);
                }
            }
            ActualizeIntList(actualListNotLike, contentNotLike);
            Config_CYRORIX.MarkChanges();
        }
        View_LeftMenu.Instance.SetActiveMenu(this);
        SaveContent();
    }

    /// <summary>
    /// Clears likeList and refills it from each element's ContainerElement.myObject, so every bar
    /// element must carry a ContainerElement whose myObject implements IPictogramElement.
    /// </summary>
    void ActualizeIntList(List<int> likeList, List<GameObject> contentList)
    {
        likeList.Clear();
        foreach(var listElement in contentList)
        {
            var v = (listElement.GetComponent<ContainerElement>().myObject as IPictogramElement);
            likeList.Add(v.GetPictogramID());
        }
    }

    /// <summary>
    /// Writes the shape LoadContent reads: a description string plus pictogramsLike and
    /// pictogramsNotLike arrays of ids, overwriting the file each time.
    /// </summary>
    void SaveContent()
    {
        var jobj = new JSONObject();
        jobj.AddField("description", description.text);
        var likeJobj = new JSONObject();
        foreach (var listElement in contentLike)
        {
            var v = (listElement.GetComponent<ContainerElement>().myObject as IPictogramElement);
            likeJobj.Add(v.GetPictogramID());
        }
        jobj.AddField("pictogramsLike", likeJobj);
        var notLikeJobj = new JSONObject();
        foreach (var listElement in contentNotLike)
        {
            var v = (listElement.GetComponent<ContainerElement>().myObject as IPictogramElement);
            notLikeJobj.Add(v.GetPictogramID());
        }
        jobj.AddField("pictogramsNotLike", notLikeJobj);
        IO.SaveToFile(UserConfig.passportPath, jobj.ToString());
    }

    /// <summary>
    /// Image-only element with hidden text and respectHierarchy off whose click goes to
    /// OnClickLikeMethod; its preferred width equals the bar's height, so a bar 120 units tall gets
    /// items 120 units wide.
    /// </summary>
    public void AddToLikeBar(Pictogram su)
    {
        var go = Instantiate(PictogramTypes.Instance.onlyImage, containerLike);
        go.transform.localScale = Vector3.one;
        go.name = su.GetName();
        go.GetComponent<ContainerElement>().textIsHidden = true;
        go.GetComponent<ContainerElement>().respectHierarchy = false;
        go.GetComponent<ContainerElement>().Init(su, null, OnClickLikeMethod);
        var layoutElement = go.AddComponent<LayoutElement>();
        layoutElement.preferredWidth = containerLike.GetComponent<RectTransform>().rect.height;
        contentLike.Add(go);
    }

    public void AddToNotLikeBar(Pictogram su)
    {
        var go = Instantiate(PictogramTypes.Instance.onlyImage, containerNotLike);
        go.transform.localScale = Vector3.one;
        go.name = su.GetName();
        go.GetComponent<ContainerElement>().textIsHidden = true;
        go.GetComponent<ContainerElement>().respectHierarchy = false;
        go.GetComponent<ContainerElement>().Init(su, null, OnClickNotLikeMethod);
        var layoutElement = go.AddComponent<LayoutElement>();
        layoutElement.preferredWidth = containerNotLike.GetComponent<RectTransform>().rect.height;
        contentNotLike.Add(go);
    }

    /// <summary>
    /// Removal runs from the second handler while the first is null, so only that choice changes
    /// the bar; the element is cleared, destroyed and dropped from contentLike, then the ids are
    /// rebuilt and the file saved.
    /// </summary>
    void OnClickLikeMethod(object o)
    {
        PopUpYesNo.Create("Usunąć piktogram z listy?", null, () =>
         {
             var container = o as ContainerElement;
             container.Clear();
             Destroy(container.gameObject);
             contentLike.Remove(container.gameObject);
             ActualizeIntList(actualListLike, contentLike);
             SaveContent();
         }, 0);
    }

    void OnClickNotLikeMethod(object o)
    {
        PopUpYesNo.Create("Usunąć piktogram z listy?", null, () =>
        {
            var container = o as ContainerElement;
            container.Clear();
            Destroy(container.gameObject);
            contentNotLike.Remove(container.gameObject);
            ActualizeIntList(actualListNotLike, contentNotLike);
            SaveContent();
        }, 0);
    }

    /// <summary>
    /// The avatar file is named from USER_ID plus ".png" under avatarPath and loads only when no
    /// sprite is set yet; the image is enabled before the asynchronous read, and the callback
    /// clears any existing sprite before building a new one.
    /// </summary>
    void LoadAvatar()
    {
        if (File.Exists(UserConfig.avatarPath + UserConfig.USER_ID.ToString() + ".png"))
        {
            if (avatar.sprite == null)
            {
                avatar.enabled = true;
                IO.AddRequest(UserConfig.avatarPath + UserConfig.USER_ID.ToString() + ".png", (byte[] bytes, object o) =>
                {
                    ClearAvatar();
                    // The 1x1 size is a placeholder because Texture2D.LoadImage resizes the
                    // texture to the decoded image.
                    var texture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
                    texture.LoadImage(bytes);
                    avatar.sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                }, null);
            }
        }
    }

    /// <summary>
    /// Builds two list entries from listVerticalPrefab, the first starting AddAvatarFromCam and the
    /// second AddAvatarFromFile, and shows them through ListController.
    /// </summary>
    public void AddAvatar()
    {
        List<object> objs = new List<object>();

        var go = Instantiate(View_EditElement.Instance.listVerticalPrefab);
        go.GetComponent<ListVerticalTextElement>().Initialize(TextTranslationModule.GetWord("Aparat"), (o) =>
        {
            AddAvatarFromCam();
        });
        objs.Add(go);

        go = Instantiate(View_EditElement.Instance.listVerticalPrefab);
        go.GetComponent<ListVerticalTextElement>().Initialize(TextTranslationModule.GetWord("Galeria"), (o) =>
        {
            AddAvatarFromFile();
        });
        objs.Add(go);

        ListController.Create("Dodaj zdjęcie", objs);
    }

    void AddAvatarFromFile()
    {
        var texture = IO.FileBrowser.GetTexture();
        AddAvatarCallback(texture);
    }

    void AddAvatarFromCam()
    {
        WebCamera.Create(AddAvatarCallback);
    }

    /// <summary>
    /// A null or zero-sized texture is ignored; otherwise the old avatar file is deleted and the
    /// target size comes from UICalc.MatchAspectUpToWidth with 200.
    /// </summary>
    void AddAvatarCallback(Texture2D texture)
    {
        if(texture != null && texture.width != 0 && texture.height != 0)
        {
            if (File.Exists(UserConfig.avatarPath + UserConfig.USER_ID.ToString() + ".png"))
            {
                File.Delete(UserConfig.avatarPath + UserConfig.USER_ID.ToString() + ".png");
            }

            var size = UICalc.MatchAspectUpToWidth(texture.width, texture.height, 200);
            // Inside the coroutine the texture is scaled in place, shown, encoded as PNG and
            // saved, then uploaded outside demo mode with the response ignored.
            CommonManager.Coroutine(() =>
            {
                TextureScale.Scale(texture, (int)size.x, (int)size.y, FilterMode.Bilinear);
                avatar.sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                var bytes = texture.EncodeToPNG();
                IO.SaveToFile(UserConfig.avatarPath + UserConfig.USER_ID.ToString() + ".png", bytes);
                if (!CyrorixDemo.IsDemo())
                {
                    var form = new WWWForm();
                    form.AddField("id", UserConfig.USER_ID);
                    form.AddBinaryData("photo", bytes);
                    ServerManager.SendForm(form, "http://www.app.example/api/get?method=AddAvatar", false, (bool success, object data) =>
                    {

                    });
                }
            });
        }
    }

    /// <summary>
    /// Destroying a sprite does not free its texture, so the texture is destroyed separately before
    /// the sprite, and the image is disabled.
    /// </summary>
    void ClearAvatar()
    {
        if (avatar.sprite != null)
        {
            if (avatar.sprite.texture != null)
            {
                Destroy(avatar.sprite.texture);
            }
            Destroy(avatar.sprite);
            avatar.enabled = false;
        }
    }
}
