/*
 * Declares the FB bucket and registers login and ban flags, which SaveHelpers stores as 0 or 1
 * ints.
 */
using System.Collections.Generic;
using Evrario.Utils;
using UnityEngine;

public class BucketFB : BucketBase {
	// -------- STATIC PROPERTIES -------- //
	const string BUCKET_KEY = "BUCKET_FB";
	public const string FB_LOGGED_IN_KEY = "fb_logged_in";
	public const string FB_BANNED_KEY = "fb_banned";
	public const string CHINA_COUNTRY_CODE = "CN";
	public const string CHINA_COUNTRY_CODE_ALT = "CHN";

	public override string
	GetBucketKey()
	{
		return BUCKET_KEY;
	}

	public override void
	AddKeys(Dictionary<string, BucketBase> keyBucketDict)
	{
		base.AddKeys ( keyBucketDict );

		keyBucketDict.Add ( FB_LOGGED_IN_KEY, this );
		keyBucketDict.Add ( FB_BANNED_KEY, this );
		// The two country-code strings are registered as keys too, so both map to this bucket like
		// the flags above.
		keyBucketDict.Add ( CHINA_COUNTRY_CODE, this );
		keyBucketDict.Add ( CHINA_COUNTRY_CODE_ALT, this );
	}
}
