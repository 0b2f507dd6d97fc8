/*
 * Declares the endless-mode bucket and registers its keys: highest level, the serialized level
 * save, saved play duration, power-up use count and a continue key. SaveHelpers reads and writes
 * the level and save keys.
 */
using System.Collections.Generic;
using Evrario.Utils;
using UnityEngine;

public class BucketEndless : BucketBase {
	// -------- STATIC PROPERTIES -------- //
	const string BUCKET_KEY = "BUCKET_ENDLESS";
	/// <summary>
	/// SaveHelpers only ever raises this value, and deleting it makes later reads fall back to 0.
	/// </summary>
	public const string HIGHEST_LEVEL_STRING = "KEY_HIGHEST_LEVEL";
	public const string ENDLESS_LEVEL_SAVE_KEY = "ENDLESS_LEVEL_SAVE";
	public const string SESSION_SAVED_PLAYING_DURATION = "SESSION_SAVED_PLAYING_DURATION";
	public const string POWERUPS_USED_COUNT = "POWERUPS_USED_COUNT";
	public const string USED_CONTINUE_STRING = "Used_Continue_";

	public override string
	GetBucketKey()
	{
		return BUCKET_KEY;
	}

	public override void
	AddKeys(Dictionary<string, BucketBase> keyBucketDict)
	{
		base.AddKeys ( keyBucketDict );

		keyBucketDict.Add ( USED_CONTINUE_STRING, this );
		keyBucketDict.Add ( HIGHEST_LEVEL_STRING, this );
		keyBucketDict.Add ( ENDLESS_LEVEL_SAVE_KEY, this );
		keyBucketDict.Add ( SESSION_SAVED_PLAYING_DURATION, this );
		keyBucketDict.Add ( POWERUPS_USED_COUNT, this );
	}
}
