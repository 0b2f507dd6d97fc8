/*
 * Declares the first-time-user-experience bucket and registers seven keys for tutorial and hint
 * progress. SaveHelpers keeps most of them as 0/1 flags, while the challenge key holds a view
 * count.
 */
using System.Collections.Generic;
using UnityEngine;
using Evrario.Utils;

public class BucketFtue : BucketBase {

	// -------- STATIC PROPERTIES -------- //
	const string BUCKET_KEY = "BUCKET_FTUE";
	public const string BASKET_FTUE_STRING = "basket_FTUE";
	public const string CHALLENGE_FTUE_STRING = "challenge_FTUE";
	public const string PEG_FTUE_STRING = "peg_FTUE";
	public const string POWER_UP_TYPE_FTUE_STRING = "power_up_type_FTUE";
	public const string TUTORIAL_COMPLETE_STRING = "tutorialComplete";
	public const string POWER_UP_FTUE = "power_up_tutorial";
	public const string POWER_UP_NUM_USES = "power_up_num_uses";

	public override string
	GetBucketKey()
	{
		return BUCKET_KEY;
	}

	public override void
	AddKeys(Dictionary<string, BucketBase> keyBucketDict)
	{
		base.AddKeys ( keyBucketDict );

		keyBucketDict.Add ( BASKET_FTUE_STRING, this );
		keyBucketDict.Add ( CHALLENGE_FTUE_STRING, this );
		// SaveHelpers uses the peg and power-up-type keys with a second key part, the enum member
		// name, so one registered key holds one flag per type.
		keyBucketDict.Add ( PEG_FTUE_STRING, this );
		keyBucketDict.Add ( TUTORIAL_COMPLETE_STRING, this );
		keyBucketDict.Add ( POWER_UP_FTUE, this );
		keyBucketDict.Add ( POWER_UP_TYPE_FTUE_STRING, this );
		keyBucketDict.Add ( POWER_UP_NUM_USES, this );
	}
}
