using System;
using UnityEngine;

/// <summary>
/// Asks whether to watch a video for a power-up; the opener removes it after either answer.
/// </summary>
public class WatchVideoForPowerUp : MonoBehaviour
{
	private Action m_onConfirm;
	private Action m_onCancel;

	public void Initialise(Action onConfirm, Action onCancel)
	{
		m_onConfirm = onConfirm;
		m_onCancel = onCancel;
	}

	public void OnConfirmPressed()
	{
		if (m_onConfirm != null)
		{
			m_onConfirm();
		}
	}

	public void OnCancelPressed()
	{
		if (m_onCancel != null)
		{
			m_onCancel();
		}
	}
}
