/*
 * Registers five ad-related save keys against this bucket, on top of whatever the BucketAds base
 * adds, so values saved under those keys are routed to it. SaveHelpers reads and writes all five.
 */
using System.Collections.Generic;
using Evrario.Utils;
using UnityEngine;

public class BucketAdsPlinko : BucketAds {

	public const string OFFERED_CONTINUE_STRING = "Offered_Continue_";
	public const string CONFIRMED_WATCH_VIDEO_FOR_POWER_UP_STRING = "ConfirmedWatchVideoForPowerUp";
	public const string TIMES_BEATEN_KEY = "TIMES_BEATEN";
	public const string ENDLESS_GAMES_SINCE_LAST_INTERSTITIAL = "ENDLESS_GAMES_SINCE_LAST_INTERSTITIAL";
	public const string CHALLENGE_GAMES_SINCE_LAST_INTERSTITIAL = "CHALLENGE_GAMES_SINCE_LAST_INTERSTITIAL";

	public override void
	AddKeys(Dictionary<string, BucketBase> keyBucketDict)
	{
		base.AddKeys (keyBucketDict);

		// Dictionary.Add throws when a key is already present, so each key string must be unique
		// across every bucket that fills the same map.
		keyBucketDict.Add(OFFERED_CONTINUE_STRING, this);
		keyBucketDict.Add(CONFIRMED_WATCH_VIDEO_FOR_POWER_UP_STRING, this);
		keyBucketDict.Add(TIMES_BEATEN_KEY, this);
		keyBucketDict.Add(ENDLESS_GAMES_SINCE_LAST_INTERSTITIAL, this);  
		keyBucketDict.Add(CHALLENGE_GAMES_SINCE_LAST_INTERSTITIAL, this);
	}
}
