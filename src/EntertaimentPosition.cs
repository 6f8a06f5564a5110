/*
 * One scoreboard row. Init(id, json) fills the rank, nickname, points and unit from a JSON entry,
 * so id 0 shows as rank 1. Init(text) shows one message and leaves the other fields blank.
 */
using UnityEngine;
using UnityEngine.UI;

public class EntertaimentPosition : MonoBehaviour
{
    #region form components
    public Text idTxt;
    public Text nickNameTxt;
    public Text pointsTxt;
    public Text unitTxt;
    #endregion

    #region public functions
    public void Init(int id, JSONObject json)
    {
        idTxt.text = (id + 1).ToString();
        nickNameTxt.text = json["nickName"].str;
        pointsTxt.text = json["points"].str;
        unitTxt.text = json["unit"].str;
    }
    public void Init(string text)
    {
        idTxt.text = "";
        nickNameTxt.text = text;
        pointsTxt.text = "";
        unitTxt.text = "";
    }
    #endregion
}
