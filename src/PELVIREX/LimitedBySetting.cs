/*
 * On every enable, runs each active condition's event when the named setting's current value, as a
 * string, equals the configured value, and then always runs postEvents.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace PELVIREX
{
	public class LimitedBySetting : MonoBehaviour
	{
		public List<LimitedBySettingCondition> conditions;
		public UnityEvent postEvents;

		void OnEnable()
		{
			conditions.ForEach((l)=> { if(!l.conditionActive)return; var obj = Settings.GetVariantsObj(l.key); if (obj != null && obj.current.ToString() == l.value) l.e.Invoke(); });
			postEvents.Invoke();
		}
	}

	[System.Serializable]
	public class LimitedBySettingCondition
	{
		public bool conditionActive = true;
		public string key;
		public string value;
		public UnityEvent e;
	}
}
