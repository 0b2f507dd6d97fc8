/*
 * Declares the audio bucket's key and registers the mute flag in it; SaveHelpers.IsMuted and
 * SetIsMuted read and write that flag as a bool.
 */
using System.Collections.Generic;
using Evrario.Utils;
using UnityEngine;

public class BucketAudio : BucketBase {

	const string BUCKET_KEY = "BUCKET_AUDIO";
	public const string IS_MUTED_KEY = "IS_MUTED_KEY";

	public override string
	GetBucketKey()
	{
		return BUCKET_KEY;
	}
	
	public override void
	AddKeys(Dictionary<string, BucketBase> keyBucketDict)
	{
		base.AddKeys ( keyBucketDict );

		keyBucketDict.Add ( IS_MUTED_KEY, this );
	}
}
