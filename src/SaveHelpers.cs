/*
 * Wraps SaveDataManager reads and writes for gameplay state, using the key constants the bucket
 * classes register. Most methods are a single get or set; the highest-level and last-unlock
 * setters read first and write only a larger value, and the challenge FTUE setter increments.
 * Per-type flags add an enum member name as a second key part.
 */
using UnityEngine;
using Core.Utils;


public class SaveHelpers : MonoSingleton<SaveHelpers>
{

/// <summary>
/// NUM sits last, so its value, 2, equals the number of members before it.
/// </summary>
public enum ChallengeFTUEID
	{
		CHALLENGE_LEVEL_ONE,
		CHALLENGE_LEVEL_TWO,
		NUM
	}

	public SaveHelpers() : base()
	{}

	// -------- OVERRIDE SECTION -------- //
	protected override void Awake ()
	{
		base.Awake ();
	}

	protected override void Init ()
	{
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
	}

	// -------- PUBLIC INTERFACE -------- //
	#region ENDLESS HIGH SCORE
	public void ClearEndlessHighscore()
	{
		// Deletes rather than zeroes the key; GetHighestEndlessLevel then falls back to 0.
		SaveDataManager.DeleteKey(BucketEndless.HIGHEST_LEVEL_STRING);
	}

	public int GetHighestEndlessLevel()
	{
		return SaveDataManager.GetInt(BucketEndless.HIGHEST_LEVEL_STRING, 0);
	}

	/// <summary>
	/// Keeps the maximum: with 12 stored, 9 writes nothing and 15 stores 15.
	/// </summary>
	public void SetHighestEndlessLevel(int level)
	{
		if(level > SaveDataManager.GetInt(BucketEndless.HIGHEST_LEVEL_STRING, 0))
		{
			SaveDataManager.SetInt(BucketEndless.HIGHEST_LEVEL_STRING, level);
		}
	}
	#endregion

	#region CHALLENGE
	/// <summary>
	/// Defaults to 1 when nothing is stored, the same value ClearChallengeData writes.
	/// </summary>
	public int HighestChallengeLevel()
	{
		return SaveDataManager.GetInt(BucketChallenge.HIGHEST_CHALLENGE_LEVEL_STRING, 1);
	}

	/// <summary>
	/// Stores the level after the completed one if it beats the stored value, read here with
	/// default 0: with 4 stored, completing 3 writes nothing and completing 4 stores 5.
	/// </summary>
	public void ChallengeCompleted(int levelNumber)
	{
		int nextLevel = levelNumber + 1;
		if(nextLevel > SaveDataManager.GetInt(BucketChallenge.HIGHEST_CHALLENGE_LEVEL_STRING, 0))
		{
			SaveDataManager.SetInt(BucketChallenge.HIGHEST_CHALLENGE_LEVEL_STRING, nextLevel);
		}
	}

	public int GetLastViewedLevelUnlock()
	{
		return SaveDataManager.GetInt ( BucketChallenge.LAST_UNLOCK_SEEN_STRING, -1 );
	}

	/// <summary>
	/// Only raises the value, which reads as -1 when unset, so the first call with any level of 0
	/// or more is stored and a later smaller level is ignored.
	/// </summary>
	public void SetLastViewedLevelUnlock(int level)
	{
		int lastViewedLevel = SaveDataManager.GetInt( BucketChallenge.LAST_UNLOCK_SEEN_STRING, -1);
		if ( level > lastViewedLevel )
		{
			SaveDataManager.SetInt( BucketChallenge.LAST_UNLOCK_SEEN_STRING, level);
		}
	}

	/// <summary>
	/// Resets only the highest level to 1; the last-unlock-seen and times-beaten values stay as
	/// they are.
	/// </summary>
	public void ClearChallengeData()
	{
		SaveDataManager.SetInt(BucketChallenge.HIGHEST_CHALLENGE_LEVEL_STRING, 1);
	}
	#endregion

