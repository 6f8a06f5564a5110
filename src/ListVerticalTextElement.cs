/*
 * Text row of a ListController. Tapping the row calls onClick with the row; the delete, up, down
 * and edit buttons show only when their callbacks are given and call them with the row. data is
 * what the caller keeps for the row, listController the list it was added to. With translate the
 * title goes through TextTranslationModule (names the user typed are shown as they are). Clear
 * removes the row.
 */
using PELVIREX;
using PELVIREX.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ListVerticalTextElement : MonoBehaviour, IClear, IListControllerChanger, ISearchable, IPointerClickHandler
{
    public Text title;
    public Button deleteButton, upButton, downButton, editButton;

    public object data;
    public ListController listController;

    ObjectMethod onClick;

    public void Initialize(string text, ObjectMethod onClick, bool translate = true)
    {
        Initialize(text, null, onClick, null, null, null, null, translate);
    }

    public void Initialize(string text, ObjectMethod onDelete, ObjectMethod onClick, object data = null, ObjectMethod onUp = null, ObjectMethod onDown = null, ObjectMethod onEdit = null, bool translate = true)
    {
        title.text = translate ? TextTranslationModule.GetWord(text) : text;
        this.onClick = onClick;
        this.data = data;

        SetButton(deleteButton, onDelete);
        SetButton(upButton, onUp);
        SetButton(downButton, onDown);
        SetButton(editButton, onEdit);
    }

    void SetButton(Button button, ObjectMethod method)
    {
        if (button == null)
            return;

        button.gameObject.SetActive(method != null);
        if (method != null)
            button.onClick.AddListener(() => method(this));
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (onClick != null)
            onClick(this);
    }

    public void SetList(ListController list)
    {
        listController = list;
    }

    public string GetTitle()
    {
        return title.text;
    }

    public virtual void Clear()
    {
        Destroy(gameObject);
    }
}
