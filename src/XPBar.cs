using System;
using Core.Utils;
using Core.XP;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the XP level and fills towards the player's progress when XP is given. InterruptBar ends
/// the fill, at once or (waitForFill) when it gets there, and then calls back.
/// </summary>
public class XPBar : MonoBehaviour
{
	private const float FILL_SPEED = 1f;
	private const float TOOLTIP_TIME = 3f;

	[SerializeField] private Image m_fill;
	[SerializeField] private Text m_levelText;
	[SerializeField] private Text m_toolTip;

	private int m_level;
	private float m_shownProgress;
	private float m_targetProgress;
	private Action m_onFilled;
	private float m_toolTipTime;

	private void Awake()
	{
		XPManager.XPChanged += HandleXPChanged;
		m_level = MonoSingleton<XPManager>.Instance.GetLevel();
		m_shownProgress = m_targetProgress = MonoSingleton<XPManager>.Instance.GetLevelProgress();
		m_toolTip.gameObject.SetActive(false);
		Show();
	}

	private void OnDestroy()
	{
		XPManager.XPChanged -= HandleXPChanged;
	}

	/// <summary>
	/// A level-up fills the bar to the end first, then on from empty.
	/// </summary>
	private void HandleXPChanged(int level, float progress)
	{
		if (level > m_level)
		{
			m_shownProgress = m_shownProgress - (level - m_level);
			m_level = level;
		}
		m_targetProgress = progress;
	}

	private void Update()
	{
		if (m_shownProgress < m_targetProgress)
		{
			m_shownProgress = Mathf.Min(m_targetProgress, m_shownProgress + FILL_SPEED * Time.deltaTime);
			Show();
			if (m_shownProgress >= m_targetProgress)
			{
				CallFilled();
			}
		}
		if (m_toolTipTime > 0f)
		{
			m_toolTipTime -= Time.deltaTime;
			m_toolTip.gameObject.SetActive(m_toolTipTime > 0f);
		}
	}

	private void Show()
	{
		m_fill.fillAmount = m_shownProgress < 0f ? 1f + m_shownProgress % 1f : m_shownProgress;
		m_levelText.text = m_level.ToString();
	}

	public void InterruptBar(Action onDone, bool waitForFill)
	{
		m_onFilled = onDone;
		if (!waitForFill || m_shownProgress >= m_targetProgress)
		{
			m_shownProgress = m_targetProgress;
			Show();
			CallFilled();
		}
	}

	private void CallFilled()
	{
		Action onFilled = m_onFilled;
		m_onFilled = null;
		if (onFilled != null)
		{
			onFilled();
		}
	}

	public void ShowToolTip()
	{
		m_toolTipTime = TOOLTIP_TIME;
		m_toolTip.gameObject.SetActive(true);
	}
}
