using System.Collections;
using System.Collections.Generic;
using PELVIREX;
using UI = PELVIREX.UI;
using UnityEngine;

/// <summary>
/// Searching serial in List serials, serials which sent are neccessary for depreciate apps (ex. trial) 
/// </summary>
public class SerialDeadline : AppDeadline
{
	public List<string> deadlineSerials= new List<string> ();
	IEnumerator Start ()
	{
		OnConnectionProblem.AddListener(ServerProblem);
		while (Settings.GetInputFieldObj("serial") == null)
			yield return null;
		string currentserial = Settings.GetInputFieldObj("serial").GetValue();
		if (deadlineSerials.Contains(currentserial))
		{
			Extensions.Log("Serial with deadline", "");StartVerification();
		}
	}
	void ServerProblem(string msg)
	{
		UI.Dialogs.Information.Create("Uwaga!", msg,CommonManager.TurnOff, UI.Dialogs.Information.InfoType.Info);
	}

}
