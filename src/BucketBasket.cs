/*
 * Declares the basket bucket and registers two ball-count keys in it.
 * SaveHelpers.ClearEndlessSaveLevel sets both counts to -1.
 */
using System.Collections.Generic;
using Evrario.Utils;
using UnityEngine;

public class BucketBasket : BucketBase {
	// -------- STATIC PROPERTIES -------- //
	const string BUCKET_KEY = "BUCKET_BASKET";
	public const string NORMAL_BASKET_BALL_COUNT = "NORMAL_BASKET_BALL_COUNT";
	public const string BONUS_BASKET_BALL_COUNT = "BONUS_BASKET_BALL_COUNT";

	public override string
	GetBucketKey()
	{
		return BUCKET_KEY;
	}

	public override void
	AddKeys(Dictionary<string, BucketBase> keyBucketDict)
	{
		base.AddKeys ( keyBucketDict );

		keyBucketDict.Add ( NORMAL_BASKET_BALL_COUNT, this );
		keyBucketDict.Add ( BONUS_BASKET_BALL_COUNT, this );
	}
}
