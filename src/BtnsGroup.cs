/*
 * Gives the child buttons single-selection coloring: clicking one paints it with the selected
 * color and all the others with the unselected color. Each time the object is enabled with
 * reselectOnEnable set, the button at index firstSelected is highlighted again. Buttons are taken
 * from all children, inactive ones included.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BtnsGroup : MonoBehaviour
{
    public int firstSelected;

    private Button[] buttons;

    public bool reselectOnEnable = true;

    void Start()
    {
        buttons = gameObject.GetComponentsInChildren<Button>(true);

        for(int i = 0; i < buttons.Length; i++)
        {
            // The index is copied so that each click handler keeps its own value instead of
            // sharing the loop variable.
            int id = i;

            buttons[i].onClick.AddListener(() =>
            {
                for(int j = 0; j < buttons.Length; j++)
                {
                    if(buttons[j] != buttons[id])
                        buttons[j].image.color = ColorsController.Instance.unselectedButton;
                    else
                        buttons[j].image.color = ColorsController.Instance.selectedButton;
                }
            });
        }
    }
    private void OnEnable()
    {
        if(reselectOnEnable)
        {
            // The buttons are fetched again here because OnEnable runs before Start on first
            // activation; fetching again also picks up buttons added since. A firstSelected
            // outside the array leaves every button unselected.
            buttons = gameObject.GetComponentsInChildren<Button>(true);
            for(int i = 0; i < buttons.Length; i++)
            {
                if(i != firstSelected)
                    buttons[i].image.color = ColorsController.Instance.unselectedButton;
                else
                    buttons[i].image.color = ColorsController.Instance.selectedButton;
            }
        }
    }
}
