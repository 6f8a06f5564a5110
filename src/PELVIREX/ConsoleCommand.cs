/*
 * Pairs a console key with a UnityEvent that takes a string. Both types are serializable, so
 * commands can be configured in the inspector.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

namespace PELVIREX {
	[System.Serializable]
	public class ConsoleCommand
	{
		public string key;
		public StrUnityEvent unityevent;
		public ConsoleCommand(string key, StrUnityEvent unityevent)
		{
			this.key = key;
			this.unityevent = unityevent;
		}
	}
	[Serializable()]
	public class StrUnityEvent : UnityEvent<string>
	{

	}

}
