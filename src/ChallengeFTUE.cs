/*
 * Fills the challenge tutorial's text for the current level. On continue it plays the select
 * sound, removes the tutorial and saves that it was seen.
 */
using Core.Analytics;
using Core.Audio;
using Core.Localisation;
using Core.Utils;
using Evrario;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeFTUE : MonoBehaviour
{
	[SerializeField]
	private Text m_text = null;

	public void Init()
	{
		// Level index 0 gets the first-level text; any other index, such as 1 or 7, gets the
		// second.
		if (MonoSingleton<LevelManager>.Instance.GetCurrentLevel() == 0)
		{
			//first level
			m_text.text = TextManager.Get("FTUEChallenge.TextLevel1");
		}
		else
		{
			//after first level
			m_text.text = TextManager.Get("FTUEChallenge.TextLevel2");
		}
	}

	public void OnContinuePressed()
	{
		MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_SELECT, AudioManager.CHANNEL_SFX, 1.0f);

		MonoSingleton<FTUEManager>.Instance.RemoveChallengeFTUE();
				
		MonoSingleton<SaveHelpers>.Instance.SetViewedChallengeFTUE();
	}
}
