/*
 * Handles the popup shown when a challenge level is failed. Init stores the XP bar and tries a
 * level-failed special offer. Every button first sends a failed analytic, then hands its action to
 * the bar's InterruptBar. Quit and retry try an interstitial whose callback shows the challenge
 * menu or restarts the level.
 */
using Core.Ads;
using Core.Analytics;
using Core.Audio;
using Core.Utils;
using Evrario;
using Evrario.Market;
using UI;
using UnityEngine;

public class GameOverChallenge : PopupBase
{
	private XPBar m_xpBar = null;

	public void Init(XPBar bar)
	{
		m_xpBar = bar;

		//show offers
		MonoSingleton<SpecialOfferManager>.Instance.TryShowSpecialOfferAtLocation("location_level_failed");
	}

	public void OnQuitPressed()
	{
		MonoSingleton<GameManager>.Instance.SendGameOverEventAnalytic("failed", "game_over", "home");

		m_xpBar.InterruptBar(
		   () =>
			   {
				   MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_BACK, AudioManager.CHANNEL_MASTER, 1.0f);

				   bool interstitialShown = MonoSingleton<AdsManager>.Instance.TryToShowInterstitial("interstitial_game_over_home",
																									 MonoSingleton<GameManager>.Instance.ShowChallengeMenu);
				   // The challenge interstitial time is saved, in epoch milliseconds, only when
				   // the ad was shown.
				   if (interstitialShown)
				   {
					   MonoSingleton<GameSettingsUtils>.Instance.SetInterstialTimeChallenges(Date.GetEpochTimeMills());
				   }
			   }
			   , false);

	}

	public void OnRetryPressed()
	{
		MonoSingleton<GameManager>.Instance.SendGameOverEventAnalytic("failed", "game_over", "retry");

		m_xpBar.InterruptBar(
			() =>
				{
					MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_START, AudioManager.CHANNEL_MASTER, 1.0f);

					// RestartLevel is handed to the interstitial call as its callback rather than
					// being called directly here.
					bool interstitialShown = MonoSingleton<AdsManager>.Instance.TryToShowInterstitial("interstitial_game_over_retry",
																									 MonoSingleton<GameManager>.Instance.RestartLevel);
					if (interstitialShown)
					{
						MonoSingleton<GameSettingsUtils>.Instance.SetInterstialTimeChallenges(Date.GetEpochTimeMills());
					}
				}
			   , false);

	}

	public void OnCustomisePressed()
	{
		MonoSingleton<GameManager>.Instance.SendGameOverEventAnalytic("failed", "game_over", "cosmetics");

		m_xpBar.InterruptBar(
		() =>
			{
				MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_SELECT, AudioManager.CHANNEL_MASTER, 1.0f);
				// Customise pushes the customisation screen instead of replacing the current one,
				// and makes no interstitial attempt.
				PlinkoScreenManager.PushScreen(PlinkoScreenManager.Screen.CUSTOMIZATION_SCREEN, false);
			}, false);

	}

}
