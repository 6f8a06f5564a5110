/*
 * Copies everything after the first space of the attached Text into the console input. For
 * example, "ERR bad value" inserts "bad value", and a line with no space inserts an empty string.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PELVIREX
{
    public class LogScript : MonoBehaviour 
    {
        public void Click()
        {
            string str = GetComponent<Text>().text;
            string tmp = "";
            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] == ' ')
                {
                    for (int j = i + 1; j < str.Length; j++)
                    {
                        tmp += str[j];
                    }
                    break;
                }
            }
            ConsoleManager.InsertTextToConsole(tmp);
        }
    }

}
