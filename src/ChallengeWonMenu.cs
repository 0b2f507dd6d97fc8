/*
 * Runs the popup shown after a challenge level is won. Start awards the level's XP, saves progress
 * and locks the cannon. Each button then sends a complete analytic and hands its action to the XP
 * bar's InterruptBar, so navigation runs through the bar passed to Init. Init must be called
 * before any button is pressed, because the handlers use that bar.
 */
using Core.Ads;
using Core.Analytics;
using Core.Audio;
using Core.Events;
using Core.Utils;
using Core.XP;
using Evrario;
using Evrario.Market;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeWonMenu : PopupBase
{
	[SerializeField]
	private Button m_nextLevelButton = null;
	[SerializeField]
	private Button m_customiseButton = null;
	[SerializeField]
	private Button m_homeButton = null;

	[SerializeField]
	private DoubleXPButton m_doubleXPButton = null;

	[SerializeField] private GameObject m_crossPromoAmbientContainer = null;
	[SerializeField] private GameObject m_crossPromoAmbientModel = null;

    public const string CROSS_PROMOLOCATION = "challenge_won";

	private int levelToLoad;

	private int m_xpToGive;
	private XPBar m_xpBar = null;

	public void Init(XPBar bar)
	{
		m_xpBar = bar;	

		MonoSingleton<SpecialOfferManager>.Instance.TryShowSpecialOfferAtLocation("location_level_complete");
	}

	protected override void Start()
	{
		// The amount comes from the level manager and is both passed to the double-XP button and
		// given below.
		m_xpToGive = MonoSingleton<LevelManager>.Instance.AwardChallengeXP();

		// Completion is saved as the current index plus one, so winning level index 4 records 5.
		int currentSaveLevel = MonoSingleton<LevelManager>.Instance.GetCurrentLevel() + 1;
		MonoSingleton<SaveHelpers>.Instance.ChallengeCompleted(currentSaveLevel);

        
		MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowed(false);

		// After the last level there is nothing to go to, so the next-level button is removed.
		if (MonoSingleton<LevelManager>.Instance.AllLevelsComplete())
		{
			Destroy(m_nextLevelButton.gameObject);
		}

		m_doubleXPButton.Config(m_xpToGive, AwardDoubleXp);

		MonoSingleton<XPManager>.Instance.GiveXP(m_xpToGive);
	}

	private void AwardDoubleXp()
	{

	}

	public void OnChallengeMenuButtonPressed()
	{
		MonoSingleton<GameManager>.Instance.SendGameOverEventAnalytic("complete", "complete", "home");

		m_xpBar.InterruptBar(
			() =>
				{
					MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_BACK, AudioManager.CHANNEL_MASTER, 1.0f);
					MonoSingleton<GameManager>.Instance.ShowChallengeMenu();
				}
				, false);

	}

	public void OnNextLevelPressed()
	{
		MonoSingleton<GameManager>.Instance.SendGameOverEventAnalytic("complete", "complete", "next_level");

		m_xpBar.InterruptBar(
		   () =>
		   {
			   MonoSingleton<AudioManager>.Instance.PlayOneShot(
				   AudioClips.MENU_START, 
				   AudioManager.CHANNEL_MASTER, 
				   1.0f
			   );

			   bool interstitialShown = MonoSingleton<AdsManager>.Instance.TryToShowInterstitial("interstitial_next_level",
				   () =>
				   {
					   // This runs as the interstitial's callback. From level index 4 it sets and
					   // loads index 5 and saves 5 as the last viewed unlock.
					   int currentChallengeLevel = MonoSingleton<LevelManager>.Instance.GetCurrentLevel() + 1;
					   MonoSingleton<LevelManager>.Instance.SetCurrentLevel(currentChallengeLevel);
					   MonoSingleton<GameManager>.Instance.LoadChallengeLevel(MonoSingleton<LevelManager>.Instance.GetLevels()[currentChallengeLevel]);
					   MonoSingleton<SaveHelpers>.Instance.SetLastViewedLevelUnlock(currentChallengeLevel);
				   });

			   // The challenge interstitial time is stored in epoch milliseconds only when an ad
			   // was actually shown.
			   if (interstitialShown)
			   {
				   MonoSingleton<GameSettingsUtils>.Instance.SetInterstialTimeChallenges(Date.GetEpochTimeMills());
			   }
		   }
			, false);
	}

	public void OnCustomisePressed()
	{
		MonoSingleton<GameManager>.Instance.SendGameOverEventAnalytic("complete", "complete", "cosmetics");

		m_xpBar.InterruptBar(
		   () =>
		   {
			   MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_SELECT, AudioManager.CHANNEL_MASTER, 1.0f);
			   PlinkoScreenManager.PushScreen(PlinkoScreenManager.Screen.CUSTOMIZATION_SCREEN, false);
		   }, false);
	}

	private void GenerateCrossPromotion()
	{
		// The ambient cross-promotion is built under its container only when a model is assigned
		// and the manager allows the SETTINGS location.
		bool canShowCP = MonoSingleton<CrossPromotionManager>.Instance.CanShowCrossPromotionAtLocation(CrossPromotionLocations.SETTINGS);

		if (m_crossPromoAmbientModel != null && canShowCP)
		{
			GameObject CPAmbientObject = Instantiate(m_crossPromoAmbientModel, m_crossPromoAmbientContainer.transform);
			CPAmbientObject.GetComponent<CrossPromotionAmbient>().Init(CrossPromotionLocations.SETTINGS, ChallengeWonMenu.CROSS_PROMOLOCATION);
		}
	}
}