	#region ENDLESS SAVING
	/// <summary>
	/// Stores the JSON string as given, with no parsing or validation.
	/// </summary>
	public void PerformEndlessSaveLevel(string json)
	{
		SaveDataManager.SetString(BucketEndless.ENDLESS_LEVEL_SAVE_KEY, json);
	}

	/// <summary>
	/// Returns an empty string when nothing is saved, the same value ClearEndlessSaveLevel writes,
	/// so callers can test for empty either way.
	/// </summary>
	public string GetEndlessSave()
	{
		return SaveDataManager.GetString(BucketEndless.ENDLESS_LEVEL_SAVE_KEY, string.Empty);
	}
	/// <summary>
	/// Sets both basket ball counts to -1 along with emptying the save string.
	/// </summary>
	public void ClearEndlessSaveLevel()
	{
		SaveDataManager.SetInt(BucketBasket.BONUS_BASKET_BALL_COUNT, -1);
		SaveDataManager.SetInt(BucketBasket.NORMAL_BASKET_BALL_COUNT, -1);
		SaveDataManager.SetString(BucketEndless.ENDLESS_LEVEL_SAVE_KEY, string.Empty);
	}
	#endregion

	/// <summary>
	/// levelID is a second key part, so each level has its own offered flag, false until set.
	/// </summary>
	public bool GetContinueOfferedForLevel(string levelID)
	{
		return SaveDataManager.GetBool(BucketAdsPlinko.OFFERED_CONTINUE_STRING, levelID, false);
	}

	public void SetContinueOfferedForLevel(string levelID, bool value)
	{
		SaveDataManager.SetBool(BucketAdsPlinko.OFFERED_CONTINUE_STRING, levelID, value);
	}

	public void SetConfirmedWatchVideoForPowerUp(bool value)
	{
		SaveDataManager.SetBool(BucketAdsPlinko.CONFIRMED_WATCH_VIDEO_FOR_POWER_UP_STRING, value);
	}

	public bool GetConfirmedWatchVideoForPowerUp()
	{
		return SaveDataManager.GetBool(BucketAdsPlinko.CONFIRMED_WATCH_VIDEO_FOR_POWER_UP_STRING, false);
	}

	public int GetTimesBeaten()
	{
		return SaveDataManager.GetInt(BucketAdsPlinko.TIMES_BEATEN_KEY, 0);
	}

	public void SetTimesBeaten(int value)
	{
		SaveDataManager.SetInt(BucketAdsPlinko.TIMES_BEATEN_KEY, value);
	}

	/// <summary>
	/// The interstitial counters are plain get and set; counting up and resetting happen in the
	/// callers.
	/// </summary>
	public int GetEndlessGamesSinceInterstitial()
	{
		return SaveDataManager.GetInt(BucketAdsPlinko.ENDLESS_GAMES_SINCE_LAST_INTERSTITIAL, 0);
	}

	public void SetEndlessGamesSinceInterstitial(int value)
	{
		SaveDataManager.SetInt(BucketAdsPlinko.ENDLESS_GAMES_SINCE_LAST_INTERSTITIAL, value);
	}

	public int GetChallengeGamesSinceInterstitial()
	{
		return SaveDataManager.GetInt(BucketAdsPlinko.CHALLENGE_GAMES_SINCE_LAST_INTERSTITIAL, 0);
	}

	public void SetChallengeGamesSinceInterstitial(int value)
	{
		SaveDataManager.SetInt(BucketAdsPlinko.CHALLENGE_GAMES_SINCE_LAST_INTERSTITIAL, value);
	}

	/// <summary>
	/// The peg type's enum name is the second key part and 1 means seen; renaming an enum member
	/// makes flags saved under the old name unreachable.
	/// </summary>
	public bool GetHasSeenPegFTUE(PegSpawner.TypeOfPegs peg)
	{
		return SaveDataManager.GetInt(BucketFtue.PEG_FTUE_STRING, peg.ToString(), 0) == 1;
	}

