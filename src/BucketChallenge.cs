/*
 * Declares the challenge bucket and registers its progress keys: highest level, last unlock seen
 * and a times-beaten count. SaveHelpers wraps the first two.
 */
using System.Collections.Generic;
using Evrario.Utils;
using UnityEngine;

public class BucketChallenge : BucketBase {
	// -------- STATIC PROPERTIES -------- //
	const string BUCKET_KEY = "BUCKET_CHALLENGE";
	public const string HIGHEST_CHALLENGE_LEVEL_STRING = "HIGHEST_CHALLENGE_LEVEL";
	public const string LAST_UNLOCK_SEEN_STRING = "LAST_UNLOCK_SEEN";
	/// <summary>
	/// The string differs from BucketAdsPlinko's TIMES_BEATEN, so both keys can sit in one key map
	/// without a duplicate-key failure.
	/// </summary>
	public const string TIMES_BEATEN = "TIMES_BEATEN_CHALLENGES";


	public override string
	GetBucketKey()
	{
		return BUCKET_KEY;
	}

	public override void
	AddKeys(Dictionary<string, BucketBase> keyBucketDict)
	{
		base.AddKeys ( keyBucketDict );

		keyBucketDict.Add ( HIGHEST_CHALLENGE_LEVEL_STRING, this );
		keyBucketDict.Add ( LAST_UNLOCK_SEEN_STRING, this );
		keyBucketDict.Add ( TIMES_BEATEN, this );  
	}
}
