/*
 * Handles the two buttons of the game-over popup: continue after a rewarded video, or accept game
 * over. Each button starts a coroutine that plays the select sound and waits SFX_WAIT_TIME seconds
 * before acting, so the sound is heard before a popup or ad covers the screen. The continue path
 * checks network reachability first, then whether an ad can be shown for
 * ENDLESS_CONTINUE_AD_LOCATION. If no ad is available, the game continues without one. The give-up
 * path tries an interstitial whose callback is GameOverNoContinue, and stores the show time per
 * game type only when an ad was shown.
 */
using System.Collections;
using Core.Ads;
using Core.Audio;
using Core.Utils;
using UnityEngine;

public class GameOverVideoOpportunityMenu : PopupBase {
	public const string ENDLESS_CONTINUE_AD_LOCATION = "endless_continue";

	private const float SFX_WAIT_TIME = 0.3f;
	
	public void OnContinueWithVideoPressed() {
		StartCoroutine(OnContinueWithVideoPressedCoroutine());
	}

	private IEnumerator OnContinueWithVideoPressedCoroutine() {
		MonoSingleton<AudioManager>.Instance.PlayOneShot	(AudioClips.MENU_SELECT, 0, 1.0f);
		yield return new WaitForSeconds(SFX_WAIT_TIME);

		// NotReachable is the only state treated as offline.
		var hasInternet = Application.internetReachability == NetworkReachability.NotReachable ? false: true;
		if(!hasInternet)
		{
			PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection", null);
		}
		else if( MonoSingleton<AdsManager>.Instance.CanShowUserRequestedAd( ENDLESS_CONTINUE_AD_LOCATION ) ) {
			MonoSingleton<AdsManager>.Instance.ShowUserRequestedAd(
				( AdsManager.VideoResult result ) => {
					switch ( result ) {
						case AdsManager.VideoResult.Finished:
							MonoSingleton<GameManager>.Instance.ContinueFromGameOver();
						break;

						case AdsManager.VideoResult.FailedNoInternet:
							PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection", null);
						break;

						// Any result other than FailedNoInternet continues the game, so the video
						// does not need to reach Finished.
						default:
							MonoSingleton<GameManager>.Instance.ContinueFromGameOver();
						break;
					}
				},
				ENDLESS_CONTINUE_AD_LOCATION
			);
		}
		else {
			// No ad is available for this location, so the player continues without watching one.
			MonoSingleton<GameManager>.Instance.ContinueFromGameOver();
		}
	}

	public void OnWantsGameOverPressed() {
		StartCoroutine(OnWantsGameOverPressedCoroutine());
	}

	private IEnumerator OnWantsGameOverPressedCoroutine() {
		MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_SELECT, AudioManager.CHANNEL_MASTER, 1.0f);
		yield return new WaitForSeconds(SFX_WAIT_TIME);

		bool adShown = MonoSingleton<AdsManager>.Instance.TryToShowInterstitial("interstitial_before_game_over",
			MonoSingleton<GameManager>.Instance.GameOverNoContinue);

		// The timestamp goes to the challenge slot for CHALLENGE and to the endless slot for every
		// other game type.
		if (adShown) {
			if (MonoSingleton<GameManager>.Instance.GetGameType() == GameManager.GameType.CHALLENGE)
				MonoSingleton<GameSettingsUtils>.Instance.SetInterstialTimeChallenges(Date.GetEpochTimeMills());
			else
				MonoSingleton<GameSettingsUtils>.Instance.SetInterstialTimeEndless(Date.GetEpochTimeMills());
		}
	}
}