	public void SetViewedPegFTUE(PegSpawner.TypeOfPegs peg)
	{
		SaveDataManager.SetInt(BucketFtue.PEG_FTUE_STRING, peg.ToString(), 1);
	}

	/// <summary>
	/// A flag per power-up type, separate from the single POWER_UP_FTUE flag read by the overload
	/// without arguments.
	/// </summary>
	public bool GetHasSeenPowerUpFTUE(GameManager.PowerUpType powerUp)
	{
		return SaveDataManager.GetInt(BucketFtue.POWER_UP_TYPE_FTUE_STRING, powerUp.ToString(), 0) == 1;
	}

	public void SetViewedPowerUpFTUE(GameManager.PowerUpType powerUp)
	{
		SaveDataManager.SetInt(BucketFtue.POWER_UP_TYPE_FTUE_STRING, powerUp.ToString(), 1);
	}

	public bool GetHasSeenBucketFTUE()
	{
		return SaveDataManager.GetInt(BucketFtue.BASKET_FTUE_STRING, 0) == 1;
	}

	public void SetViewedBucketFTUE()
	{
		SaveDataManager.SetInt(BucketFtue.BASKET_FTUE_STRING, 1);
	}

	/// <summary>
	/// Returns a view count, not a flag: each SetViewedChallengeFTUE call adds one, going 0, then
	/// 1, then 2.
	/// </summary>
	public int GetHasSeenChallengeFTUE()
	{
		return SaveDataManager.GetInt(BucketFtue.CHALLENGE_FTUE_STRING, 0);
	}

	public void SetViewedChallengeFTUE()
	{
		SaveDataManager.SetInt(BucketFtue.CHALLENGE_FTUE_STRING, GetHasSeenChallengeFTUE() + 1);
	}

	public bool GetTutorialComplete()
	{
		return SaveDataManager.GetInt(BucketFtue.TUTORIAL_COMPLETE_STRING, 0) == 1;
	}

	public void SetTutorialComplete()
	{
		SaveDataManager.SetInt(BucketFtue.TUTORIAL_COMPLETE_STRING, 1);
	}

	public bool GetHasSeenPowerUpFTUE()
	{
		return SaveDataManager.GetInt(BucketFtue.POWER_UP_FTUE, 0) == 1;
	}

	public void SetHasSeenPowerUpFTUE()
	{
		SaveDataManager.SetInt(BucketFtue.POWER_UP_FTUE, 1);
	}

	public bool GetIsFBBanned()
	{
		return SaveDataManager.GetInt(BucketFB.FB_BANNED_KEY, 0) == 1;
	}

	/// <summary>
	/// Stored as 1 for true and 0 for false, which GetIsFBBanned maps back by testing for 1.
	/// </summary>
	public void SetIsFBBanned(bool isBanned)
	{
		SaveDataManager.SetInt(BucketFB.FB_BANNED_KEY, isBanned == true ? 1 : 0);
	}

	public bool GetIsFBLoggedIn()
	{
		return SaveDataManager.GetInt(BucketFB.FB_LOGGED_IN_KEY, 0) == 1;
	}

	public void SetIsFBLoggedIn(bool isLoggedIn)
	{
		SaveDataManager.SetInt(BucketFB.FB_LOGGED_IN_KEY, isLoggedIn == true ? 1 : 0);
	}

	/// <summary>
	/// Stored with GetBool and SetBool, unlike the FB flags, which are held as ints.
	/// </summary>
	public bool IsMuted()
	{
		return SaveDataManager.GetBool(BucketAudio.IS_MUTED_KEY, false);
	}

	public void SetIsMuted(bool isMuted)
	{
		SaveDataManager.SetBool(BucketAudio.IS_MUTED_KEY, isMuted);
	}
}
