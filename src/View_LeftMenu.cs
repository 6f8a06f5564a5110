/*
 * Runs the left menu bar. It tracks the current View and shows that view's title, icon, submenu
 * and edit-mode state. Escape runs a one-shot return action, or goes home when none is set. GoHome
 * closes the current view and overlays and returns to the main menu view. IsGranted reports
 * whether the current view is in edit mode.
 */
using PELVIREX;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class View_LeftMenu : MonoBehaviour, IGrantedEntry
{
    public Image iconImage;
    public GameObject editIcon;
    public GameObject menuIcon;
    public GameObject changeViewBtn;
    public GameObject infoIcon;
    public GameObject newVersionButton;
    public Text titleText;

    public GameObject wideMenu;

    public GameObject[] subMenus;

    /// <summary>
    /// Set by Enable and SetActiveMenu. EditButton, EnableWideMenu and IsGranted dereference it
    /// without checking, so a view must be set before they are called.
    /// </summary>
    View actualView;
    /// <summary>
    /// Start sets this to GoHome, Enable clears it and SetReturnMethod replaces it. Update runs it
    /// once and then clears it.
    /// </summary>
    VoidMethod returnMethod;

    #region Singleton

    private static View_LeftMenu instance;

    public static View_LeftMenu Instance
    {
        get
        {
            if (instance == null)
                instance = (View_LeftMenu)Resources.FindObjectsOfTypeAll(typeof(View_LeftMenu))[0];
            return instance;
        }
    }

    #endregion

    /// <summary>
    /// Every button in every submenu also closes the wide menu.
    /// </summary>
    private void Start()
    {
        foreach (var s in subMenus)
        {
            foreach (var b in s.GetComponentsInChildren<Button>())
            {
                b.onClick.AddListener(DisableWideMenu);
            }
        }
        returnMethod = () =>
        {
            GoHome();
        };
    }

    /// <summary>
    /// Container settings are closed first. If no return action is stored, as after any Enable,
    /// Escape goes home.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            GridContainerSettings.self.Close();
            if (returnMethod != null)
            {
                returnMethod();
                returnMethod = null;
            }
            else
                GoHome();
        }

    }

    public void EnableNewVersionButton(string version)
    {
        Instance.newVersionButton.SetActive(true);
    }

    /// <summary>
    /// The button is hidden before the download starts.
    /// </summary>
    public void NewVersionButton()
    {
        Instance.newVersionButton.SetActive(false);
        Data.self.DownloadActualization();
    }

    public View GetCurrentView()
    {
        return actualView;
    }

    public void SetReturnMethod(VoidMethod method)
    {
        this.returnMethod = method;
    }

    /// <summary>
    /// An empty title keeps the previous title text. Any pending return action is dropped.
    /// </summary>
    public void Enable(View v)
    {
        actualView = v;
        if (!string.IsNullOrEmpty(v.viewTitle))
            titleText.text = v.viewTitle;
        SetActiveMenu(v);
        returnMethod = null;
    }

    /// <summary>
    /// Every submenu is hidden first. A null view leaves them all hidden and keeps actualView
    /// unchanged.
    /// </summary>
    public void SetActiveMenu(View v)
    {
        foreach (GameObject g in subMenus)
        {
            g.SetActive(false);
        }

        if (v != null)
        {
            actualView = v;
            // The selected-button colour marks edit mode, and the outstanding colour marks normal
            // mode.
            editIcon.GetComponent<Image>().color = (actualView.inEditMode) ? ColorsController.Instance.selectedButton : ColorsController.Instance.outstanding;
            if (v.viewMenu != null)
            {
                menuIcon.SetActive(true);
                v.viewMenu.SetActive(true);
            }
            else
            {
                menuIcon.SetActive(false);
            }
            if (v.viewIcon != null)
            {
                iconImage.sprite = v.viewIcon;
            }
            editIcon.SetActive(v.editable);
        }
    }

    #region MenuButtons

    public void InfoButton()
    {
        if (actualView != null)
        {
            Application.OpenURL(actualView.tutorialLink);
        }
    }

    public void EditButton()
    {
        actualView.EditMode();
        editIcon.GetComponent<Image>().color = (actualView.inEditMode) ? ColorsController.Instance.selectedButton : ColorsController.Instance.outstanding;
    }

    public void ChangeViewLayoyut()
    {

    }

    /// <summary>
    /// The main menu view is re-enabled but not disabled when it is already current. The tutorial
    /// popup and the picker are closed. The on-screen keyboard is cancelled even when no view is
    /// set.
    /// </summary>
    public void GoHome()
    {
        if (actualView != null)
        {
            if (actualView != View_Menu.Instance)
            {
                actualView.Disable();
            }
            View_Menu.Instance.Enable();
            if (Tutorial_PopUp.Instance.IsActive())
            {
                Tutorial_PopUp.Instance.Disable();
            }
            if (View_PickElements.Instance.isActiveAndEnabled)
            {
                View_PickElements.Instance.Disable();
            }
        }
        if (MyKeyboard.currentKeyboard != null)
        {
            MyKeyboard.currentKeyboard.Cancel();
        }
    }
    #endregion
    #region WideMenu

    public void EnableWideMenu()
    {
        if (actualView.viewMenu != null)
            wideMenu.SetActive(true);
    }

    public void DisableWideMenu()
    {
        wideMenu.SetActive(false);
    }
    #endregion

    /// <summary>
    /// Access is granted only while the current view is in edit mode.
    /// </summary>
    public bool IsGranted()
    {
        return actualView.inEditMode;
    }
}
