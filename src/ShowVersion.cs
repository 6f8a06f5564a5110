using PELVIREX;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Only shows version scripted using this technique reason is Settings view version text set when back to Settings menu.
/// </summary>
public class ShowVersion : MonoBehaviour
{
	void Start ()
	{
		GetComponent<Text>().text = string.Format("v.{0}",Application.version);
	}
}
