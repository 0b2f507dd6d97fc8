/*
 * Counts open popups by ID: a popup counts as active while its ID is in the list.
 */
using System.Collections.Generic;
using UnityEngine;
using Core.Utils;

public class PopupTracker : MonoSingleton<PopupTracker>
{
	protected override void Init ()
	{
		m_registeredList = new List<int>();
	}

	public void Register(int id)
	{
		m_registeredList.Add(id);
	}

	public void Unregister(int id)
	{
		// List.Remove drops only the first match, so an ID registered twice needs two Unregister
		// calls before IsPopupActive can turn false.
		m_registeredList.Remove(id);
	}

	public bool IsPopupActive()
	{
		return m_registeredList.Count > 0;
	}

	List<int> m_registeredList;
}
