// Stand-in for the Android native dialog plug-in: Create prints the dialog; the player's
// "answer yes|no" dispatches "complete" with the AndroidDialogResult as data.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum AndroidDialogResult { YES, NO }

public class CEvent
{
	public readonly object dispatcher;
	public readonly object data;

	public CEvent(object dispatcher, object data)
	{
		this.dispatcher = dispatcher;
		this.data = data;
	}
}

public class AndroidDialog
{
	/// <summary>The dialog on screen, if any.</summary>
	public static AndroidDialog current;
	readonly Dictionary<string, List<Action<CEvent>>> m_listeners = new Dictionary<string, List<Action<CEvent>>>();

	public static AndroidDialog Create(string title, string message, string yes, string no)
	{
		Debug.Log("Dialog: " + title + " " + message + " [" + yes + "] [" + no + "]");
		current = new AndroidDialog();
		return current;
	}

	public void addEventListener(string eventName, Action<CEvent> handler)
	{
		if (!m_listeners.ContainsKey(eventName)) m_listeners[eventName] = new List<Action<CEvent>>();
		m_listeners[eventName].Add(handler);
	}

	public void removeEventListener(string eventName, Action<CEvent> handler)
	{
		if (m_listeners.ContainsKey(eventName)) m_listeners[eventName].Remove(handler);
	}

	public void dispatch(string eventName, object data)
	{
		if (current == this) current = null;
		if (!m_listeners.ContainsKey(eventName)) return;
		foreach (Action<CEvent> handler in m_listeners[eventName].ToArray())
			handler(new CEvent(this, data));
	}
}
