/*
 * Cell of a GridContainer (and base of the other pictogram cells): it shows the name and the
 * picture of the object it is given (a pictogram, a reference, a book, a table...), lays them out
 * after the "pictogram_display" setting and hands itself to the click callback when tapped. The
 * picture comes through ImageUtility and is released in Clear; `loaded` is raised once the
 * picture is shown (or when there is none to wait for). A cell without text keeps its picture
 * where the prefab puts it. A reference gets its own background and font colours, other elements
 * the catalog or pictogram colour when respectHierarchy is set (the background is the cell's own
 * Image). In View_Book the cell follows the edit mode: checkPlace shows, checkmark marks the
 * selected ones, and a Button on checkPlace toggles the selection.
 */
using PELVIREX;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GridElement : MonoBehaviour, IGridElement, IPointerClickHandler
{
    public object myObject;
    public IInitData iData;
    public IPictogramElement pictogramElement;
    public Pictogram pictogram;
    public PictogramReference preference;

    public Text text;
    public Image image;
    public Image checkPlace;
    public GameObject checkmark;

    public ImageUtility.ImageSize imageSize = ImageUtility.ImageSize._150;
    public ulong? ID;

    public bool respectHierarchy = true;
    public bool avoidComponentsInitialization;

    public GridContainer container;
    public ObjectMethod onClick;

    public UnityEvent loaded = new UnityEvent();

    void Awake()
    {
        if (checkPlace != null)
        {
            Button button = checkPlace.GetComponent<Button>();
            if (button != null)
                button.onClick.AddListener(CheckmarkClick);
        }
    }

    public void Init(object o, GridContainer container, ObjectMethod onClick)
    {
        Initialize(o, container, onClick);

        View_Book book = FindScreen<View_Book>();
        SelectMode(book != null && book.inEditMode);
        if (book != null && book.inEditMode && book.selectedUnits.Contains(pictogramElement))
            Mark();
    }

    public void Initialize(object o, GridContainer container, ObjectMethod onClick)
    {
        myObject = o;
        this.container = container;
        this.onClick = onClick;

        iData = o as IInitData;
        pictogramElement = o as IPictogramElement;
        preference = o as PictogramReference;

        if (o is Pictogram)
            pictogram = (Pictogram)o;
        else if (pictogramElement != null && Data.pictograms.ContainsKey(pictogramElement.GetPictogramID()))
            pictogram = Data.pictograms[pictogramElement.GetPictogramID()];
        else if (o is DataReferenceTree)
            pictogram = ((DataReferenceTree)o).GetAvatar();
        else
            pictogram = null;

        if (avoidComponentsInitialization)
        {
            loaded.Invoke();
            return;
        }

        if (text != null)
        {
            text.text = GetStringWithDisplayType(iData.GetName());
            SetLayout(GetDisplayType());
        }
        SetColors();

        if (pictogram != null && image != null)
            ID = ImageUtility.AddImage(container, pictogram, image, OnImageShown, imageSize);
        else
            loaded.Invoke();
    }

    void OnImageShown(bool success, object o)
    {
        loaded.Invoke();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Click();
    }

    // Also the target of a Button on cells that are disabled between presses (View_MainElement).
    public void Click()
    {
        if (onClick != null)
            onClick(this);
    }

    protected virtual void CheckmarkClick()
    {
        View_Book book = FindScreen<View_Book>();
        if (book != null)
            book.OnCheckMarkClick(this);
    }

    /// <summary>
    /// The screen whose hierarchy holds this cell's container, or null.
    /// </summary>
    protected T FindScreen<T>() where T : Component
    {
        if (container == null)
            return null;

        for (Transform t = container.transform; t != null; t = t.parent)
        {
            T screen = t.GetComponent<T>();
            if (screen != null)
                return screen;
        }
        return null;
    }

    protected virtual int GetDisplayType()
    {
        VariantsObj display = Settings.GetVariantsObj("pictogram_display");
        return display != null ? display.current : 0;
    }

    public string GetStringWithDisplayType(string s)
    {
        if (GetDisplayType() == 2)
            return "";
        return s;
    }

    void SetLayout(int displayType)
    {
        Vector4 textAnchors, imageAnchors;
        switch (displayType)
        {
            case 1:
                textAnchors = PictogramSettings.textTopAnchors;
                imageAnchors = PictogramSettings.imageToBottomAnchors;
                break;
            case 2:
                textAnchors = PictogramSettings.textBottomAnchors;
                imageAnchors = PictogramSettings.imageFullAnchors;
                break;
            default:
                textAnchors = PictogramSettings.textBottomAnchors;
                imageAnchors = PictogramSettings.imageToTopAnchors;
                break;
        }

        text.gameObject.SetActive(displayType != 2);
        SetAnchors(text.rectTransform, textAnchors);
        if (image != null)
            SetAnchors(image.rectTransform, imageAnchors);
    }

    static void SetAnchors(RectTransform rt, Vector4 anchors)
    {
        rt.anchorMin = new Vector2(anchors.x, anchors.y);
        rt.anchorMax = new Vector2(anchors.z, anchors.w);
        rt.offsetMin = Vector2.zero;
        rt.offsetMax = Vector2.zero;
    }

    void SetColors()
    {
        Image background = GetComponent<Image>();

        if (preference != null)
        {
            if (background != null)
                background.color = ColorsController.Instance.GetReferenceColorByID(preference.bgColor);
            if (text != null)
                text.color = ColorsController.Instance.GetReferenceColorByID(preference.fontColor);
        }
        else if (respectHierarchy && background != null && pictogramElement != null && pictogram != null)
        {
            background.color = pictogram.Children.Count > 0 ? ColorsController.Instance.catalogColor : ColorsController.Instance.picotgramColor;
        }
    }

    public void SelectMode(bool on)
    {
        if (checkPlace != null)
            checkPlace.gameObject.SetActive(on);
        if (!on)
            UnMark();
    }

    public void Mark()
    {
        if (checkmark != null)
            checkmark.SetActive(true);
    }

    public void UnMark()
    {
        if (checkmark != null)
            checkmark.SetActive(false);
    }

    /// <summary>
    /// Keeps the cell's place in the grid but shows nothing there and takes no clicks.
    /// </summary>
    public void DisableDisplaying()
    {
        CanvasGroup group = GetComponent<CanvasGroup>();
        if (group == null)
            group = gameObject.AddComponent<CanvasGroup>();
        group.alpha = 0;
        group.interactable = false;
        group.blocksRaycasts = false;
    }

    /// <summary>
    /// Plays the pulse once: the pulseEnable controller starts its pulse whenever the Animator is
    /// enabled.
    /// </summary>
    public void PulseAnimation()
    {
        Animator animator = GetComponent<Animator>();
        if (animator == null)
        {
            animator = gameObject.AddComponent<Animator>();
            animator.runtimeAnimatorController = PictogramTypes.Instance.pulseEnable;
        }
        animator.enabled = false;
        animator.enabled = true;
    }

    public void Clear()
    {
        if (ID != null)
        {
            ImageUtility.RemoveImage(ID);
            ID = null;
        }
    }

    public int GetID()
    {
        return iData.GetID();
    }
}
