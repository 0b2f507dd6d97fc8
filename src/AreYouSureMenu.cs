/*
 * A confirm/cancel popup. Initialise sets the localised confirm label and stores both callbacks,
 * and each button handler plays its menu sound before calling its callback, which may be null.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Core.Utils;
using Core.Audio;
using Core.Localisation;


public class AreYouSureMenu : PopupBase
{
	[SerializeField] Text m_cancelText;
	[SerializeField] Text m_confirmText;

	Action m_confirmCallback;
	Action m_cancelCallback;

	public void Initialise(string confirmKey, Action confirmCallback, Action cancelCallback)
	{
		// Initialise never touches m_cancelText.
		m_confirmText.text = TextManager.Get(confirmKey);

		m_confirmCallback = confirmCallback;
		m_cancelCallback = cancelCallback;
	}

	public void OnCancelPressed()
	{
		AudioManager.Instance.PlayOneShot(AudioClips.MENU_BACK);

		if (m_cancelCallback != null)
			m_cancelCallback();
	}

	public void OnConfirmPressed()
	{
		AudioManager.Instance.PlayOneShot(AudioClips.MENU_SELECT);

		if (m_confirmCallback != null)
			m_confirmCallback();
	}
}
