/*
 * Main menu: its buttons each disable the menu and enable one section. It switches between a main
 * and a second panel with held arrow keys or a horizontal swipe. It loads the user's avatar from
 * disk and frees it on Disable, so each Enable loads it fresh. Exit asks before closing, and the
 * demo also offers an export for the full version.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PELVIREX;
using PELVIREX.UI.Dialogs;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A menu group whose parent is shown only while at least one child is active, as
/// CheckSecondViewState applies it. Groups with applyCondition false are left alone.
/// </summary>
[Serializable]
public class MainMenuHierarchy
{
    public GameObject parentObject;
    public List<GameObject> childrenObject = new List<GameObject>();
    public bool applyCondition = true;
}

public class View_Menu : View
{
    private int puzzleLevel;

    [SerializeField]
    public List<MainMenuHierarchy> menuItems = new List<MainMenuHierarchy>();
    [SerializeField]
    public Text taskCount;
    [SerializeField]
    public Text loginAs;
    [SerializeField]
    public Image avatar;
    [SerializeField]
    public GameObject keyboardButton;

    private static View_Menu instance;
    public static View_Menu Instance
    {
        get
        {
            // Resources.FindObjectsOfTypeAll also finds inactive views, so the menu can be found
            // before it is first shown.
            if (instance == null) { instance = Resources.FindObjectsOfTypeAll(typeof(View_Menu))[0] as View_Menu; }
            return instance;
        }
    }

    /// <summary>
    /// Loads avatarPath + USER_ID + ".png" only when the file exists and no sprite is loaded.
    /// LoadImage replaces the 100x100 starting size with the image's real size.
    /// </summary>
    public void LoadAvatar()
    {
        if (File.Exists(UserConfig.avatarPath + UserConfig.USER_ID + ".png"))
        {
            if (avatar.sprite == null)
            {
                avatar.enabled = true;
                IO.AddRequest(UserConfig.avatarPath + UserConfig.USER_ID + ".png", (bytes, o) =>
                {
                    Texture2D t = new Texture2D(100, 100);
                    t.LoadImage(bytes);
                    avatar.sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(.5f,.5f));
                });
            }
        }
    }

    [SerializeField]
    public RectTransform mainPanel;
    [SerializeField]
    public RectTransform secondPanel;

    private void Update()
    {
        // The arrow keys are checked every frame while held. Left returns to the main panel and
        // right shows the second one.
        if (Input.GetKey(KeyCode.LeftArrow) && secondPanel.gameObject.activeInHierarchy)
        {
            mainPanel.gameObject.SetActive(true);
            secondPanel.gameObject.SetActive(false);
            return;
        }
        if (Input.GetKey(KeyCode.RightArrow) && mainPanel.gameObject.activeInHierarchy)
        {
            mainPanel.gameObject.SetActive(false);
            secondPanel.gameObject.SetActive(true);
        }
    }

    Vector2 firstPressPos;
    Vector2 secondPressPos;
    Vector2 currentSwipe;

    /// <summary>
    /// Reads only the first touch. A swipe counts only if its horizontal distance is at least 10%
    /// of the screen width. After normalizing, y must lie between -0.5 and 0.5. For example, on a
    /// 1080-pixel-wide screen a move of dx = -200, dy = 50 is 18.5% of the width and normalizes to
    /// about (-0.97, 0.24), so it is a left swipe and shows the second panel.
    /// </summary>
    public void Swipe()
    {
        if (Input.touches.Length > 0)
        {
            Touch t = Input.GetTouch(0);
            if (t.phase == TouchPhase.Began)
            {
                firstPressPos = new Vector2(t.position.x, t.position.y);
            }
            if (t.phase == TouchPhase.Ended)
            {
                secondPressPos = new Vector2(t.position.x, t.position.y);

                currentSwipe = new Vector3(secondPressPos.x - firstPressPos.x, secondPressPos.y - firstPressPos.y);

                if ((Mathf.Abs(currentSwipe.x) / Screen.width) * 100 < 10) { return; }

                //Normalize the 2d vector
                currentSwipe.Normalize();

                // Left Swipe
                if (currentSwipe.x < 0 && currentSwipe.y > -0.5f && currentSwipe.y < 0.5f)
                {
                    if (mainPanel.gameObject.activeInHierarchy)
                    {
                        mainPanel.gameObject.SetActive(false);
                        secondPanel.gameObject.SetActive(true);
                    }
                }
                // Right Swipe
                if (currentSwipe.x > 0 && currentSwipe.y > -0.5f && currentSwipe.y < 0.5f)
                {
                    if (secondPanel.gameObject.activeInHierarchy)
                    {
                        mainPanel.gameObject.SetActive(true);
                        secondPanel.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    public void GoToPassport()
    {
        Disable();
        View_Passport.Instance.Enable();
    }

    public void GoToResources()
    {
        Disable();
        View_Resources.Instance.Enable();
    }

    /// <summary>
    /// Destroys both the texture and the sprite and disables the image, so LoadAvatar reads the
    /// file again on the next Enable.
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
            avatar.sprite = null;
            avatar.enabled = false;
        }
    }

    public void ShowKeyboard()
    {
        if (MyKeyboard.currentKeyboard == null)
        {
            MyKeyboard.Create("");
        }
        else
        {
            MyKeyboard.currentKeyboard.Cancel();
        }
    }

    public override void Disable()
    {
        base.Disable();
        ClearAvatar();
        keyboardButton.SetActive(false);
    }

    public void GoToEnterteinment()
    {
        Disable();
        View_Entertaiment.Instance.Enable();
    }

    public void ShowTasks()
    {
        Disable();
        View_TaskManager.Instance.Enable();
    }
    public void ShowBook()
    {
        Disable();
        View_Book.Instance.Enable();
    }

    private void NewSuggestionsCallback(object o)
    {
        Enable();
    }

    public void SentenceMaker()
    {
        Disable();
        View_Main.Instance.Enable();
    }
    /// <summary>
    /// Each opening starts on the main panel.
    /// </summary>
    public override void Enable()
    {
        if (secondPanel.gameObject.activeSelf)
        {
            secondPanel.gameObject.SetActive(false);
            mainPanel.gameObject.SetActive(true);
        }
        base.Enable();

        // The demo notice about low-quality pictograms is shown only once, because the "has" key
        // is set to 1 before the dialog appears.
        if (PlayerPrefs.GetInt("has") == 0 && CyrorixDemo.IsDemo())
        {
            PlayerPrefs.SetInt("has", 1);
            Information.Create("Jakość piktogramów.", "Wersja demonstracyjna posiada piktogramy niskiej jakości.", null, Information.InfoType.Info);
        }

        loginAs.text = string.Format("{0}", UserConfig.USER_NAME);
        if (taskCount != null)
        {
            taskCount.text = View_TaskManager.Instance.GetTodaysTasks().ToString();
        }
        LoadAvatar();
        keyboardButton.SetActive(true);
        TimeButtonsSelector.Instance.StartSelector(GetSelectables());
    }

    public void Communicator()
    {
        Disable();
        View_Communicate.Instance.Enable();
    }

    public void GoToSettings()
    {
        // Settings also closes the wide left menu.
        View_LeftMenu.Instance.DisableWideMenu();
        Disable();
        View_Settings.Instance.Enable();
    }

    public void Help()
    {
        Disable();
        Tutorial.Instance.Enable();
    }

    public void Exit()
    {
        if (CyrorixDemo.IsDemo())
        {
            // In the demo, confirming the close asks whether to export. Either answer ends with
            // CommonManager.TurnOff, after ExportDemo finishes when the user agrees.
            PopUpYesNo.Create("Zamknąć aplikację?", null, () =>
               {
                   PopUpYesNo.Create("Wyeksportować zawartość dla pełnej wersji?", CommonManager.TurnOff, () => { View_Backups.self.ExportDemo(CommonManager.TurnOff); });
               });
        }
        else
        {
            PopUpYesNo.Create("Zamknąć aplikację?", null, CommonManager.TurnOff);
        }
    }

    public void Book()
    {

    }

    public void CheckSecondViewState()
    {
        Extensions.Log("Second view check");
        menuItems.ForEach(m =>
        {
            if (!m.applyCondition)
                return;
            if (m.parentObject == null)
                return;
            Extensions.Log(m.parentObject.name);
            m.parentObject.SetActive(m.childrenObject.Find(o => o.activeSelf) != null);
        });

    }

    /// <summary>
    /// Callback for an avatar download. On success it loads the file the same way LoadAvatar does,
    /// and only if no sprite is set yet.
    /// </summary>
    void AvatarDownloadCallback(bool success)
    {
        if (success)
        {
            Extensions.Log("AV:Downloaded successfully");
            
            if (File.Exists(UserConfig.avatarPath + UserConfig.USER_ID + ".png") && avatar.sprite == null)
            {
                avatar.enabled = true;
                IO.AddRequest(UserConfig.avatarPath + UserConfig.USER_ID + ".png", (bytes, o) =>
                {
                    Texture2D t = new Texture2D(100, 100);
                    t.LoadImage(bytes);
                    avatar.sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(.5f, .5f));
                });
            }
        }
    }
}
