/*
 * A level button. Init stores an index and a callback, translates the description and sets the
 * button colour. OnClick passes that stored index back to the callback, if one was given.
 */
using UnityEngine;
using UnityEngine.UI;
using PELVIREX;

public class EntertaimentLvlBtn : MonoBehaviour
{
    #region private variables
    int lvlID;
    IntMethod OpenFun;
    #endregion
    #region form components
    public Button btn;
    public Text descriptionTxt;
    #endregion

    #region public functions
    public void Init(int ID, IntMethod fun, string descr, Color btnColor)
    {
        lvlID = ID;
        OpenFun = fun;

        descriptionTxt.text = TextTranslationModule.GetWord(descr);

        btn.image.color = btnColor;
    }
    public void OnClick()
    {
        if (OpenFun != null)
        {
            OpenFun.Invoke(lvlID);
        }
    }
    #endregion
}
